/*
 * Wraps the Google Mobile Ads plugin in one persistent MonoBehaviour that keeps an interstitial
 * and a rewarded video loaded. Start registers the video handlers and makes the first requests.
 * The Show methods store the caller's callbacks, and the plugin's handlers later invoke them.
 * After a close or a failed load, the handlers only set a flag, and Update makes the new request
 * on a later frame while the network is reachable. A failed video load waits 5 seconds before
 * setting its flag.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;

public class GoogleMobileAdsHelper : MonoBehaviour
{
		/// <summary>
		/// Assigned in Awake to the first instance, so other code reaches the helper through this
		/// field.
		/// </summary>
		public static GoogleMobileAdsHelper instance = null;
		private BannerView bannerView;
		private InterstitialAd interstitialAd;
		private RewardBasedVideoAd rewardBasedVideo;

		/// <summary>
		/// Each callback is stored only by a successful Show call and stays in place until the next
		/// successful Show replaces it.
		/// </summary>
		private Action _videoHandleOpened;
		private Action _videoHandleRewarded;
		private Action _interstitialHandleClosed;

		private bool startLoadBanner = false;
		/// <summary>
		/// Set by the close and failure handlers; Update makes the request and then clears the
		/// flag.
		/// </summary>
		private bool startLoadVideo = false;
		private bool startLoadInterstitial = false;

        private string debugText = "GoogleMobileAds:  ";
        private bool debugMode = false;

        private string appID = string.Empty;
        private string interstitialID = String.Empty;
        private string videoID = string.Empty;

        void Awake()
        {
            // A second copy removes its own component and returns before DontDestroyOnLoad, so
            // only the first instance survives scene changes.
            if (instance == null)
                instance = this;
            else if (instance != this)
            {
                Destroy(this);
                return;
            }
            DontDestroyOnLoad(gameObject);
        }

        void Start ()
		{
            appID = "ca-app-pub-0000000000000000~0000000000";
			videoID = "ca-app-pub-0000000000000000/0000000001";
			interstitialID = "ca-app-pub-0000000000000000/0000000002";

            MobileAds.SetiOSAppPauseOnBackground (true);
			MobileAds.Initialize(appID);

			// RewardBasedVideoAd.Instance is shared, so these handlers are attached once here
			// rather than on each request.
			rewardBasedVideo = RewardBasedVideoAd.Instance;
			rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
			rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
			rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
			rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
			rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
			rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
			rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

			RequestRewardBasedVideo ();
            RequestInterstitial();
        }

        private void Update()
		{
			// With no network, Update returns before touching the flags, so they stay set and the
			// request happens on the first reachable frame.
			if (Application.internetReachability == NetworkReachability.NotReachable)
				return;

            if (startLoadVideo) {
				RequestRewardBasedVideo ();
				startLoadVideo = false;
			}

            if (startLoadInterstitial) {
				RequestInterstitial ();
				startLoadInterstitial = false;
			}

        }

        private AdRequest CreateAdRequest()
        {
            return new AdRequest.Builder().Build();
        }

        #region Banner callback handlers

        public void HandleAdLoaded(object sender, EventArgs args)
        {
            if (debugMode)
                MonoBehaviour.print(debugText + "HandleAdLoaded event received");
        }

        public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            if (debugMode)
                MonoBehaviour.print(debugText + "HandleFailedToReceiveAd event received with message: "+ args.Message);

            startLoadBanner = true;
        }

        public void HandleAdOpened(object sender, EventArgs args)
        {
            if (debugMode)
                MonoBehaviour.print(debugText + "HandleAdOpened event received");
        }

        public void HandleAdClosed(object sender, EventArgs args)
        {
            if (debugMode)
                MonoBehaviour.print(debugText + "HandleAdClosed event received");
        }

        public void HandleAdLeftApplication(object sender, EventArgs args)
        {
            if (debugMode)
                MonoBehaviour.print(debugText + "HandleAdLeftApplication event received");
        }

        #endregion

        #region Interstitial callback handlers

        /// <summary>
        /// 显示插屏广告
        /// </summary>
        /// <param name="handleClosed"></param>
        public void ShowInterstitial(Action handleClosed = null)
        {
            // If no interstitial is loaded, nothing is shown, handleClosed is never called and the
            // previous callback stays stored. Before Start has run, interstitialAd is still null
            // and this call throws.
            if (interstitialAd.IsLoaded()) {
                _interstitialHandleClosed = handleClosed;
                interstitialAd.Show ();
            } else {
                if (debugMode)
                    MonoBehaviour.print (debugText + "Interstitial is not ready yet");
            }
        }

        /// <summary>
        /// 请求一个插屏广告
        /// </summary>
        public void RequestInterstitial ()
		{
			// An interstitial object can be loaded and shown only once, so each request destroys
			// the old one and builds a new one with fresh handlers.
			if (interstitialAd != null) {
				interstitialAd.Destroy ();
			}

			interstitialAd = new InterstitialAd(interstitialID);

            // Called when an ad request has successfully loaded.
            interstitialAd.OnAdLoaded += HandleInterstitialAdLoaded;

            // Called when an ad request failed to load.
            interstitialAd.OnAdFailedToLoad += HandleInterstitialAdFailedToLoad;

            // Called when an ad is shown.
            interstitialAd.OnAdOpening += HandleInterstitialAdOpened;

            // Called when the ad is closed.
            interstitialAd.OnAdClosed += HandleInterstitialAdClosed;

            // Called when the ad click caused the user to leave the application.
            interstitialAd.OnAdLeavingApplication += HandleInterstitialAdLeftApplication;

			interstitialAd.LoadAd (CreateAdRequest ());
		}

        // Called when an ad request has successfully loaded.
        public void HandleInterstitialAdLoaded(object sender, EventArgs args)
        {
            if (debugMode)
                MonoBehaviour.print(debugText + "HandleInterstitialLoaded event received");
        }

        // Called when an ad request failed to load.
        public void HandleInterstitialAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            if (debugMode)
                MonoBehaviour.print(debugText + "HandleInterstitialFailedToLoad event received with message: " + args.Message);

            // Unlike the video, a failed interstitial is retried on the next reachable frame
            // without any delay.
            startLoadInterstitial = true;
        }

        // Called when the ad is displayed.
        public void HandleInterstitialAdOpened(object sender, EventArgs args)
        {
            if (debugMode)
                MonoBehaviour.print(debugText + "HandleInterstitialOpened event received");

            AppsflyerEvent.AdOpen("2");
        }

        // Called when the ad is closed.
        public void HandleInterstitialAdClosed(object sender, EventArgs args)
        {
            if (debugMode)
                MonoBehaviour.print(debugText + "HandleInterstitialClosed event received");

            // The caller's callback runs before a replacement interstitial is requested.
            if (!object.ReferenceEquals(_interstitialHandleClosed, null))
            {
                _interstitialHandleClosed();
            }

            startLoadInterstitial = true;
        }

        // Called when the ad click caused the user to leave the application.
        public void HandleInterstitialAdLeftApplication(object sender, EventArgs args)
        {
            if (debugMode)
                MonoBehaviour.print(debugText + "HandleInterstitialLeftApplication event received");
        }
        #endregion

        #region RewardBasedVideo callback handlers
        public void RequestRewardBasedVideo()
		{
			this.rewardBasedVideo.LoadAd(this.CreateAdRequest(), this.videoID);
		}

		public void ShowRewardBasedVideo(Action handleRewarded, Action handleOpened = null)
		{
			// If no video is loaded, nothing is shown and the stored callbacks are left unchanged.
			if (rewardBasedVideo.IsLoaded()) {
				_videoHandleRewarded = handleRewarded;
				_videoHandleOpened = handleOpened;
				rewardBasedVideo.Show ();
			} else {
				if (debugMode)
					MonoBehaviour.print (debugText + "Reward based video ad is not ready yet");
			}
		}

		public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
		{
            if (debugMode)
                MonoBehaviour.print(debugText + "HandleRewardBasedVideoLoaded event received");

        }

        public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
		{
            if (debugMode)
                MonoBehaviour.print(debugText + "HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);

			// Waits 5 seconds, then sets the flag through DelayRequestVideo so that Update makes
			// the new request.
			Invoke ("DelayRequestVideo", 5f);
		}

		private void DelayRequestVideo()
		{
			startLoadVideo = true;
		}

		public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
		{
            if (debugMode)
                MonoBehaviour.print(debugText + "HandleRewardBasedVideoOpened event received");

            if (!object.ReferenceEquals (_videoHandleOpened, null)) 
			{
				_videoHandleOpened ();
			}
            
            FacebookAppEvent.AdOpen();
            AppsflyerEvent.AdOpen("1");
        }

        public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
		{
            if (debugMode)
                MonoBehaviour.print(debugText + "HandleRewardBasedVideoStarted event received");
        }

        public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
		{
            if (debugMode)
                MonoBehaviour.print(debugText + "HandleRewardBasedVideoClosed event received");

			// A reload is flagged on every close, whether or not a reward was granted.
			startLoadVideo = true;
        }

        public void HandleRewardBasedVideoRewarded(object sender, Reward args)
		{
			string type = args.Type;
			double amount = args.Amount;

            if (debugMode)
                MonoBehaviour.print(debugText + "HandleRewardBasedVideoRewarded event received for " + amount.ToString() + " " + type);

            // The reward callback runs only when the plugin reports a reward, so closing the video
            // early never calls it. The reward type and amount are only logged.
            if (!object.ReferenceEquals(_videoHandleRewarded, null))
            {
                _videoHandleRewarded();
            }
        }

        public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
		{
            if (debugMode)
                MonoBehaviour.print(debugText + "HandleRewardBasedVideoLeftApplication event received");
        }

        #endregion

        public bool IsVideoReady()
		{
			return rewardBasedVideo.IsLoaded ();
		}

		public bool IsInterstitialReady()
		{
			return interstitialAd.IsLoaded ();
		}

		/// <summary>
		/// Lets other code subscribe directly to the shared video's loaded and closed events. Each
		/// handler stays attached until the matching Remove method is called.
		/// </summary>
		public void AddRewardVideoLoadedEvent(EventHandler<EventArgs> handler)
		{
			rewardBasedVideo.OnAdLoaded += handler;
		}

		public void RemoveRewardVideoLoadedEvent(EventHandler<EventArgs> handler)
		{
			rewardBasedVideo.OnAdLoaded -= handler;
		}

		public void AddRewardVideoClosedEvent(EventHandler<EventArgs> handler)
		{
			rewardBasedVideo.OnAdClosed += handler;
		}

		public void RemoveRewardVideoClosedEvent(EventHandler<EventArgs> handler)
		{
			rewardBasedVideo.OnAdClosed -= handler;
		}
}
