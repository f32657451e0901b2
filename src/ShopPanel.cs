using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shop with two tabs: boosters bought with diamonds (ShopTag.Booster) and diamonds bought through
/// the store or a rewarded video (ShopTag.Crystal). It opens on the tab given as its argument.
/// </summary>
public class ShopPanel : BaseUI
{
    //close button
    public Button closeBtn;
    //booster tab
    public Toggle boosterToggle;
    //crystal (diamond) tab
    public Toggle crystalToggle;
    //booster cards
    public Transform boosterContent;
    //crystal cards
    public Transform crystalContent;
    //card template
    public BoosterView itemPrefab;

    private List<BoosterView> m_BoosterViews = new List<BoosterView>();
    private List<BoosterView> m_CrystalViews = new List<BoosterView>();

    protected override void OnAwake()
    {
        base.OnAwake();
        closeBtn.onClick.AddListener(OnClose);
        boosterToggle.onValueChanged.AddListener((value) => { OnToggleClick(boosterToggle, value); });
        crystalToggle.onValueChanged.AddListener((value) => { OnToggleClick(crystalToggle, value); });
    }

    protected override void OnInit()
    {
        base.OnInit();
        // One card per product, in table order; the lists are parallel to the ShopManager lists.
        CreateItems(ShopManager.Instance().GetBoosterDic(), boosterContent, m_BoosterViews);
        CreateItems(ShopManager.Instance().GetCrystalDic(), crystalContent, m_CrystalViews);
    }

    protected override void OnShow(params object[] param)
    {
        base.OnShow(param);
        UIMain.instance.SetToggleState(gameObject.name, false, ShopTag.Booster);
        ShopManager.Instance().UpdateShopPanel += UpdateItems;
        ShopManager.Instance().FreeAwardTextUpdateEvent += OnFreeAwardTextUpdate;
        GoogleMobileAdsHelper.instance.AddRewardVideoLoadedEvent(OnVideoLoadEvent);
        GoogleMobileAdsHelper.instance.AddRewardVideoClosedEvent(OnVideoCloseEvent);
        //the tab given as the argument
        if ((ShopTag)param[0] == ShopTag.Crystal)
        {
            OnShowCrystal();
        }
        else
        {
            // As in WorkerPanel: a toggle that is already on raises no change event, so the tab
            // is shown directly as well.
            ShowBooster();
            boosterToggle.isOn = true;
        }
    }

    protected override void OnHide()
    {
        base.OnHide();
        ShopManager.Instance().UpdateShopPanel -= UpdateItems;
        ShopManager.Instance().FreeAwardTextUpdateEvent -= OnFreeAwardTextUpdate;
        GoogleMobileAdsHelper.instance.RemoveRewardVideoLoadedEvent(OnVideoLoadEvent);
        GoogleMobileAdsHelper.instance.RemoveRewardVideoClosedEvent(OnVideoCloseEvent);
    }

    /// <summary>
    /// Switches to the crystal tab (WarningPanel's shop button, when the shop is already open).
    /// </summary>
    public void OnShowCrystal()
    {
        ShowCrystal();
        crystalToggle.isOn = true;
    }

    private void OnClose()
    {
        UIManager.Instance().Close(gameObject.name);
        UIMain.instance.OnTogglePanelClose(gameObject.name);
    }

    private void OnToggleClick(Toggle toggle, bool value)
    {
        if (!value)
            return;

        SoundManager.instance.PlaySound("Click");

        switch (toggle.name)
        {
            case "BoosterToggle":
                ShowBooster();
                break;
            case "CrystalToggle":
                ShowCrystal();
                break;
        }
    }

    private void ShowBooster()
    {
        boosterContent.gameObject.SetActive(true);
        crystalContent.gameObject.SetActive(false);
        UpdateItems();
    }

    private void ShowCrystal()
    {
        boosterContent.gameObject.SetActive(false);
        crystalContent.gameObject.SetActive(true);
        UpdateItems();
    }

    private void CreateItems(List<ProductData> list, Transform content, List<BoosterView> views)
    {
        for (int i = 0; i < list.Count; i++)
        {
            BoosterView view = Instantiate(itemPrefab, content);
            // Named after the product's ItemID, so each card can be told apart.
            view.name = list[i].Id;
            view.gameObject.SetActive(true);
            views.Add(view.SetProductData(list[i]));
        }
    }

    private void UpdateItems()
    {
        for (int i = 0; i < m_BoosterViews.Count; i++)
        {
            m_BoosterViews[i].Init();
        }
        for (int i = 0; i < m_CrystalViews.Count; i++)
        {
            m_CrystalViews[i].Init();
        }
        SetFreeMaskActive(!GoogleMobileAdsHelper.instance.IsVideoReady());
    }

    private void OnFreeAwardTextUpdate()
    {
        for (int i = 0; i < m_CrystalViews.Count; i++)
        {
            m_CrystalViews[i].SetFreeAwardText();
        }
    }

    // The free diamond card is masked while no rewarded video is ready.
    private void SetFreeMaskActive(bool isActive)
    {
        List<ProductData> list = ShopManager.Instance().GetCrystalDic();
        for (int i = 0; i < m_CrystalViews.Count; i++)
        {
            m_CrystalViews[i].SetMaskActive(isActive && list[i].IapType == IAPType.Free);
        }
    }

    private void OnVideoLoadEvent(System.Object sender, EventArgs args)
    {
        SetFreeMaskActive(false);
    }

    private void OnVideoCloseEvent(System.Object sender, EventArgs args)
    {
        SetFreeMaskActive(true);
    }
}
