/*
 * Decides when an interstitial ad may be shown and whether a given game context should show one.
 * UpdateIntervalState is fed elapsed time and counts s_AdsInterval down. Once it reaches zero it
 * raises s_isShowAds, reloads the interval, and stops counting until SetShowAdsState clears the
 * flag. ShowInterstitial applies per-tag rules and then opens the interstitial guide panel, which
 * receives the callback. Every path that opens no panel invokes the callback directly, so callers
 * can always rely on it running.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AdsLogic
{
    /// <summary>
    /// 看广告次数
    /// </summary>
    public static int s_WatchAdsCount = 0;
    /// <summary>
    /// 广告间隔时间
    /// </summary>
    public static float s_AdsInterval;
    /// <summary>
    /// 投资家 看广告的次数
    /// </summary>
    public static int s_investorWatchAdsCount = 1;
    /// <summary>
    /// 领取投资家奖励后开始的文本显示
    /// </summary>
    public static string s_dialogueStart;
    /// <summary>
    /// 领取投资家奖励后结束的文本显示
    /// </summary>
    public static string s_dialogueEnd;
    /// <summary>
    /// 是否弹出广告
    /// </summary>
    public static bool s_isShowAds = false;

    /// <summary>
    /// Pairs of language-table ids: the first entry becomes s_dialogueStart and the second becomes
    /// s_dialogueEnd.
    /// </summary>
    private static List<string[]> s_dialogueList = new List<string[]>
    {
        new[]{ "36","37"},
        new[]{ "38","39"}
    };

    /// <summary>
    /// 更新的广告播放状态
    /// </summary>
    /// <param name="_deltaTime"></param>
    public static void UpdateIntervalState(float _deltaTime)
    {
        // While the flag is raised the countdown is frozen, so no time is banked for the next
        // interval.
        if (s_isShowAds)
        {
            return;
        }
        s_AdsInterval -= _deltaTime;
        if (s_AdsInterval <= 0f)
        {
            s_isShowAds = true;
            // The next interval is loaded now, so it starts counting as soon as the flag is
            // cleared.
            GetInterstitialInterval();
        }
    }
    /// <summary>
    /// 设置是否显示广告标识
    /// </summary>
    public static void SetShowAdsState()
    {
        // Clearing the flag lets UpdateIntervalState resume the countdown.
        s_isShowAds = false;
    }
    /// <summary>
    /// 通过条件播报视频广告 播报以后执行回调
    /// </summary>
    /// <param name="tag"></param>
    /// <param name="condition"></param>
    /// <param name="callback"></param>
    public static void ShowInterstitial(string tag, object condition = null, System.Action callback = null)
    {
        //如果是vip或者已经购买了 NoAds项目那么
        if (Player.Instance().VIP || Player.Instance().NoAds)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }

        bool isShow = false;

        switch (tag)
        {
            case "Robot"://机器人
                isShow = true;
                break;
            case "Investor"://投资家
                // For this tag, condition must be a boxed AwardPanelType. A null or differently
                // typed value throws here.
                AwardPanelType panelType = (AwardPanelType)condition;
                if (panelType == AwardPanelType.Investor)
                {
                    isShow = true;
                }
                break;
            case "Stage"://神话之手
                // Parsing through ToString accepts either a boxed int or a numeric string. A null
                // condition throws.
                int stageId = int.Parse(condition.ToString());
                // Shows only on stage 1, and only once the player holds at least one medal.
                if (Player.Instance().Medal > 0 && stageId == 1)
                {
                    isShow = true;
                }
                break;
            // Task never shows an ad and falls through to the callback.
            case "Task"://任务
                break;
            case "Map"://切换地图
                isShow = true;
                break;
            case "Unlock"://解锁管道
                // The global statistic is cast to int, and the ad shows only after more than one
                // unlock.
                int unlockQuantity = (int)Player.Instance().GetStatisticsGlobalData("totalUnlock");
                if (unlockQuantity > 1)
                {
                    isShow = true;
                }
                break;
            case "Advance"://提升管道
                isShow = true;
                break;
            // Unknown tags never show an ad.
            default:
                break;
        }
        if (!isShow)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }
        // Both the loaded ad and the elapsed countdown are required; otherwise the callback runs
        // at once.
        if (GoogleMobileAdsHelper.instance.IsInterstitialReady() && s_isShowAds)
        {
            //打开插屏广告进度
            SetdialogueText();
            // The dialogue text is set before opening so the panel can read s_dialogueStart and
            // s_dialogueEnd.
            UIManager.Instance().Open("GuidePanel", GuideIndex.Interstitial, null, callback);
        }
        else
        {
            if (callback != null)
            {
                callback();
            }
        }
    }
    /// <summary>
    /// 获取插屏广告间隔
    /// </summary>
    public static void GetInterstitialInterval()
    {
        float interval = float.Parse(RemoteConfig.Instance().getDic()["mega_factory_interstitial_times"].ToString());
        // Example: a remote value of 60 gives 60 below 900, 30 from 900 to 1799, and 12 from 1800
        // on.
        if (Player.Instance().PlayTime < 900)
        {
            s_AdsInterval = interval;
        }
        else if (Player.Instance().PlayTime >= 900 && Player.Instance().PlayTime < 1800)
        {
            s_AdsInterval = interval * 0.5f;
        }
        else if (Player.Instance().PlayTime >= 1800)
        {
            s_AdsInterval = interval * 0.2f;
        }
    }

    /// <summary>
    /// 设置文本
    /// </summary>
    private static void SetdialogueText()
    {
        // The int overload of Random.Range excludes the upper bound, so this returns 0 or 1.
        int id = Random.Range(0, s_dialogueList.Count);
        s_dialogueStart = LocalizationManager.Instance().GetText(s_dialogueList[id][0]);
        s_dialogueEnd = LocalizationManager.Instance().GetText(s_dialogueList[id][1]);
    }
}
