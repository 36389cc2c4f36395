/*
 * Replacement of the Google Mobile Ads plug-in: an ad service stand-in that bills nothing. A banner
 * writes a log line when it is shown or hidden, as there is no screen. The rewarded video raises
 * its events on later frames, never inside the call, as the real service does: LoadAd makes the
 * video ready (or fails for an empty ad unit id); Show of a ready video opens and starts it on the
 * next frame, and after a short play rewards and closes it; a shown video must be loaded again.
 */
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// <summary>Nothing to set up: the stand-in has no connection to make.</summary>
        public static void Initialize(string appId) { }
    }

    public sealed class AdRequest
    {
        internal readonly string[] keywords;

        AdRequest(string[] keywords)
        {
            this.keywords = keywords;
        }

        public sealed class Builder
        {
            readonly List<string> keywords = new List<string>();

            public Builder AddKeyword(string keyword)
            {
                keywords.Add(keyword);
                return this;
            }

            /// <summary>The stand-in bills nothing, so every device is already a test device.</summary>
            public Builder AddTestDevice(string deviceId) => this;

            public AdRequest Build() => new AdRequest(keywords.ToArray());
        }
    }

    public sealed class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);

        internal readonly int width;
        internal readonly int height;

        AdSize(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public enum AdPosition
    {
        Bottom
    }

    public sealed class BannerView
    {
        readonly string adUnitId;
        readonly AdSize adSize;
        readonly AdPosition position;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            this.adSize = adSize;
            this.position = position;
        }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("Ad banner shown: " + adSize.width + "x" + adSize.height + " at " + position + " (" + adUnitId
                + (request.keywords.Length > 0 ? ", keywords " + string.Join(",", request.keywords) : "") + ")");
        }

        public void Destroy() => Debug.Log("Ad banner hidden (" + adUnitId + ")");
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class RewardBasedVideoAd
    {
        /// <summary>Unscaled seconds that a shown video plays before it rewards and closes.</summary>
        const float PlaySeconds = 1f;

        static RewardBasedVideoAd instance = new RewardBasedVideoAd();
        bool loaded;

        RewardBasedVideoAd() { }

        public static RewardBasedVideoAd Instance => instance;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
#pragma warning disable CS0067 // the user never taps through the stand-in's video
        public event EventHandler<EventArgs> OnAdLeavingApplication;
#pragma warning restore CS0067

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Engine.Later(0f, () =>
            {
                if (string.IsNullOrEmpty(adUnitId))
                {
                    OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "Invalid ad unit id: it is empty" });
                    return;
                }
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            Engine.Later(0f, () => OnAdOpening?.Invoke(this, EventArgs.Empty));
            Engine.Later(0f, () => OnAdStarted?.Invoke(this, EventArgs.Empty));
            Engine.Later(PlaySeconds, () => OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 }));
            Engine.Later(PlaySeconds, () => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>Host.Reset: a fresh service with no listeners and nothing loaded.</summary>
        internal static void Reset() => instance = new RewardBasedVideoAd();
    }
}
