/*
 * Offers a rewarded video that raises earning efficiency for two hours, and shows the remaining
 * time. While the panel is shown, it listens to ad loaded/closed events to enable or mask the
 * watch button, and to PlayerEvent to refresh the countdown. OnHide removes the same listeners. A
 * finished video writes the new expiry time to the save data and refreshes both this panel and
 * UIMain.
 */
using DG.Tweening;
using System;
using System.Timers;
using UnityEngine;
using UnityEngine.UI;

public class EarningEfficiencyPanel : BaseUI {
    public Button close;
    public Button draw;
    public Image mask;
    public Text countDown;
    public Slider countDownProgress;
    protected override void OnInit()
    {
        base.OnInit();
        close.onClick.AddListener(OnClose);
        draw.onClick.AddListener(OnWatchAds);
    }

    protected override void OnShow(object[] param)
    {
        base.OnShow(param);
        AddListener();
        SetCountDownState();
        // Called directly once so the button matches the current ad state before any event fires.
        SetMaskState(null, EventArgs.Empty);
    }

    protected override void OnHide()
    {
        base.OnHide();
        RemoveListener();
    }

    void AddListener()
    {
        GoogleMobileAdsHelper.instance.AddRewardVideoLoadedEvent(SetMaskState);
        GoogleMobileAdsHelper.instance.AddRewardVideoClosedEvent(SetMaskState);
        // Each PlayerEvent refreshes the countdown text and bar.
        Player.Instance().PlayerEvent += UpdateCountDown;
    }

    void RemoveListener()
    {
        GoogleMobileAdsHelper.instance.RemoveRewardVideoLoadedEvent(SetMaskState);
        GoogleMobileAdsHelper.instance.RemoveRewardVideoClosedEvent(SetMaskState);
        Player.Instance().PlayerEvent -= UpdateCountDown;
    }

    void UpdateCountDown()
    {
        var span = BattleData.Instance().EarningEfficiencyTime();
        // At zero remaining seconds, the method returns early and leaves the previous text and bar
        // value as they were.
        if (span.Hours * 60 * 60 + span.Minutes * 60 + span.Seconds == 0)
        {
            return;
        }

        // TimeSpan text begins with hh:mm:ss when under a day, so the first 8 characters show only
        // the clock part.
        countDown.text = span.ToString().Substring(0, 8);
        // The bar maps remaining seconds onto the 7200-second (two-hour) boost. With one hour
        // left, 3600 / 7200 gives 0.5.
        countDownProgress.value = 1f / 7200 * (span.Hours * 60 * 60 + span.Minutes * 60 + span.Seconds);
    }

    void SetMaskState(object obj, EventArgs args)
    {
        if (GoogleMobileAdsHelper.instance.IsVideoReady())
        {
            mask.gameObject.SetActive(false);
            draw.interactable = true;
        }
        else
        {
            mask.gameObject.SetActive(true);
            draw.interactable = false;
        }
    }

    void SetCountDownState()
    {
        if (!BattleData.Instance().IsIncreasedRevenueEfficiency())
        {
            countDown.gameObject.SetActive(false);
            countDownProgress.gameObject.SetActive(false);
        }
        else
        {
            countDown.gameObject.SetActive(true);
            countDownProgress.gameObject.SetActive(true);
        }
    }

    private void OnWatchAds()
    {
        if (GoogleMobileAdsHelper.instance.IsVideoReady())
        {
            GoogleMobileAdsHelper.instance.ShowRewardBasedVideo(OnVideoAward);
        }
    }

    void OnClose()
    {
        UIManager.Instance().Close("EarningEfficiencyPanel");
    }

    void OnVideoAward()
    {
        // Each reward sets the expiry to two hours from now. It does not add to any time still
        // left.
        GameSave.Instance().saveData.EarningEfficiencyTime = DateTime.Now.AddHours(2);
        UIManager.Instance().GetPanel("UIMain").GetComponent<UIMain>().SetEarningEfficiencyCountDownTextState();
        SetCountDownState();
    }
}
