using UnityEngine;

public class Player : MonoBehaviour
{
    public RunInformation RunInformation = new RunInformation();
    public Character Charac = new Character();
    public int DailyCollectibleCount;

    // The run goes on after a rewarded video: there is no second continue in this run.
    public void OnContinue()
    {
        RunInformation.CanContinue = false;
        gameObject.SetActive(true);
    }
}
