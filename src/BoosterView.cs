/*
 * Fills one shop item card from a ProductData record and sends its buy clicks to ShopManager. A
 * caller passes the record to SetProductData and then calls Init. Init hides every optional
 * element, picks the value icon and price label by shop tab, then adjusts text and visibility by
 * product kind, which can hide the whole card. The buy listener registered in Start calls OnBuy
 * and then reruns Init, so the card rereads player state after each purchase. SetFreeAwardText and
 * SetMaskActive update the free-reward counter and the mask on their own.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

public class BoosterView : MonoBehaviour
{
    #region UI组件
    [Header("UI")]
    public Image itemBack;
    public Image itemIcon;
    public Image restoreIcon;
    public Image ItemValueIcon;
    public Image ItemValueBack;
    public Text itemName;
    public Text itemValueText;
    public Text itemDespribe;
    public Text itemPrice;
    public Text ItemDiamondPriceText;
    public Button buyBtn;
    public Image buyBtnImage;
    public Image freeMaskImage;
    public Transform free;
    public Text freeAwardText;
    public Transform enter;
    public Image noADS;

    #endregion

    /// <summary>
    /// Set only through SetProductData. Init and the buy listener both dereference it, so it must
    /// be assigned before either of them runs.
    /// </summary>
    private ProductData m_Data;

    void Start()
    {
        AddEvent();
    }

    /// <summary>
    /// The optional elements are switched off first, so each call, including the one after a
    /// purchase, starts from the same base layout instead of keeping the last one.
    /// </summary>
    public void Init()
    {
        itemIcon.sprite = ResManager.LoadShopSprite(m_Data.Icon);
        itemIcon.SetNativeSize();
        itemBack.sprite = ResManager.LoadShopSprite(m_Data.BackRes);
        itemValueText.text = m_Data.Vaule;
        itemPrice.text = m_Data.Price;
        ItemDiamondPriceText.text = m_Data.Price;
        itemName.gameObject.SetActive(false);
        free.gameObject.SetActive(false);
        enter.gameObject.SetActive(false);
        noADS.gameObject.SetActive(false);
        restoreIcon.gameObject.SetActive(false);
        // The shop tab sets the value icon and which price label shows. Booster uses the money
        // icon and the diamond price text. Crystal uses the diamond icon and the plain price text,
        // with a separate back for free offers. Any other tab leaves both labels as they were.
        switch (m_Data.ShopType)
        {
            case ShopTag.None:
                break;
            case ShopTag.Booster:
                ItemValueIcon.sprite = ResManager.LoadShopSprite("MoneyIcon");
                ItemValueBack.sprite = ResManager.LoadShopSprite("Money_Un");
                ItemDiamondPriceText.gameObject.SetActive(true);
                itemPrice.gameObject.SetActive(false);
                break;
            case ShopTag.Crystal:
                ItemValueIcon.sprite = ResManager.LoadShopSprite("Diamond");
                if (m_Data.IapType == IAPType.Free)
                {
                    ItemValueBack.sprite = ResManager.LoadShopSprite("FreeReward_Un");
                }
                else
                {
                    ItemValueBack.sprite = ResManager.LoadShopSprite("Diamond_un");
                }
                ItemDiamondPriceText.gameObject.SetActive(false);
                itemPrice.gameObject.SetActive(true);
                break;
            case ShopTag.Director:
                break;
            default:
                break;
        }
        // The product kind then overrides the value text or swaps it for a description. Several
        // kinds deactivate this whole GameObject, depending on player state.
        switch (m_Data.ProductType)
        {
            case ProductsType.Money:
                EnableMoneyBack();
                // Vaule must be an integer string for this kind, since int.Parse throws on a
                // decimal. For example, Vaule 60 with an income of 5 per second gives 300.
                double money = int.Parse(m_Data.Vaule) * CityManager.Instance().GetActiveCity().GetMoneyPerSec();
                
                // When the active city earns nothing per second, Vaule itself is shown, for
                // example 60 instead of 0.
                itemValueText.text = StringUtil.MoneyFormat((money == 0) ? double.Parse(m_Data.Vaule, CultureInfo.InvariantCulture) : money,true);
                break;
            case ProductsType.WarehouseMoney:
                // A non-consumable the player already owns hides its card. This is how the Init
                // call that follows a purchase removes the card.
                gameObject.SetActive(!Player.Instance().IsBuyNonConsumable(m_Data.Id));
                DisableMoneyBack();
                // Vaule is a fraction parsed with the invariant culture, so "0.5" reads the same
                // on every device locale and prints as 50%x followed by the localized text.
                itemDespribe.text = string.Format("{0}%x" + LocalizationManager.Instance().GetText("50"), float.Parse(m_Data.Vaule, CultureInfo.InvariantCulture) * 100f);
                break;
            case ProductsType.Prestige:
                // Shown only when the player has at least one medal and owns more than one city.
                gameObject.SetActive(Player.Instance().Medal > 0 && CityManager.Instance().GetCities().Count > 1);
                DisableMoneyBack();
                itemDespribe.text = string.Format(LocalizationManager.Instance().GetText("51") + "+{0}%", float.Parse(m_Data.Vaule, CultureInfo.InvariantCulture) * 100f);
                break;
            case ProductsType.BonusPerFame:
                gameObject.SetActive(Player.Instance().Medal > 0 && CityManager.Instance().GetCities().Count > 1);
                DisableMoneyBack();
                itemDespribe.text = string.Format(LocalizationManager.Instance().GetText("52") + " +{0}%", float.Parse(m_Data.Vaule, CultureInfo.InvariantCulture) * 100f);
                break;
            case ProductsType.VIP:
                gameObject.SetActive(false);
                break;
            case ProductsType.Diamond:
                EnableMoneyBack();
                // A free diamond offer switches to the purple button, shows the free block with
                // its n/3 counter and hides both price labels, since nothing is charged.
                if (m_Data.IapType == IAPType.Free)
                {
                    buyBtn.GetComponent<Image>().sprite = ResManager.LoadShopSprite("PurpleButton");
                    EnableMoneyBack();
                    free.gameObject.SetActive(true);
                    ItemDiamondPriceText.gameObject.SetActive(false);
                    itemPrice.gameObject.SetActive(false);
                    SetFreeAwardText();
                }
                break;
            case ProductsType.NoAds:
                gameObject.SetActive(!Player.Instance().IsBuyNonConsumable(m_Data.Id));
                DisableMoneyOrItemDespribe();
                noADS.gameObject.SetActive(true);
                // Places the icon at x 0 and 30 units above its anchor for the NoAds layout.
                itemIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 30f);
                break;
            case ProductsType.Free:
                break;
            case ProductsType.Director:
                break;
            default:
                break;
        }
    }

    private void AddEvent()
    {
        // OnBuy runs first so that Init reads the state after the purchase, such as a
        // non-consumable now owned or a changed free count.
        buyBtn.onClick.AddListener(() =>
        {
            ShopManager.Instance().OnBuy(m_Data);
            Init();
        });
    }

    //设置金钱图标
    void EnableMoneyBack()
    {
        ItemValueBack.gameObject.SetActive(true);
        itemDespribe.gameObject.SetActive(false);
    }
    /// <summary>
    /// These helpers switch between the value back and the description. One shows the back, one
    /// shows the description, and one hides both, which the NoAds layout uses.
    /// </summary>
    void DisableMoneyBack()
    {
        ItemValueBack.gameObject.SetActive(false);
        itemDespribe.gameObject.SetActive(true);
    }
    void DisableMoneyOrItemDespribe()
    {
        ItemValueBack.gameObject.SetActive(false);
        itemDespribe.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns this so a caller can chain Init directly after it.
    /// </summary>
    public BoosterView SetProductData(ProductData _data)
    {
        m_Data = _data;
        return this;
    }

    public void SetFreeAwardText()
    {
        // Shows the ad-reward count against a fixed limit of 3, for example 1/3.
        freeAwardText.text = Player.Instance().FreeDiamondTimesByAds + "/3";
    }

    public void SetMaskActive(bool IsActive)
    {
        freeMaskImage.gameObject.SetActive(IsActive);
    }
}
