/*
 * Shows one worker row. Refresh stores the WorkerData and draws name, cost, speed, background,
 * head, stage and product image from it. The upgrade button runs data.Upgrade, and the ads button
 * shows a reward video and then runs data.AdsUpgrade as a coroutine; both pass OnRefresh to redraw
 * the level-dependent parts and update UIMain's manager toggle. The owner calls AddMoneyEvent and
 * RemoveMoneyEvent in pairs; their handlers read data, which Refresh sets.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class WorkerItem : MonoBehaviour
{
    public Image headBackImg;
    public Image headImg;
    public Image productImg;
    public Text nameText;
    public Text stageText;
    public Text speedText;
    public Button upgradeBtn;
    public Text moneyText;
    public Button watchAdsBtn;
    public RectTransform watchIcon;
    private UpgradeBtn _watchAdsBtn;
    private UpgradeBtn _upgradeBtn;
    private WorkerData data;
    /// <summary>
    /// Indexed by level in SetNameText, so the index must stay between 0 and 2.
    /// </summary>
    private List<Color> colorList = new List<Color>() {
        new Color(24f / 255, 162f / 255, 7f / 255),
        new Color(34f / 255, 157f / 255, 209f / 255),
        new Color(155f / 255, 89f / 255, 223f / 255)
    };
    void Awake()
    {
        upgradeBtn.onClick.AddListener(OnUpgrade);
        watchAdsBtn.onClick.AddListener(OnWatchAds);
        _watchAdsBtn = watchAdsBtn.GetComponent<UpgradeBtn>();
        _upgradeBtn = upgradeBtn.GetComponent<UpgradeBtn>();
    }

    void Start()
    {

    }

    public void AddMoneyEvent()
    {
        CityManager.Instance().AddMoneyEvent(SetUpgradeBtnState);
        GoogleMobileAdsHelper.instance.AddRewardVideoLoadedEvent(SetWatchAdsBtnState);
        GoogleMobileAdsHelper.instance.AddRewardVideoClosedEvent(SetWatchAdsBtnState);
    }
    public void RemoveMoneyEvent()
    {
        CityManager.Instance().RemoveMoneyEvent(SetUpgradeBtnState);
        GoogleMobileAdsHelper.instance.RemoveRewardVideoLoadedEvent(SetWatchAdsBtnState);
        GoogleMobileAdsHelper.instance.RemoveRewardVideoClosedEvent(SetWatchAdsBtnState);
    }

    public void Refresh(WorkerData data)
    {
        this.data = data;
        SetNameText();
        SetMoneyText();
        SetSpeedText();
        SetHeadBackImg();
        SetUpgradeBtnState();
        SetWatchIconState();
        SetWatchAdsBtnState(null, System.EventArgs.Empty);
        headImg.sprite = ResManager.workerRes[data.HeadRes];
        headImg.SetNativeSize();
        // Text "9" is a format string that takes the stage as its first argument.
        stageText.text = string.Format(LocalizationManager.Instance().GetText("9"), data.stage);
        Dictionary<string, string> tmpl = GameData.getRecord("ProductPipeline", data.stage.ToString());
        // The record is looked up by stage and always shows the first material variant.
        productImg.sprite = ResManager.materialsRes[tmpl["Material"] + "1"];
        productImg.SetNativeSize();
        const float scale = .25f;
        productImg.transform.localScale = Vector3.one * scale;
        // Scaled to a quarter and raised by half its scaled height above -70; a height of 200
        // gives y = -70 + 200 * 0.5 * 0.25 = -45.
        productImg.transform.localPosition = new Vector3(60f, -70f + productImg.transform.GetComponent<RectTransform>().sizeDelta.y * .5f * scale);
    }

    void OnUpgrade()
    {
        data.Upgrade(OnRefresh);
    }

    void OnWatchAds()
    {
        GoogleMobileAdsHelper.instance.ShowRewardBasedVideo(() =>
        {
            // The coroutine starts on this component, so it must still be active when the video
            // reward arrives.
            StartCoroutine(data.AdsUpgrade(OnRefresh));
        });
    }

    void OnRefresh()
    {
        SetNameText();
        SetMoneyText();
        SetSpeedText();
        SetHeadBackImg();
        UIMain.instance.SetManagerToggleState();
    }

    /// <summary>
    /// Below max, the label names the next level with index level: level 0 shows "Lv.1" in the
    /// first green. At max, it uses index level - 1.
    /// </summary>
    void SetNameText()
    {
        if (data.IsLevelMax())
        {
            nameText.text = LocalizationManager.Instance().GetText(data.Name) + "Lv.MAX";
            nameText.color = colorList[data.level - 1];
        }
        else
        {
            nameText.text = LocalizationManager.Instance().GetText(data.Name) + " Lv." + (data.level + 1);
            nameText.color = colorList[data.level];
        }
    }

    void SetMoneyText()
    {
        if (data.IsLevelMax())
        {
            upgradeBtn.gameObject.SetActive(false);
            watchAdsBtn.gameObject.SetActive(false);
        }
        else
        {
            upgradeBtn.gameObject.SetActive(true);
            watchAdsBtn.gameObject.SetActive(true);
            moneyText.text = StringUtil.MoneyFormat(data.GetUpgradeMoney());
        }
    }

    /// <summary>
    /// Same level rule as the name: the next level's acceleration, or level - 1 at max.
    /// </summary>
    void SetSpeedText()
    {
        if (!data.IsLevelMax())
        {
            speedText.text = LocalizationManager.Instance().GetText("5") + " +" + data.GetAccelerationText(data.level);
        }
        else
        {
            speedText.text = LocalizationManager.Instance().GetText("5") + " +" + data.GetAccelerationText(data.level - 1);
        }
    }

    void SetHeadBackImg()
    {
        if (!data.IsLevelMax())
        {
            headBackImg.sprite = ResManager.workerRes["LvBack" + (data.level + 1)];
        }
        else
        {
            headBackImg.sprite = ResManager.workerRes["LvBack" + data.level];
        }
    }

    void SetUpgradeBtnState()
    {
        // Strict comparison: money exactly equal to the cost disables the button and stops its
        // clicks.
        if (data.GetUpgradeMoney() < CityManager.Instance().GetActiveCity().data.money)
        {
            _upgradeBtn.SetEnabled();
            upgradeBtn.enabled = true;
        }
        else
        {
            _upgradeBtn.SetDisabled();
            upgradeBtn.enabled = false;
        }
    }

    void SetWatchAdsBtnState(object obj, System.EventArgs args)
    {
        if (GoogleMobileAdsHelper.instance.IsVideoReady())
        {
            _watchAdsBtn.SetEnabled();
            watchAdsBtn.enabled = true;
        }
        else
        {
            _watchAdsBtn.SetDisabled();
            watchAdsBtn.enabled = true;
        }
    }

    void SetWatchIconState()
    {
        // German text takes a wider offset for the watch icon than the other languages.
        if (GameSave.Instance().saveData.Language == "De")
        {
            watchIcon.anchoredPosition = new Vector2(-58f, 0);
        }
        else
        {
            watchIcon.anchoredPosition = new Vector2(-37f, 0);
        }
    }
}
