/*
 * Connects the game's shop to Unity IAP as its store listener. InitializePurchasing registers
 * every named shop product under its purchase type and hands itself to UnityPurchasing.Initialize,
 * which answers through OnInitialized or OnInitializeFailed. The controller and extension provider
 * are static, so every Purchaser shares them after the first successful start. On start-up
 * OnInitialized re-grants no-ads and VIP from existing receipts. ProcessPurchase matches a
 * purchased ID to a shop entry and passes it to PurchaseComplete. PurchaseComplete delivers by
 * game product type through ShopManager and skips non-consumables already listed in the player's
 * shop list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class Purchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Only the first Awake sets this. Later copies still call DontDestroyOnLoad and persist too.
    /// </summary>
    public static Purchaser instance = null;
    /// <summary>
    /// Null until OnInitialized stores it, and shared across scenes and instances because it is
    /// static.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    public System.Action initializationSuccessfulEvent;

    public bool isInitializationSuccessful = false;
    /// <summary>
    /// Set while an Apple restore runs. Only a successful restore result clears it.
    /// </summary>
    public bool isRestore = false;
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        // Skips initialization when an earlier instance already has a controller.
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        //添加产品
        List<ProductData> list = ShopManager.Instance().GetShopDic();
        for (int i = 0; i < list.Count; i++)
        {
            ProductData data = list[i];

            // Entries without a store name are never registered, so buying them fails the WithID
            // lookup.
            if (data.ProductName == string.Empty)
            {
                continue;
            }
            switch (data.IapType)
            {
                //Consumable(耗材),NonConsumable(非耗材),Subscription(订阅)
                case IAPType.Consumable:    //耗材
                    builder.AddProduct(data.ProductName, ProductType.Consumable);
                    break;
                case IAPType.NonConsumable: //非耗材
                    builder.AddProduct(data.ProductName, ProductType.NonConsumable);
                    break;
                case IAPType.Subscription:  //订阅
                    builder.AddProduct(data.ProductName, ProductType.Subscription);
                    break;
                case IAPType.Free:          //没有订阅项目
                    break;
            }
        }
        // Initialization is asynchronous. Purchases are possible only after OnInitialized has
        // stored the controller.
        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {

        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// 购买项目
    /// </summary>
    /// <param name="productId"></param>
    public void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            // Returns null for IDs that were not registered during initialization.
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                // The outcome arrives later through ProcessPurchase or OnPurchaseFailed, not
                // through a return value.
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                DebugUtil.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            DebugUtil.Log("BuyProductID FAIL, Not initialized");
        }
    }

    /// <summary>
    /// 恢复购买项目
    /// </summary>
    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            DebugUtil.Log("RestorePurchases FAIL, Not initialized.");
            return;
        }
        //在 IOS 和 OSX 平台上运行的情况下
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            DebugUtil.Log("RestorePurchases started ...");
            IAppleExtensions apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            isRestore = true;
            // Restored transactions are delivered through ProcessPurchase. This callback only
            // reports the outcome, and a false result leaves isRestore set.
            apple.RestoreTransactions((result) =>
            {
                if (result)
                {
                    isRestore = false;
                    //交易完成就刷新城市表现
                    CityManager.Instance().ChangeCity(CityManager.Instance().SelectedCity);
                }
                DebugUtil.Log("RestorePurchases continuing: " + result + ". If no further message, no purchases available to restore");
            });
        }
        else
        {
            DebugUtil.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        DebugUtil.Log("OnInitializedFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// 处理购买
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        var product = e.purchasedProduct.definition;

        //获取区域中购买的产品
        List<ProductData> list = ShopManager.Instance().GetShopDic();

        for (int i = 0; i < list.Count; i++)
        {
            // The first shop entry with a matching name is delivered. With no match nothing is
            // delivered, yet the transaction is still completed.
            if (list[i].ProductName == product.id)
            {
                PurchaseComplete(list[i]);
                break;
            }
        }
        // Complete tells the store the transaction is finished, so it is not offered to
        // ProcessPurchase again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
    }

    /// <summary>
    /// 初始化购买成功,调用这个方法
    /// </summary>
    /// <param name="controller"></param>
    /// <param name="extensions"></param>
    public void OnInitialized(IStoreController controller, IExtensionProvider
    extensions)
    {
        // The flag and the event fire before the controller is stored, so IsInitialized still
        // reports false inside the handlers.
        isInitializationSuccessful = true;
        if (initializationSuccessfulEvent != null)
        {
            initializationSuccessfulEvent();
        }

        DebugUtil.Log("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        //检查子功能是否订阅中
        bool isActiveSubscription = false;
        //检查产品是否具有收据(即已购买)
        for (int i = 0; i < m_StoreController.products.all.Length; i++)
        {
            if (m_StoreController.products.all[i].receipt != null && m_StoreController.products.all[i].hasReceipt)
            {
                switch (m_StoreController.products.all[i].definition.type)
                {
                    case ProductType.Consumable:
                        break;
                    case ProductType.NonConsumable:
                        //复购买非消耗品
                        if (m_StoreController.products.all[i].definition.storeSpecificId == "noads")
                        {
                            Player.Instance().SetNoAds(true);
                        }
                        break;
                    //当订阅时
                    case ProductType.Subscription:
                        SubscriptionManager subscriptionManager = new SubscriptionManager(
                            m_StoreController.products.all[i],
                            m_StoreController.products.all[i].definition.storeSpecificId);

                        SubscriptionInfo subscriptionInfo = subscriptionManager.getSubscriptionInfo();
                        //检查订阅是否有效且未过期
                        if (subscriptionInfo.isSubscribed() == Result.True &&
                            subscriptionInfo.isExpired() == Result.False)
                        {
                            isActiveSubscription = true;
                        }
                        else
                        {
                            isActiveSubscription = false;
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        // Runs on every initialization, so VIP is switched off when no active subscription was
        // found.
        Player.Instance().SetVIP(isActiveSubscription);
    }

    /// <summary>
    /// 报告购买完成 购买在这里完成
    /// </summary>
    /// <param name="data"></param>
    public void PurchaseComplete(ProductData data)
    {
        // A false result means a non-consumable that is already owned, so nothing is delivered
        // again.
        if (!IsRestorePurchases(data))
        {
            return;
        }
        // Routes by the game's ProductType, which is separate from the IapType used for store
        // registration.
        switch (data.ProductType)
        {
            case ProductsType.Money:            //金币
                ShopManager.Instance().BuyMoney(data);
                break;
            case ProductsType.WarehouseMoney:   //仓库金币
                ShopManager.Instance().BuyWarehouseMoney(data);
                break;
            case ProductsType.Prestige:         //威望
                ShopManager.Instance().BuyPrestige(data);
                break;
            case ProductsType.BonusPerFame:     //威望奖励
                ShopManager.Instance().BuyBonusPerFame(data);
                break;
            case ProductsType.VIP:              //VIP
                ShopManager.Instance().BuyVIP(data);
                AppsflyerEvent.PurchaseEvent(data);
                FacebookAppEvent.PurchaseEvent(data.ProductName);
                break;
            case ProductsType.Diamond:          //钻石
                ShopManager.Instance().BuyDiamond(data);
                // Delivers diamonds for every pack but skips the two event reporters for the
                // "10000_diamonds" product name.
                if (data.ProductName != "10000_diamonds")
                {
                    AppsflyerEvent.PurchaseEvent(data);
                    FacebookAppEvent.PurchaseEvent(data.ProductName);
                }
                break;
            case ProductsType.NoAds:            //没有广告(方贴Rmb类型)
                ShopManager.Instance().BuyNoAds(data);
                AppsflyerEvent.PurchaseEvent(data);
                FacebookAppEvent.PurchaseEvent(data.ProductName);
                break;
            case ProductsType.Free:             //没有广告类型(非方贴Rmb类型)
                break;
            case ProductsType.Director:         //投资家
                ShopManager.Instance().BuyDirector(data);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 检查非消耗品的物品是否已被购买过，如果是,不重复交付。
    /// </summary>
    /// <param name="_data"></param>
    /// <returns></returns>
    private bool IsRestorePurchases(ProductData _data)
    {
        // Only non-consumables are checked. Consumables and subscriptions are always delivered.
        if (_data.IapType == IAPType.NonConsumable)
        {
            Dictionary<string, Dictionary<string, float>> storeDic = Player.Instance().shopList;
            // An empty shop list skips the loop and allows delivery. Any list containing the
            // product's Id blocks it.
            for (int i = 0; i < storeDic.Count; i++)
            {
                if (storeDic.ContainsKey(_data.Id))
                {
                    return false;
                }
            }
        }
        return true;
    }
}
