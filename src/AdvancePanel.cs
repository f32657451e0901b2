/*
 * Runs a spin-the-wheel panel that advances a ProductPipeline, passed as param[0] of OnShow.
 * OnShow hooks money, reward-video and AdvanceLogic.ProgressEvent handlers, fills the UI from the
 * "ProductPipeline" and "ProductAdvance" records and initialises AdvanceLogic; OnHide unhooks them
 * all and clears AdvanceLogic. The advance button, or a finished reward video, asks AdvanceLogic
 * for a slot, spins the circle to it, pulses that item, then claims the award and redraws the
 * costs. isRotating blocks a second spin while one runs. When progress reaches AdvanceNum, the
 * panel closes and the pipeline advances.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System.Globalization;

public class AdvancePanel : BaseUI
{
    public Image originIcon;
    public Image advanceIcon;
    public Image progressImage;
    public Text progressText;
    public GameObject circle;
    public Image[] itemImages;
    public Text[] moneyTexts;
    public Text[] itemTexts;
    public Button advanceBtn;
    public Image advanceMask;
    public Text advanceMoneyText;
    public Button videoBtn;
    public Image videoMask;
    public Button closeBtn;
    public Image VipReward;
    protected override void OnAwake()
    {
        base.OnAwake();
    }
    protected override void OnInit()
    {
        base.OnInit();
        AddEvents();
    }

    ProductPipeline ppData;
    Dictionary<string, string> advanceTmpl = new Dictionary<string, string>();
    bool isRotating;
    /// <summary>
    /// Each show adds ShowProgress to ProgressEvent again, so a show without a matching OnHide
    /// would run it twice per event.
    /// </summary>
    protected override void OnShow(object[] param)
    {
        isRotating = false;
        // With "as", a param that is not a ProductPipeline gives null, and Refresh then throws on
        // ppData.id.
        ppData = (param[0] as ProductPipeline);
        CityManager.Instance().AddMoneyEvent(AddMoneyEvent);
        GoogleMobileAdsHelper.instance.AddRewardVideoLoadedEvent(SetBtnsState);
        GoogleMobileAdsHelper.instance.AddRewardVideoClosedEvent(SetBtnsState);
        // Refresh must run first: it calls AdvanceLogic.Init before SetAdvanceBtnState asks
        // AdvanceLogic.GetAdvanceMoney.
        Refresh();
        SetBtnsState(null, System.EventArgs.Empty);
        SetAdvanceBtnState();
        SetVipRewardState();
        AdvanceLogic.ProgressEvent += ShowProgress;
    }

    void AddEvents()
    {
        advanceBtn.onClick.AddListener(OnAdvance);
        videoBtn.onClick.AddListener(OnVideo);
        closeBtn.onClick.AddListener(OnClose);
    }

    void Refresh()
    {
        Dictionary<string, string> tmpl = GameData.getRecord("ProductPipeline", ppData.id);
        advanceTmpl = GameData.getRecord("ProductAdvance", ppData.tmpl["Advance"]);
        originIcon.sprite = ResManager.materialsRes[tmpl["Material"] + ppData.advance.ToString()];
        originIcon.SetNativeSize();
        advanceIcon.sprite = ResManager.masksRes[tmpl["UnlockMask"]];
        advanceIcon.SetNativeSize();
        // The progress bar and its text always start from zero and are only moved by ShowProgress.
        progressImage.fillAmount = 0f;
        progressText.text = "0 / " + advanceTmpl["AdvanceNum"];
        advanceMoneyText.text = StringUtil.MoneyFormat(advanceTmpl["Cost"]);
        for (int i = 0; i < itemImages.Length; i++)
        {
            itemImages[i].sprite = ResManager.materialsRes[tmpl["Material"] + ppData.advance.ToString()];
            itemImages[i].SetNativeSize();
        }
        // Reward labels read the even keys: i=0 reads Item2 and i=1 reads Item4.
        for (int i = 0; i < itemTexts.Length; i++)
        {
            itemTexts[i].text = "+ " + advanceTmpl["Item" + 2*(i+1)];
        }
        // Money labels read the odd keys times Cost: i=0 uses Item1, so Item1 "1.5" with Cost
        // "200" shows 300.
        for (int i = 0; i < moneyTexts.Length; i++)
        {
            moneyTexts[i].text = StringUtil.MoneyFormat(double.Parse(advanceTmpl["Item" + (2 * i + 1)], CultureInfo.InvariantCulture) * double.Parse(advanceTmpl["Cost"], CultureInfo.InvariantCulture));
        }
        AdvanceLogic.Init(ppData.tmpl["Advance"]);
    }

    protected override void OnHide()
    {
        base.OnHide();
        GoogleMobileAdsHelper.instance.RemoveRewardVideoLoadedEvent(SetBtnsState);
        GoogleMobileAdsHelper.instance.RemoveRewardVideoClosedEvent(SetBtnsState);
        CityManager.Instance().RemoveMoneyEvent(AddMoneyEvent);
        AdvanceLogic.Clear();
        AdvanceLogic.ProgressEvent -= ShowProgress;
    }

    void OnAdvance()
    {
        if (!isRotating)
        {
            isRotating = true;
            int slot = AdvanceLogic.Advance(ppData.tmpl["Advance"]);
            // If Advance returns 0 or less, no spin starts, so isRotating is cleared at once.
            isRotating = slot > 0;
            if (slot > 0)
            {
                StartRotate(slot);
            }
        }
    }

    void OnVideo()
    {
        GoogleMobileAdsHelper.instance.ShowRewardBasedVideo(OnReward);
        FacebookAppEvent.AdvanceVideoClick();
    }

    void AddAdvanceVideo()
    {
        if (!isRotating)
        {
            isRotating = true;
            int slot = AdvanceLogic.AdvanceWithVideo();
            if (slot > 0)
            {
                StartRotate(slot);
            }
        }
    }

    void OnClose()
    {
        UIManager.Instance().Open("WarningPanel", gameObject.name);
    }

    void StartRotate(int index)
    {
        // Target z is 1440 (four full turns) minus 60 per slot, so slot 1 ends at 0 and slot 3 at
        // -120; slots sit 60 degrees apart. FastBeyond360 makes the circle actually spin through
        // the full value over 2 seconds.
        circle.transform.DORotate(new Vector3(0, 0, -60 * (index - 1) + 360 * 4), 2f, RotateMode.FastBeyond360).OnStart(() =>
        {
            advanceBtn.gameObject.SetActive(false);
            videoBtn.gameObject.SetActive(false);
        }).OnComplete(() =>
        {
            // Six yoyo loops of 0.25 s pulse the item for 1.5 s and leave it at its first scale.
            transform.Find("TurnTable").Find("Circle").Find("TurnItem" + index).DOScale(1.1f, .25f).SetLoops(6, LoopType.Yoyo).OnComplete(() =>
             {
                 AdvanceLogic.GetAdvanceAward(ppData.tmpl["Advance"], index);
                 for (int i = 0; i < moneyTexts.Length; i++)
                 {
                     // After the award, costs use AdvanceLogic.GetAdvanceMoney rather than the
                     // Cost field of the record.
                     moneyTexts[i].text = StringUtil.MoneyFormat(double.Parse(advanceTmpl["Item" + (2 * i + 1)], CultureInfo.InvariantCulture) * AdvanceLogic.GetAdvanceMoney(ppData.tmpl["Advance"]));
                 }
                 advanceMoneyText.text = StringUtil.MoneyFormat(AdvanceLogic.GetAdvanceMoney(ppData.tmpl["Advance"]));
                 advanceBtn.gameObject.SetActive(true);
                 videoBtn.gameObject.SetActive(true);
                 SetBtnsState(null, System.EventArgs.Empty);
                 SetAdvanceBtnState();
                 isRotating = false;
             });
        });
    }

    void ShowProgress()
    {
        float progressMax = float.Parse(advanceTmpl["AdvanceNum"], CultureInfo.InvariantCulture);
        // Fill is progress over AdvanceNum; progress 3 of 10 tweens the bar to 0.3.
        float amount = AdvanceLogic.progress / progressMax;
        progressImage.DOFillAmount(amount, .5f).OnComplete(() =>
        {
            if (AdvanceLogic.progress >= progressMax)
            {
                UIManager.Instance().Close(gameObject.name);
                ppData.Advance();
            }
            else
            {
                progressText.text = AdvanceLogic.progress.ToString() + " / " + advanceTmpl["AdvanceNum"];
            }
        });
    }

    void AddMoneyEvent()
    {
        // While buttons are hidden during a spin this is skipped; the spin's completion rechecks
        // the state.
        if (advanceBtn.gameObject.activeSelf)
        {
            SetAdvanceBtnState();
        }
    }

    void SetAdvanceBtnState()
    {
        // Strict comparison: money exactly equal to the cost leaves the button masked and
        // disabled.
        if (AdvanceLogic.GetAdvanceMoney(ppData.tmpl["Advance"]) < CityManager.Instance().GetActiveCity().data.money)
        {
            advanceMask.gameObject.SetActive(false);
            advanceBtn.interactable = true;
        }
        else
        {
            advanceMask.gameObject.SetActive(true);
            advanceBtn.interactable = false;
        }
    }

    void OnReward()
    {
        // Invoke finds the method by name, so renaming AddAdvanceVideo stops the video spin
        // without a compile error.
        Invoke("AddAdvanceVideo", .1f);
    }

    void SetBtnsState(object obj, System.EventArgs args)
    {
        if (GoogleMobileAdsHelper.instance.IsVideoReady())
        {
            videoMask.gameObject.SetActive(false);
            videoBtn.interactable = true;
        }
        else
        {
            videoMask.gameObject.SetActive(true);
            videoBtn.interactable = false;
        }
    }

    void SetVipRewardState()
    {
        if (Player.Instance().VIP)
        {
            VipReward.gameObject.SetActive(true);
        }
        else
        {
            VipReward.gameObject.SetActive(false);
        }
    }
}
