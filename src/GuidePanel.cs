/*
 * Runs the tutorial overlay and the interstitial-ad prompt. OnShow reads a GuideIndex and an
 * optional reset flag and end callback, then _Start prepares that step. For dialogue steps, the
 * Next button runs OnClick. The start step pays guide money and advances to LevelupFactory1. Later
 * steps slide the guide figure out and call _ShowRect, which animates the background material's
 * _Center, _Width and _Height around a UIMain control and then lets touches pass through.
 * ResetAnimation fades to opaque and switches city. The interstitial flow goes from
 * InterstitialAnimation to OnWatchAds, then WatchInterstitialEndAnimation, and ends in OnClose,
 * which fires the end callback once.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GuidePanel : BaseUI
{
    private Image bg;
    private Text text;
    private Transform guidePerson;
    private Transform dialogueBack;
    private Text dialogueText;
    private Transform money;
    private Transform nextBtn;

    private Material material;

    private Transform hand;
    private Transform arrow;
    private Transform btnArrow;

    [SerializeField]
    private Button m_WatchAdsBtn;
    
    private int _index;

    private float offset;

    /// <summary>
    /// Any non-null second parameter makes ResetAnimation reset the selected city and its warehouse
    /// before changing city.
    /// </summary>
    private object resetState;
    private System.Action adsEndCallback;

    protected override void OnAwake()
    {
        base.OnAwake();

        bg = transform.GetComponent<Image>();
        text = transform.Find("Text").GetComponent<Text>();
        text.text = string.Empty;
        text.gameObject.SetActive(false);

        guidePerson = transform.Find("GuidePerson");

        dialogueBack = transform.Find("DialogueBack");
        dialogueBack.gameObject.SetActive(false);
        dialogueText = dialogueBack.Find("Dialogue").GetComponent<Text>();
        money = dialogueBack.Find("MoneyIcon");
        nextBtn = dialogueBack.Find("NextBtn");

        material = bg.material;
        material.SetFloat("_Width", 0);
        material.SetFloat("_Height", 0);

        btnArrow = transform.Find("ButtonArrow");
        btnArrow.gameObject.SetActive(false);

        arrow = transform.Find("Arrow");
        arrow.gameObject.SetActive(false);
        hand = arrow.Find("Hand");
        hand.gameObject.SetActive(false);

        nextBtn.GetComponent<Button>().onClick.AddListener(OnClick);

        m_WatchAdsBtn.gameObject.SetActive(false);

        // Ratio of the screen's height/width to a 750×1334 layout. A 1080×1920 screen gives about
        // 1.0, and 1080×2340 gives 1,755,000 / 1,440,720 ≈ 1.22. _ShowRect scales vertical
        // positions by it.
        offset = Screen.height * 750 * 1f / (Screen.width * 1334);
    }


    protected override void OnShow(object[] param)
    {
        base.OnShow(param);

        _index = (int)param[0];
        // Only param[0] is required. Missing extra entries become null, and param[2] must be a
        // System.Action when present.
        resetState = param.Length > 1 ? param[1] : null;
        adsEndCallback = param.Length > 2 ? (System.Action)param[2] : null;
        // Blocks touches to the UI below until a step ends by setting raycastTarget to false.
        bg.raycastTarget = true;
        _Start(_index);
    }

    protected override void OnHide()
    {
        base.OnHide();
    }

    private void _Start(int index)
    {
        switch (index)
        {
            case GuideIndex.StartGuide:
                text.gameObject.SetActive(true);
                // The first step chains tweens in order: type the text over 2.5 s, fade the
                // background, slide the figure in by 310, pop the dialogue 0.8 → 1.1 → 1, then
                // pulse the money icon forever.
                text.DOText(LocalizationManager.Instance().getDes("1001"), 2.5f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    text.gameObject.SetActive(false);
                    bg.DOFade(180 / 255f, 1.5f).OnComplete(() =>
                    {
                        guidePerson.DOBlendableLocalMoveBy(new Vector3(310, 0, 0), 0.5f).OnComplete(() =>
                        {
                            dialogueBack.gameObject.SetActive(true);
                            _setDialogue(LocalizationManager.Instance().getDes("1002"));
                            dialogueBack.localScale = 0.8f * Vector3.one;
                            dialogueBack.DOScale(1.1f, 0.2f).OnComplete(() =>
                            {
                                dialogueBack.DOScale(1, 0.1f).OnComplete(() =>
                                {
                                    money.DOScale(0.85f, 0.5f).SetLoops(-1, LoopType.Yoyo);
                                });
                            });
                        });
                    });
                });
                break;
            case GuideIndex.LevelupFactory1:
                _initBgImage();
                _setDialogue(LocalizationManager.Instance().getDes("1003"));
                break;
            case GuideIndex.WorkerDepartment:
                _initBgImage();
                _setDialogue(LocalizationManager.Instance().getDes("1004"));
                break;
            case GuideIndex.LevelupDepartment:
                _initBgImage();
                _setDialogue(LocalizationManager.Instance().getDes("1005"));
                break;
            case GuideIndex.Transfer:
                _initBgImage();
                _setDialogue(LocalizationManager.Instance().getDes("1007"));
                break;
            case GuideIndex.ResetAnimation:
                _initBgImage();
                ResetAnimation();
                break;
            case GuideIndex.Interstitial:
                _initBgImage();
                InterstitialAnimation();
                break;
            default:
                break;
        }
        
    }

    private void OnClick()
    {
        print("guide index:" + _index);

        switch (_index)
        {
            case GuideIndex.StartGuide:
                // Only the start step gives money and saves progress here. It then runs the next
                // step immediately instead of closing.
                CityManager.Instance().GetActiveCity().AddMoney(BattleConfig.GuideMoney);
                GuideLogic.SaveGuideData(_index);
                _index = GuideIndex.LevelupFactory1;
                _Start(_index);
                break;
            case GuideIndex.LevelupFactory1:
                dialogueBack.gameObject.SetActive(false);
                guidePerson.DOBlendableLocalMoveBy(new Vector3(-310, 0, 0), 0.5f).OnComplete(() =>
                {
                    // Each highlight starts only after the figure's 0.5 s slide back ends. The
                    // target is looked up in UIMain at that moment, so the first factory list item
                    // must exist by then.
                    _ShowRect(UIManager.Instance().GetPanel("UIMain").transform.Find("FactoryScrollView").GetComponent<FactorySriaAdapter>().GetItemViewsHolder(0).root, 1);
                });
                break;
            case GuideIndex.WorkerDepartment:
                dialogueBack.gameObject.SetActive(false);
                guidePerson.DOBlendableLocalMoveBy(new Vector3(-310, 0, 0), 0.5f).OnComplete(() =>
                {
                    _ShowRect(UIManager.Instance().GetPanel("UIMain").transform.Find("FactoryScrollView").GetComponent<FactorySriaAdapter>().GetItemViewsHolder(0).root.Find("Inner").Find("UpgradeBtn"), 1);
                });
                break;
            case GuideIndex.LevelupDepartment:
                dialogueBack.gameObject.SetActive(false);
                guidePerson.DOBlendableLocalMoveBy(new Vector3(-310, 0, 0), 0.5f).OnComplete(() =>
                {
                    _ShowRect(UIManager.Instance().GetPanel("UIMain").GetComponent<UIMain>().levelupBtn.transform, 1);
                });
                break;
            case GuideIndex.Transfer:
                dialogueBack.gameObject.SetActive(false);
                guidePerson.DOBlendableLocalMoveBy(new Vector3(-310, 0, 0), 0.5f).OnComplete(() =>
                {
                    _ShowRect(UIManager.Instance().GetPanel("UIMain").GetComponent<UIMain>().transferUpgradeBtn.transform, 1);
                });
                break;
            default:
                break;
        }
    }

    private void _setDialogue(string dialogue)
    {
        dialogueText.text = dialogue;
    }

    private void _ShowRect(Transform target, float duration)
    {
        // Turns the target's world position into this panel's space. The shader centre is then
        // offset by half of the 750 reference width and the scaled 667 height.
        Vector3 pos = this.transform.InverseTransformVector(target.position);
        Vector2 size = target.GetComponent<RectTransform>().sizeDelta;

        
        material.SetVector("_Center", new Vector4(pos.x - 375, pos.y - 667 * offset));// 要减去RectTransform 的 pivot


        // Width and height are half sizes. A 200×80 target animates to 100 and 40 over the
        // duration.
        material.DOFloat(size.x/2, "_Width", duration);
        material.DOFloat(size.y/2, "_Height", duration).OnComplete(()=>
        {
            if(_index==GuideIndex.WorkerDepartment)
            {
                _showBtnArrow(pos+new Vector3(-375,-677*offset-size.y/2-30));
            }
            else if(_index == GuideIndex.LevelupDepartment)
            {
                _showBtnArrow(pos + new Vector3(-375, -677 * offset - size.y / 2 - 30));
            }
            else if(_index == GuideIndex.Transfer)
            {
                _showBtnArrow(pos + new Vector3(-375, -677 * offset - size.y / 2 - 30));
            }
            
            // After the highlight finishes, the panel stops catching touches so the highlighted
            // control can be pressed.
            bg.raycastTarget = false;
        });
    }

    private void _initBgImage()
    {
        m_WatchAdsBtn.gameObject.SetActive(false);
        hand.gameObject.SetActive(false);
        arrow.gameObject.SetActive(false);
        btnArrow.gameObject.SetActive(false);
        // Stops the endless arrow bob from an earlier step before the next one.
        btnArrow.DOKill();

        bg.color = new Color(bg.color.r, bg.color.g, bg.color.b, 180 / 255f);
        guidePerson.GetComponent<RectTransform>().position = new Vector3(0,0,0);
        dialogueBack.gameObject.SetActive(true);
        material.SetFloat("_Width", 0);
        material.SetFloat("_Height", 0);
        money.gameObject.SetActive(false);
    }

    private void _showBtnArrow(Vector3 pos)
    {
        btnArrow.gameObject.SetActive(true);
        btnArrow.localPosition = pos;
        btnArrow.DOBlendableLocalMoveBy(new Vector3(0, 20), 0.5f).SetLoops(-1);
    }

    private void ResetAnimation()
    {
        dialogueBack.gameObject.SetActive(false);
        guidePerson.gameObject.SetActive(false);
        bg.raycastTarget = true;
        // Starts from the ColorConfig.Alpha colour and fades to full opacity over 2 s. The city
        // change runs only after the fade completes.
        bg.color = ColorConfig.Alpha;

        Sequence sequence = DOTween.Sequence();
        sequence.Append(bg.DOFade(1, 2f));
        // Touches are released before the city is reset and changed.
        sequence.AppendCallback(()=> {
            bg.raycastTarget = false;
        });
        sequence.AppendCallback(()=> {
            if(resetState != null)
            {
                CityManager.Instance().ResetCity(CityManager.Instance().SelectedCity);
                WareHouseManager.Instance().ResetWareHouse(CityManager.Instance().SelectedCity);
            }

            CityManager.Instance().ChangeCity(CityManager.Instance().SelectedCity);

        });
    }

    private void InterstitialAnimation()
    {
        m_WatchAdsBtn.interactable = false;
        m_WatchAdsBtn.gameObject.SetActive(false);
        dialogueBack.gameObject.SetActive(false);
        dialogueText.gameObject.SetActive(false);
        nextBtn.gameObject.SetActive(false);
        guidePerson.gameObject.SetActive(true);

        dialogueText.text = AdsLogic.s_dialogueStart;
        // The figure starts at x -310 and slides to local x -375 in 0.5 s, after which the
        // dialogue and button appear.
        guidePerson.transform.position = new Vector3(-310, 0, 0);

        Sequence sequence = DOTween.Sequence();
        sequence.Append(guidePerson.transform.DOLocalMoveX(-375, 0.5f));//商务副官移动到屏幕
        sequence.AppendCallback(()=> {
            dialogueBack.gameObject.SetActive(true);
            dialogueText.gameObject.SetActive(true);
            m_WatchAdsBtn.gameObject.SetActive(true);
        });
        sequence.AppendCallback(()=> {
            m_WatchAdsBtn.interactable = true;
            // Clearing listeners first stops repeated shows from stacking OnWatchAds handlers.
            m_WatchAdsBtn.onClick.RemoveAllListeners();
            m_WatchAdsBtn.onClick.AddListener(OnWatchAds);

        });

    }

    private void WatchInterstitialEndAnimation()
    {
        AdsLogic.SetShowAdsState();
        dialogueText.text = AdsLogic.s_dialogueEnd;
        Sequence sequence = DOTween.Sequence();
        // One second after the ad ends, diamonds are granted with a flight effect and the button
        // becomes the close button.
        sequence.InsertCallback(1f, ()=> {
            WatchAdsReward();
            m_WatchAdsBtn.onClick.AddListener(OnClose);
            m_WatchAdsBtn.interactable = true;
        });
    }

    //--------------------------------------回调方法
    private void OnWatchAds()
    {
        m_WatchAdsBtn.interactable = false;
        // Removes OnWatchAds so the ad cannot be requested twice. The end animation later adds
        // OnClose to the same button.
        m_WatchAdsBtn.onClick.RemoveAllListeners();
        GoogleMobileAdsHelper.instance.ShowInterstitial(WatchInterstitialEndAnimation);
    }

    private void WatchAdsReward()
    {
        Player.Instance().AddDiamond(DiamondConfig.interstitialReward);
        UIManager.Instance().Open("EffectPanel", "DiamondFly", DiamondConfig.interstitialReward);
    }

    private void OnClose()
    {
        UIManager.Instance().Close("GuidePanel");

        if (adsEndCallback != null)
        {
            adsEndCallback.Invoke();
            // Cleared after invoking, so the callback runs at most once per show.
            adsEndCallback = null;
        }
    }
}
