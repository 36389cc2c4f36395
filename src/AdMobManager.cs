/*
 * Wraps Google Mobile Ads in one object that lives across scenes. The first instance to wake
 * becomes Instance, initializes the SDK with an app ID, builds a bottom banner and subscribes to
 * the shared rewarded-video ad's callbacks. Callers request a video with RequestVideoForTry or
 * RequestVideoForFinishReward, which records which reward the next completion pays, then check
 * IsLoaded and call ShowVideo. SDK callbacks are passed on as this class's events, and a granted
 * reward goes to OnFinishReward or OnTryReward according to the last request.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class AdMobManager : MonoBehaviour
{
    private static AdMobManager _Instance = null;
    public static AdMobManager Instance
    {
        get => _Instance;
    }

    /// <summary>
    /// When true, Init, InitBanner and both video requests use ID strings written in the code and
    /// ignore the serialized IDs below.
    /// </summary>
    [SerializeField]
    private bool useDebugID = true;

    [Header("Android")]
    [SerializeField]
    private string appIdAndroid = "unexpected_platform";

    [SerializeField]
    private string tryIdAndroid = "unexpected_platform";

    [SerializeField]
    private string finishRewardIdAndroid = "unexpected_platform";

    [SerializeField]
    private string bannerIdAndroid = "unexpected_platform";

    [Header("iOS")]
    [SerializeField]
    private string appIdIOS = "unexpected_platform";

    [SerializeField]
    private string tryIdIOS = "unexpected_platform";

    [SerializeField]
    private string finishRewardIdIOS = "unexpected_platform";

    [SerializeField]
    private string bannerIdIOS = "unexpected_platform";

    private string appId = "unexpected_platform";

    private enum RewardType
    {
        Finish = 0,
        Try = 1
    }
    /// <summary>
    /// Set by the most recent video request; HandleRewardBasedVideoRewarded reads it to choose the
    /// reward event, so a second request before the first video pays out changes where that payout
    /// goes.
    /// </summary>
    private RewardType rewardType;

    public event System.Action OnVideoOpen;

    public event System.Action OnVideoClose;

    public event System.Action<Reward> OnFinishReward;

    public event System.Action<Reward> OnTryReward;

    private RewardBasedVideoAd rewardBasedVideo;
    private BannerView bannerView;

    /// <summary>
    /// Only the first instance initializes the SDK and survives scene loads; later copies destroy
    /// their whole GameObject, along with any other components on it.
    /// </summary>
    private void Awake()
    {
        if (_Instance == null)
        {
            _Instance = this;
            Init();

            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Clears Instance only when the surviving singleton goes away, so destroying a duplicate
    /// leaves the reference in place.
    /// </summary>
    private void OnDestroy()
    {
        if (_Instance == this)
        { _Instance = null; }
    }

    private void Init()
    {
        if (useDebugID)
        { appId = "ca-app-pub-3940256099942544~3347511713"; }
        else
        {
            appId = appIdAndroid;
        }

        MobileAds.Initialize(appId);

        rewardBasedVideo = RewardBasedVideoAd.Instance;
        InitBanner();

        rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
    }

    private void InitBanner()
    {
        string bannerId = "unexpected_platform";
        if (useDebugID)
        { bannerId = "ca-app-pub-3940256099942544/6300978111"; }
        else
        { bannerId = bannerIdAndroid; }

        // The banner is created here but gets no ad until ShowBanner loads a request into it.
        bannerView = new BannerView(bannerId, AdSize.Banner, AdPosition.Bottom);
    }

    private AdRequest CreateAdRequest()
    {
        return new AdRequest.Builder()
            .AddKeyword("game")
            .Build();
    }

    /// <summary>
    /// Rebuilds the banner if HideBanner destroyed it, then loads a fresh ad request into it; each
    /// call sends another request.
    /// </summary>
    public void ShowBanner()
    {
        if (bannerView == null)
        { InitBanner(); }

        bannerView.LoadAd(CreateAdRequest());
    }

    /// <summary>
    /// Destroys the banner rather than hiding it, and nulls the field so the next ShowBanner builds
    /// a new one.
    /// </summary>
    public void HideBanner()
    {
        if (bannerView != null)
        {
            bannerView.Destroy();
            bannerView = null;
        }
    }

    public void RequestVideoForTry()
    {
        // Called an Ad request.
        Debug.Log("Load AD TryReward");
        string adId = "unexpected_platform";

        if (useDebugID)
        { adId = "ca-app-pub-3940256099942544/5224354917"; }
        else
        { adId = tryIdAndroid; }

        // The reward type is recorded right after the load call, before any video from it can be
        // shown.
        rewardBasedVideo.LoadAd(CreateAdRequest(), adId);
        this.rewardType = RewardType.Try;
    }

    public void RequestVideoForFinishReward()
    {
        Debug.Log("Load AD FinishReward");
        // Called an Ad request.
        string adId = "unexpected_platform";

        if (useDebugID)
        { adId = "ca-app-pub-3940256099942544/5224354917"; }
        else
        { adId = finishRewardIdAndroid; }

        rewardBasedVideo.LoadAd(CreateAdRequest(), adId);
        this.rewardType = RewardType.Finish;
    }

    public bool IsLoaded()
    {
        return rewardBasedVideo.IsLoaded();
    }

    /// <summary>
    /// Does nothing when no video has finished loading, so callers that need feedback should check
    /// IsLoaded first.
    /// </summary>
    public void ShowVideo()
    {
        if (rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
        }
    }

    private void HandleRewardBasedVideoLoaded(object sender, System.EventArgs args)
    {
        Debug.Log("Load AD OK");
    }

    private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("Load AD failed: " + args.Message);
    }

    private void HandleRewardBasedVideoOpened(object sender, System.EventArgs args)
    {
        if (OnVideoOpen != null)
        { OnVideoOpen(); }
    }

    private void HandleRewardBasedVideoStarted(object sender, System.EventArgs args)
    {
    }

    private void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
    {
        if (OnVideoClose != null)
        { OnVideoClose(); }
    }

    /// <summary>
    /// Pays out through the event that matches the last requested RewardType; with no subscriber
    /// the reward is dropped.
    /// </summary>
    private void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        if (rewardType == RewardType.Finish)
        {
            if (OnFinishReward != null)
            { OnFinishReward(args); }
        }
        else if (rewardType == RewardType.Try)
        {
            if (OnTryReward != null)
            { OnTryReward(args); }
        }
    }

    private void HandleRewardBasedVideoLeftApplication(object sender, System.EventArgs args)
    {
    }
}
