// Stand-ins for the ad service (AdManager, AdUtils) and the achievements service (SocialManager), which are not rebuilt:
// with no ad network an ad is always ready and ends as watched, nothing sells ad removal, and what is reported is logged.
using System;
using UnityEngine;

public class AdManager : MonoBehaviour
{
    public static AdManager Instance;

    public void Awake() => Instance = this;
    public bool IsAdAvailable() => true;
    public bool CanHaveInterstitial() => true;

    public void ShowInterstitial(Action closed)
    {
        Debug.Log("AdManager: interstitial watched");
        closed();
    }

    public void ShowRewardedVideo(Action rewarded, Action failed, string placement)
    {
        Debug.Log("AdManager: rewarded video watched, placement " + placement);
        rewarded();
    }
}

public static class AdUtils
{
    public enum AdType
    {
        Restart
    }

    public static bool getIsRemoveAd() => false;
    public static void finishSession() => Debug.Log("AdUtils: session finished");
}

public class SocialManager : MonoBehaviour
{
    public static SocialManager Instance;

    public void Awake() => Instance = this;
    public void ReportAchievement(string id, float progress) => Debug.Log("SocialManager: achievement " + id + " " + progress);
}
