/*
 * A lootbox panel that Initialise hides after storing the player. Open shows it, Close hides it,
 * and SetBoxCount writes its label.
 */
using UnityEngine;
using UnityEngine.UI;

public class LootboxPanel : MonoBehaviour
{
    public bool forceAd;
    public Text BoxCount;
    Player m_player;

    public void Initialise(Player player)
    {
        m_player = player;
        gameObject.SetActive(false);
    }

    public void SetBoxCount(int count)
    {
        // A count of 3 shows "3".
        BoxCount.text = count.ToString();
    }

    public void Open(bool animate)
    {
        gameObject.SetActive(true);
    }

    // Its close button.
    public void Close()
    {
        gameObject.SetActive(false);
    }
}
