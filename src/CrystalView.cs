/*
 * Drives one diamond pack card whose values are supplied through chained setters before Init lays
 * it out. Init picks sprites and toggles the free and paid blocks by IAP type, and gives the
 * product with ID noads its own layout. It also hooks the buy button to the callback given to
 * SetBuyDiamondEvent and passes the card itself, so the handler can read the card's ID, type and
 * diamond count through the getters.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrystalView : MonoBehaviour
{
    [SerializeField]
    private Sprite blue_Botton;
    [SerializeField]
    private Sprite pink_Botton;
    [SerializeField]
    private Sprite purple_Button_Bottom;
    [SerializeField]
    private Sprite green_Button_Bottom;
    [SerializeField]
    private Sprite free_Bottom;
    [SerializeField]
    private Sprite rechargeable_Buttom;


    [SerializeField]
    private Image viewImage;
    [SerializeField]
    private Image diamond_Bottom;
    [SerializeField]
    private Image diamondIcon;
    [SerializeField]
    private Text diamondText;
    [SerializeField]
    private Button buyBtn;
    [SerializeField]
    private Transform Mask;
    [SerializeField]
    private Transform free;
    [SerializeField]
    private Text FreeRewardTime;
    [SerializeField]
    private Transform rechargeable;
    [SerializeField]
    private Text priceText;
    [SerializeField]
    private Text m_name;

    /// <summary>
    /// These fields are filled only by the setters and read by Init and the getters. Changing one
    /// after Init leaves the card as displayed until Init runs again.
    /// </summary>
    private IAPType type;
    private Sprite icon;
    private int diamond;
    private string id;
    private string price;
    private System.Action<CrystalView> buyDiamondEvent;



    private int rewardTime;

    /// <summary>
    /// Each call adds another listener to buyBtn, so Init should run once per card, or a click
    /// invokes buyDiamondEvent once per call.
    /// </summary>
    public void Init()
    {
        m_name.gameObject.SetActive(false);
        diamondIcon.sprite = icon;
        diamondIcon.SetNativeSize();
        diamondText.text = diamond.ToString();
        priceText.text = price;

        if (type == IAPType.Free)
        {
            viewImage.sprite = blue_Botton;
            diamond_Bottom.sprite = free_Bottom;
            buyBtn.GetComponent<Image>().sprite = purple_Button_Bottom;
            FreeEnable();
            RechargeableDisable();
        }
        else
        {
            // The noads product shows its name, hides the diamond back and raises its icon 30
            // units. It still receives the paid sprites and blocks set below.
            if (id == "noads")
            {
                m_name.gameObject.SetActive(true);
                diamond_Bottom.gameObject.SetActive(false);
                diamondIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 30f);
            }
            viewImage.sprite = pink_Botton;
            diamond_Bottom.sprite = rechargeable_Buttom;
            buyBtn.GetComponent<Image>().sprite = green_Button_Bottom;
            FreeDisable();
            RechargeableEnable();
        }
        buyBtn.onClick.AddListener(() =>
        {
            // The callback is invoked without a null check, so SetBuyDiamondEvent must be called
            // before the button can be clicked.
            buyDiamondEvent(this);
        });
    }

    void FreeEnable()
    {
        free.gameObject.SetActive(true);
    }
    void FreeDisable()
    {
        free.gameObject.SetActive(false);
    }
    void RechargeableEnable()
    {
        rechargeable.gameObject.SetActive(true);
    }
    void RechargeableDisable()
    {
        rechargeable.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each setter returns this so the calls can be chained ahead of Init.
    /// </summary>
    public CrystalView SetType(IAPType _type)
    {
        type = _type;
        return this;
    }
    public CrystalView SetIcon(Sprite _icon)
    {
        icon = _icon;
        return this;

    }
    public CrystalView SetDiamond(int _diamond)
    {
        diamond = _diamond;
        return this;
    }
    public CrystalView SetID(string _id)
    {
        id = _id;
        return this;
    }
    public CrystalView SetPrice(string _price)
    {
        price = _price;
        return this;
    }
    public CrystalView SetBuyDiamondEvent(System.Action<CrystalView> _event)
    {
        buyDiamondEvent = _event;
        return this;
    }
    /// <summary>
    /// Unlike the other setters, this one writes to the UI at once, as a count over a fixed limit
    /// of 3, for example 2/3.
    /// </summary>
    public CrystalView SetRewardTime(int time)
    {
        rewardTime = time;
        FreeRewardTime.text = rewardTime + "/3";
        return this;
    }
    public void SetMaskActive(bool _active)
    {
        Mask.gameObject.SetActive(_active);
    }

    public string GetID()
    {
        return this.id;
    }
    public IAPType GetIAPType()
    {
        return this.type;
    }

    public int GetDiamond()
    {
        return this.diamond;
    }
}
