using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Warehouse upgrade dialog, opened by the main screen's TransferUpgradeBtn. It shows the active
/// city's warehouse level, capacity, speed and upgrade price; the upgrade pays the price from city
/// money.
/// </summary>
public class StrengthenPanel : BaseUI
{
    public Button closeBtn;
    public Button upgradeBtn;
    public Text levelText;
    public Text capacityText;
    public Text speedText;
    public Text priceText;

    protected override void OnAwake()
    {
        base.OnAwake();

        closeBtn.onClick.AddListener(OnClose);
        upgradeBtn.onClick.AddListener(OnUpgrade);
    }

    protected override void OnShow(params object[] param)
    {
        base.OnShow(param);

        CityManager.Instance().AddMoneyEvent(SetUpgradeBtnState);

        UpdateUI();
    }

    protected override void OnHide()
    {
        base.OnHide();
        CityManager.Instance().RemoveMoneyEvent(SetUpgradeBtnState);
    }

    private void UpdateUI()
    {
        WareHouseData whd = WareHouseManager.Instance().GetActiveWareHouse();
        levelText.text = "LV." + whd.data.level;
        capacityText.text = whd.Capacity.ToString();
        speedText.text = whd.GetTimeScale().ToString("0.##") + "X";
        priceText.text = StringUtil.MoneyFormat(whd.UpgradePrice);

        SetUpgradeBtnState();
    }

    private void SetUpgradeBtnState()
    {
        WareHouseData whd = WareHouseManager.Instance().GetActiveWareHouse();
        // As on the main screen, there is no upgrade at the last level.
        upgradeBtn.gameObject.SetActive(!whd.IsLevelMax());
        upgradeBtn.interactable = whd.CanUpgrade();
    }

    private void OnUpgrade()
    {
        WareHouseManager.Instance().GetActiveWareHouse().Upgrade(OnUpgraded);
    }

    private void OnUpgraded()
    {
        UpdateUI();
        UIManager.Instance().GetPanel("UIMain").GetComponent<UIMain>().SetTransferUpgradeBtnState();
    }

    private void OnClose()
    {
        UIManager.Instance().Close(gameObject.name);
    }
}
