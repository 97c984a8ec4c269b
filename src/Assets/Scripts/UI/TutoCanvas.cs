/*
 * A tutorial canvas with a tips text, which Appears activates.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoCanvas : MonoBehaviour
{
    public Text Tips;

    public void Appears()
    {
        gameObject.SetActive(true);
    }
}
