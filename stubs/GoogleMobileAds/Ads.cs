// Stand-in for the Google Mobile Ads Unity plug-in (AdMob, namespace GoogleMobileAds.Api, the legacy
// RewardBasedVideoAd API): an ad loads when requested (offline it fails to load), a rewarded video that
// is shown raises opening, started, rewarded and closed, an interstitial opens and closes, and a shown
// ad is no longer loaded until it is requested again. Every event is raised at once, inside the call
// that causes it. The reward carries the ad unit's plain type and amount; the game computes its rewards.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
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

    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
        }

        public static void SetiOSAppPauseOnBackground(bool pause)
        {
        }
    }

    /// <summary>What both ad kinds share: loading when requested, opening and closing.</summary>
    public abstract class Ad
    {
        protected bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        protected void Load()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                loaded = false;
                if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "Network Error" });
                return;
            }
            loaded = true;
            if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        /// <summary>Shows a loaded ad: it opens, plays what happens while it shows, and closes.</summary>
        protected void Show(Action showing)
        {
            if (!loaded) return;
            loaded = false;
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            showing();
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }
    }

    public class RewardBasedVideoAd : Ad
    {
        static readonly RewardBasedVideoAd instance = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;

        public static RewardBasedVideoAd Instance
        {
            get { return instance; }
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Load();
        }

        public void Show()
        {
            Show(() =>
            {
                if (OnAdStarted != null) OnAdStarted(this, EventArgs.Empty);
                if (OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "reward", Amount = 1 });
            });
        }
    }

    public class InterstitialAd : Ad
    {
        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            Load();
        }

        public void Show()
        {
            Show(() => { });
        }

        public void Destroy()
        {
            loaded = false;
        }
    }

    // GoogleMobileAdsHelper holds a BannerView field and never shows a banner.
    public class BannerView
    {
    }
}
