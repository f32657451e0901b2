/*
 * Drives the main game screen: scenery animations, money and resource readouts, the warehouse
 * (transfer) area, the bottom navigation toggles and the side buttons for VIP, turntable and
 * earning efficiency. OnShow registers listeners with the city, player, warehouse and event
 * managers, starts the cloud and wheel tweens, fills every widget in InitUI and starts the battle
 * data. After that, most widgets update only when those managers raise events. Toggles open panels
 * through UIManager; locked ones play a bubble sequence instead. OnHide and Clear undo the
 * listeners, tweens and coroutines, and Refresh rebuilds the screen by running InitUI and adding
 * the listeners again.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing.MiniJSON;
using UnityEngine.UI;

public class UIMain : BaseUI
{
    #region over ground
    [Header("Onground")]
    public Transform cloud;
    public Transform wall;

    public Transform diamondBack;

    public RectTransform moneyBack;

    /// <summary>
    /// Wheel transforms that StartWheel spins; OnHide stops them with DOKill on each transform.
    /// </summary>
    public List<Transform> wheelList = new List<Transform>();
    /// <summary>
    /// Tweens created by StartWheel, one per wheel; the list is cleared on hide so a later show
    /// does not stack old entries.
    /// </summary>
    public List<Tweener> wheelTweenerList = new List<Tweener>();

    #endregion

    #region transfer

    [Header("Transfer")]
    public Text transferMoneyText;
    public Text transferCapacityText;
    public Button transferUpgradeBtn;
    public RectTransform transferUpgradeText;
    public Transform transferUpgradeIcon;
    public GameObject transferCountDownUI;
    public Text transferSpeedUpText;
    public Transform transferSpeedUpArrow;
    public Text transferSpeedUpTimeText;
    public GameObject transferDragArrow;

    //transfer arrow coroutine
    private Coroutine transferArrowCoroutine;

    //transfer robot countdown coroutin
    private Coroutine robotCoroutine;

    //transfer arrow is play
    private bool isTransferDragArrowShow;

    #endregion

    #region UI
    [Header("UI")]
    public Text levelText;
    public Image experienceImage;
    public Button levelupBtn;
    public Image levelupText;
    public Button historyBtn;
    public GameObject experienceMark;
    public Transform moneyIcon;
    public Text moneyText;
    public Button moneyPlusBtn;
    public Transform diamondIcon;
    public Text diamondText;
    public Button diamondPlusBtn;
    public Button vipBtn;
    public Image vipRewardTips;
    public Text moneyRateText;
    public Button TurntableBtn;
    public Image TurntableTips;
    public Image VipTag;
    public Button EarningEfficiencyBtn;
    public Text EarningEfficiencyCountDownText;

    private Tweener markTweener;
    private Tweener levelupTextTweener;
    #endregion

    #region toggle

    [Header("Toggle")]
    public Toggle mapToggle;
    public Toggle managerToggle;
    public GameObject managerMark;
    public Toggle shopToggle;
    public Toggle prestigeToggle;
    public GameObject prestigeMark;
    public Toggle settingToggle;
    public GameObject mapMark;

    /// <summary>
    /// Shop tab passed to ShopPanel when the shop toggle turns on; SetToggleState sets it before
    /// switching the toggle.
    /// </summary>
    private ShopTag m_ShopState = ShopTag.Booster;
    /// <summary>
    /// Locked-toggle bubble sequences built in InitUI and replayed with Restart when a locked
    /// toggle is pressed.
    /// </summary>
    private Sequence mapBubbleSeq;
    private Sequence managerBubbleSeq;
    private Sequence prestigeBubbleSeq;
    #endregion

    #region avatar

    [Header("Avatar")]
    [SerializeField] Image grassImage = null;
    [SerializeField] Image wallImage = null;
    [SerializeField] Image underGroundImage = null;
    [SerializeField] Image Building = null;
    #endregion

    /// <summary>
    /// Static handle to the first UIMain that wakes; OnAwake leaves it unchanged if another
    /// instance already set it.
    /// </summary>
    public static UIMain instance;

    public FactorySriaAdapter factorySria;

    protected override void OnAwake()
    {
        base.OnAwake();
        // Only an empty slot is filled, so a second UIMain never replaces the first.
        if (instance == null)
        {
            instance = this;
        }
    }

    protected override void OnInit()
    {
        base.OnInit();
        // Button and toggle listeners are added once here, unlike the manager listeners, which are
        // added on every show and removed on hide.
        AddBtnEvents();
    }

    protected override void OnShow(params object[] param)
    {
        base.OnShow(param);

        // Listeners go in before InitUI so no change raised while the widgets fill is lost.
        AddEventListeners();
        StartCloud();
        StartWheel();
        InitUI();
        StartRunning();//for battle

        //show offline panel
        Invoke("ShowOfflineAward", 0.5f);
    }

    /// <summary>
    /// Fills every widget from current data. OnShow and Refresh both run it, so each step has to
    /// cope with being run again.
    /// </summary>
    void InitUI()
    {
        transferCountDownUI.SetActive(false);
        transferDragArrow.SetActive(false);
        SetMoneyText();
        SetLevelText();
        SetExperiencePercent();
        SetMoneyRateText();
        SetVipBtnState();
        SetVipTagState();
        SetVipTipsState();
        SetTurntableTipsState();
        SetTurntableBtnState();
        SetEarningEfficiencyBtnState();
        // Sequences left from an earlier InitUI (a Refresh) are killed before they are replaced.
        mapBubbleSeq.Kill();
        managerBubbleSeq.Kill();
        prestigeBubbleSeq.Kill();
        mapBubbleSeq = InitBottomBubbleSequence(mapToggle);
        managerBubbleSeq = InitBottomBubbleSequence(managerToggle);
        prestigeBubbleSeq = InitBottomBubbleSequence(prestigeToggle);
        SetLevelUpBtnState();
        SetDiamondText();
        SetTransferMoneyText();
        SetTransferCapacityText();
        SetTransferUpgradeBtnState();

        LocalizationUIChange();

        CityManager.Instance().ChangeCitySceneSprite();

        // SetPrestigeToggleState lights prestigeMark when the toggle is available, and
        // SetPrestigeMarkState then decides its final state, so these two calls must stay in this
        // order.
        SetMapToggleState();
        SetManagerToggleState();
        SetManagerMarkState();
        SetPrestigeToggleState();
        SetPrestigeMarkState();
        SetMapMarkState();
    }

    protected override void OnHide()
    {
        RemoveEventListeners();

        // DOKill on the cloud stops the endless move started by StartCloud.
        cloud.transform.DOKill(false);
        for (int i = 0; i < wheelList.Count; i++)
        {
            wheelList[i].transform.DOKill();
        }
        wheelTweenerList.Clear();

        managerBubbleSeq.Kill();
        prestigeBubbleSeq.Kill();
        mapBubbleSeq.Kill();

        // Clear also calls RemoveEventListeners, so the removal happens twice on hide.
        Clear();

        base.OnHide();
    }

    #region init

    /// <summary>
    /// Builds a paused endless pulse of the experience mark between its scale and 1.1, once every
    /// half second each way; it stays idle until Play is called.
    /// </summary>
    Tweener InitMarkTweener()
    {
        Tweener tweener = experienceMark.transform.DOScale(1.1f, 0.5f).SetLoops(-1, LoopType.Yoyo);
        tweener.Pause();
        return tweener;
    }

    /// <summary>
    /// Builds a paused endless fade of the level-up text toward full opacity and back, one second
    /// each way.
    /// </summary>
    Tweener InitLevelUpTextTweener()
    {
        Tweener tweener = levelupText.DOFade(1.0f, 1.0f).SetLoops(-1, LoopType.Yoyo);
        tweener.Pause();
        return tweener;
    }

    /// <summary>
    /// Builds the hint bubble for a locked toggle. It shows the child "Bubble" at half scale and
    /// grows it to full size in 0.2 s, holds for 2 s, then shrinks it to 0.1 over 0.2 s and hides
    /// it. The toggle must have a child named "Bubble".
    /// </summary>
    Sequence InitBottomBubbleSequence(Toggle toggle)
    {
        Transform bubble = toggle.transform.Find("Bubble");
        Sequence seq = DOTween.Sequence();
        seq.AppendCallback(() =>
        {
            bubble.gameObject.SetActive(true);
            bubble.localScale = Vector3.one * 0.5f;
            bubble.DOScale(Vector3.one,0.2f);
        });
        seq.AppendInterval(2.0f);
        seq.AppendCallback(() =>
        {
            bubble.DOScale(Vector3.one * 0.1f, 0.2f).OnComplete(() =>
            {
                bubble.gameObject.SetActive(false);
            });;
        });
        // Auto-kill is off so the finished sequence stays alive and Restart can replay it each
        // time a locked toggle is pressed; it is paused until then.
        seq.SetAutoKill(false);
        seq.Pause();
        return seq;

    }

    #endregion

    #region flow

    void StartRunning()
    {
        DebugUtil.Log("uimain start running");
        BattleData.Instance().Start();
    }


    #endregion

    #region offline award

    /// <summary>
    /// Opens the offline award panel only when the active city has a reward ready and the guide has
    /// reached step 6. Pressing the transfer upgrade button saves that step.
    /// </summary>
    void ShowOfflineAward()
    {
        CityData city = CityManager.Instance().GetActiveCity();
        if (city.IsOfflineAwardReady() && GameSave.Instance().saveData.GuideId >= 6)
            UIManager.Instance().Open("AwardPanel", AwardPanelType.Offline);
    }

    #endregion

    #region event

    /// <summary>
    /// Every button and toggle routes to a shared handler that switches on the game object's name,
    /// so scene object names must match the case labels.
    /// </summary>
    void AddBtnEvents()
    {
        levelupBtn.onClick.AddListener(() => { OnClick(levelupBtn); });
        historyBtn.onClick.AddListener(() => { OnClick(historyBtn); });
        moneyPlusBtn.onClick.AddListener(() => { OnClick(moneyPlusBtn); });
        diamondPlusBtn.onClick.AddListener(() => { OnClick(diamondPlusBtn); });
        transferUpgradeBtn.onClick.AddListener(() => { OnClick(transferUpgradeBtn); });
        vipBtn.onClick.AddListener(() => { OnClick(vipBtn); });
        TurntableBtn.onClick.AddListener(() => { OnClick(TurntableBtn); });
        EarningEfficiencyBtn.onClick.AddListener(() => { OnClick(EarningEfficiencyBtn); });

        mapToggle.onValueChanged.AddListener((bool value) => { OnToggleClick(mapToggle, value); });
        managerToggle.onValueChanged.AddListener((bool value) => { OnToggleClick(managerToggle, value); });
        shopToggle.onValueChanged.AddListener((bool value) => { OnToggleClick(shopToggle, value); });
        prestigeToggle.onValueChanged.AddListener((bool value) => { OnToggleClick(prestigeToggle, value); });
        settingToggle.onValueChanged.AddListener((bool value) => { OnToggleClick(settingToggle, value); });
    }

    /// <summary>
    /// Every subscription here must have a matching removal in RemoveEventListeners, or a hidden
    /// screen would still receive updates.
    /// </summary>
    void AddEventListeners()
    {
        CityManager.Instance().AddMoneyEvent(SetMoneyText);
        // Money changes refresh the manager mark, prestige mark and upgrade button as well as the
        // money text, since each depends on affordability.
        CityManager.Instance().AddMoneyEvent(SetManagerMarkState);
        CityManager.Instance().AddMoneyEvent(SetPrestigeMarkState);
        CityManager.Instance().AddMoneyEvent(SetTransferUpgradeBtnState);
        CityManager.Instance().AddExperienceEvent(SetExperiencePercent);
        CityManager.Instance().AddLevelEvent(SetLevelText);
        CityManager.Instance().ChangeResetScene += ChangeResetCitySprite;
        CityManager.Instance().ChangeCityScene += ChangeCityScene;
        LocalizationManager.Instance().ChangeLanguageEvent += LocalizationUIChange;

        Player.Instance().DiamondEvent += SetDiamondText;
        Player.Instance().MoneyRateEvent += SetMoneyRateText;
        Player.Instance().PlayerEvent += SetEarningEfficiencyCountDownText;

        WareHouseManager.Instance().AddCapacityEvent(SetTransferCapacityText);
        WareHouseManager.Instance().AddMoneyEvent(SetTransferMoneyText);

        // Named events carry an object[] payload; "robotCountdown" expects the speed-up type at
        // index 0 and the remaining seconds at index 1.
        EventManager.Instance().Register("robotCountdown", ShowRobotCountdown);
        EventManager.Instance().Register("guideVIPAndDailyTurnTable",ShowVIPAndDailyTurnTableBtns);
        EventManager.Instance().Register("guideTransferUpgrade", ShowTransferUpgradeBtn);
        EventManager.Instance().Register("guideWorker", ShowWorkerBtn);
        EventManager.Instance().Register("guidePrestige", ShowPrestigeBtn);
    }

    void RemoveEventListeners()
    {
        CityManager.Instance().RemoveMoneyEvent(SetMoneyText);
        CityManager.Instance().RemoveMoneyEvent(SetManagerMarkState);
        CityManager.Instance().RemoveMoneyEvent(SetPrestigeMarkState);
        CityManager.Instance().RemoveMoneyEvent(SetTransferUpgradeBtnState);
        CityManager.Instance().RemoveExperienceEvent(SetExperiencePercent);
        CityManager.Instance().RemoveLevelEvent(SetLevelText);
        CityManager.Instance().ChangeResetScene -= ChangeResetCitySprite;
        CityManager.Instance().ChangeCityScene -= ChangeCityScene;
        LocalizationManager.Instance().ChangeLanguageEvent -= LocalizationUIChange;

        Player.Instance().DiamondEvent -= SetDiamondText;
        Player.Instance().MoneyRateEvent -= SetMoneyRateText;
        Player.Instance().PlayerEvent -= SetEarningEfficiencyCountDownText;

        WareHouseManager.Instance().RemoveCapacityEvent(SetTransferCapacityText);
        WareHouseManager.Instance().RemoveMoneyEvent(SetTransferMoneyText);

        EventManager.Instance().Unregister("robotCountdown", ShowRobotCountdown);
        EventManager.Instance().Unregister("guideVIPAndDailyTurnTable", ShowVIPAndDailyTurnTableBtns);
        EventManager.Instance().Unregister("guideTransferUpgrade", ShowTransferUpgradeBtn);
        EventManager.Instance().Unregister("guideWorker", ShowWorkerBtn);
        EventManager.Instance().Unregister("guidePrestige", ShowPrestigeBtn);
    }

    /// <summary>
    /// Plays the click sound, then acts on the pressed button's name; a name with no case only
    /// plays the sound.
    /// </summary>
    void OnClick(Button button)
    {
        SoundManager.instance.PlaySound("Click");
        DebugUtil.Log("onclick" + button.name);

        switch (button.name)
        {
            case "LevelUpBtn":
                GuideLogic.HideGuidePanel();
                break;
            case "HistoryBtn":
                UIManager.Instance().Open("InfoPanel", null);
                break;
            // Hides the guide, opens the upgrade panel, saves guide step 6 and starts the investor
            // and robot data; step 6 also unlocks the offline award check.
            case "TransferUpgradeBtn":
                GuideLogic.HideGuidePanel();
                UIManager.Instance().Open("StrengthenPanel", null);
                GuideLogic.SaveGuideData(6);
                //start investor
                InvestorData.Instance().Start();
                RobotData.Instance().Start();
                break;
            // The plus buttons open the shop through its toggle, choosing the Booster or Crystal
            // tab.
            case "MoneyPlusBtn":
                SetToggleState("ShopPanel", true, ShopTag.Booster);
                break;
            case "DiamondPlusBtn":
                SetToggleState("ShopPanel", true, ShopTag.Crystal);
                break;
            case "VIP":
                vipRewardTips.gameObject.SetActive(false);
                // Without a network the loading panel opens instead of the VIP panel.
                if (NetUtil.IsNetworkAvailable())
                {
                    UIManager.Instance().Open("VipPanel", null);
                }else
                {
                    UIManager.Instance().Open("LoadingPanel", null);
                }
                break;
            case "Turntable":
                UIManager.Instance().Open("TurnPanel", null);
                break;

            case "EarningEfficiency":
                UIManager.Instance().Open("EarningEfficiencyPanel", null);
                break;
        }

    }

    /// <summary>
    /// Ignores toggles turning off, which includes the isOn = false set below for locked toggles,
    /// so resetting a toggle never re-enters this method.
    /// </summary>
    void OnToggleClick(Toggle toggle, bool value)
    {
        if (!value) return;

        SoundManager.instance.PlaySound("Click");
        switch (toggle.name)
        {
            case "MapToggle":
                if (IsMapToggleAvailable())
                {
                    UIManager.Instance().Open("MapPanel", null);
                }
                else
                {
                    // A locked toggle is switched back off right away and its bubble replays to
                    // show it is unavailable.
                    toggle.isOn = false;
                    mapBubbleSeq.Restart();
                }
                break;
            case "ManagerToggle":
                if (IsManagerToggleAvailable())
                {
                    UIManager.Instance().Open("WorkerPanel", null);
                }
                else
                {
                    toggle.isOn = false;
                    managerBubbleSeq.Restart();
                }
                break;
            case "ShopToggle":
                UIManager.Instance().Open("ShopPanel", m_ShopState);
                break;
            case "PrestigeToggle":
                if (IsPrestigeToggleAvailable())
                {
                    UIManager.Instance().Open("PrestigePanel", null);
                }
                else
                {
                    toggle.isOn = false;
                    prestigeBubbleSeq.Restart();
                }
                break;
            case "SettingToggle":
                UIManager.Instance().Open("SettingPanel", null);
                break;
        }
    }

    /// <summary>
    /// Stores the shop tab first, then maps a panel name to its toggle. With isOn true, turning the
    /// toggle on raises OnToggleClick, which opens the panel; ShopPanel then reads the tab just
    /// stored. With isOn false it only marks the toggle as selected.
    /// </summary>
    public void SetToggleState(string panelName, bool isOn = false, ShopTag _state = ShopTag.Booster)
    {
        m_ShopState = _state;
        Toggle toggle;
        switch (panelName)
        {
            case "SettingPanel":
                toggle = settingToggle;
                break;
            case "WorkerPanel":
                toggle = managerToggle;
                break;
            case "PrestigePanel":
                toggle = prestigeToggle;
                break;
            case "ShopPanel":
                toggle = shopToggle;
                break;
            case "MapPanel":
                toggle = mapToggle;
                break;
            default:
                toggle = null;
                break;
        }
        if (isOn)
        {
            toggle.isOn = true;
        }
        else
        {
            if (toggle != null)
            {
                // Raises the icon 15 units in world space and tints the label green;
                // OnTogglePanelClose reverses both, so the two calls must stay paired or the icon
                // drifts.
                toggle.transform.Find("Icon").Translate(new Vector3(0, 15.0f, 0), Space.World);
                toggle.transform.Find("Label").GetComponent<Image>().color = Color.green;
            }
        }
    }

    /// <summary>
    /// Unlocked once there is more than one city or the active city reaches level 5. Example: one
    /// city at level 4 gives false; the same city at level 5, or any city count of 2, gives true.
    /// </summary>
    bool IsManagerToggleAvailable()
    {
        int cityCount = CityManager.Instance().GetCities().Count;
        int level = CityManager.Instance().GetActiveCity().data.level;
        if (cityCount <= 1 && level < 5) return false;
        return true;
    }

    /// <summary>
    /// Same rule as the manager toggle with a level threshold of 13.
    /// </summary>
    bool IsPrestigeToggleAvailable()
    {
        int cityCount = CityManager.Instance().GetCities().Count;
        int level = CityManager.Instance().GetActiveCity().data.level;
        if (cityCount <= 1 && level < 13) return false;
        return true;
    }

    /// <summary>
    /// Unlocked once there is more than one city or the active city has been reset at least once.
    /// </summary>
    bool IsMapToggleAvailable()
    {
        int cityCount = CityManager.Instance().GetCities().Count;
        int resetQuantity = CityManager.Instance().GetActiveCity().data.resetQuantity;
        if (cityCount <= 1 && resetQuantity < 1) return false;
        return true;
    }

    

    /// <summary>
    /// Called when a panel closes. It turns its toggle off and moves the icon back down 15 units
    /// with a white label, undoing SetToggleState. Unknown panel names do nothing.
    /// </summary>
    public void OnTogglePanelClose(string panelName)
    {
        Toggle toggle;
        switch (panelName)
        {
            case "SettingPanel":
                toggle = settingToggle;
                break;
            case "WorkerPanel":
                toggle = managerToggle;
                break;
            case "PrestigePanel":
                toggle = prestigeToggle;
                break;
            case "ShopPanel":
                toggle = shopToggle;
                break;
            case "MapPanel":
                toggle = mapToggle;
                break;
            default:
                toggle = null;
                break;
        }

        if (toggle != null)
        {
            toggle.isOn = false;
            toggle.transform.Find("Icon").Translate(new Vector3(0, -15.0f, 0), Space.World);
            toggle.transform.Find("Label").GetComponent<Image>().color = Color.white;
        }

    }

    void SetMoneyText()
    {
        moneyText.text = StringUtil.MoneyFormat(CityManager.Instance().GetActiveCity().data.money, true);
    }

    void SetDiamondText()
    {
        diamondText.text = Player.Instance().Diamond.ToString();
    }

    void SetLevelText()
    {
        levelText.text = CityManager.Instance().GetActiveCity().data.level.ToString();
    }
    void SetExperiencePercent()
    {
        float percent = CityManager.Instance().GetActiveCity().GetExpPercent();
        // Animates the fill toward the new percentage over 0.1 s instead of jumping.
        experienceImage.DOFillAmount(percent, 0.1f);
    }

    /// <summary>
    /// Hides the level-up text and experience mark; nothing shown here turns them back on.
    /// </summary>
    void SetLevelUpBtnState()
    {
        levelupText.gameObject.SetActive(false);
        experienceMark.gameObject.SetActive(false);
    }

    public void SetTransferMoneyText()
    {
        transferMoneyText.text = StringUtil.MoneyFormat(WareHouseManager.Instance().GetActiveWareHouse().GetMoney(), true);
    }

    /// <summary>
    /// Shows the warehouse goods count, in yellow (255, 222, 0) when the warehouse is full and
    /// white otherwise.
    /// </summary>
    public void SetTransferCapacityText()
    {
        WareHouseData whd = WareHouseManager.Instance().GetActiveWareHouse();
        transferCapacityText.text = whd.GetGoodsCount().ToString();
        if (whd.IsFull())
            transferCapacityText.color = new Color(1, 222.0f / 255.0f, 0);
        else
            transferCapacityText.color = Color.white;
    }

    /// <summary>
    /// Hidden while there is one city below level 3, and hidden when the warehouse is at max level.
    /// Otherwise it is shown, enabled if the upgrade is affordable. It is tied to money changes so
    /// the enabled state follows the balance.
    /// </summary>
    public void SetTransferUpgradeBtnState()
    {
        int cityCount = CityManager.Instance().GetCities().Count;
        int level = CityManager.Instance().GetActiveCity().data.level;
        if (cityCount <= 1 && level < 3)
        {
            transferUpgradeBtn.gameObject.SetActive(false);
            return;
        }

        WareHouseData whd = WareHouseManager.Instance().GetActiveWareHouse();
        if (whd.IsLevelMax())
        {
            transferUpgradeBtn.gameObject.SetActive(false);
        }
        else
        {
            transferUpgradeBtn.gameObject.SetActive(true);
            if (whd.CanUpgrade())
            {
                transferUpgradeBtn.GetComponent<UpgradeBtn>().SetEnabled();
            }
            else
            {
                transferUpgradeBtn.GetComponent<UpgradeBtn>().SetDisabled();
            }
        }

    }
    #endregion

    #region change to reset city

    /// <summary>
    /// Swaps the history button sprite depending on whether the active city has been reset.
    /// </summary>
    void ChangeResetCitySprite()
    {
        if (CityManager.Instance().GetActiveCity().data.resetQuantity > 0)
        {
            historyBtn.GetComponent<Image>().sprite = ResManager.uiRes["ChangeFactoryUI_3"];
        }
        else
        {
            historyBtn.GetComponent<Image>().sprite = ResManager.uiRes["ChangeFactoryUI_7"];
        }
    }

    #endregion

    #region change ui scene
    /// <summary>
    /// Loads the alternate scene sprites. The wall is resized to its sprite and its y is set to
    /// half its height above -218. Example: a wall 100 high gets y = -168, which with a centred
    /// pivot puts its bottom edge at -218.
    /// </summary>
    void ChangeCityScene()
    {
        wallImage.sprite = ResManager.sceneRes["Scene_Change_0"];
        wallImage.SetNativeSize();
        var height = wallImage.rectTransform.rect.height / 2f;
        wallImage.transform.localPosition = new Vector3(wallImage.transform.localPosition.x, -(218f) + height);
        grassImage.sprite = ResManager.sceneRes["Scene_Change_1"];
        underGroundImage.sprite = ResManager.sceneRes["Scene_Change_2"];
        Building.sprite = ResManager.sceneRes["Scene_Change_3"];
    }
    #endregion

    #region change ui system

    /// <summary>
    /// Clears the icon material once the map is unlocked; the hint bubble is always hidden here,
    /// because InitUI builds fresh bubble sequences.
    /// </summary>
    public void SetMapToggleState()
    {
        if (IsMapToggleAvailable())
        {
            mapToggle.transform.Find("Icon").GetComponent<Image>().material = null;
        }
        mapToggle.transform.Find("Bubble").gameObject.SetActive(false);
    }

    /// <summary>
    /// When available, clears the icon material and sets the mark from worker affordability; when
    /// locked, the mark is hidden.
    /// </summary>
    public void SetManagerToggleState()
    {
        if (IsManagerToggleAvailable())
        {
            managerToggle.transform.Find("Icon").GetComponent<Image>().material = null;
            SetManagerMarkState();
        }
        else
        {
            managerMark.SetActive(false);
        }
        managerToggle.transform.Find("Bubble").gameObject.SetActive(false);
    }

    /// <summary>
    /// Does nothing while the manager toggle is locked; otherwise the mark shows whether a worker
    /// upgrade is affordable.
    /// </summary>
    void SetManagerMarkState()
    {
        if (!IsManagerToggleAvailable()) return;

        managerMark.SetActive(CityManager.Instance().GetActiveCity().CanUpgradeWorker());
    }

    void SetPrestigeToggleState()
    {
        if (IsPrestigeToggleAvailable())
        {
            prestigeToggle.transform.Find("Icon").GetComponent<Image>().material = null;

            prestigeMark.SetActive(true);
        }
        else
        {
            prestigeMark.SetActive(false);
        }
        prestigeToggle.transform.Find("Bubble").gameObject.SetActive(false);
    }
    bool isPrestigeMarkClosed=false;
    /// <summary>
    /// Lights the mark once the medals pending from the current run are at least the medals already
    /// held. The check CurrentGetMedal + Medal &gt;= Medal * 2 reduces to that. Example: holding 40
    /// and pending 40 gives 80 &gt;= 80, true; pending 39 gives false. It also requires
    /// BattleData.IsReset.
    /// </summary>
    public void SetPrestigeMarkState()
    {
        if (!IsPrestigeToggleAvailable()) return;
        if (isPrestigeMarkClosed)
        {
            prestigeMark.SetActive(false);
            return;
        }
        if (BattleData.Instance().CurrentGetMedal() + Player.Instance().Medal >= Player.Instance().Medal * 2 && BattleData.Instance().IsReset())
        {
            prestigeMark.SetActive(true);
            // After the mark is lit it is latched. The method unsubscribes from money changes and
            // sets isPrestigeMarkClosed, so from then on every call goes down the early branch that
            // hides the mark.
            CityManager.Instance().RemoveMoneyEvent(SetPrestigeMarkState);
            isPrestigeMarkClosed = true;
        }
        else
        {
            prestigeMark.SetActive(false);
        }
    }

    /// <summary>
    /// Keyed to the prestige unlock rule; once that is met, the mark follows whether a new city can
    /// be unlocked.
    /// </summary>
    public void SetMapMarkState()
    {
        if (!IsPrestigeToggleAvailable())
        {
            mapMark.gameObject.SetActive(false);
            return;
        }
        if (CityManager.Instance().IsUnlockNewCity())
        {
            mapMark.gameObject.SetActive(true);
        }
        else
        {
            mapMark.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hidden while there is one city below level 6; when shown, the reward tip is recalculated
    /// too.
    /// </summary>
    void SetVipBtnState()
    {
        if (CityManager.Instance().GetActiveCity().data.level < 6 && CityManager.Instance().GetCities().Count <= 1)
        {
            vipBtn.gameObject.SetActive(false);
        }
        else
        {
            vipBtn.gameObject.SetActive(true);

            SetVipTipsState();
        }
    }

    void SetVipTagState()
    {
        if (Player.Instance().VIP)
        {
            VipTag.gameObject.SetActive(true);
        }
        else
        {
            VipTag.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the tip first, then shows it only for a VIP player with at least one free diamond
    /// purchase.
    /// </summary>
    void SetVipTipsState()
    {
        vipRewardTips.gameObject.SetActive(false);
        if (Player.Instance().VIP && Player.Instance().VipDiamondTimesBuyFree >= 1)
        {
            vipRewardTips.gameObject.SetActive(true);
        }
    }

    void SetTurntableTipsState()
    {
        // The tip shows only when the ad-spin count is exactly 3.
        if (Player.Instance().TurnTableTimesByAds == 3)
        {
            TurntableTips.gameObject.SetActive(true);
        }
        else
        {
            TurntableTips.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Uses the level-6 rule of the VIP button and also hides the button when no ad spins remain.
    /// </summary>
    public void SetTurntableBtnState()
    {
        if ((CityManager.Instance().GetActiveCity().data.level < 6 && CityManager.Instance().GetCities().Count <= 1) || Player.Instance().TurnTableTimesByAds == 0)
        {
            TurntableBtn.gameObject.SetActive(false);
        }
        else
        {
            TurntableBtn.gameObject.SetActive(true);
            SetTurntableTipsState();
        }
    }

    void SetMoneyRateText()
    {
        // Shows the multiplier with an X suffix, e.g. a rate of 2 shows "2X".
        moneyRateText.text = Player.Instance().MoneyRate + "X";

    }




    /// <summary>
    /// Hides the diamond panel and moves the money panel, VIP button and turntable button to fixed
    /// anchored positions.
    /// </summary>
    void SetSystemUIChange()
    {

        diamondBack.gameObject.SetActive(false);
        moneyBack.anchoredPosition = new Vector2(71, -45);
        vipBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(-54, -66);
        TurntableBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(-54, -162);
    }

    /// <summary>
    /// Same level-6 gate as the VIP button; when shown, the countdown text shows only while the
    /// revenue boost is active.
    /// </summary>
    void SetEarningEfficiencyBtnState()
    {
        if (CityManager.Instance().GetActiveCity().data.level < 6 && CityManager.Instance().GetCities().Count <= 1)
        {
            EarningEfficiencyBtn.gameObject.SetActive(false);
        }
        else
        {
            EarningEfficiencyBtn.gameObject.SetActive(true);

            SetEarningEfficiencyCountDownTextState();
        }
    }

    public void SetEarningEfficiencyCountDownTextState()
    {
        if (!BattleData.Instance().IsIncreasedRevenueEfficiency())
        {
            EarningEfficiencyCountDownText.gameObject.SetActive(false);
        }
        else
        {
            EarningEfficiencyCountDownText.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Runs on every player event but only writes text while the boost is active, keeping the first
    /// eight characters of the time value's string form.
    /// </summary>
    void SetEarningEfficiencyCountDownText()
    {
        if (!BattleData.Instance().IsIncreasedRevenueEfficiency()) return;

        EarningEfficiencyCountDownText.text = BattleData.Instance().EarningEfficiencyTime().ToString().Substring(0, 8);
    }
    #endregion

    #region  localization ui change

    //base on Locailzation
    void LocalizationUIChange()
    {
        if (GameSave.Instance().saveData.Language == "De")
        {
            transferUpgradeIcon.gameObject.SetActive(false);
            transferUpgradeText.anchoredPosition = Vector2.zero;
        }
        else
        {
            transferUpgradeIcon.gameObject.SetActive(true);
            transferUpgradeText.anchoredPosition = new Vector2(15, 0);
        }

    }

    #endregion

    #region start dotween

    void StartCloud()
    {
        // Slides the cloud 750 units left over 60 seconds at constant speed and repeats without
        // end.
        cloud.DOBlendableLocalMoveBy(new Vector3(-750, 0, 0), 60, false).SetEase(Ease.Linear).OnComplete(
            () =>
            {
                cloud.transform.localPosition = cloud.transform.localPosition + new Vector3(750, 0);
            }
            ).SetLoops(-1);

    }



    /// <summary>
    /// Spins each wheel to -180 degrees on z over one second, linearly and forever.
    /// </summary>
    void StartWheel()
    {
        foreach (var t in wheelList)
        {
            Tweener tweener = t.DORotate(new Vector3(0, 0, -180), 1, RotateMode.Fast).SetEase(Ease.Linear).SetLoops(-1);
            wheelTweenerList.Add(tweener);
        }
    }

    /// <summary>
    /// Shows the drag arrow only if it is hidden, flipping the flag that HideArrow checks.
    /// </summary>
    public void StartArrow()
    {
        if (!isTransferDragArrowShow)
        {
            isTransferDragArrowShow = !isTransferDragArrowShow;
            transferDragArrow.SetActive(true);
        }
    }

    public void HideArrow()
    {
        if (isTransferDragArrowShow)
        {
            isTransferDragArrowShow = !isTransferDragArrowShow;
            transferDragArrow.SetActive(false);
        }
    }
    #endregion

    #region speed up
    /// <summary>
    /// Starts or replaces the speed-up display. A None type leaves the UI as is. Otherwise the
    /// label, colour and arrow step interval come from RobotConfig for that type, and both
    /// coroutines restart so an earlier countdown cannot finish and hide the new one.
    /// </summary>
    void ShowRobotCountdown(object[] objs)
    {
        DebugUtil.Log("show robot count down");
        RobotTimeScaleType type = (RobotTimeScaleType)objs[0];
        if (type == RobotTimeScaleType.None) return;
        int leftTime = (int)objs[1];
        float interval = 0;
        transferCountDownUI.SetActive(true);
        transferSpeedUpText.text = RobotConfig.robotText[type];
        transferSpeedUpText.color = RobotConfig.robotColor[type];
        interval = RobotConfig.robotInterval[type];
        transferSpeedUpTimeText.text = StringUtil.CountdownFormatWithMS(leftTime);

        if (robotCoroutine != null) StopCoroutine(robotCoroutine);
        robotCoroutine = StartCoroutine(Countdown(leftTime));

        if (transferArrowCoroutine != null)
        {
            StopCoroutine(transferArrowCoroutine);
            transferArrowCoroutine = null;
        }
        transferArrowCoroutine = StartCoroutine(TransferArrowMove(interval));
    }

    /// <summary>
    /// Writes the remaining time, then waits one second per step. Example: t = 3 shows 3, 2 and 1,
    /// and after about three seconds hides the UI. A t of 0 or less ends at once. On finishing it
    /// stops the arrow animation and turns the robot speed-up off.
    /// </summary>
    IEnumerator Countdown(int t)
    {
        int leftTime = t;
        while (leftTime > 0)
        {
            transferSpeedUpTimeText.text = StringUtil.CountdownFormatWithMS(leftTime);
            leftTime--;

            yield return new WaitForSeconds(1f);
        }

        transferCountDownUI.SetActive(false);
        StopCoroutine(transferArrowCoroutine);
        transferArrowCoroutine = null;
        RobotData.Instance().SetSpeedUpState(false);
    }

    /// <summary>
    /// Steps the arrow through x = -85, -65 and -45, one step per interval, then starts over.
    /// Resetting i keeps the loop endless, so only StopCoroutine ends it.
    /// </summary>
    IEnumerator TransferArrowMove(float interval)
    {
        int i = 0;
        while (i < 3)
        {
            transferSpeedUpArrow.localPosition = new Vector3(-85 + i * 20, 2.5f);
            i++;
            if (i == 3)
            {
                i = 0;
            }
            yield return new WaitForSeconds(interval);
        }
    }

    #endregion

    #region guide show btn

    /// <summary>
    /// Guide events re-run the normal state checks or unlock a toggle directly, making it
    /// interactable and clearing its icon material.
    /// </summary>
    private void ShowTransferUpgradeBtn(object[] args)
    {
        SetTransferUpgradeBtnState();
    }

    private void ShowWorkerBtn(object[] args)
    {
        managerToggle.interactable = true;
        managerToggle.transform.Find("Icon").GetComponent<Image>().material = null;
    }

    private void ShowPrestigeBtn(object[] args)
    {
        prestigeToggle.interactable = true;
        prestigeToggle.transform.Find("Icon").GetComponent<Image>().material = null;
    }

    void ShowVIPAndDailyTurnTableBtns(object[] args)
    {
        SetTurntableBtnState();
        SetVipBtnState();
        SetEarningEfficiencyBtnState();
    }

    #endregion


    #region other

    /// <summary>
    /// Stops every coroutine, including the countdown and arrow, removes the manager listeners and
    /// hides the speed-up UI. Tweens are left running.
    /// </summary>
    public void Clear()
    {
        DebugUtil.Log("Uimain clear~~~");
        StopAllCoroutines();
        RemoveEventListeners();
        HideArrow();
        transferCountDownUI.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the widgets and adds the listeners again, matching the removal done in Clear, then
    /// refreshes the factory list adapter.
    /// </summary>
    public void Refresh()
    {
        InitUI();
        AddEventListeners();
        factorySria.RefreshNew();
    }


    #endregion
}
