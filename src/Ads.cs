/*
 * Wraps Unity Ads for the "rewardedVideo" and "video" placements. Initialization runs in Awake and
 * again on demand. ShowReward routes the ad result to RewardAdsResult, which grants a reward
 * through MainMenu only when the video finished.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class Ads : MonoBehaviour
{
    public MainMenu mm;

    private void Awake()
    {
        if (!Advertisement.isInitialized)
        {
            Advertisement.Initialize("YOUR_GAME_ID");
        }
    }

    public bool InternetStatus()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            return true;
        }

        return false;
    }
    public bool HaveReward()
    {
        if (Advertisement.IsReady("rewardedVideo") && InternetStatus())
        {
            return true;
        }

        return false;

    }
    /// <summary>
    /// Returns true when an ad is shown, when initialization starts now, or when the SDK is
    /// initialized but the ad isn't ready, so true doesn't mean an ad played. It returns false only
    /// when no ad is ready and there is no internet.
    /// </summary>
    public bool ShowReward() {   
        ShowOptions op = new ShowOptions();
        op.resultCallback = RewardAdsResult;

        if (Advertisement.IsReady("rewardedVideo"))
        {
            Advertisement.Show("rewardedVideo",op);
            return true;
        }else if(InternetStatus() && !Advertisement.isInitialized)
        {
            Advertisement.Initialize("YOUR_GAME_ID");
            return true;
        }else if(InternetStatus() && Advertisement.isInitialized)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Only Finished grants a reward; Skipped and Failed results are ignored.
    /// </summary>
    public void RewardAdsResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                mm.AwardPlus();
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                break;
        }
    }


    /// <summary>
    /// Same return rules as ShowReward, but no result callback is attached.
    /// </summary>
    public bool ShowAds()
    {
        if (Advertisement.IsReady("video"))
        {
            Advertisement.Show("video");
            return true;
        }
        else if (InternetStatus() && !Advertisement.isInitialized)
        {
            Advertisement.Initialize("YOUR_GAME_ID");
            return true;
        }else if(InternetStatus() && Advertisement.isInitialized)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
