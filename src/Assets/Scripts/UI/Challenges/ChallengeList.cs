using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeList : MonoBehaviour
{
    // Each challenge is a distance goal with a gold reward, done when the saved best run reaches the goal.
    public static readonly int[] Goals = { 500, 1000, 2500, 5000 };
    public static readonly int[] Rewards = { 100, 200, 500, 1000 };
    public List<Text> Cards;

    public static bool IsDone(int index)
    {
        return ObscuredPrefs.GetFloat("BestRun", 0) >= Goals[index];
    }

    public void RebuildCards(bool animate)
    {
        for ( int i = 0; i < Cards.Count; i++ )
        {
            Cards[i].text = string.Format("{0} m +{1} {2}", PlanetTools.GetReadableInt(Goals[i]), Rewards[i], IsDone(i) ? "完成" : "未完成");
        }
    }
}
