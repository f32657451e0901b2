/*
 * Shows a reward popup for one AwardPanelType and lets the player claim the reward normally, by
 * spending diamonds, or by watching a rewarded video. OnShow caches the money from AwardLogic,
 * fills the labels in Refresh, sets button and VIP states, and subscribes to the ad helper's
 * loaded/closed events and to the "getAward" event. Each button hands the cached amount and an
 * AwardType to AwardLogic.GetAward. The panel closes only inside AwardCallback, which plays the
 * money-flight effect and then runs OnClose to drop every subscription made in OnShow.
 */
using System;
using System.Collections;
using UnityEngine.Events;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class AwardPanel : BaseUI
{
    //通用奖励
    public Image titleImage;
    public Text titleText;
    public Image midImage;
    public Image moneyImage;
    public Text moneyText;

    //奖励钻石
    public Button diamondBtn;
    public Text diamondText;
    public Text diamondMoneyText;
    public Text diamondFlagText;
    public GameObject diamondMask;

    public Button videoBtn;
    public Text videoMoneyText;
    public Text videoFlagText;
    public GameObject videoMask;

    public Button closeBtn;
    public Image vipCornerMark;
    public Image BtnVIPCornerMark;
    public Image diamondIcon;

    public float offSet = 0f;

    /// <summary>
    /// Set once per show and passed unchanged to every GetAward call, so the claimed base amount
    /// stays fixed while the panel is open.
    /// </summary>
    private double _money;
    private float _videoMultiple;
    private float _diamondMultiple;
    
    private AwardPanelType panelType;

    protected override void OnAwake()
    {
        diamondBtn.onClick.AddListener(OnDiamond);
        videoBtn.onClick.AddListener(OnVideo);
        closeBtn.onClick.AddListener(OnOK);

    }

    protected override void OnShow(object[] param)
    {
        base.OnShow(param);
        // param[0] must be an AwardPanelType. It chooses both the awardDic entry and the base
        // money.
        panelType = (AwardPanelType)param[0];
        _money = AwardLogic.GetAwardMoney(panelType);
        Refresh(panelType);

        // Keeps the video button in step with ad availability while the panel is open. OnClose
        // removes both handlers.
        GoogleMobileAdsHelper.instance.AddRewardVideoLoadedEvent(OnVideoLoadedEvent);
        GoogleMobileAdsHelper.instance.AddRewardVideoClosedEvent(OnVideoCloseEvent);

        // The claim only finishes when this event arrives. Without the registration the panel
        // would never close.
        EventManager.Instance().Register("getAward", AwardCallback);
        SetBtnsState();
        SetVipState();

    }


    private void OnDiamond()
    {
        AwardLogic.GetAward(_money, panelType, AwardType.Diamond);
    }

    private void OnOK()
    {
        AwardLogic.GetAward(_money, panelType, AwardType.Normal);
    }

    private void OnVideo()
    {
        // On reward, a coroutine waits 0.1 s and then calls GetAward with AwardType.Video.
        GoogleMobileAdsHelper.instance.ShowRewardBasedVideo(()=> StartCoroutine(OnReward()));
    }

    private void OnClose()
    {
        GoogleMobileAdsHelper.instance.RemoveRewardVideoLoadedEvent(OnVideoLoadedEvent);
        GoogleMobileAdsHelper.instance.RemoveRewardVideoClosedEvent(OnVideoCloseEvent);
        
        EventManager.Instance().Unregister("getAward", AwardCallback);

        UIManager.Instance().Close(gameObject.name);
    }

    private void SetBtnsState()
    {
        // Reports the panel show through FacebookAppEvent. When no video is ready, it also passes
        // the current network availability.
        if (GoogleMobileAdsHelper.instance.IsVideoReady())
        {
            EnableVideoBtn();
            FacebookAppEvent.AwardPanelShow(panelType, true, true);
        }
        else
        {
            DisableVideoBtn();
            FacebookAppEvent.AwardPanelShow(panelType, false, NetUtil.IsNetworkAvailable());
        }

        // The diamond option is enabled only when the player holds at least the configured diamond
        // cost. Equal counts qualify.
        if (Player.Instance().Diamond >= AwardLogic.awardDic[panelType].diamond)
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

    private void SetVipState()
    {
        BtnVIPCornerMark.gameObject.SetActive(false);
        // The VIP offset depends on moneyText, so this must run after Refresh. OnShow keeps that
        // order.
        if (Player.Instance().VIP == true && panelType == AwardPanelType.Offline)
        {
            vipCornerMark.gameObject.SetActive(true);
            SetMoneyOffset(23);
        }
        else
        {
            vipCornerMark.gameObject.SetActive(false);
            SetMoneyOffset(0);
        }
    }

    private void SetMoneyOffset(int _offset)
    {
        // Places the coin icon 13 units left per character, counting from the text length minus
        // the offset. For example, a 30-character VIP label gives 30 - 23 = 7 and x = -91, while a
        // 5-character plain label gives x = -65.
        int index = moneyText.text.Length - _offset;
        moneyImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(-13 * index, -80);
    }

    private void AwardCallback(object[] objs)
    {
        // Saves the LevelupDepartment guide step on every claim, whatever the award type.
        GuideLogic.SaveGuideData(GuideIndex.LevelupDepartment);

        AwardType type = (AwardType)objs[0];

        // The flight ends at the money icon of the UIMain panel, so that panel must be loaded.
        Vector3 destPos = UIManager.Instance().GetPanel("UIMain").GetComponent<UIMain>().moneyIcon.position;
        Vector3 startPos = moneyText.transform.position;

        // Chooses where the money flight starts: the money label for Normal, or the pressed button
        // for Video and Diamond.
        switch (type)
        {
            case AwardType.Normal:
                startPos = moneyText.transform.position;
                // Only the normal claim also requests an interstitial through AdsLogic.
                AdsLogic.ShowInterstitial("Investor", panelType, null);
                break;
            case AwardType.Video:
                startPos = videoBtn.transform.position;
                break;
            case AwardType.Diamond:
                startPos = diamondBtn.transform.position;
                break;
        }

        DebugUtil.Log(" award call back");
        UIManager.Instance().Open("EffectPanel", "MoneyFly", startPos, destPos);

        // Unsubscribes and closes after the effect is queued, so a second "getAward" event cannot
        // reach this panel.
        OnClose();
    }

    private void OnVideoCloseEvent(object sender, EventArgs args)
    {
        DisableVideoBtn();
    }

    private IEnumerator OnReward()
    {
        yield return new WaitForSeconds(0.1f);
        GetAward();
    }

    private void GetAward()
    {
        AwardLogic.GetAward(_money, panelType, AwardType.Video);
    }

    private void OnVideoLoadedEvent(object sender, EventArgs args)
    {
        EnableVideoBtn();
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

    private void Refresh(AwardPanelType panelType)
    {
        AwardStructure structure = AwardLogic.awardDic[panelType];

        if (panelType == AwardPanelType.Offline)
        {
            titleImage.sprite = LocalizationManager.Instance().GetSprite("233");
            titleText.text = LocalizationManager.Instance().GetText("14"); //离线奖励
        }
        else
        {
            titleImage.sprite = LocalizationManager.Instance().GetSprite("229");
            titleText.text = LocalizationManager.Instance().GetText("15"); //在线奖励
        }

        titleImage.SetNativeSize();

        midImage.sprite = Resources.Load<Sprite>(structure.midImage);
        midImage.SetNativeSize();

        // Multipliers are shown as "X" plus the value, for example "X3".
        videoFlagText.text = "X" + structure.videoMultiple;
        diamondFlagText.text = "X" + structure.diamondMultiple;

        double money = AwardLogic.GetAwardMoney(panelType);

        // A VIP player on the offline panel sees a 20% bonus. With money 1000 and videoMultiple 3,
        // the label reads 1000 plus a highlighted 200, and the video amount is 1000 × 1.2 × 3 =
        // 3600.
        if (Player.Instance().VIP == true && panelType == AwardPanelType.Offline)
        {
            moneyText.text = StringUtil.MoneyFormat(money,true) + "+" + "<color=#FDBA02>" + StringUtil.MoneyFormat(money * 0.2f,true) + "</color>";
           
            videoMoneyText.text = StringUtil.MoneyFormat(money * 1.2f * structure.videoMultiple,true);
            diamondMoneyText.text = StringUtil.MoneyFormat(money * 1.2f * structure.diamondMultiple,true);
        }
        else
        {
            moneyText.text = StringUtil.MoneyFormat(money,true);
            videoMoneyText.text = StringUtil.MoneyFormat(money * structure.videoMultiple,true);
            diamondMoneyText.text = StringUtil.MoneyFormat(money * structure.diamondMultiple,true);
        }
        
        diamondText.text = structure.diamond.ToString();
     
    }
}
