/*
 * Shows the VIP offer: non-VIP players get a subscribe button that buys the VIP shop product,
 * while VIP players get a button that claims the VIP diamond reward against a saved free-claim
 * counter. Setup runs in OnAwake (product lookup and button listeners) and in OnInit (reward art
 * and colour). Every show brings the panel to the front, refreshes the buttons from the current
 * VIP state and replays a speech-bubble animation that grows the bubble and types out a localized
 * message.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using DG.Tweening;

public class VipPanel : BaseUI {

    #region Variable

    [SerializeField]
    private Button subScriptionsBtn;
    [SerializeField]
    private Button drawDiamondBtn;
    [SerializeField]
    private Image m_RewardBottom;
    [SerializeField]
    private Image m_diamondIcon;
    [SerializeField]
    private RectTransform m_dialogueBack;
    [SerializeField]
    private Text m_dialogueText;
    [SerializeField]
    private Text m_AwardDiamondValue;
    [SerializeField]
    private Button close;
    [SerializeField]
    private Image mask;
    [SerializeField]
    private RectTransform m_AwardDescritbe1;
    [SerializeField]
    private RectTransform m_AwardDescritbe2;
    [SerializeField]
    private Sprite m_AndroidAwardBottom;
    [SerializeField]
    private Sprite m_IosAwardBottom;
    [SerializeField]
    private Sprite m_MedalIcon;
    [SerializeField]
    private Transform m_priceText;
    [SerializeField]
    private Transform m_description;

    /// <summary>
    /// The VIP product found in the shop list by InitData; it stays null if none matches, and
    /// OnSubScription reads its name.
    /// </summary>
    private ProductData data;
    #endregion
    #region System method
    protected override void OnAwake()
    {
        base.OnAwake();
        InitData();
        SetBtnState();
        subScriptionsBtn.onClick.AddListener(OnSubScription);
        close.onClick.AddListener(OnClose);
        drawDiamondBtn.onClick.AddListener(OnDrawDiamond);
    }

    protected override void OnInit()
    {
        base.OnInit();
        SetBottonState();
    }

    protected override void OnShow(params object[] param)
    {
        base.OnShow(param);
        SetSiblingIndex();
        UpdateButton();
        ShowAnimation();
    }

    private void InitData()
    {
        var temp = ShopManager.Instance().GetShopDic();
        for (int i = 0; i < temp.Count; i++)
        {
            // If several products are VIP, the last one in the list wins.
            if(temp[i].ProductType == ProductsType.VIP)
            {
                data = temp[i];
            }
        }
    }

    public void UpdateButton()
    {
        if (Player.Instance().VIP)
        {
            EnableDrawDiamond();
            // The claim mask is lifted only when exactly one free claim is saved; any other count,
            // including zero, keeps the draw button masked.
            if (GameSave.Instance().saveData.VipDiamondTimesBuyFree==1)
            {
                DisableMask();
            }
            else
            {
                EnableMask();
            }
        }
        else
        {
            EnableSubScriptionBtn();
        }
    }
   
    #endregion
    #region Do method
    private void SetBottonState()
    {
        // Uses m_AndroidAwardBottom and description key 71; the colour is RGB 205, 96, 249 scaled
        // to the 0 to 1 range.
        m_AwardDescritbe2.GetComponent<LocalizationImage>().Key = "71";
        m_RewardBottom.sprite = m_AndroidAwardBottom;
        m_AwardDiamondValue.color = new Color(205f/255,96f/255,249f/255);
    }

    private void SetSiblingIndex()
    {
        gameObject.transform.SetAsLastSibling();
    }

    private void SetBtnState()
    {
        m_priceText.gameObject.SetActive(false);
    }

    private void OnClose()
    {
        UIManager.Instance().Close("VipPanel");
    }

    private void OnSubScription()
    {
        Purchaser.instance.BuyProductID(data.ProductName);
    }

    private void OnDrawDiamond()
    {
        // A claim needs at least one saved free claim: it consumes one, adds vipRewardDiamond,
        // plays the diamond fly effect and re-masks the button. Otherwise the crystal warning
        // opens.
        if (GameSave.Instance().saveData.VipDiamondTimesBuyFree >= 1) {
            Player.Instance().ConsumeVipDiamondTimesBuyFree();
            Player.Instance().AddDiamond(DiamondConfig.vipRewardDiamond);
            UIManager.Instance().Open("EffectPanel", "DiamondFly", DiamondConfig.vipRewardDiamond);
            EnableMask();
        }
        else
        {
            UIManager.Instance().Open("WarningPanel", "Crystal");
        }
    }
    #endregion

    #region Func method
    private void EnableSubScriptionBtn()
    {
        subScriptionsBtn.gameObject.SetActive(true);
        drawDiamondBtn.gameObject.SetActive(false);
    }

    private void EnableDrawDiamond()
    {
        subScriptionsBtn.gameObject.SetActive(false);
        drawDiamondBtn.gameObject.SetActive(true);
    }

    private void EnableMask()
    {
        mask.gameObject.SetActive(true);
    }

    private void DisableMask()
    {
        mask.gameObject.SetActive(false);
    }

    private void ShowAnimation()
    {
        // Completes leftover tweens from a previous show, then resets the bubble to a near-zero
        // size at its start position so that each show replays from the same state.
        m_dialogueText.DOComplete(false);
        m_dialogueBack.DOComplete(false);
        m_dialogueText.gameObject.SetActive(false);
        m_dialogueBack.localPosition = new Vector2(-112.25f, 504.93f);
        m_dialogueBack.sizeDelta = new Vector2(0.5f,0.13f);
        // After a 0.5 s delay the bubble moves and grows to 437 by 116 over 0.5 s; after another
        // 0.5 s, text key 75 is typed out over 3 s with rich text enabled.
        Sequence seq = DOTween.Sequence().SetDelay(0.5f).SetEase(Ease.Linear);
        seq.AppendCallback(delegate ()
        {
            m_dialogueBack.DOAnchorPos(new Vector2(106, 447), 0.5f, false);
            m_dialogueBack.DOSizeDelta(new Vector2(437f, 116f), 0.5f, false);
        });
        seq.AppendInterval(0.5f);
        seq.AppendCallback(delegate ()
        {
            string content = LocalizationManager.Instance().GetText("75");
            m_dialogueText.text = string.Empty;
            m_dialogueText.gameObject.SetActive(true);
            m_dialogueText.DOText(content, 3f, true, ScrambleMode.None, null);
        });
    }

    #endregion
}
