/*
 * Drives one production-line panel. Init reads the line's template record and asks BattleData
 * whether the line is locked, then shows either an unlock panel (money, player-level or
 * rewarded-video route) or the running view. A running line loops two DOTween sequences: a
 * material conveyor for show, and a progress-bar cycle whose every completed loop spawns product
 * boxes and, two seconds later, calls ppData.Produce(). Upgrades and unlocks go through BattleData
 * with a callback; that callback plays a door sequence or the star and level-up effects, then
 * refreshes the UI. Player money and level events keep the button states current, and walking
 * workers drop money pickups that pay out through AddDropMoney.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using Newtonsoft.Json.Linq;
using PathologicalGames;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class ProductFactory : MonoBehaviour
{
    /// <summary>
    /// Product slot layout keyed first by child level (the row) and then by box index within that
    /// row; InitProductPos fills it from BattleConfig.goodsPosList.
    /// </summary>
    private Dictionary<int, Dictionary<int, Vector3>> productPos = new Dictionary<int, Dictionary<int, Vector3>>();

    /// <summary>
    /// Factory number as a string; it is the record key, the pipeline key, the suffix for pool
    /// names and part of the displayed titles.
    /// </summary>
    private string _index;

    /// <summary>
    /// Template record for this factory; this class reads its SubLevel, Name, Material, Product,
    /// Video, UnlockLevel, UnlockMask and StrengthenPrice fields.
    /// </summary>
    private Dictionary<string, string> tmpl = new Dictionary<string, string>();

    private Transform distantView;
    private Image distantViewImage;
    private Transform mediumView;
    private Transform machine;

    private Transform leftDoor;
    private Transform rightDoor;

    private Transform innerUI;
    private Transform outerUI;
    private Transform fadeText;

    private Text buildingText;
    private Transform upgradeBtn;
    private Text upgradeMoneyText;

    private Text factoryFloor;
    private Text factoryName;
    private Text factoryLevel;

    private Transform factoryLevelUpIcon;

    private Transform boxFactoryEffect;
    private Transform LightEffect;
    /// <summary>
    /// Children of BoxMergeEffect in hierarchy order; index 0 is the merge target, and the others
    /// are the boxes that fly into it.
    /// </summary>
    private List<Transform> boxList = new List<Transform>();
    /// <summary>
    /// Start positions by boxList index; BoxLevelUpAnimation reads boxPosition[i] for every i from
    /// 1 to boxList.Count - 1, so BoxMergeEffect can have at most six children.
    /// </summary>
    private List<Vector3> boxPosition = new List<Vector3>()
    {
        new Vector3(0, 0, 0),
        new Vector3(0, 72.5f, 0),
        new Vector3(-80, 16, 0),
        new Vector3(80, 16, 0),
        new Vector3(-46, -60, 0),
        new Vector3(39.6f, -60, 0)
    };

    /// <summary>
    /// Stars keyed 1 to 5 by their child names; SetStars and UpdateFactory index it by child level.
    /// </summary>
    private Dictionary<int, GameObject> starList = new Dictionary<int, GameObject>();

    private Text factoryMoney;
    private Text factoryCountdownText;
    private Image factoryProgressImage;

    private Transform unlockPanel;
    private Text unlockTitle;
    private Image unlockMask;
    private Text unlockLevelText;
    private Transform unlockBtn;
    private Text unlockMoneyText;

    private Transform videoBtn;
    private Text videoNumberText;

    private SpawnPool materialPool;
    private SpawnPool productPool;

    /// <summary>
    /// Holds the looping output cycle so StopOutputPipeline can kill it before a door animation
    /// starts a new one.
    /// </summary>
    private Sequence outputSeq;

    private ProductPipeline ppData;

    /// <summary>
    /// Set once the saved video count reaches the template's Video value; OnVideoClosed consumes
    /// it, so the unlock waits until the ad is closed.
    /// </summary>
    private bool isVideoUnlock = false;

    /// <summary>
    /// Caches child references by fixed hierarchy paths and wires the three buttons. If a child is
    /// renamed, Find returns null and the next GetComponent throws. Inner, FadeText, Outer and
    /// UnlockPanel start hidden so that Init decides which of them appear.
    /// </summary>
    private void Awake()
    {
        distantView = transform.Find("DistantView");

        distantViewImage = distantView.GetComponent<Image>();

        mediumView = transform.Find("MediumView");

        machine = mediumView.Find("Machine");

        leftDoor = transform.Find("Door").Find("LeftDoor");

        rightDoor = transform.Find("Door").Find("RightDoor");

        innerUI = transform.Find("Inner");

        innerUI.gameObject.SetActive(false);

        fadeText = innerUI.Find("FactoryEffect/FadeText");

        fadeText.gameObject.SetActive(false);

        outerUI = transform.Find("Outer");

        outerUI.gameObject.SetActive(false);

        buildingText = outerUI.Find("BuildingText").GetComponent<Text>();

        factoryLevelUpIcon = innerUI.Find("FactoryEffect/FactoryLevelUpIcon");

        boxFactoryEffect = innerUI.Find("FactoryEffect/BoxMergeEffect");
        LightEffect = innerUI.Find("FactoryEffect/Light");

        for (int i = 0; i < boxFactoryEffect.childCount; i++)
        {
            boxList.Add(boxFactoryEffect.GetChild(i));
        }

        upgradeBtn = innerUI.Find("FactoryUpgradeBtn");

        upgradeBtn.Find("UpgradeText").GetComponent<Text>().text = LanguageUtil.getDes("2");

        upgradeMoneyText = upgradeBtn.Find("MoneyText").GetComponent<Text>();

        upgradeBtn.GetComponent<Button>().onClick.AddListener(OnUpgrade);

        var factoryNameBg = innerUI.Find("FactoryNameBg");

        factoryFloor = factoryNameBg.Find("FactoryFloorText").GetComponent<Text>();

        factoryName = factoryNameBg.Find("FactoryNameText").GetComponent<Text>();

        factoryLevel = factoryNameBg.Find("FactoryLevelText").GetComponent<Text>();

        var starBg = innerUI.Find("FactoryStarBg");

        // Star1 to Star5 must all exist under FactoryStarBg, and a SubLevel above 5 has no star
        // entry.
        for (int i = 1; i <= 5; i++)
        {
            GameObject star = starBg.Find("Star" + i).gameObject;
            starList.Add(i, star);
        }

        var moneyProgress = innerUI.Find("FactoryProgressBack");

        factoryMoney = moneyProgress.Find("FactoryMoneyText").GetComponent<Text>();

        factoryCountdownText = moneyProgress.Find("FactoryCountdownText").GetComponent<Text>();

        factoryProgressImage = moneyProgress.Find("FactoryProgressImage").GetComponent<Image>();

        unlockPanel = transform.Find("UnlockPanel");

        unlockPanel.gameObject.SetActive(false);

        unlockTitle = unlockPanel.Find("UnlockTitle").GetComponent<Text>();

        unlockMask = unlockPanel.Find("MaterialMaskImage").GetComponent<Image>();

        unlockLevelText = unlockPanel.Find("MaterialMaskImage").Find("UnlockLevelImage").Find("UnlockLevelText")
            .GetComponent<Text>();

        unlockBtn = unlockPanel.Find("UnlockBtn");

        unlockMoneyText = unlockBtn.Find("MoneyText").GetComponent<Text>();

        unlockBtn.GetComponent<Button>().onClick.AddListener(OnUnlock);

        videoBtn = unlockPanel.Find("VideoBtn");

        videoBtn.GetComponent<Button>().onClick.AddListener(OnVideoUnlock);

        videoNumberText = videoBtn.Find("NumberText").GetComponent<Text>();
    }

    /// <summary>
    /// Call after Awake and only once per instance: InitProductPos uses Dictionary.Add, which
    /// throws on a key that already exists.
    /// </summary>
    public void Init(string index)
    {
        //根据工厂号设置工厂基本信息
        _index = index;

        tmpl = GameData.getRecord("ProductPipeline", _index);

        InitProductPos();

        if (BattleData.instance.GetProductPipeline(_index).IsLocked())
        {
            SetFactoryLock();
        }
        else
        {
            SetFactoryRunning();
        }
    }

    /// <summary>
    /// Builds a triangle of positions where row i has i slots, taken in order from goodsPosList
    /// starting at key 1. For SubLevel 3, row 1 takes key 1, row 2 takes keys 2–3 and row 3 takes
    /// keys 4–6, so goodsPosList needs keys 1 through SubLevel*(SubLevel+1)/2.
    /// </summary>
    private void InitProductPos()
    {
        int key = 1;

        for (int i = 1; i <= int.Parse(tmpl["SubLevel"]); i++)
        {
            Dictionary<int, Vector3> row = new Dictionary<int, Vector3>();

            for (int j = 1; j <= i; j++)
            {
                row.Add(j, BattleConfig.goodsPosList[key]);
                key++;
            }

            productPos.Add(i, row);
        }
    }

    /// <summary>
    /// Gives the MaterialFactory and ProductFactory children, and their pools, the factory number
    /// as a suffix, so several factories on screen get distinct pool names. The original child
    /// names no longer exist after this, so it can only run once per instance.
    /// </summary>
    private void InitPools()
    {
        mediumView.Find("MaterialFactory").name = "MaterialFactory" + _index;

        mediumView.Find("MaterialFactory" + _index).gameObject.SetActive(true);

        materialPool = mediumView.Find("MaterialFactory" + _index).GetComponent<SpawnPool>();

        materialPool.poolName = "MaterialFactory" + _index;

        mediumView.Find("ProductFactory").name = "ProductFactory" + _index;

        mediumView.Find("ProductFactory" + _index).gameObject.SetActive(true);

        productPool = mediumView.Find("ProductFactory" + _index).GetComponent<SpawnPool>();

        productPool.poolName = "ProductFactory" + _index;
    }

    /// <summary>
    /// Switches from the locked layout to the running one and loads ppData, which every later
    /// refresh and Produce call reads. It also starts the conveyor. While the line is below max
    /// level, it subscribes to money changes so the upgrade button follows the player's balance;
    /// SetUpgradeBtnState removes that subscription once max is reached.
    /// </summary>
    private void InitRunningFactory()
    {
        InitPools();

        mediumView.gameObject.SetActive(true);

        innerUI.gameObject.SetActive(true);

        outerUI.gameObject.SetActive(false);

        unlockPanel.gameObject.SetActive(false);

        factoryFloor.text = LanguageUtil.getDes("9") + _index + ":";
        factoryName.text = tmpl["Name"];

        ppData = BattleData.instance.GetProductPipeline(_index);

        SetMachine();

        UpdateUI();

        SetStars();

        // The input conveyor runs on its own and is not tied to the output cycle or to outputSeq.
        StartInputPipeline();

        if (!BattleData.instance.GetProductPipeline(_index).IsMax())
        {
            Player.Instance().moneyEvent += AddRunningEvent;
        }
    }

    /// <summary>
    /// Shows video progress as the saved count over the required count, for example "1 / 3", and
    /// hides the money unlock button.
    /// </summary>
    private void ShowVideoBtn()
    {
        videoBtn.gameObject.SetActive(true);
        videoNumberText.text = GameSave.Instance().saveData.UnlockVideo + " / " + tmpl["Video"];
        unlockBtn.gameObject.SetActive(false);
        SetVideoBtnState();
    }

    /// <summary>
    /// Hides the video button and leaves it to SetUnlockBtnState whether the money button appears
    /// and whether it can be clicked.
    /// </summary>
    private void ShowUnlockBtn()
    {
        videoBtn.gameObject.SetActive(false);
        SetUnlockBtnState();
        unlockMoneyText.text = StringUtil.MoneyFormat(tmpl["StrengthenPrice"]);
    }

    /// <summary>
    /// Money-event handler while the line is locked: checks again whether the unlock price is
    /// affordable.
    /// </summary>
    private void AddLockEvent()
    {
        SetUnlockBtnState();
    }

    /// <summary>
    /// Ad-loaded handler: re-evaluates the video button, since a video may now be ready.
    /// </summary>
    private void OnVideoBtnEvent(object sender, EventArgs args)
    {
        SetVideoBtnState();
    }

    /// <summary>
    /// Level-event handler while the line is locked. Once the player reaches UnlockLevel, it
    /// replaces its own level subscription with a money subscription and switches to the money
    /// unlock button. Until then it only logs.
    /// </summary>
    private void AddPlayerLevelEvent()
    {
        if (IsUnlockLevelEnough())
        {
            Player.Instance().levelEvent -= AddPlayerLevelEvent;
            Player.Instance().moneyEvent += AddLockEvent;
            ShowUnlockBtn();
        }
        else
        {
            print("level not eough");
        }
    }

    /// <summary>
    /// Money-event handler while the line is running: refreshes the upgrade button's price and
    /// clickable state.
    /// </summary>
    private void AddRunningEvent()
    {
        SetUpgradeBtnState();
    }

    /// <summary>
    /// Builds the locked view and picks the unlock route. If the player level already meets
    /// UnlockLevel, the money button shows and money changes keep it current. If not, and
    /// GameData.isNull reports no Video value, the line waits for level changes. Otherwise the
    /// video button shows, level changes are watched, and the rewarded-video loaded and closed
    /// events are subscribed.
    /// </summary>
    private void SetFactoryLock()
    {
        distantViewImage.sprite = Resources.Load<SpriteAtlas>("SpriteAtlas/Backgrounds").GetSprite("unlockBg");

        mediumView.gameObject.SetActive(false);

        innerUI.gameObject.SetActive(false);

        unlockPanel.gameObject.SetActive(true);

        // The mask sprite name comes from the template's UnlockMask field; SetNativeSize then
        // resizes the image to that sprite.
        unlockMask.sprite = Resources.Load<SpriteAtlas>("SpriteAtlas/MaterialMasks").GetSprite(tmpl["UnlockMask"]);

        unlockMask.SetNativeSize();

        unlockTitle.text = LanguageUtil.getDes("9") + " " + _index;

        unlockLevelText.text = tmpl["UnlockLevel"];

        if (IsUnlockLevelEnough())
        {
            ShowUnlockBtn();

            Player.Instance().moneyEvent += AddLockEvent;
        }
        else if (GameData.isNull(tmpl["Video"]))
        {
            ShowUnlockBtn();

            //监听人物等级
            Player.Instance().levelEvent += AddPlayerLevelEvent;
        }
        else
        {
            ShowVideoBtn();

            //监听人物等级
            Player.Instance().levelEvent += AddPlayerLevelEvent;

            //观看视频计数
            GoogleMobileAdsHelper.instance.GetRewardVideo().OnAdLoaded += OnVideoBtnEvent;

            GoogleMobileAdsHelper.instance.GetRewardVideo().OnAdClosed += OnVideoClosed;
        }
    }

    /// <summary>
    /// Used when the line is already unlocked at Init; unlike UnlockFactory, it starts the output
    /// cycle at once with no door animation.
    /// </summary>
    private void SetFactoryRunning()
    {
        InitRunningFactory();

        innerUI.gameObject.SetActive(true);

        StartOutputPipeline();
    }

    private void UpdateUI()
    {
        SetFactoryLevel();

        SetFactoryMoney();

        SetUpgradeBtnState();
    }

    /// <summary>
    /// Endless loop: every 1.5 s, a material spawns at the pool origin with the template's material
    /// sprite. It slides 200 units left over 2 s and returns to the pool, so up to two materials
    /// overlap on the belt.
    /// </summary>
    private void StartInputPipeline()
    {
        Sequence seq = DOTween.Sequence();
        seq.AppendCallback(() =>
        {
            Transform material = materialPool.Spawn("Material");

            material.Find("Image").GetComponent<Image>().sprite = Resources.Load<SpriteAtlas>("SpriteAtlas/Materials").GetSprite(tmpl["Material"]);

            material.Find("Image").GetComponent<Image>().SetNativeSize();

            material.localPosition = new Vector3(0, 0, 0);

            material.DOBlendableLocalMoveBy(new Vector3(-200, 0, 0), 2.0f).SetEase(Ease.Linear).OnComplete(() =>
            {
                materialPool.Despawn(material);
            });

        });
        seq.AppendInterval(1.5f);
        seq.SetLoops(-1);
    }

    /// <summary>
    /// The cycle length is read from ppData only here; a new interval takes effect only after
    /// StopOutputPipeline and another StartOutputPipeline.
    /// </summary>
    private void StartOutputPipeline()
    {
        outputSeq = StartOutputSeq(ppData.GetProductInterval());
    }

    private void StopOutputPipeline()
    {
        if (outputSeq != null)
        {
            outputSeq.Kill();

            outputSeq = null;
        }
    }

    /// <summary>
    /// One loop fills the progress bar to 1 over interval seconds. OnUpdate works out the remaining
    /// time from the fill: with interval 10 and fill 0.3, the countdown shows 7 seconds.
    /// OnStepComplete fires at the end of each loop, so Produce runs once per interval.
    /// </summary>
    private Sequence StartOutputSeq(float interval)
    {
        Sequence seq = DOTween.Sequence();

        seq.Append(factoryProgressImage.DOFillAmount(1f, interval).SetEase(Ease.Linear))
        .OnStart(() =>
        {
            factoryProgressImage.fillAmount = 0;

            factoryCountdownText.text = StringUtil.CountdownFormatHMSM(interval);
        }).OnUpdate(() =>
        {
            factoryCountdownText.text = StringUtil.CountdownFormatHMSM((1f - factoryProgressImage.fillAmount) * interval);
        }).OnStepComplete(() =>
        {
            Produce();
        })
        .SetLoops(-1);

        return seq;
    }

    /// <summary>
    /// Spawns one box per child level at that row of productPos; for example, child level 3 uses
    /// slots 1, 2 and 3 of row 3, so the child level must lie between 1 and SubLevel. The box
    /// sprite follows the parent level and the icon follows the template's Product. Each box slides
    /// 500 units left over 2 s, and after the same 2 s ppData.Produce() is called.
    /// </summary>
    private void Produce()
    {
        Sequence seq = DOTween.Sequence();

        seq.AppendCallback(() =>
        {
            for (int i = 1; i <= ppData.GetChildLevel(); i++)
            {
                Transform product = productPool.Spawn("Product");

                product.Find("Box").GetComponent<Image>().sprite = Resources.Load<SpriteAtlas>("SpriteAtlas/Boxes").GetSprite("Box" + ppData.GetParentLevel());

                product.Find("Box").GetComponent<Image>().SetNativeSize();

                product.Find("Box").Find("Icon").GetComponent<Image>().sprite = Resources.Load<SpriteAtlas>("SpriteAtlas/Products").GetSprite(tmpl["Product"]);

                product.localPosition = productPos[ppData.GetChildLevel()][i];

                product.DOBlendableLocalMoveBy(new Vector3(-500, 0, 0), 2.0f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    productPool.Despawn(product);
                });
            }

        });
        seq.AppendInterval(2f);
        seq.AppendCallback(() =>
        {
            ppData.Produce();
        });
    }

    /// <summary>
    /// Records the guide step and asks BattleData to upgrade; UpdateFactory is passed as the
    /// callback, so the visual upgrade runs only when BattleData invokes it.
    /// </summary>
    private void OnUpgrade()
    {
        GuideLogic.HideGuidePanel();

        GuideLogic.SaveGuideData(GuideStepDefine.factory_upgrade_one);

        BattleData.instance.UpdateProductPipeline(_index, UpdateFactory);

        SoundManager.instance.PlaySound("Click");
    }

    /// <summary>
    /// Only when UnlockProductPipeline returns true does it drop the locked-state ad-loaded and
    /// money subscriptions and open the unlock popup. By the time this button is visible,
    /// AddPlayerLevelEvent has already dropped the level subscription or it was never added.
    /// </summary>
    private void OnUnlock()
    {
        GuideLogic.HideGuidePanel();

        GuideLogic.SaveGuideData(GuideStepDefine.factory_unlock_finish);

        if (BattleData.instance.UnlockProductPipeline(_index, UnlockFactory))
        {
            GoogleMobileAdsHelper.instance.GetRewardVideo().OnAdLoaded -= OnVideoBtnEvent;

            Player.Instance().moneyEvent -= AddLockEvent;

            UIManager.Instance().Open("PopupPanel", new object[] { "UnlockEffect", tmpl["Material"] });
        }
    }

    /// <summary>
    /// Shows a rewarded ad with AddUnlockVideo as the reward callback.
    /// </summary>
    private void OnVideoUnlock()
    {
        GoogleMobileAdsHelper.instance.ShowRewardBasedVideo(AddUnlockVideo, null);
    }

    /// <summary>
    /// Counts a watched ad in a single saved counter, not one per factory. Reaching the template's
    /// Video count (the third ad when Video is 3) resets the counter to 0 and sets isVideoUnlock,
    /// which leaves the unlock to OnVideoClosed. Below that count, only the button text is
    /// refreshed.
    /// </summary>
    private void AddUnlockVideo()
    {
        GameSave.Instance().saveData.UnlockVideo += 1;

        if (GameSave.Instance().saveData.UnlockVideo >= int.Parse(tmpl["Video"]))
        {
            isVideoUnlock = true;

            GameSave.Instance().saveData.UnlockVideo = 0;
        }
        else
        {
            ShowVideoBtn();
        }
    }

    /// <summary>
    /// Acts only after the required count has been reached. It unsubscribes itself and delays
    /// UnlockByVideo by 0.1 s through Invoke, which finds the method by its name string.
    /// </summary>
    private void OnVideoClosed(object sender, EventArgs args)
    {
        if (isVideoUnlock)
        {
            isVideoUnlock = false;

            GoogleMobileAdsHelper.instance.GetRewardVideo().OnAdClosed -= OnVideoClosed;

            Invoke("UnlockByVideo", 0.1f);
        }
    }

    /// <summary>
    /// Unlocks by the video route without checking a result, then removes every locked-state
    /// subscription and opens the unlock popup.
    /// </summary>
    private void UnlockByVideo()
    {
        BattleData.instance.UnlockProductPipelineWithVideo(_index, UnlockFactory);

        Player.Instance().moneyEvent -= AddLockEvent;

        Player.Instance().levelEvent -= AddPlayerLevelEvent;

        GoogleMobileAdsHelper.instance.GetRewardVideo().OnAdLoaded -= OnVideoBtnEvent;

        UIManager.Instance().Open("PopupPanel", new object[] { "UnlockEffect", tmpl["Material"] });
    }

    /// <summary>
    /// Plays the door sequence. At its start, the running layout is built; when it ends, the UI is
    /// refreshed and the output cycle begins. The middle callback of LockDoor also applies the
    /// stars and machine for the new level while the doors are shut.
    /// </summary>
    private void UnlockFactory()
    {
        LockDoor().OnStart(() =>
        {
            innerUI.gameObject.SetActive(true);

            InitRunningFactory();

            SoundManager.instance.PlaySound("FactoryUnlock");

        }).OnComplete(() =>
        {
            innerUI.gameObject.SetActive(true);

            outerUI.gameObject.SetActive(false);

            UpdateUI();

            StartOutputPipeline();
        });
    }

    /// <summary>
    /// A child level of 1 after an upgrade takes the door route: the output cycle stops, the doors
    /// close and reopen, and the box-merge effect plays afterwards. Any other child level plays
    /// effects in place: the button animation, the newly reached star and the rising level-up icon.
    /// </summary>
    private void UpdateFactory()
    {
        if (ppData.GetChildLevel() == 1)
        {
            LockDoor().OnStart(() =>
            {
                innerUI.gameObject.SetActive(true);

                StopOutputPipeline();

                SoundManager.instance.PlaySound("FactoryUnlock");

            }).OnComplete(() =>
            {
                outerUI.gameObject.SetActive(false);

                UpdateUI();

                StartOutputPipeline();

                BoxLevelUpAnimation();
            });
        }
        else
        {
            upgradeBtn.GetComponent<UpgradeBtn>().Play();

            UpdateUI();

            // Indexed by the new child level, so that level must be between 1 and 5.
            starList[ppData.GetChildLevel()].GetComponent<Star>().Play();

            FactoryLevelUpAnimation();
        }
    }

    /// <summary>
    /// Both doors move offset = 162*2 + 24 = 348 units toward each other over 0.5 s. They stay shut
    /// for doorLockTime while Outer shows the building text, then move back. The right door's moves
    /// are inserted at absolute times 0 and doorLockTime + 0.5 so that they mirror the left door's
    /// appended moves. Callers attach their own OnStart and OnComplete to the returned sequence.
    /// </summary>
    private Sequence LockDoor()
    {
        float offset = 162 * 2 + 24;

        // Created once so that the later callback stops the same coroutine instance it started.
        IEnumerator routine = SetBuildingText();

        Sequence seq = DOTween.Sequence();

        //关门
        seq.Append(leftDoor.DOBlendableLocalMoveBy(new Vector3(offset, 0, 0), 0.5f));

        seq.AppendCallback(() =>
        {
            outerUI.gameObject.SetActive(true);

            StartCoroutine(routine);
        });

        seq.AppendInterval(BattleConfig.doorLockTime);

        seq.AppendCallback(() => {

            StopCoroutine(routine);

            outerUI.gameObject.SetActive(false);

            SetStars();

            SetMachine();
        });

        seq.Append(leftDoor.DOBlendableLocalMoveBy(new Vector3(-offset, 0, 0), 0.5f));

        //开门

        seq.Insert(0, rightDoor.DOBlendableLocalMoveBy(new Vector3(-offset, 0, 0), 0.5f));

        seq.Insert(BattleConfig.doorLockTime + 0.5f, rightDoor.DOBlendableLocalMoveBy(new Vector3(offset, 0, 0), 0.5f));

        return seq;
    }

    /// <summary>
    /// Completes any running tweens on the icon first, so repeated upgrades restart from a known
    /// state. It then resets the icon to y = -35 and full opacity, moves it to y = 46 over 0.5 s,
    /// and fades it out over the last 0.2 s after a 0.3 s delay.
    /// </summary>
    private void FactoryLevelUpAnimation()
    {
        factoryLevelUpIcon.DOComplete();

        factoryLevelUpIcon.GetComponent<Image>().DOComplete();

        Vector3 originPos = factoryLevelUpIcon.localPosition;

        factoryLevelUpIcon.localPosition = new Vector3(originPos.x, -35, originPos.z);

        factoryLevelUpIcon.GetComponent<Image>().color = new Color(1, 1, 1, 1);

        if (!factoryLevelUpIcon.gameObject.activeSelf)
        {
            factoryLevelUpIcon.gameObject.SetActive(true);
        }

        factoryLevelUpIcon.DOLocalMoveY(46, 0.5f).SetEase(Ease.Linear);

        factoryLevelUpIcon.GetComponent<Image>().DOColor(new Color(1, 1, 1, 0), .2f).SetDelay(.3f).SetEase(Ease.Linear);
    }

    /// <summary>
    /// boxList[0] is the merge target and starts hidden at zero scale. At parent level 1, the
    /// previous box sprite ID is 0 and nothing plays. Otherwise each other box returns to its
    /// boxPosition slot with the previous level's box sprite, shrinks over 1 s while moving to the
    /// target over 0.7 s, and is then hidden. At 0.7 s the target grows with the new level's sprite
    /// and the light spins; 2 s later both hide.
    /// </summary>
    private void BoxLevelUpAnimation()
    {
        Transform endPos = boxList[0];

        endPos.localScale = Vector3.zero;

        int oldBoxSpriteID = ppData.GetParentLevel() - 1;

        if (oldBoxSpriteID == 0)
        {
            return;
        }

        Sequence seq = DOTween.Sequence();

        seq.AppendCallback(() =>
        {
            for (int i = 1; i < boxList.Count; i++)
            {
                Transform oldBox = boxList[i];

                oldBox.localPosition = boxPosition[i];

                oldBox.localScale = Vector3.one;

                oldBox.DORewind();

                oldBox.gameObject.SetActive(true);

                oldBox.GetComponent<Image>().sprite = Resources.Load<SpriteAtlas>("SpriteAtlas/Boxes").GetSprite("Box" + oldBoxSpriteID);

                oldBox.GetChild(0).GetComponent<Image>().sprite = Resources.Load<SpriteAtlas>("SpriteAtlas/Products").GetSprite(tmpl["Product"]);

                oldBox.GetChild(0).GetComponent<Image>().SetNativeSize();

                oldBox.DOScale(Vector3.zero, 1);

                oldBox.DOLocalMove(endPos.localPosition, 0.7f).OnComplete(() =>
                {
                    oldBox.gameObject.SetActive(false);

                    oldBox = null;
                });
            }
        });

        seq.AppendInterval(.7f);

        seq.AppendCallback(() =>
        {
            endPos.DOScale(Vector3.one, 0.5f);

            LightEffect.gameObject.SetActive(true);

            endPos.gameObject.SetActive(true);

            // Started by name so the final callback can stop it with StopCoroutine using the same
            // string.
            StartCoroutine("LightRotate");

            endPos.GetComponent<Image>().sprite = Resources.Load<SpriteAtlas>("SpriteAtlas/Boxes").GetSprite("Box" + ppData.GetParentLevel());

            endPos.GetChild(0).GetComponent<Image>().sprite = Resources.Load<SpriteAtlas>("SpriteAtlas/Products").GetSprite(tmpl["Product"]);

            endPos.GetChild(0).GetComponent<Image>().SetNativeSize();
        });

        seq.AppendInterval(2);

        seq.AppendCallback(() =>
        {
            boxList[0].gameObject.SetActive(false);
            LightEffect.gameObject.SetActive(false);
            StopCoroutine("LightRotate");
        });
    }

    /// <summary>
    /// Turns the light one degree about z per frame, so the spin speed depends on frame rate.
    /// </summary>
    private IEnumerator LightRotate()
    {
        while (true)
        {
            LightEffect.Rotate(Vector3.forward);

            yield return null;
        }
    }

    /// <summary>
    /// Shows the localized text with its last 3, 2, 1 and then 0 characters cut off, one step every
    /// 0.3 s, then starts again at 3. A 10-character text shows lengths 7, 8, 9, 10, 7, and so on.
    /// The text needs at least 3 characters for Substring, and the loop runs until LockDoor stops
    /// it.
    /// </summary>
    private IEnumerator SetBuildingText()
    {
        int count = 3;

        string fullText = LanguageUtil.getDes("8");

        while (count >= 0)
        {
            buildingText.text = fullText.Substring(0, fullText.Length - count);

            count--;

            if (count < 0)
            {
                count = 3;
            }

            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// At max level, a second localized entry replaces the level number.
    /// </summary>
    private void SetFactoryLevel()
    {
        if (ppData.IsMax())
        {
            factoryLevel.text = LanguageUtil.getDes("10") + " " + LanguageUtil.getDes("16");
        }
        else
        {
            factoryLevel.text = LanguageUtil.getDes("10") + " " + ppData.GetLevel();
        }
    }

    /// <summary>
    /// Shows the per-box price followed by the box count, for example "X 3" at child level 3.
    /// </summary>
    private void SetFactoryMoney()
    {
        factoryMoney.text = StringUtil.MoneyFormat(ppData.GetProducePrice(), false) + " X " + ppData.GetChildLevel();
    }

    /// <summary>
    /// The button is visible only once the level requirement is met. It is clickable only while
    /// StrengthenPrice is strictly below the player's money. UpgradeBtn and the Button component
    /// are always switched together.
    /// </summary>
    private void SetUnlockBtnState()
    {
        if (IsUnlockLevelEnough())
        {
            unlockBtn.gameObject.SetActive(true);

            if (IsMoneyEnough(double.Parse(tmpl["StrengthenPrice"])))
            {
                unlockBtn.GetComponent<UpgradeBtn>().SetEnabled();

                unlockBtn.GetComponent<Button>().enabled = true;
            }
            else
            {
                unlockBtn.GetComponent<UpgradeBtn>().SetDisabled();

                unlockBtn.GetComponent<Button>().enabled = false;
            }
        }
        else
        {
            unlockBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Enabled only while the ads helper reports that a video is ready.
    /// </summary>
    private void SetVideoBtnState()
    {
        if (GoogleMobileAdsHelper.instance.IsVideoReady())
        {
            videoBtn.GetComponent<UpgradeBtn>().SetEnabled();

            videoBtn.GetComponent<Button>().enabled = true;
        }
        else
        {
            videoBtn.GetComponent<UpgradeBtn>().SetDisabled();

            videoBtn.GetComponent<Button>().enabled = false;
        }
    }

    /// <summary>
    /// The background sprite ("bg" plus level) and the machine upgrade both follow the parent
    /// level, not the child level.
    /// </summary>
    private void SetMachine()
    {
        string level = ppData.GetParentLevel().ToString();

        distantViewImage.sprite = Resources.Load<SpriteAtlas>("SpriteAtlas/Backgrounds").GetSprite("bg" + level);

        machine.GetComponent<MachineEffect>().Upgrade(level);
    }

    /// <summary>
    /// At max level, the button hides and the money subscription is removed; removing a handler
    /// that is not subscribed does nothing to a C# event. Below max, the price comes from ppData
    /// and, as with unlocking, the money must be strictly above it.
    /// </summary>
    private void SetUpgradeBtnState()
    {
        if (ppData.IsMax())
        {
            upgradeBtn.gameObject.SetActive(false);

            Player.Instance().moneyEvent -= AddRunningEvent;
        }
        else
        {
            double strengthenPrice = ppData.GetStrengthenPrice();

            upgradeMoneyText.text = StringUtil.MoneyFormat(strengthenPrice, true);

            if (strengthenPrice < Player.Instance().GetMoney())
            {
                upgradeBtn.GetComponent<UpgradeBtn>().SetEnabled();

                upgradeBtn.GetComponent<Button>().enabled = true;
            }
            else
            {
                upgradeBtn.GetComponent<UpgradeBtn>().SetDisabled();

                upgradeBtn.GetComponent<Button>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Shows stars 1 up to the child level and hides the rest up to SubLevel; stars above SubLevel
    /// are left unchanged.
    /// </summary>
    private void SetStars()
    {
        for (int i = 1; i <= int.Parse(tmpl["SubLevel"]); i++)
        {
            if (i <= ppData.GetChildLevel())
            {
                starList[i].GetComponent<Star>().Show();
            }
            else
            {
                starList[i].GetComponent<Star>().Hide();
            }
        }
    }

    /// <summary>
    /// Strict comparison: having exactly the amount is not enough.
    /// </summary>
    private bool IsMoneyEnough(double money)
    {
        if (money < Player.Instance().GetMoney())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A player level equal to UnlockLevel is enough.
    /// </summary>
    private bool IsUnlockLevelEnough()
    {
        if (int.Parse(tmpl["UnlockLevel"]) <= Player.Instance().GetLevel())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Spawns a worker under the background that walks 750 units over GetSpeed() seconds: it starts
    /// at x = -375 when dir is 1, or x = 375 when dir is -1, and is destroyed at the end. The
    /// rotation is -180 degrees for dir 1 and 0 degrees for dir -1. WithGoods is set true only when
    /// the worker walks with dir -1.
    /// </summary>
    public void StartWorker(Worker worker)
    {
        GameObject workerGo = UIAnimationUtil.AddAni("Worker/" + worker.GetRes(), distantView);

        int dir = UnityEngine.Random.Range(-1f, 1f) > 0 ? 1 : -1;

        float moneyPos;

        // moneyPos is the fraction of the walk at which money drops. It is 0.24–0.57 going right
        // and mirrored to 0.43–0.76 going left, so both directions drop between x = -195 and x =
        // 52.5.
        if (dir > 0)
        {
            moneyPos = UnityEngine.Random.Range(0.24f, 0.57f);
        }
        else
        {
            moneyPos = 1 - UnityEngine.Random.Range(0.24f, 0.57f);
        }

        workerGo.transform.localPosition = new Vector3(-375 * dir, -40, 0);

        workerGo.transform.localRotation = Quaternion.Euler(0, -90 - 90 * dir, 0);

        workerGo.transform.DOBlendableLocalMoveBy(new Vector3(750 * dir, 0, 0), worker.GetSpeed()).SetEase(Ease.Linear).OnStart(() =>
        {
            if (worker.hasGoods())
            {
                workerGo.GetComponent<Animator>().SetBool("WithGoods", (dir < 0));
            }

            //上下循环
            workerGo.transform.DOBlendableLocalMoveBy(new Vector3(0, 3, 0), 0.2f).SetLoops(-1, LoopType.Yoyo);

            if (worker.CanDrop())
            {
                Sequence seq = DOTween.Sequence();

                seq.AppendInterval(worker.GetSpeed() * moneyPos);

                seq.AppendCallback(() =>
                {
                    // Each drop happens at the worker's position at that moment; DropMoney then
                    // spreads the coins apart.
                    for (int i = 1; i <= worker.GetDropTimes(); i++)
                    {
                        DropMoney(workerGo.transform.localPosition, worker.GetDropTimes(), worker.GetMoneyRate(), i);
                    }
                });
            }

        }).OnComplete(() =>
        {
            Destroy(workerGo);
        });
    }

    /// <summary>
    /// The k-th coin, counting from 1, slides 80*(k-1) units right over 0.1 s, so three drops land
    /// at +0, +80 and +160.
    /// </summary>
    private GameObject DropMoney(Vector3 pos, int times, float moneyRate, int k)
    {
        GameObject moneyGo = UIAnimationUtil.AddAni("DropMoney", innerUI);

        moneyGo.GetComponent<DropMoney>().InitCallback(AddDropMoney, moneyRate);

        moneyGo.transform.localPosition = new Vector3(pos.x, pos.y);

        moneyGo.transform.DOBlendableLocalMoveBy(new Vector3((80 * (k - 1)), 0, 0), 0.1f);

        return moneyGo;
    }

    /// <summary>
    /// Payout is price times child level times 2 times the coin's rate: price 100, child level 3
    /// and rate 0.5 give 100*3*2*0.5 = 300. The payout is added to the player, logged as an app
    /// event, and shown rising 50 units over 1 s.
    /// </summary>
    private void AddDropMoney(Vector3 pos, float moneyRate)
    {
        double total = ppData.GetProducePrice() * ppData.GetChildLevel() * 2 * moneyRate;

        Player.Instance().AddMoney(total);

        FacebookAppEvent.DropMoneyPickUpEvent(_index, ppData.GetLevel());

        // fadeText is one shared label, so a second pickup within that second moves and overwrites
        // the same label.
        fadeText.position = pos;

        fadeText.gameObject.SetActive(true);

        fadeText.GetComponent<Text>().text = "+$" + StringUtil.MoneyFormat(total, true);

        fadeText.DOBlendableLocalMoveBy(new Vector3(0, 50, 0), 1.0f).SetEase(Ease.Linear).OnComplete(() =>
        {
            fadeText.gameObject.SetActive(false);
        });
    }
}
