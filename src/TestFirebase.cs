/*
 * Exercises a Google Mobile Ads rewarded video. Start initializes the SDK and subscribes a handler
 * to each event of the shared RewardBasedVideoAd instance, and OnDestroy removes the same
 * handlers. Two OnGUI buttons request an ad and show it, and each handler only prints what
 * arrived. Showing works only after a completed load, which the Loaded handler reports.
 */
using UnityEngine;
using GoogleMobileAds.Api;

//廣告測試碼
public class TestFirebase : MonoBehaviour
{
    RewardBasedVideoAd rewardBasedVideo;

    // Use this for initialization
    void Start()
    {
        Debug.Log("TestFireBase");
        string appId = "YOUR_ADMOB_APP_ID";
        // Initialization comes before any ad is requested.
        MobileAds.Initialize(appId);

        rewardBasedVideo = RewardBasedVideoAd.Instance;

        rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
    }

    /// <summary>
    /// RewardBasedVideoAd.Instance is shared, so handlers left attached would keep this object's
    /// methods registered after it is destroyed.
    /// </summary>
    void OnDestroy()
    {
        rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
        rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdOpening -= HandleRewardBasedVideoOpened;
        rewardBasedVideo.OnAdStarted -= HandleRewardBasedVideoStarted;
        rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
        rewardBasedVideo.OnAdLeavingApplication -= HandleRewardBasedVideoLeftApplication;
    }

    private AdRequest CreateAdRequest()
    {
        // Devices added here receive test ads rather than live ones.
        return new AdRequest.Builder()
                .AddTestDevice("SIMULATOR")
                .AddTestDevice("YOUR_TEST_DEVICE_ID")
                .Build();
    }

    private void RequestRewardBasedVideo()
    {
        string adUnitId = "YOUR_REWARDED_AD_UNIT_ID";
        // Loading is asynchronous; the outcome comes back through OnAdLoaded or OnAdFailedToLoad.
        rewardBasedVideo.LoadAd(CreateAdRequest(), adUnitId);
    }

    private void ShowRewardBasedVideo()
    {
        // Showing before the load completes only prints a message.
        if (rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
        }
        else
        {
            MonoBehaviour.print("Can't show since Ad isn't loaded");
        }
    }

    #region RewardBasedVideo callback handlers

    private void HandleRewardBasedVideoLoaded(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoLoaded event received");
    }

    private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print(
            "HandleRewardBasedVideoFailedToLoad event received with message: "
                             + args.Message);
    }

    private void HandleRewardBasedVideoOpened(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoOpened event received");
    }

    private void HandleRewardBasedVideoStarted(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoStarted event received");
    }

    private void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoClosed event received");
    }

    /// <summary>
    /// The Reward carries the reward type and amount, which are printed together.
    /// </summary>
    private void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        MonoBehaviour.print(
            "HandleRewardBasedVideoRewarded event received for "
                        + amount.ToString() + " " + type);
    }

    private void HandleRewardBasedVideoLeftApplication(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoLeftApplication event received");
    }

    #endregion

    private void OnGUI()
    {
        // Two buttons of 200 by 100 pixels at the top-left corner; the second starts 120 pixels
        // down, leaving a 20-pixel gap.
        if (GUI.Button(new Rect(0, 0, 200, 100), "Request"))
        {
            RequestRewardBasedVideo();
        }
        if (GUI.Button(new Rect(0, 120, 200, 100), "Show"))
        {
            ShowRewardBasedVideo();
        }
    }
}
