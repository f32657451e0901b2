/*
 * Shows one warning dialog whose text and buttons depend on a key passed as the first OnShow
 * parameter. WarningDisplay maps the key to a layout. Each layout sets the localized message,
 * shows or hides the close, cancel and shop buttons, and places the cancel button at one of two
 * configured positions. The key is kept in panelName. OnClose uses it to close the panel that
 * raised the warning, and OnCancel uses it to choose how to dismiss. The shop button opens the
 * shop on its Crystal tab and then dismisses the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class WarningPanel : BaseUI
{
    public Button closeBtn;
    public Button cancelBtn;
    public Button shopBtn;

    public Text warningText;

    private string panelName;

    void Awake()
    {
        closeBtn.onClick.AddListener(OnClose);
        cancelBtn.onClick.AddListener(OnCancel);
        shopBtn.onClick.AddListener(OnShop);
    }

    protected override void OnShow(params object[] param)
    {
        base.OnShow(param);
        // A first parameter that is not a string leaves panelName null. A null key falls to the
        // default branch, which only logs, and makes OnCancel just deactivate the panel.
        panelName = param[0] as string;
        WarningDisplay();
    }

    private void WarningDisplay()
    {
        switch (panelName)
        {
            case "AdvancePanel":
                AdvancePanelDisplay();
                break;
            // The Diamond key uses the booster layout, the only layout that shows the shop button.
            case "Diamond":
                BoosterDisplay();
                break;
            case "Crystal":
                CrystalDisplay();
                break;
            case "ADS":
                AdsDisplay();
                break;
            case "LinkedNetworkSuccessful":
                LinkedNetworkSuccessfulDisplay();
                break;
            case "LinkedNetworkFailed":
                LinkedNetworkFailedDisplay();
                break;
            default:
                DebugUtil.Log("Error");
                break;
        }
    }
    private void BoosterDisplay()
    {
        warningText.text = LocalizationManager.Instance().GetText("32");
        EnableShopBtn();
        DisableCloseBtn();
        EnableCancelBtn();
        cancelBtn.transform.localPosition = VectorConfig.warningPanel_CancelBtn_Position;
    }
    /// <summary>
    /// Only this layout shows the close button, so OnClose's second Close call acts on
    /// AdvancePanel.
    /// </summary>
    private void AdvancePanelDisplay()
    {
        warningText.text = LocalizationManager.Instance().GetText("30");
        EnableCancelBtn();
        EnableCloseBtn();
        DisableShopBtn();
        cancelBtn.transform.localPosition = VectorConfig.warningPanel_CancelBtn_Position;
    }
    /// <summary>
    /// The Crystal, ADS and both network keys share one arrangement: only the cancel button shows,
    /// at the moved position.
    /// </summary>
    private void CrystalDisplay()
    {
        warningText.text = LocalizationManager.Instance().GetText("33");
        EnableCancelBtn();
        DisableShopBtn();
        DisableCloseBtn();
        cancelBtn.transform.localPosition = VectorConfig.warningPanel_CancelBtn_MovePosition;
    }
    private void AdsDisplay()
    {
        warningText.text = LocalizationManager.Instance().GetText("34");
        EnableCancelBtn();
        DisableShopBtn();
        DisableCloseBtn();
        cancelBtn.transform.localPosition = VectorConfig.warningPanel_CancelBtn_MovePosition;
    }
    private void LinkedNetworkSuccessfulDisplay()
    {
        warningText.text = LocalizationManager.Instance().GetText("35");
        EnableCancelBtn();
        DisableShopBtn();
        DisableCloseBtn();
        cancelBtn.transform.localPosition = VectorConfig.warningPanel_CancelBtn_MovePosition;
    }
    private void LinkedNetworkFailedDisplay()
    {
        warningText.text = LocalizationManager.Instance().GetText("35");
        EnableCancelBtn();
        DisableShopBtn();
        DisableCloseBtn();
        cancelBtn.transform.localPosition = VectorConfig.warningPanel_CancelBtn_MovePosition;
    }

    void OnClose()
    {
        // Closes this warning first, then the panel named by the key, so one click dismisses both.
        UIManager.Instance().Close(gameObject.name);
        UIManager.Instance().Close(panelName);
    }

    void OnCancel()
    {
        // Without a key, the dialog is only deactivated instead of being closed through UIManager.
        if (panelName != null)
        {
            UIManager.Instance().Close(gameObject.name);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void OnShop()
    {
        // If the shop panel is already open and active, it switches to its Crystal tab. Otherwise
        // UIMain's shop toggle opens the shop on that tab. Either way, OnCancel then dismisses the
        // warning.
        if (UIManager.Instance().GetPanel("ShopPanel") != null && UIManager.Instance().GetPanel("ShopPanel").gameObject.activeSelf)
        {
            UIManager.Instance().GetPanel("ShopPanel").GetComponent<ShopPanel>().OnShowCrystal();         
        }
        else
        {
            UIManager.Instance().GetPanel("UIMain").GetComponent<UIMain>().SetToggleState("ShopPanel", true ,ShopTag.Crystal);
        }
        OnCancel();
    }

    /// <summary>
    /// These helpers skip a button that is not assigned, so a layout can run on a dialog that lacks
    /// one of them.
    /// </summary>
    private void EnableCloseBtn()
    {
        if (closeBtn != null)
        {
            closeBtn.gameObject.SetActive(true); 
        }
    }
    private void DisableCloseBtn()
    {
        if (closeBtn != null)
        {
            closeBtn.gameObject.SetActive(false); 
        }
    }
    private void EnableCancelBtn()
    {
        if (cancelBtn != null)
        {
            cancelBtn.gameObject.SetActive(true); 
        }
    }
    private void DisableCancelBtn()
    {
        if (cancelBtn != null)
        {
            cancelBtn.gameObject.SetActive(false); 
        }
    }
    private void EnableShopBtn()
    {
        if (shopBtn != null)
        {
            shopBtn.gameObject.SetActive(true); 
        }
    }
    private void DisableShopBtn()
    {
        if (shopBtn != null)
        {
            shopBtn.gameObject.SetActive(false); 
        }
    }
}
