/*
 * Runs the scene-level loop. On start it creates battle data, opens the main UI, starts music and
 * sizes the tween pool, and each frame it adds elapsed time to the player's play time. A single
 * flag gates the global tween play and pause calls. Losing app focus saves progress and schedules
 * reminder notifications; regaining focus cancels them and may show an offline award and an
 * interstitial ad.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class BattleManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later instances leave it unchanged.
    /// </summary>
    public static BattleManager instance;

    /// <summary>
    /// Starts true, so BattleStart does nothing until BattlePause has run; the guards keep repeated
    /// calls from replaying or re-pausing tweens.
    /// </summary>
    private bool battleStarted = true;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    void Start()
    {
        DebugUtil.Log("battle manager start");
        BattleData.Instance();
        UIManager.Instance().Open("UIMain", null);
        SoundManager.instance.PlayMusic();
        // Room for 200 tweeners and 150 sequences.
        DOTween.SetTweensCapacity(200, 150);
    }

    void Update()
    {
        Player.Instance().AddPlayTime(Time.deltaTime);
    }

    public void BattleStart()
    {
        if (!battleStarted)
        {
            battleStarted = true;
            DOTween.PlayAll();
        }
    }

    public void BattlePause()
    {
        if (battleStarted)
        {
            battleStarted = false;
            DOTween.PauseAll();
        }
    }

    public void BattleEnd()
    {

    }

    public bool IsStarted()
    {
        return battleStarted;
    }

    void OnApplicationFocus(bool focus)
    {
        // Losing focus records the logout time and the city's leave time before SetData writes the
        // save, then schedules reminders at 2, 12 and 24 hours.
        if (!focus)
        {
            GameSave.Instance().saveData.LastLogout = DateTime.Now;
            CityManager.Instance().GetActiveCity().SaveLeaveTime();
            GameSave.Instance().SetData();
            Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(7200), "Mega Factory", "Boss, your warehouse needs you!", Color.black, Assets.SimpleAndroidNotifications.NotificationIcon.Heart);
            Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(43200), "Mega Factory", "A fortune will be missed!", Color.black, Assets.SimpleAndroidNotifications.NotificationIcon.Heart);
            Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(86400), "Mega Factory", "A super rich is coming!", Color.black, Assets.SimpleAndroidNotifications.NotificationIcon.Heart);
        }
        else
        {
            // Regaining focus clears any reminders still pending.
            Assets.SimpleAndroidNotifications.NotificationManager.CancelAll();

            if (CityManager.Instance().GetActiveCity().IsOfflineAwardReady())
            {
                UIManager.Instance().Open("AwardPanel", AwardPanelType.Offline);
            }

            // As in AdsLogic.ShowInterstitial, a VIP or NoAds player sees none.
            if (GoogleMobileAdsHelper.instance.IsInterstitialReady() && !Player.Instance().VIP && !Player.Instance().NoAds)
            {
                DateTime now = DateTime.Now;
                // The ad shows only if at least a minute has passed since LastLogout; leaving at
                // 10:00:00 and returning at 10:00:30 shows none.
                if (now.CompareTo(GameSave.Instance().saveData.LastLogout.AddMinutes(1)) >= 0)
                {
                    GoogleMobileAdsHelper.instance.ShowInterstitial(null);
                }
            }
        }
    }
}
