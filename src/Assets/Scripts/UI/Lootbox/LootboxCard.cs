/*
 * A card whose back is shown on Initialise and Reset and hidden on Reveal, which turns it face up.
 */
using UnityEngine;

// Its button calls GameOverView.OnCloseCard.
public class LootboxCard : MonoBehaviour
{
    public GameObject Back;

    public void Initialise(int index)
    {
        Back.SetActive(true);
    }

    public void Reveal(bool animate)
    {
        Back.SetActive(false);
    }

    public void Reset()
    {
        Back.SetActive(true);
    }
}
