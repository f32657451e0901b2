/*
 * Runs a prize wheel panel: a spin picks a slot index from the turntable data, turns the wheel to
 * land on it, then plays a reveal animation that grants the prize only when the reveal reaches its
 * callback. Free spins are gated by a saved next-free time with a 15-minute cooldown and a
 * per-frame countdown. Ad spins are gated by a remaining count and by rewarded-video readiness,
 * tracked through ad loaded and closed events that are subscribed only while the panel is shown.
 * The award methods record the prize kind and diamond amount in fields that PlayEffect reads later
 * to choose a fly effect, and dismissing the reveal stops the looping light tweens and closes the
 * panel.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TurnPanel : BaseUI {

    #region Variable
    [Header("TurnTable")]
    [SerializeField]
    private Transform m_Turntable;
    [Header("TurnTableData")]
    [SerializeField]
    private TurnTableData m_AndroidTurntableData;
    [SerializeField]
    private TurnTableData m_IosTurntableData;
    [Header("Button")]
    [SerializeField]
    private Button m_FreeBtn;
    [SerializeField]
    private Button m_WatchAdsBtn;
    [SerializeField]
    private Button m_CloseBtn;
    [SerializeField]
    private Button m_AwardEffectBtn;
    [Header("Mask")]
    [SerializeField]
    private Image m_WatchAdsBtnMask;
    [SerializeField]
    private Image m_FreeBtnMask;
    [SerializeField]
    private Image m_FreeText;
    [SerializeField]
    private Text m_BounsCountdownText;
    [Header("Award")]
    [SerializeField]
    private Transform m_AwardEffect;
    [SerializeField]
    private Transform m_PinkBack;
    [SerializeField]
    private Image m_Box;
    [SerializeField]
    private Text m_WorkerName;
    [SerializeField]
    private Image m_AwardItem;
    [SerializeField]
    private Text m_AwardText;
    [Header("Sprite")]
    [SerializeField]
    private Sprite m_BoxOpen;
    [SerializeField]
    private Sprite m_BoxClose;
    [Header("Animation")]
    [SerializeField]
    private Image m_BigLight;
    [SerializeField]
    private Image m_SmallLight;
    [Header("Text")]
    [SerializeField]
    private Text m_AdsNumber;
    [SerializeField]
    private Text m_vipRewardText;

    /// <summary>
    /// Diamond amount actually granted, VIP doubling included; DiamondAward writes it and
    /// PlayEffect reads it for the diamond fly effect.
    /// </summary>
    private int m_DiamondValue;
    private TurnTableData m_TurntableData;
    /// <summary>
    /// Kind of the last granted prize, set by the award methods; while it holds its initial
    /// Trensure value, PlayEffect plays nothing.
    /// </summary>
    private TurntableType m_TurntableType=TurntableType.Trensure;
    /// <summary>
    /// BoxAnimation uses this both as the target scale and as the duration in seconds of the reveal
    /// scale tweens, so 1.5 means grow to 1.5x over 1.5 s.
    /// </summary>
    private float m_interval=1.5f;
    #endregion

    #region Sytem method
    protected override void OnInit()
    {
        base.OnInit();
        // Every label, spin and award reads the wheel through m_TurntableData, which is set to the
        // Android data here.
        m_TurntableData = m_AndroidTurntableData;
        AddButtonEventListener();
    }

    protected override void OnShow(params object[] param)
    {
        base.OnShow(param);
        // These subscriptions are paired with the removals in OnHide, so a hidden panel doesn't
        // toggle the ads mask.
        GoogleMobileAdsHelper.instance.AddRewardVideoLoadedEvent(OnVideoLoadEvent);
        GoogleMobileAdsHelper.instance.AddRewardVideoClosedEvent(OnVideoCloseEvent);
        InitUI();
    }

    protected override void OnHide()
    {
        base.OnHide();
        GoogleMobileAdsHelper.instance.RemoveRewardVideoLoadedEvent(OnVideoLoadEvent);
        GoogleMobileAdsHelper.instance.RemoveRewardVideoClosedEvent(OnVideoCloseEvent);
    }

    private void Update()
    {
        // SetBtnState makes the free button non-interactable during the cooldown, so its state
        // doubles as the flag for ticking the countdown each frame.
        if (!m_FreeBtn.interactable)
        {
            UpdateCountDown();
        }
    }
    #endregion

    #region Do method

    /// <summary>
    /// Rebuilt on every show because money labels depend on the active city's current income, and
    /// button states depend on the clock, the ad count and video readiness.
    /// </summary>
    private void InitUI()
    {
        SetTurnItem();
        SetAdsNumberText();
        SetVipRewardTextState();
        SetBtnState();
    }

    private void AddButtonEventListener()
    {
        m_FreeBtn.onClick.AddListener(OnFreeSpin);
        m_WatchAdsBtn.onClick.AddListener(OnWatchAdsSpin);
        m_CloseBtn.onClick.AddListener(OnClose);
        m_AwardEffectBtn.onClick.AddListener(OnCloseAwardEffect);
    }

    private void Spin()
    {
        // The slot index and its data are fixed before the tween starts, so the slot the wheel
        // lands on and the prize granted later are the same entry.
        int randomIndex = m_TurntableData.GetRandomItemIndex();
        TurnTableData.Data data = m_TurntableData.GetTurntableItem(randomIndex);
        // Each slot step is 60 degrees and 360 * 6 adds six full turns; index 2 gives 2160 - 120 =
        // 2040 degrees, the same resting angle as -120. FastBeyond360 makes the tween travel the
        // full amount instead of the shortest path.
        m_Turntable.DORotate(new Vector3(0, 0, -60 * randomIndex + 360 * 6), 2, RotateMode.FastBeyond360).
            OnStart(delegate ()
            {
                // The spin buttons stay hidden until SetBtnState re-activates them on the next
                // show; close is blocked until the wheel stops, and dismissal until BoxAnimation's
                // last step.
                m_FreeBtn.gameObject.SetActive(false);
                m_WatchAdsBtn.gameObject.SetActive(false);
                m_AwardEffectBtn.interactable = false;
                m_CloseBtn.interactable = false;
            }).OnComplete(delegate ()
            {
                EnableAwardEffect();
                // DisplayAward is passed as a deferred function, so the prize is granted inside
                // the reveal sequence rather than when the wheel stops; for treasure that is after
                // the box has dropped.
                BoxAnimation(delegate ()
                {
                    return DisplayAward(data);
                }, data.type);
                // Close is re-enabled as soon as the reveal is scheduled, not when it ends.
                m_CloseBtn.interactable = true;
            });
    }

    /// <summary>
    /// Grants the landed slot's prize and returns true only when a treasure roll comes out as a
    /// worker. That tells BoxAnimation not to show the award text, because the worker reveal shows
    /// a name and the fallback path shows the text itself.
    /// </summary>
    private bool DisplayAward(TurnTableData.Data _data)
    {
        switch (_data.type)
        {
            case TurntableType.Diamond:
                DiamondAward(_data);
                break;
            case TurntableType.Money:
                MoneyAward(_data);
                break;
            case TurntableType.Trensure:
                // A treasure slot doesn't carry its prize: the actual item comes from
                // GetTreasyreItem and is granted through TrensureAward.
                TrensureAward(m_TurntableData.GetTreasyreItem());
                if (m_TurntableData.GetTreasyreItem().type == TurntableType.WorKer)
                    return true;
                break;
            case TurntableType.Prestige:
                // Prestige slots are routed through TrensureAward, whose switch hands them to
                // PrestigeAward.
                TrensureAward(_data);
                break;
        }
        return false;
    }

    /// <summary>
    /// Grants a treasure-box prize by its own type. Diamond and Prestige use the plain award
    /// methods, and WorKer grants a random director the player doesn't own, falling back to the
    /// temp diamond prize when none is returned. Other types grant nothing.
    /// </summary>
    private void TrensureAward(TurnTableData.Data _data)
    {
        switch (_data.type)
        {
            case TurntableType.Diamond:
                DiamondAward(_data);
                break;
            case TurntableType.Prestige:
                PrestigeAward(_data);
                break;
            case TurntableType.WorKer:
                DirectorData directorItem = ManagerManager.Instance().GetRandomDirectorNotOwn();
                if (directorItem != null)
                {
                    SetTurntableType(TurntableType.WorKer);
                    EnableBoxAward();
                    m_AwardItem.sprite = ResManager.workerRes[directorItem.Res];
                    m_AwardItem.SetNativeSize();
                    m_WorkerName.text = LocalizationManager.Instance().getDes(directorItem.Name);
                    m_AwardText.color = Color.white;
                    // Registers the director in the save data with an empty attribute map, then
                    // with the manager list, then starts it; Dictionary.Add throws if the id is
                    // already a key.
                    var directorList = GameSave.Instance().saveData.DirectorList;
                    var attr = new Dictionary<string, object>();
                    directorList.Add(directorItem.Id, attr);
                    ManagerManager.Instance().AddManager(directorItem);
                    directorItem.Start();
                }
                else
                {
                    DiamondAward(m_TurntableData.GetTempData());
                    // The fallback shows its own award text because DisplayAward still returns
                    // true for this worker roll, so BoxAnimation won't show it.
                    m_AwardText.gameObject.SetActive(true);
                }
                break;
        }
        // The box is shown after every branch, including those whose award method just hid it
        // through DisableBoxAward.
        m_Box.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the box visuals, records Diamond as the prize kind and grants Quantity diamonds,
    /// doubled for VIP players. With Quantity 50 a VIP gets 100, shown in magenta and stored in
    /// m_DiamondValue for the fly effect.
    /// </summary>
    private void DiamondAward(TurnTableData.Data _data)
    {
        DisableBoxAward();
        SetTurntableType(TurntableType.Diamond);
        m_AwardItem.sprite = _data.Icon;
        m_AwardItem.SetNativeSize();
        m_AwardText.color = new Color(1, 0, 1);
        if (Player.Instance().VIP)
        {
            m_AwardText.text = (_data.Quantity * 2).ToString();
            Player.Instance().AddDiamond(_data.Quantity * 2);
            SetDiamondValue(_data.Quantity * 2);
        }
        else
        {
            m_AwardText.text = (_data.Quantity).ToString();
            Player.Instance().AddDiamond(_data.Quantity);
            SetDiamondValue(_data.Quantity);
        }

    }

    /// <summary>
    /// The money prize is Quantity times the active city's income per second. Quantity 60 at 10 per
    /// second gives 600, or 1200 for VIP, added to that city and shown in green.
    /// </summary>
    private void MoneyAward(TurnTableData.Data _data)
    {
        DisableBoxAward();
        SetTurntableType(TurntableType.Money);
        m_AwardItem.sprite = _data.Icon;
        m_AwardItem.SetNativeSize();
        double value = _data.Quantity * CityManager.Instance().GetActiveCity().GetMoneyPerSec();
        m_AwardText.color = Color.green;
        if (Player.Instance().VIP)
        {
            m_AwardText.text = StringUtil.MoneyFormat(value * 2, true);
            CityManager.Instance().GetActiveCity().AddMoney(value * 2);
        }
        else
        {
            m_AwardText.text = StringUtil.MoneyFormat(value, true);
            CityManager.Instance().GetActiveCity().AddMoney(value);
        }
    }

    /// <summary>
    /// Passes Quantity to SetMedal with no VIP doubling and records Prestige, for which PlayEffect
    /// plays nothing.
    /// </summary>
    private void PrestigeAward(TurnTableData.Data _data)
    {
        DisableBoxAward();
        SetTurntableType(TurntableType.Prestige);
        m_AwardItem.sprite = _data.Icon;
        m_AwardItem.SetNativeSize();
        m_AwardText.text = (_data.Quantity).ToString();
        m_AwardText.color = Color.white;
        Player.Instance().SetMedal(_data.Quantity);
    }

    /// <summary>
    /// A loaded rewarded video lifts the ads button mask; closing a video puts the mask back until
    /// the next load.
    /// </summary>
    private void OnVideoLoadEvent(object sender, EventArgs args)
    {
        DisableMask();
    }

    private void OnVideoCloseEvent(object sender, EventArgs args)
    {
        EnableMask();
    }

    private void SetTurnItem()
    {
        // Labels are matched to data entries by index, including inactive children, so the wheel
        // needs at least GetLenth Text children in data order. Treasure slots keep their existing
        // text.
        Text[] texts = m_Turntable.GetComponentsInChildren<Text>(true);
        for (int i = 0; i < m_TurntableData.GetLenth(); i++)
        {
            switch (m_TurntableData.GetTurnType(i))
            {
                case TurntableType.Diamond:
                    texts[i].text = m_TurntableData.GetQuantity(i).ToString();
                    break;
                case TurntableType.Money:
                    // Money labels use the current income, so they match what MoneyAward would
                    // grant at show time.
                    texts[i].text = StringUtil.MoneyFormat(m_TurntableData.GetQuantity(i) * CityManager.Instance().GetActiveCity().GetMoneyPerSec(), true);
                    break;
                case TurntableType.Prestige:
                    texts[i].text = m_TurntableData.GetQuantity(i).ToString();
                    break;
                case TurntableType.Trensure:
                default:
                    break;
            }
        }

        for (int i = 0; i < m_Turntable.childCount; i++)
        {
            // Each child's first child holds the slot icon, and every child needs a matching data
            // entry. Slot 0's icon keeps its existing size, while the others take the sprite's
            // native size.
            Image image = m_Turntable.GetChild(i).GetChild(0).GetComponent<Image>();
            image.sprite = m_TurntableData.GetTurntableItem(i).Icon;
            if (i != 0)
            {
                image.SetNativeSize();
            }
        }
    }

    private void SetAdsNumberText()
    {
        // Shows the remaining ad spins against a fixed maximum of 3.
        m_AdsNumber.text = Player.Instance().TurnTableTimesByAds + "/3";
    }

    private void SetBtnState()
    {
        // Re-activates the buttons that Spin hid.
        m_FreeBtn.gameObject.SetActive(true);
        m_WatchAdsBtn.gameObject.SetActive(true);
        // A free spin is available once the clock reaches the saved next-free time. Before that
        // the button is locked and masked and shows the countdown, which also starts Update
        // ticking.
        if (DateTime.Now.CompareTo(GameSave.Instance().saveData.NextFreeTurntableTime) >= 0)
        {
            m_FreeBtn.interactable = true;
            EnableFreeText();
            DisableFreeMask();
        }

        else
        {
            m_FreeBtn.interactable = false;
            EnableBounsCountdownText();
            EnableFreeMask();
        }
        // The ad mask reflects video readiness now; the loaded and closed events keep it current
        // afterwards.
        if (GoogleMobileAdsHelper.instance.IsVideoReady())
        {
            DisableMask();
        }
        else
        {
            EnableMask();
        }

    }

    private void SetVipRewardTextState()
    {
        if (Player.Instance().VIP)
        {
            m_vipRewardText.gameObject.SetActive(true);
        }
        else
        {
            m_vipRewardText.gameObject.SetActive(false);
        }
    }

    private void UpdateCountDown()
    {
        // Formats the remaining time as 00:mm:ss with zero-padded minutes and seconds and a fixed
        // hour field, so 9 min 5 s shows 00:09:05. While both read 00 (under one second left),
        // SetBtnState is retried every frame until the saved time passes and the free button
        // unlocks, which stops Update from calling here.
        TimeSpan ts = GameSave.Instance().saveData.NextFreeTurntableTime.Subtract(DateTime.Now);
        string min = ts.Minutes.ToString().Length <= 1 ? "0" + ts.Minutes : "" + ts.Minutes;
        string sec = ts.Seconds.ToString().Length <= 1 ? "0" + ts.Seconds : "" + ts.Seconds;
        m_BounsCountdownText.text = "00:" + min + ":" + sec;
        if (min == "00" && sec == "00")
        {
            SetBtnState();
        }
    }


    private void OnClose()
    {
        // Closes the panel by this GameObject's name, then has the main UI refresh its turntable
        // button state.
        UIManager.Instance().Close(name);
        UIManager.Instance().GetPanel("UIMain").GetComponent<UIMain>().SetTurntableBtnState();
    }

    private void OnDiamondSpin()
    {
        // Spins only if ConsumeDiamond reports that the turntableDiamond cost was paid; otherwise
        // opens the diamond warning.
        if (Player.Instance().ConsumeDiamond(DiamondConfig.turntableDiamond))
        {
            Spin();
        }
        else
        {
            UIManager.Instance().Open("WarningPanel", "Diamond");
        }
    }

    private void OnFreeSpin()
    {
        Spin();
        // The cooldown runs 15 minutes from the click, set while the spin tween is already
        // running.
        GameSave.Instance().saveData.NextFreeTurntableTime = DateTime.Now.AddMinutes(15);
    }

    private void OnWatchAdsSpin()
    {
        // With no ad spins left the click does nothing; with spins left but no video ready, the
        // ads warning opens. The spin and the count decrement happen only in the reward callback.
        if (Player.Instance().TurnTableTimesByAds != 0)
        {
            if (GoogleMobileAdsHelper.instance.IsVideoReady())
            {
                GoogleMobileAdsHelper.instance.ShowRewardBasedVideo(delegate ()
                {
                    Spin();
                    Player.Instance().ConsumeTurnTableTimesByAds();
                }, null);
            }
            else
            {
                UIManager.Instance().Open("WarningPanel", "ADS");
            }

        }
    }

    private void OnCloseAwardEffect()
    {
        DisableAwardEffect();
    }
    #endregion

    #region Func method

    /// <summary>
    /// Resets every reveal widget to a hidden start state, then builds a sequence. For treasure
    /// prizes the closed box drops from y 1116 to 0 over 0.8 s and opens after 0.1 s; then _action
    /// grants the prize and the item, text, pink backing and lights scale in. Two seconds later the
    /// fly effect plays and the dismiss button unlocks.
    /// </summary>
    private void BoxAnimation(Func<bool> _action,TurntableType _type)
    {
        // Finishes any light tweens left from a previous reveal before rotations and scales are
        // reset.
        m_SmallLight.DOComplete(true);
        m_BigLight.DOComplete(true);
        m_SmallLight.transform.rotation = Quaternion.identity;
        m_BigLight.transform.rotation = Quaternion.identity;
        m_Box.transform.localPosition = new Vector2(0, 1116);
        m_BigLight.gameObject.SetActive(false);
        m_SmallLight.gameObject.SetActive(false);
        m_AwardText.gameObject.SetActive(false);
        m_PinkBack.gameObject.SetActive(false);
        m_AwardItem.gameObject.SetActive(false);
        m_AwardItem.transform.localScale = Vector3.zero;
        m_BigLight.transform.localScale = Vector3.one * 2.5f;
        m_SmallLight.transform.localScale = Vector3.one * 2.3f;
        m_PinkBack.transform.localScale = Vector3.zero;
        m_AwardText.transform.localScale = Vector3.one * 2.5f;
        m_Box.sprite = m_BoxClose;
        m_Box.SetNativeSize();
        Sequence seq = DOTween.Sequence();
        if (_type == TurntableType.Trensure)
        {
            m_Box.gameObject.SetActive(true);
            seq.Append(m_Box.transform.DOLocalMoveY(0, 0.8f, false).SetEase(Ease.InCirc));
            seq.AppendInterval(0.1f);
            seq.AppendCallback(delegate ()
            {
                m_Box.sprite = m_BoxOpen;
                m_Box.SetNativeSize();
            });
        }
        seq.AppendCallback(delegate ()
        {
            // The award text appears only when _action returns false, so a worker reveal leaves it
            // hidden.
            if (!_action())
                m_AwardText.gameObject.SetActive(true);
            m_AwardItem.gameObject.SetActive(true);
            m_BigLight.gameObject.SetActive(true);
            m_SmallLight.gameObject.SetActive(true);
            m_AwardItem.transform.DOScale(Vector3.one * m_interval, m_interval);
            m_PinkBack.transform.DOScale(Vector3.one * 1.7f, m_interval);
            m_AwardText.transform.DOScale(Vector3.one * m_interval, m_interval);
            // Each light starts an endless rotation of 180 degrees per 20 s as it begins
            // shrinking; these loops run until DisableAwardEffect kills them.
            m_SmallLight.transform.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 2).OnStart(delegate ()
            {
                m_SmallLight.transform.DORotate(new Vector3(0, 0, 180), 20, RotateMode.FastBeyond360).SetLoops(-1);
            });
            m_BigLight.transform.DOScale(Vector3.one, 2).OnStart(delegate ()
            {
                m_BigLight.transform.DORotate(new Vector3(0, 0, -180), 20, RotateMode.FastBeyond360).SetLoops(-1);
            });
        });
        // PlayEffect must run after _action, because it reads the prize kind and diamond amount
        // that the award methods set.
        seq.AppendInterval(2f);
        seq.AppendCallback(delegate ()
        {
            PlayEffect();
        });
        seq.AppendCallback(delegate ()
        {
            // The reveal can't be dismissed before its fly effect has started.
            m_AwardEffectBtn.interactable = true;
        });
    }

    private void EnableFreeText()
    {
        m_FreeText.gameObject.SetActive(true);
        m_BounsCountdownText.gameObject.SetActive(false);
    }
    private void EnableBounsCountdownText()
    {
        m_FreeText.gameObject.SetActive(false);
        m_BounsCountdownText.gameObject.SetActive(true);
    }

    private void EnableFreeMask()
    {
        m_FreeBtnMask.gameObject.SetActive(true);
    }

    private void DisableFreeMask()
    {
        m_FreeBtnMask.gameObject.SetActive(false);
    }

    private void EnableMask()
    {
        m_WatchAdsBtnMask.gameObject.SetActive(true);
    }

    private void DisableMask()
    {
        m_WatchAdsBtnMask.gameObject.SetActive(false);
    }

    private void EnableBoxAward()
    {
        m_Box.gameObject.SetActive(true);
        m_PinkBack.gameObject.SetActive(true);
    }

    private void DisableBoxAward()
    {
        m_Box.gameObject.SetActive(false);
        m_PinkBack.gameObject.SetActive(false);
    }

    private void EnableAwardEffect()
    {
        m_AwardEffect.gameObject.SetActive(true);
    }

    private void DisableAwardEffect()
    {
        // Stops the endless light rotations before hiding the effect; dismissing the reveal also
        // closes the whole panel.
        m_BigLight.transform.DOKill(false);
        m_SmallLight.transform.DOKill(false);
        m_AwardEffect.gameObject.SetActive(false);
        OnClose();
    }

    private void PlayEffect()
    {
        // Reads the kind set by the last award. Diamonds fly with the granted amount, money flies
        // from the award icon to the main UI's money icon, and other kinds play nothing.
        switch (m_TurntableType)
        {
            case TurntableType.Diamond:
                UIManager.Instance().Open("EffectPanel", "DiamondFly", m_DiamondValue);
                break;
            case TurntableType.Money:
                Vector3 destination = UIManager.Instance().GetPanel("UIMain").GetComponent<UIMain>().moneyIcon.position;
                UIManager.Instance().Open("EffectPanel", "MoneyFly", m_AwardItem.transform.position, destination);
                break;
            case TurntableType.Prestige:
                break;
            case TurntableType.Trensure:
                break;
            default:
                break;

        }
    }

    private void SetTurntableType(TurntableType _type)
    {
        m_TurntableType = _type;
    }

    private void SetDiamondValue(int _value)
    {
        m_DiamondValue = _value;
    }
    #endregion
}
