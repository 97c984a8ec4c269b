/*
 * A button component that keeps the player given to Initialise.
 */
using UnityEngine;

public class ToShopButton : MonoBehaviour
{
    Player m_player;

    public void Initialise(Player player)
    {
        m_player = player;
    }
}
