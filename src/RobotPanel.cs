/*
 * Offers three ways to set the active warehouse's robot state. Closing sets the normal state and
 * then shows an interstitial, a rewarded video sets the video state, and spending diamonds sets
 * the diamond state. Each path reads its duration from RobotConfig.robotLastTime by type and then
 * closes the panel. Video listeners are added in OnShow and removed in OnHide, and SetBtnsState
 * syncs the buttons with ad readiness and the diamond balance on each show.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RobotPanel : BaseUI
{
    public Button closeBtn;
    public Button videoBtn;
    public GameObject videoMask;
    public Button diamondBtn;
    public GameObject diamondMask;
    public Text diamondText;
    public Image diamondIcon;
    public Image vipCornerMark;
    public RectTransform speedUpText;

    protected override void OnAwake()
    {
        base.OnAwake();

        closeBtn.onClick.AddListener(OnOK);
        videoBtn.onClick.AddListener(OnVideo);
        diamondBtn.onClick.AddListener(OnDiamond);

        // The price label is set once in OnAwake, since DiamondConfig.robot is read only here for
        // display.
        diamondText.text = DiamondConfig.robot.ToString();
        
    }

    protected override void OnShow(params object[] param)
    {
        base.OnShow(param);

        GoogleMobileAdsHelper.instance.AddRewardVideoLoadedEvent(OnVideoLoadedEvent);
        GoogleMobileAdsHelper.instance.AddRewardVideoClosedEvent(OnVideoCloseEvent);

        SetBtnsState();
    }

    protected override void OnHide()
    {
        base.OnHide();
        GoogleMobileAdsHelper.instance.RemoveRewardVideoLoadedEvent(OnVideoLoadedEvent);
        GoogleMobileAdsHelper.instance.RemoveRewardVideoClosedEvent(OnVideoCloseEvent);
    }

    private void OnOK()
    {
        // The false argument marks this as the non-video choice. The close button still grants the
        // normal robot state before closing.
        FacebookAppEvent.RobotVideoClick(false);
        WareHouseManager.Instance().GetActiveWareHouse().SetRobotState(RobotTimeScaleType.Normal, RobotConfig.robotLastTime[RobotTimeScaleType.Normal]);

        AdsLogic.ShowInterstitial("Robot", null, null);

        OnClose();
    }

    private void OnVideo()
    {
        FacebookAppEvent.RobotVideoClick(true);
        GoogleMobileAdsHelper.instance.ShowRewardBasedVideo(OnReward, null);
    }

    private void OnDiamond()
    {
        // The panel closes only if the charge succeeds. On failure, nothing changes and the panel
        // stays open.
        if (Player.Instance().ConsumeDiamond(DiamondConfig.robot))
        {
            FacebookAppEvent.DiamondConsume(DiamondConsumeType.Robot, null);

            WareHouseManager.Instance().GetActiveWareHouse().SetRobotState(RobotTimeScaleType.Diamond, RobotConfig.robotLastTime[RobotTimeScaleType.Diamond]);

            OnClose();
        }
    }

    private void OnReward()
    {
        // The call is made by method name with a 0.1 s delay, so renaming GetAwardByVideo would
        // silently stop the reward.
        Invoke("GetAwardByVideo", 0.1f);
    }

    private void GetAwardByVideo()
    {
        WareHouseManager.Instance().GetActiveWareHouse().SetRobotState(RobotTimeScaleType.Video, RobotConfig.robotLastTime[RobotTimeScaleType.Video]);

        OnClose();
    }

    private void OnClose()
    {
        UIManager.Instance().Close(gameObject.name);
    }

    private void OnVideoLoadedEvent(System.Object sender, EventArgs args)
    {
        EnableVideoBtn();
    }

    private void OnVideoCloseEvent(System.Object sender, EventArgs args)
    {
        DisableVideoBtn();
    }

    private void EnableVideoBtn()
    {
        videoBtn.interactable = true;
        videoMask.SetActive(false);
    }

    private void DisableVideoBtn()
    {
        videoBtn.interactable = false;
        videoMask.SetActive(true);
    }

    private void SetBtnsState()
    {
        if (GoogleMobileAdsHelper.instance.IsVideoReady())
        {
            EnableVideoBtn();
        }
        else
        {
            DisableVideoBtn();
        }

        vipCornerMark.gameObject.SetActive(false);

        // The comparison is >=, so a balance exactly equal to the price enables the button.
        if (Player.Instance().Diamond >= DiamondConfig.robot)
        {
            diamondMask.SetActive(false);
            diamondBtn.interactable = true;
        }
        else
        {
            diamondMask.SetActive(true);
            diamondBtn.interactable = false;
        }
    }
}
