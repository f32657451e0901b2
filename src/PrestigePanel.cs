/*
 * A prestige screen that shows the player's medals, fame bonus and scene-unlock progress, then
 * moves through a sell view and a confirmation tip before a reset. OnShow subscribes to
 * rewarded-video events and runs UpdateUI, which fills fields such as m_AllMedal, m_ResetMedal and
 * m_UnlockSceneIndex. The sell view (UpdateSellUI) and Reset later read those fields, so UpdateUI
 * has to run first. Button clicks are routed by GameObject name through OnClick. Confirming plays
 * SignatureAnimation and then Reset, which, unless a diamond charge fails, grants the floored
 * medals and unlocks every city between the stored count and the newly reached index.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PrestigePanel : BaseUI
{
    [Header("GameObject")]
    [SerializeField] private GameObject m_PrestigeInterface;
    [SerializeField] private GameObject m_SellInterface;
    [SerializeField] private GameObject m_TipsInterface;
    [SerializeField] private GameObject m_AllInterface;

    [Header("Transform")]
    [SerializeField] private Transform m_SceneUnlockProgress;
    [SerializeField] private Transform m_PrestigeBack;

    [Header("ScrollRect")]
    [SerializeField] private ScrollRect m_SceneUnlockScroll;

    [Header("Slider")]
    [SerializeField] private Slider m_UnlockProgress;

    [Header("Text")]
    [SerializeField] private Text m_AllMedalText;
    [SerializeField] private Text m_bonusPerFameText;
    [SerializeField] private Text m_AllFameBounsText;
    [SerializeField] private Text m_ResetMedalText;
    [SerializeField] private Text m_ResetMoneyText;
    [SerializeField] private Image m_ResetDiscriptionText;

    [Header("PrestigeButton")]
    [SerializeField] private Button m_PrestigeCloseBtn;
    [SerializeField] private Button m_ResetBtn;

    [Header("Data")]
    [SerializeField] private Prestige m_PrestigeData;

    private UpgradeBtn _upgradeBtn;

    private float m_AllMedal;
    private float m_BounsPerFame;
    private float m_AllFameBouns;
    private int m_ResetMedal;
    private int m_UnlockSceneNumber;
    private float m_CurrentUnlockProgress;
    private int m_UnlockSceneIndex;
    /// <summary>
    /// Horizontal shift per character of the price label, applied to the medal icon in
    /// SetUnlockSceneInfo. A price "500" has 3 characters, so the icon sits at x = -30 + (-6 × 3) =
    /// -48.
    /// </summary>
    private float offset = -6;

    [Header("Sell")]
    [SerializeField] private Text m_OldRateText;
    [SerializeField] private Text m_NewRateText;
    [SerializeField] private Image m_CityImage;
    [SerializeField] private Text m_WarningText;
    [SerializeField] private Text m_SellMedalText;
    public RectTransform diamondBuyDesspribe;
    public Image        diamondIcon;
    public Text         diamondValue;
    public Image        vipCornerMark;
    public Image        mask;

    [Header("SellButton")]
    [SerializeField] private Button m_SellCloseBtn;
    [SerializeField] private Button m_SellBtn;
    [SerializeField] private Button m_UseDiamondBtn;

    [Header("Tips")]
    [SerializeField] private Button m_ResetNowBtn;
    [SerializeField] private Button m_WatchAdsBtn;
    [SerializeField] private Button m_TipsClose;
    [SerializeField] private Image  m_Mask;

    [SerializeField] private Transform m_Animation;
    [SerializeField] private Animation m_Pen;
    [SerializeField] private Image m_Signature;

    /// <summary>
    /// OnUseDiamondSell sets this flag, and OnTipsClose or a failed charge in Reset clears it.
    /// Reset reads it to choose between the diamond path and the free path.
    /// </summary>
    private bool m_IsUseDiamond = false;

    protected override void OnAwake()
    {
        base.OnAwake();
        _upgradeBtn         = m_ResetBtn.GetComponent<UpgradeBtn>();
        // This is the highest scene index treated as unlocked, and it is compared against child
        // and unlock indices throughout. With 3 cities it is 2. UnlockNewScene raises it as cities
        // are unlocked.
        m_UnlockSceneNumber = CityManager.Instance().GetCities().Count -1;
    }

    protected override void OnInit()
    {
        base.OnInit();
        AddButtonEventListener();
    }

    protected override void OnShow(params object[] param)
    {
        base.OnShow(param);
        // These subscriptions are added on every show, so they must stay paired with the removals
        // in OnHide and Reset, or the handlers would stack up.
        GoogleMobileAdsHelper.instance.AddRewardVideoLoadedEvent(OnVideoLoadEvent);
        GoogleMobileAdsHelper.instance.AddRewardVideoClosedEvent(OnVideoCloseEvent);
        UIManager.Instance().GetPanel("UIMain").GetComponent<UIMain>().SetToggleState(gameObject.name, false, ShopTag.Booster);
        // UpdateUI must run before the open animation, because that animation scrolls to
        // m_CurrentUnlockProgress, which SetUnlockProgress computes.
        UpdateUI();
        OpenPrestigeAnimation();
    }

    protected override void OnHide()
    {
        base.OnHide();
        GoogleMobileAdsHelper.instance.RemoveRewardVideoLoadedEvent(OnVideoLoadEvent);
        GoogleMobileAdsHelper.instance.RemoveRewardVideoClosedEvent(OnVideoCloseEvent);
    }

    private void AddButtonEventListener()
    {
        // OnClick switches on the button GameObject names. If a button is renamed in the scene,
        // its click falls through to the empty default case and does nothing.
        m_PrestigeCloseBtn.onClick.AddListener(() => { OnClick(m_PrestigeCloseBtn.name); });
        m_SellCloseBtn.onClick.AddListener(() => { OnClick(m_SellCloseBtn.name); });
        m_ResetBtn.onClick.AddListener(() => { OnClick(m_ResetBtn.name); });
        m_SellBtn.onClick.AddListener(() => { OnClick(m_SellBtn.name); });
        m_UseDiamondBtn.onClick.AddListener(() => { OnClick(m_UseDiamondBtn.name); });
        m_ResetNowBtn.onClick.AddListener(() => { OnClick(m_ResetNowBtn.name); });
        m_WatchAdsBtn.onClick.AddListener(() => { OnClick(m_WatchAdsBtn.name); });
        m_TipsClose.onClick.AddListener(() => { OnClick(m_TipsClose.name); });
    }

    private void UpdateUI()
    {
        SetDiamondResetBtnState();
        EnableAllInterface();
        EnablePrestigeInterface();

        // The order matters here. SetAllBoundFameText uses the values the two calls before it
        // store, SetUnlockProgress uses m_ResetMedal, and SetUnlockSceneInfo must run before the
        // sell view reads m_UnlockSceneIndex.
        SetAllMedalText();
        SetBounsPerFameText();
        SetAllBoundFameText();
        SetResetMedalText();
        SetResetMoneyText();
        SetUnlockProgress();
        SetUnlockSceneInfo();
        SetResetBtnState();
        SetWatchAdsBtnState();
    }

    private void UpdateSellUI()
    {
        SetNewRateText();
        SetSellMedal();
        SetCityAndWarningTextState();
    }

    private void UnlockNewScene()
    {
        // One city is unlocked for each step of the gap. With number 2 and index 4, UnlockCity is
        // called twice and the number ends at 4. When the index is not above the number, nothing
        // happens.
        if (m_UnlockSceneIndex > m_UnlockSceneNumber)
        {
            int count = m_UnlockSceneIndex - m_UnlockSceneNumber;
            for (int i = 0; i < count; i++)
            {
                m_UnlockSceneNumber++;
                CityManager.Instance().UnlockCity();
            }
        }
    }

    private void SetAllMedalText()
    {
        m_AllMedal = Player.Instance().Medal;
        m_AllMedalText.text = m_AllMedal.ToString();
    }

    private void SetBounsPerFameText()
    {
        m_BounsPerFame = Player.Instance().FameRate;
        // The "P0" format multiplies by 100 and rounds, so a rate of 0.05 is shown as 5 percent.
        m_bonusPerFameText.text = m_BounsPerFame.ToString("P0");
    }

    private void SetAllBoundFameText()
    {
        // The total bonus is medals times rate. For example, 40 medals at 0.05 gives 2, which is
        // shown as 200 percent.
        m_AllFameBouns = m_AllMedal * m_BounsPerFame;
        m_AllFameBounsText.text = m_AllFameBouns.ToString("P0");
    }

    private void SetResetMedalText()
    {
        // A negative result from CurrentGetMedal is clamped to 0, so later products and the
        // granted count never go below zero.
        m_ResetMedal = Mathf.Max(0, BattleData.Instance().CurrentGetMedal());
        m_ResetMedalText.text = m_ResetMedal.ToString();
    }

    private void SetUnlockProgress()
    {
        int index = Mathf.Min(m_UnlockSceneNumber + 1, m_PrestigeData.GetMaxIndex());
        // The bar is split into GetMaxIndex equal segments. Unlocked scenes fill whole segments,
        // and the next segment fills by the ratio of (held + pending medals) to the next price.
        // With max 4, number 1, price 1000 and 300 + 200 medals: 500/1000/4 = 0.125, so the
        // progress is 0.25 × 1 + min(0.125, 0.25) = 0.375.
        float currentProgress = (m_AllMedal + m_ResetMedal) / m_PrestigeData.GetUnlockPriceArrayData(index) / m_PrestigeData.GetMaxIndex();
        m_CurrentUnlockProgress = 1.0f / m_PrestigeData.GetMaxIndex() * m_UnlockSceneNumber + Mathf.Min(currentProgress, 1.0f / m_PrestigeData.GetMaxIndex());
        m_UnlockProgress.DOValue(m_CurrentUnlockProgress, 0.25f);
    }

    private void SetUnlockSceneInfo()
    {
        // The index is computed from current plus pending medals, so it is the scene reachable
        // after a reset, not the one already held.
        m_UnlockSceneIndex = m_PrestigeData.GetUnlockIndex(Player.Instance().Medal + m_ResetMedal);
        // Each child is expected to carry an Image, a price Text under child 0 and a mask Image at
        // child 1. A different child order would break these lookups.
        for (int i = 0; i < m_SceneUnlockProgress.childCount; i++)
        {
            Image spriteImage         = m_SceneUnlockProgress.GetChild(i).GetComponent<Image>();
            spriteImage.sprite        = m_PrestigeData.GetSprite(i);

            Image spriteImageMask     = m_SceneUnlockProgress.GetChild(i).GetChild(1).GetComponent<Image>();
            spriteImageMask.gameObject.SetActive(false);

            Text unlockText           = m_SceneUnlockProgress.GetChild(i).GetChild(0).GetComponentInChildren<Text>();
            unlockText.text           = m_PrestigeData.unlockPriceArray[i].ToString();

            RectTransform medalTF       = unlockText.transform.GetChild(0).GetComponent<RectTransform>();
            medalTF.anchoredPosition    = new Vector2(-30+ offset * unlockText.text.Length,0);

            // Scenes past the unlocked number are tinted with ColorConfig.Mask. The next block
            // then turns the ones a reset would newly unlock back to white and shows their
            // overlay.
            if (i > m_UnlockSceneNumber)
            {
                spriteImage.color = ColorConfig.Mask;
            }
            else
            {
                spriteImage.color = Color.white;
            }

            if (m_UnlockSceneIndex > m_UnlockSceneNumber)
            {
                if (i <= m_UnlockSceneIndex && i > m_UnlockSceneNumber)
                {
                    spriteImage.color = Color.white;
                    spriteImageMask.gameObject.SetActive(true);
                }
            }
        }
    }

    private void SetResetMoneyText()
    {
        // The amount is computed from constants only, so it does not change with the player's
        // state.
        m_ResetMoneyText.text = StringUtil.MoneyFormat(MathfUtil.Pow10(3f + MathfUtil.Log(20000),0f), true);
    }

    private void SetResetBtnState()
    {
        // The button starts disabled and is re-enabled only when IsReset is true. The money text
        // and the description image swap visibility along with it.
        _upgradeBtn.SetDisabled();
        if (BattleData.Instance().IsReset())
        {
            m_ResetBtn.interactable = true;
            _upgradeBtn.SetEnabled();
            m_ResetMoneyText.gameObject.SetActive(false);
            m_ResetDiscriptionText.gameObject.SetActive(true);
        }
        else
        {
            m_ResetBtn.interactable = false;
            m_ResetMoneyText.gameObject.SetActive(true);
            m_ResetDiscriptionText.gameObject.SetActive(false);
        }
    }

    private void SetNewRateText()
    {
        // With no bonus yet, the new bonus is shown raw, which avoids dividing by zero. Otherwise
        // the ratio is shown: a bonus of 2 plus 10 × 0.05 gives 2.5 / 2 = 1.25X.
        if (m_AllFameBouns == 0)
        {
            m_NewRateText.text = (m_AllFameBouns + m_ResetMedal * m_BounsPerFame).ToString("F2") + "X";
        }
        else
        {
            m_NewRateText.text = ((m_AllFameBouns + m_ResetMedal * m_BounsPerFame) / m_AllFameBouns).ToString("F2") + "X";
        }
    }

    private void SetSellMedal()
    {
        m_SellMedalText.text = m_ResetMedal.ToString();
    }

    private void SetCityAndWarningTextState()
    {
        // The sell view shows the sprite of the scene this reset would reach, or a warning when no
        // new scene is reached.
        if (m_UnlockSceneIndex > m_UnlockSceneNumber)
        {
            m_CityImage.sprite = m_PrestigeData.GetSprite(m_UnlockSceneIndex);
            EnableCityImage();
        }
        else
        {
            EnableWarningText();
        }
    }

    private void SetWatchAdsBtnState()
    {
        // The ad event handlers are called directly with null arguments, so the button matches the
        // current readiness before any event fires.
        if (GoogleMobileAdsHelper.instance.IsVideoReady())
        {
            OnVideoLoadEvent(null, null);
        }
        else
        { 
            OnVideoCloseEvent(null, null);
        }
    }

    

    private void OnVideoCloseEvent(System.Object sender, EventArgs args)
    {
        m_WatchAdsBtn.interactable = false;
        m_Mask.gameObject.SetActive(true);
    }

    private void OnVideoLoadEvent(System.Object sender, EventArgs args)
    {
        m_WatchAdsBtn.interactable = true;
        m_Mask.gameObject.SetActive(false);
    }

    /// <summary>
    /// This waits for the end of the frame after the ad reward callback, then runs the signature
    /// sequence and resets with a 1.1 medal multiplier.
    /// </summary>
    private IEnumerator WatchAdsReward()
    {
        yield return new WaitForEndOfFrame();
        SignatureAnimation(() =>
        {
            Reset(1.1f);
        });
    }


    /// <summary>
    /// Only the corner mark and the mask are hidden here. The diamond button itself is left as
    /// configured.
    /// </summary>
    private void SetDiamondResetBtnState()
    {
        vipCornerMark.gameObject.SetActive(false);
        mask.gameObject.SetActive(false);
    }

    private void OnClick(string name)
    {
        switch (name)
        {
            case "PrestigeClose":
                OnPrestigeClose();
                break;
            case "ResetBtn":
                OpenSellAnimation();
                break;
            case "SellClose":
                SellCloseAnimation();
                break;
            case "SellBtn":
                // This opens the tip without touching m_IsUseDiamond, so Reset takes whichever
                // path the flag currently holds.
                m_TipsInterface.SetActive(true);
                break;
            case "UseDiamondBtn":
                OnUseDiamondSell();
                break;
            case "ResetNowBtn":
                OnResetNow();
                break;
            case "WatchAdsBtn":
                OnWatchAds();
                break;
            case "TipsClose":
                OnTipsClose();
                break;
            default:
                break;
        }
    }

    public void OnPrestigeClose()
    {
        // The panel is closed first, and then UIMain is told so it can update its toggle and
        // prestige mark.
        UIManager.Instance().Close("PrestigePanel");

        UIManager.Instance().GetPanel("UIMain").GetComponent<UIMain>().OnTogglePanelClose(gameObject.name);
        UIManager.Instance().GetPanel("UIMain").GetComponent<UIMain>().SetPrestigeMarkState(); 
    }

    private void OnUseDiamondSell()
    {
        // This checks the balance only. The diamonds are actually charged later, inside Reset.
        if (Player.Instance().Diamond < DiamondConfig.resetConsumeDiamond)
        {
            UIManager.Instance().Open("WarningPanel", "Diamond");
        }
        else
        {
            m_TipsInterface.SetActive(true);
            m_IsUseDiamond = true;
        }
    }

    private void OnResetNow()
    {
        SignatureAnimation(() =>
        {
            Reset();
        });
    }

    private void OnWatchAds()
    {
        if (GoogleMobileAdsHelper.instance.IsVideoReady())
        {
            GoogleMobileAdsHelper.instance.ShowRewardBasedVideo(() => {
                StartCoroutine(WatchAdsReward());
            }, null);
        }
        else
        {
            UIManager.Instance().Open("WarningPanel", "ADS");
        }
    }

    private void OnTipsClose()
    {
        m_IsUseDiamond = false;
        m_TipsInterface.SetActive(false);
    }

    /// <summary>
    /// addRate is 1 for the plain confirmation and 1.1 for the ad path. The ad listeners are
    /// removed first, since the panel hands off to the guide panel. On the diamond path, a failed
    /// charge shows a warning, clears the flag and grants nothing.
    /// </summary>
    private void Reset(float addRate = 1)
    {
        GoogleMobileAdsHelper.instance.RemoveRewardVideoLoadedEvent(OnVideoLoadEvent);
        GoogleMobileAdsHelper.instance.RemoveRewardVideoClosedEvent(OnVideoCloseEvent);
        LocalizationManager.Instance().EventClear();
        
        if (m_IsUseDiamond)
        {
            if (Player.Instance().ConsumeDiamond(DiamondConfig.resetConsumeDiamond))
            {
                FacebookAppEvent.DiamondConsume(DiamondConsumeType.Prestige, null);
                // The medals are added to the total (SetMedal adds). The multiplier is floored, so 7
                // medals at 1.1 give 7.
                int setMedalCount = Mathf.FloorToInt(m_ResetMedal * addRate);
                Player.Instance().SetMedal(setMedalCount);
                UnlockNewScene();
                UIManager.Instance().Open("GuidePanel", GuideIndex.ResetAnimation);
                FacebookAppEvent.Prestige(m_AllMedal);
                
                UIManager.Instance().GetPanel("UIMain").GetComponent<UIMain>().SetMapToggleState();
            }
            else
            {
                UIManager.Instance().Open("WarningPanel", "Diamond");
                m_IsUseDiamond = false;
            }
        }
        else
        {
            // The free path grants the same floored amount; for example, 10 medals at 1.1 gives
            // 11. Unlike the diamond path, it passes "ResetAll" to the guide panel and does not
            // refresh the map toggle.
            int setMedalCount = Mathf.FloorToInt(m_ResetMedal * addRate);
            Player.Instance().SetMedal(setMedalCount);
            UnlockNewScene();
            UIManager.Instance().Open("GuidePanel", GuideIndex.ResetAnimation, "ResetAll");
            FacebookAppEvent.Prestige(m_AllMedal);
        }
    }

    private void OpenPrestigeAnimation()
    {
        m_PrestigeBack.localPosition = VectorConfig.prestigePanel_Underframe_Position;
        // After a 1 s pause, the underframe slides from its configured start to y -204, and then
        // the scroll view moves to the unlock progress, capped at 1.
        Sequence sequence = DOTween.Sequence().SetEase(Ease.InSine);
        sequence.AppendInterval(1.0f);
        sequence.Append(m_PrestigeBack.DOLocalMoveY(-204, 0.5f));
        sequence.Append(m_SceneUnlockScroll.DOHorizontalNormalizedPos(Mathf.Min(m_CurrentUnlockProgress, 1.0f), 0.25f));
    }

    private void OpenSellAnimation()
    {
        Sequence sequence = DOTween.Sequence();
        // The frame slides out, the content swaps in the midpoint callback while it is hidden, and
        // then it slides back in.
        sequence.Append(m_PrestigeBack.DOLocalMove(VectorConfig.prestigePanel_Underframe_Position, 0.25f));
        sequence.AppendCallback(() =>
        {
            UpdateSellUI();
            EnableSellInterface();
        });
        sequence.Append(m_PrestigeBack.DOLocalMoveY(-204, 0.25f));
    }

    private void SellCloseAnimation()
    {
        Sequence sequence = DOTween.Sequence();
        // This mirrors OpenSellAnimation but switches back to the prestige view. The sell texts
        // are refreshed anyway.
        sequence.Append(m_PrestigeBack.DOLocalMove(VectorConfig.prestigePanel_Underframe_Position, 0.25f));
        sequence.AppendCallback(() =>
        {
            UpdateSellUI();
            EnablePrestigeInterface();
        });
        sequence.Append(m_PrestigeBack.DOLocalMoveY(-204, 0.25f));
    }

    /// <summary>
    /// The tweens started in the callbacks are not appended to the sequence, so they run alongside
    /// the intervals. The entrance finishes within the 2 s wait, the pen and fill run during the
    /// 1.5 s wait, and action is invoked at about 3.5 s, as the exit tweens begin rather than after
    /// they finish.
    /// </summary>
    private void SignatureAnimation(Action action)
    {
        // The starting pose is reset on every call, so repeated runs begin from the same position
        // and an empty signature.
        m_Animation.localEulerAngles = new Vector3(0, 0, 35);
        m_Animation.localPosition = new Vector3(-1000, 0, 0);
        m_Pen.transform.localPosition = new Vector3(297, -296, 0);
        m_Pen.gameObject.SetActive(false);
        m_Signature.fillAmount = 0;
        DisableAllInterface();

        Sequence sequence = DOTween.Sequence();
        sequence.AppendCallback(() =>
        {
            m_Animation.DOLocalRotate(new Vector3(0, 0, 360), 1.0f);
            m_Animation.DOLocalMove(Vector3.zero, 1.0f);
        });
        sequence.AppendInterval(2.0f);
        sequence.AppendCallback(() =>
        {
            m_Pen.gameObject.SetActive(true);
            m_Pen.Play();
            m_Signature.DOFillAmount(1, 0.5f);
        });
        sequence.AppendInterval(1.5f);
        sequence.AppendCallback(() =>
        {
            m_Animation.DORotate(new Vector3(0, 0, 35), 2.0f);
            m_Animation.DOLocalMoveX(-1000, 2.0f);
            m_Pen.transform.DOLocalMoveX(0, 2.0f);
            action.Invoke();
        });
    }

    private void EnablePrestigeInterface()
    {
        m_PrestigeInterface.SetActive(true);
        m_PrestigeCloseBtn.gameObject.SetActive(true);
        m_SellInterface.SetActive(false);
        m_SellCloseBtn.gameObject.SetActive(false);
    }

    private void EnableSellInterface()
    {
        m_PrestigeInterface.SetActive(false);
        m_PrestigeCloseBtn.gameObject.SetActive(false);
        m_SellInterface.SetActive(true);
        m_SellCloseBtn.gameObject.SetActive(true);
    }

    private void EnableCityImage()
    {
        m_CityImage.gameObject.SetActive(true);
        m_WarningText.gameObject.SetActive(false);
    }

    private void EnableWarningText()
    {
        m_CityImage.gameObject.SetActive(false);
        m_WarningText.gameObject.SetActive(true);
    }

    private void EnableAllInterface()
    {
        m_AllInterface.gameObject.SetActive(true);
    }

    private void DisableAllInterface()
    {
        m_AllInterface.gameObject.SetActive(false);
        m_TipsInterface.SetActive(false);
    }
}
