/*
 * Shows the challenge list and pays its rewards. Initialise stores the player and closes the
 * panel, so OnChallengeCollect needs Initialise first. OnChallengeCollect adds each done, unpaid
 * reward to the gold, marks it paid in the save, then shows the close button.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class ChallengeViewPanel : MonoBehaviour
{
    public ChallengeList ChallengeRoot;
    public GameObject CloseBtn;
    public bool IsClosed;
    Player m_player;

    public void Initialise(Player player)
    {
        m_player = player;
        Close();
    }

    public void Open(bool animate)
    {
        IsClosed = false;
        gameObject.SetActive(true);
    }

    // Its close button.
    public void Close()
    {
        IsClosed = true;
        gameObject.SetActive(false);
    }

    // Pays each done challenge once, then lets the player close the panel.
    public void OnChallengeCollect()
    {
        for ( int i = 0; i < ChallengeList.Goals.Length; i++ )
        {
            // With BestRun 1200, goals 500 and 1000 are done: the first collect adds 300 gold, and
            // a second adds nothing.
            if ( ChallengeList.IsDone(i) && ObscuredPrefs.GetInt("ChallengePaid" + i, 0) == 0 )
            {
                m_player.Charac.CurrentGold += ChallengeList.Rewards[i];
                ObscuredPrefs.SetInt("ChallengePaid" + i, 1);
            }
        }
        CloseBtn.SetActive(true);
    }
}
