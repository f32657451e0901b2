/*
 * Gates every ad request behind the saved remove-ads flag and passes the rest on to
 * GoogleMobileAdsHelper. One instance survives scene loads. Start adds the helper only when ads
 * are not removed, and each public method checks the flag again before it touches the helper's
 * static instance.
 */
using GoogleMobileAds.Api;
using System;
using UnityEngine;

public class AdsManager : MonoBehaviour
{
    private Action _handleRewarded;
    public static AdsManager instance = null;

    void Awake()
    {
        // The first instance becomes the shared singleton. A later duplicate destroys its own
        // object and returns before it can be marked persistent.
        if (instance == null)
            instance = this;
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
    }

    // Use this for initialization
    void Start()
    {
        if (GameSave.Instance().saveData.HasRemoveAds)
        {
            return;
        }
        // Without this component the helper's static instance is not set up here, so the flag
        // checks below must come before any helper call.
        this.gameObject.AddComponent<GoogleMobileAdsHelper>();
    }

    /// <summary>
    /// 显示横幅
    /// </summary>
    public void ShowBanner()
    {
        if (GameSave.Instance().saveData.HasRemoveAds)
        {
            return;
        }
        GoogleMobileAdsHelper.instance.RequestBanner(AdSize.Banner, AdPosition.Bottom);
    }

    /// <summary>
    /// 显示插屏
    /// </summary>
    public void ShowInterstitial()
    {
        if (GameSave.Instance().saveData.HasRemoveAds)
        {
            return;
        }
        // If no interstitial is ready, nothing is shown and nothing is queued, so the request is
        // dropped.
        if (GoogleMobileAdsHelper.instance.IsInterstitialReady())
        {
            GoogleMobileAdsHelper.instance.ShowInterstitial();
        }
    }

    /// <summary>
    /// 显示视频广告
    /// </summary>
    /// <param name="handleRewarded">奖励回调</param>
    public void ShowVideo(Action handleRewarded)
    {
        if (GameSave.Instance().saveData.HasRemoveAds)
        {
            return;
        }
        // The callback reaches the helper only when a video is ready, so when none is loaded it is
        // never invoked.
        if (GoogleMobileAdsHelper.instance.IsVideoReady())
        {
            _handleRewarded = handleRewarded;
            GoogleMobileAdsHelper.instance.ShowRewardBasedVideo(handleRewarded, null);
        }
    }

    /// <summary>
    /// 激励广告是否准备好
    /// </summary>
    public bool IsVideoReady()
    {
        // Returns false without touching the helper when ads are removed, which matches ShowVideo
        // showing nothing in that case.
        if (GameSave.Instance().saveData.HasRemoveAds)
        {
            return false;
        }
        return GoogleMobileAdsHelper.instance.IsVideoReady();
    }

    public bool IsInterstitialReady()
    {
        if (GameSave.Instance().saveData.HasRemoveAds)
        {
            return false;
        }
        return GoogleMobileAdsHelper.instance.IsInterstitialReady();
    }
}
