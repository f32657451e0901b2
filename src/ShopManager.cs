/*
 * Builds the in-game shop catalogue from the "Shop" records and carries out purchases. The
 * constructor loads every Android record into one master list, then fills the booster and crystal
 * lists by filtering it. OnBuy is the entry point for a purchase. Diamond-priced items spend
 * diamonds and then run the matching Buy method. Real-money items are handed to Purchaser by store
 * product name, and free diamonds are gated behind a rewarded video ad. The three events let UI
 * code refresh directors, the free-award text or the whole shop panel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class ShopManager
{
     /// <summary>
     /// Created on the first call to Instance and returned on every later call.
     /// </summary>
     static ShopManager instance;
     /// <summary>
     /// Master list of every Android product, in record order; despite the name it is a list, not a
     /// dictionary.
     /// </summary>
     List<ProductData> m_ShopDic = new List<ProductData>();
     List<ProductData> m_BoosterDic = new List<ProductData>();
     List<ProductData> m_CrystalDic = new List<ProductData>();

    public event Action DirectorUpdateEvent;
    public event Action FreeAwardTextUpdateEvent;
    public event Action UpdateShopPanel;

    /// <summary>
    /// Order matters: the booster and crystal lists are filtered from m_ShopDic, so LoadShopData
    /// must run first or they stay empty.
    /// </summary>
    public ShopManager()
    {
        LoadShopData();
        LoadBoosterData();
        LoadCrystalData();
    }

    public static ShopManager Instance()
    {
        if (instance == null)
            instance = new ShopManager();
        return instance;
    }

    private void LoadShopData()
    {
        // Each record maps column name to value; a row lacking a SystemType or ID key makes the
        // dictionary indexer throw KeyNotFoundException.
        List<Dictionary<string, string>> records = GameData.getRecords("Shop", null);
        for (int i = 0; i < records.Count; i++)
        {
            // Exact, case-sensitive match; rows for any other platform are skipped.
            if (records[i]["SystemType"] == "Android")
            {
                ProductData productData = new ProductData();
                productData.Init(records[i]["ID"]);
                this.m_ShopDic.Add(productData);
            }
        }
    }

    private void LoadBoosterData()
    {
        for (int i = 0; i < this.m_ShopDic.Count; i++)
        {
            if (this.m_ShopDic[i].ShopType == ShopTag.Booster)
            {
                this.m_BoosterDic.Add(this.m_ShopDic[i]);
            }
        }
    }

    private void LoadCrystalData()
    {
        for (int i = 0; i < this.m_ShopDic.Count; i++)
        {
            // The store's director is sold for real money beside the crystals.
            if (this.m_ShopDic[i].ShopType == ShopTag.Crystal || this.m_ShopDic[i].ShopType == ShopTag.Director)
            {
                this.m_CrystalDic.Add(this.m_ShopDic[i]);
            }
        }
    }

    /// <summary>
    /// Types without a case in the switch, and ProductsType.Free, do nothing. VIP only opens its
    /// panel, and NoAds and Director always go to the store.
    /// </summary>
    public void OnBuy(ProductData data)
    {
        switch (data.ProductType)
        {
            case ProductsType.Money:
                // int.Parse throws on a non-integer Price before any diamonds are taken; the same
                // holds for the three cases below.
                if (Player.Instance().ConsumeDiamond(int.Parse(data.Price)))
                    BuyMoney(data);
                else
                    UIManager.Instance().Open("WarningPanel", "Diamond");
                break;

            case ProductsType.WarehouseMoney:
                if (Player.Instance().ConsumeDiamond(int.Parse(data.Price)))
                    BuyWarehouseMoney(data);
                else
                    UIManager.Instance().Open("WarningPanel", "Diamond");
                break;

            case ProductsType.Prestige:
                if (Player.Instance().ConsumeDiamond(int.Parse(data.Price)))
                    BuyPrestige(data);
                else
                    UIManager.Instance().Open("WarningPanel", "Diamond");
                break;

            case ProductsType.BonusPerFame:
                if (Player.Instance().ConsumeDiamond(int.Parse(data.Price)))
                    BuyBonusPerFame(data);
                else
                    UIManager.Instance().Open("WarningPanel", "Diamond");
                break;

            case ProductsType.VIP:
                UIManager.Instance().Open("VipPanel", null);
                break;

            case ProductsType.Diamond:
                if (data.IapType == IAPType.Free)
                    BuyFree(data);
                else
                    Purchaser.instance.BuyProductID(data.ProductName);
                break;

            case ProductsType.NoAds:
                Purchaser.instance.BuyProductID(data.ProductName);
                break;

            case ProductsType.Free:
                break;

            case ProductsType.Director:
                Purchaser.instance.BuyProductID(data.ProductName);
                break;
        }
    }

    public void BuyMoney(ProductData _data)
    {
        try
        {
            double money = Convert.ToDouble(_data.Vaule) * CityManager.Instance().GetActiveCity().GetMoneyPerSec();
            CityManager.Instance().GetActiveCity().AddMoney((money == 0 ? Convert.ToDouble(_data.Vaule) : money));
            Player.Instance().SetShopList(_data.Id, ProductsType.Money.ToString());
            Sprite icon = ResManager.LoadShopSprite(_data.Icon);
            // The popup is suppressed while Purchaser is restoring earlier purchases.
            if (!Purchaser.instance.isRestore)
                UIManager.Instance().Open("PopupPanel", "UnlockEffect", null, null, icon, StringUtil.MoneyFormat((money == 0 ? Convert.ToDouble(_data.Vaule) : money), true));
        }
        catch (Exception) { }

    }

    /// <summary>
    /// Records the purchase and its rate, parsed with invariant culture, before SetMoneyRate runs.
    /// Unlike BuyMoney, exceptions are rethrown.
    /// </summary>
    public void BuyWarehouseMoney(ProductData _data)
    {
        try
        {
            Player.Instance().SetShopList(_data.Id, ProductsType.WarehouseMoney.ToString());
            Player.Instance().SetShopList(_data.Id, "Rate", float.Parse(_data.Vaule, CultureInfo.InvariantCulture));
            Player.Instance().SetMoneyRate();
            Sprite icon = ResManager.LoadShopSprite(_data.Icon);
            if (!Purchaser.instance.isRestore)
                UIManager.Instance().Open("PopupPanel", "UnlockEffect", null, null, icon, "+" + float.Parse(_data.Vaule, CultureInfo.InvariantCulture).ToString("P0"));
        }
        catch (Exception)
        { throw; }
    }

    public void BuyPrestige(ProductData _data)
    {
        try
        {
            // The new medal count is the current count times Vaule, with a floor of 100. For
            // example, 40 × 1.5 = 60 is raised to 100, while 1000 × 1.5 gives 1500.
            int medal = Mathf.FloorToInt(Player.Instance().Medal * float.Parse(_data.Vaule, CultureInfo.InvariantCulture));
            if (medal < 100)
                medal = 100;

            Player.Instance().SetMedal(medal);
            Player.Instance().SetShopList(_data.Id, ProductsType.Prestige.ToString());
            Sprite icon = ResManager.LoadShopSprite(_data.Icon);
            // Unlike the other handlers, this popup is shown even during a restore.
            UIManager.Instance().Open("PopupPanel", "UnlockEffect", null, null, icon, medal.ToString());
        }
        catch (Exception) { }
    }

    public void BuyBonusPerFame(ProductData _data)
    {
        try
        {
            Player.Instance().SetShopList(_data.Id, ProductsType.BonusPerFame.ToString());
            Player.Instance().SetFameRate();
            Sprite icon = ResManager.LoadShopSprite(_data.Icon);
            if (!Purchaser.instance.isRestore)
                UIManager.Instance().Open("PopupPanel", "UnlockEffect", null, null, icon, "+1%");
        }
        catch (Exception) { }
    }

    public void BuyVIP(ProductData _data)
    {
        // Returns early only when the store initialised and VIP is already set; if initialisation
        // failed, SetVIP runs again.
        if (Purchaser.instance.isInitializationSuccessful && Player.Instance().VIP)
            return;

        Player.Instance().SetVIP(true);

        try
        {
            // Any exception from finding the panel or its component is swallowed, so VIP stays set
            // either way.
            UIManager.Instance().GetPanel("VipPanel").GetComponent<VipPanel>().UpdateButton();
        }
        catch (Exception) { }
    }

    public void BuyDiamond(ProductData _data)
    {
        // The fly effect opens before the diamonds are added; Vaule must parse as an int, or
        // neither happens.
        UIManager.Instance().Open("EffectPanel", "DiamondFly", int.Parse(_data.Vaule));
        Player.Instance().AddDiamond(int.Parse(_data.Vaule));
    }

    public void BuyNoAds(ProductData _data)
    {
        try
        {
            Player.Instance().SetShopList(_data.Id, ProductsType.NoAds.ToString());
            Player.Instance().SetNoAds(true);
            Sprite icon = ResManager.LoadShopSprite(_data.Icon);
            if (!Purchaser.instance.isRestore)
                UIManager.Instance().Open("PopupPanel", "UnlockEffect", null, null, icon, LocalizationManager.Instance().GetText("235"));
        }
        catch (Exception)
        { throw; }
    }

    /// <summary>
    /// Needs a ready video ad and a nonzero free-diamond count. The reward itself is granted only
    /// in OnWatchAds, when the ad's callback runs.
    /// </summary>
    public void BuyFree(ProductData _data)
    {
        if (!GoogleMobileAdsHelper.instance.IsVideoReady())
        {
            UIManager.Instance().Open("WarningPanel", "ADS");
            return;
        }

        // Only zero is treated as exhausted; any nonzero count lets the ad play.
        if (Player.Instance().FreeDiamondTimesByAds != 0)
        {
            GoogleMobileAdsHelper.instance.ShowRewardBasedVideo(() => { OnWatchAds(_data); }, null);
        }
        else
        {
            UIManager.Instance().Open("WarningPanel", "Crystal");
            return;
        }
    }

    /// <summary>
    /// Grants the diamonds, uses up one free attempt, plays the effect, then notifies listeners of
    /// the free-award text.
    /// </summary>
    private void OnWatchAds(ProductData _data)
    {
        Player.Instance().AddDiamond(int.Parse(_data.Vaule));
        Player.Instance().ConsumeFreeDiamondTimesByAds();
        UIManager.Instance().Open("EffectPanel", "DiamondFly", int.Parse(_data.Vaule));
        if (FreeAwardTextUpdateEvent != null)
            FreeAwardTextUpdateEvent();
    }

    /// <summary>
    /// Matches a director by Id, adds an empty save entry for it, registers it and starts it. If
    /// the Id is already in DirectorList, Dictionary.Add throws and the catch swallows it, so the
    /// director is not added and no event fires. If no Id matches, the event still fires.
    /// </summary>
    public void BuyDirector(ProductData _data)
    {
        try
        {
            Dictionary<string, Dictionary<string, object>> directorList = GameSave.Instance().saveData.DirectorList;
            List<DirectorData> list = ManagerManager.Instance().GetDirectorList();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Id == _data.Id)
                {
                    Dictionary<string, object> temp = new Dictionary<string, object>();
                    directorList.Add(list[i].Id, temp);
                    ManagerManager.Instance().AddManager(list[i]);
                    list[i].Start();
                    break;
                }
            }
            if (DirectorUpdateEvent != null)
                DirectorUpdateEvent();
        }
        catch (Exception) { }
    }

    public void UpdateShopItem()
    {
        if (UpdateShopPanel != null)
            UpdateShopPanel();
    }

    /// <summary>
    /// Returns the live list, so changes made by callers change the shop's own data; the two
    /// getters below behave the same way.
    /// </summary>
    public List<ProductData> GetShopDic()
    {
        return m_ShopDic;
    }

    public List<ProductData> GetBoosterDic()
    {
        return m_BoosterDic;
    }

    public List<ProductData> GetCrystalDic()
    {
        return m_CrystalDic;
    }
}
