/*
 * Drives one factory row in a scrolling list. It looks up the row's sub-views by path once and
 * builds reusable, paused DOTween animations. On each UpdateViews it binds a ProductPipeline entry
 * and shows either the locked unlock panel or the running factory. While the factory is unlocked,
 * a looping input sequence slides materials in, and a looping fill tween on the progress bar
 * spawns products each production cycle; worker figures wander the background. Materials, products
 * and workers all come from the shared SpawnPool and are tracked in lists so they can be despawned
 * on rebind. Adapter calls and button clicks refresh button states or replay the door, box and
 * level-up animations; Stop resets the row for reuse and Clear kills its tweens.
 */
using UnityEngine;
using UnityEngine.UI;
using frame8.Logic.Misc.Other.Extensions;
using frame8.Logic.Misc.Visual.UI.MonoBehaviours;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;
using System.Collections.Generic;
using DG.Tweening;
using PathologicalGames;

// This class keeps references to a complex item's sub-views
public class FactoryViewsHolder : BaseItemViewsHolder
{
    /// <summary>
    /// Row background; its sprite is swapped per parentLevel in UpdateViews and UpdateMachine, and
    /// its transform is the parent that spawned worker figures move inside.
    /// </summary>
    public Image background;
    public Transform inner;
    public Transform outer;
    public Image machine;

    public Image advanceText;

    public Transform managerContainer;
    public Transform productContainer;

    // top
    public Button upgradeBtn;
    public Button advanceBtn;

    public Text upgradeText;
    public Text upgradeMoneyText;

    public Text advanceLevelText;
    public Transform advanceLevelBack;
    public Transform advanceMask;

    public Text stageText;
    public Text nameText;
    public Text levelText;

    // manager UI
    public Transform managerHeadContainer;
    /// <summary>
    /// Children of Inner/ManagerHeads, filled in order with one head per assigned manager;
    /// UpdateManagerHeadUI indexes it by manager count, so there must be at least as many children
    /// as managers.
    /// </summary>
    public Transform[] managerHeadList;
    public Transform managerTextImg;
    public Text managerText;

    // inner UI
    public Transform[] starList;
    public Image progress;
    public Text progressMoneyText;
    public Text progressCountDownText;

    public Transform fadeTextEffect;
    public Transform levelUpIconEffect;
    public Transform boxEffect;


    // outer UI
    public Transform leftDoor;
    public Transform rightDoor;
    public Image outerImage;
    public Text buildingText;


    // unlock UI
    public Transform unlockPanel;
    public Text unlockTitle;
    public Text unlockLevelText;
    public Text unlockMoneyText;
    public Text videoNumberText;

    public Image materialMaskImage;
    public Image videoText;
    public Button unlockBtn;
    public Button videoBtn;

    /// <summary>
    /// Guards the one-time capture of pool and container from the first FactoryParams passed to
    /// UpdateViews.
    /// </summary>
    private bool isInitialized = false;
    /// <summary>
    /// Pipeline entry bound by UpdateViews for the current ItemIndex; most methods read it, and
    /// Stop sets it back to null.
    /// </summary>
    private ProductPipeline data;
    private SpawnPool pool;
    /// <summary>
    /// Parent passed to pool.Despawn when StopInputPipeline, StopOutputPipeline, StopManagers and
    /// RemoveManager return items to the pool.
    /// </summary>
    private Transform container;


    private Sequence lockdoorSequence;
    /// <summary>
    /// Resting door positions, captured once after the door sequence is built; that sequence moves
    /// the doors back to these positions each time it starts, so a restart never drifts them.
    /// </summary>
    private Vector3 leftDoorPos;
    private Vector3 rightDoorPos;

    private Sequence inputSequence;
    private Tweener outputTweener;
    private Sequence lateUpdateInnerSeq;
    private Sequence buildingTextSeq;
    private Tweener levelupIconAnimation;
    private Sequence boxAnimation;

    /// <summary>
    /// Materials and products in flight, with their move tweens kept in parallel lists so Stop
    /// paths can kill the tweens and despawn the items.
    /// </summary>
    private List<Transform> inputItemList = new List<Transform>();
    private List<Tweener> inputMovingTweenerList = new List<Tweener>();
    private List<Transform> outputItemList = new List<Transform>();
    private List<Tweener> outputMovingTweenerList = new List<Tweener>();
    private List<Tweener> managerMovingTweenerList = new List<Tweener>();

    /// <summary>
    /// Spawned worker figure per manager, keyed by manager type and then by manager Id;
    /// StopManagers and RemoveManager despawn from it.
    /// </summary>
    private Dictionary<ManagerType, Dictionary<string, Transform>> managerTransformList = new Dictionary<ManagerType, Dictionary<string, Transform>>();

    /// <summary>
    /// Product slot offsets: key = number of products per cycle (1 to 5), inner key = product index
    /// from 1; filled by InitProductPos.
    /// </summary>
    private Dictionary<int, Dictionary<int, Vector3>> productPos = new Dictionary<int, Dictionary<int, Vector3>>();
    /// <summary>
    /// Order matters: the views must be found before InitAnimations and InitBtnEvents touch them.
    /// </summary>
    public override void CollectViews()
    {
        base.CollectViews();
        InitComponents();
        InitAnimations();
        InitProductPos();
        InitBtnEvents();
    }

    private void InitComponents()
    {
        // resources
        root.GetComponentAtPath("Background", out background);
        root.GetComponentAtPath("Inner", out inner);
        root.GetComponentAtPath("Inner/Product", out productContainer);
        root.GetComponentAtPath("Inner/Background", out managerContainer);
        root.GetComponentAtPath("Inner/Machine", out machine);
        root.GetComponentAtPath("Inner/UpgradeBtn", out upgradeBtn);
        root.GetComponentAtPath("Inner/UpgradeBtn/UpgradeText", out upgradeText);
        root.GetComponentAtPath("Inner/UpgradeBtn/MoneyText", out upgradeMoneyText);
        root.GetComponentAtPath("Inner/AdvanceBtn", out advanceBtn);
        root.GetComponentAtPath("Inner/AdvanceBtn/AdvanceText", out advanceText);
        root.GetComponentAtPath("Inner/AdvanceBtn/AdvanceLevelImage/AdvanceLevelText", out advanceLevelText);
        root.GetComponentAtPath("Inner/AdvanceBtn/AdvanceLevelImage", out advanceLevelBack);
        root.GetComponentAtPath("Inner/AdvanceBtn/AdvanceMask", out advanceMask);
        root.GetComponentAtPath("Inner/Info/StageText", out stageText);
        root.GetComponentAtPath("Inner/Info/NameText", out nameText);
        root.GetComponentAtPath("Inner/Info/LevelText", out levelText);

        // manager UI
        root.GetComponentAtPath("Inner/ManagerHeads", out managerHeadContainer);
        // Each child of Inner/ManagerHeads becomes one head slot.
        managerHeadList = root.Find("Inner").Find("ManagerHeads").GetChildren();
        root.GetComponentAtPath("Inner/ManagerImg", out managerTextImg);
        root.GetComponentAtPath("Inner/ManagerImg/ManagerText", out managerText);

        //inner UI
        starList = root.Find("Inner").Find("Stars").GetChildren();
        root.GetComponentAtPath("Inner/ProgressBack/ProgressImage", out progress);
        root.GetComponentAtPath("Inner/ProgressBack/MoneyText", out progressMoneyText);
        root.GetComponentAtPath("Inner/ProgressBack/CountdownText", out progressCountDownText);

        root.GetComponentAtPath("Inner/FactoryEffect/FadeText", out fadeTextEffect);
        root.GetComponentAtPath("Inner/FactoryEffect/FactoryLevelUpIcon", out levelUpIconEffect);
        root.GetComponentAtPath("Inner/FactoryEffect/BoxEffect", out boxEffect);

        // outer UI
        root.GetComponentAtPath("Outer", out outer);
        root.GetComponentAtPath("Outer/LeftDoor", out leftDoor);
        root.GetComponentAtPath("Outer/RightDoor", out rightDoor);
        root.GetComponentAtPath("Outer/BuildingText", out buildingText);
        root.GetComponentAtPath("OuterImage", out outerImage);

        // unlock UI
        root.GetComponentAtPath("UnlockPanel", out unlockPanel);
        root.GetComponentAtPath("UnlockPanel/UnlockTitle", out unlockTitle);
        root.GetComponentAtPath("UnlockPanel/MaterialMaskImage", out materialMaskImage);
        root.GetComponentAtPath("UnlockPanel/MaterialMaskImage/UnlockLevelImage/UnlockLevelText", out unlockLevelText);
        root.GetComponentAtPath("UnlockPanel/UnlockBtn", out unlockBtn);
        root.GetComponentAtPath("UnlockPanel/UnlockBtn/MoneyText", out unlockMoneyText);
        root.GetComponentAtPath("UnlockPanel/VideoBtn", out videoBtn);
        root.GetComponentAtPath("UnlockPanel/VideoBtn/VideoText", out videoText);
        root.GetComponentAtPath("UnlockPanel/VideoBtn/NumberText", out videoNumberText);
    }

    private void InitAnimations()
    {
        // The door sequence's first callback reads leftDoorPos and rightDoorPos only when it
        // plays, so capturing them after building the sequence is enough.
        lockdoorSequence = InitLockDoorSeq();
        leftDoorPos = leftDoor.localPosition;
        rightDoorPos = rightDoor.localPosition;

        inputSequence = InitInputSeq();
        lateUpdateInnerSeq = InitLateUpdateInnerSeq();
        buildingTextSeq = InitBuildingTextSeq();
        levelupIconAnimation = InitLevelUpIconAnimation();
        boxAnimation = InitBoxAnimation();
    }

    private void StopAnimations()
    {
        // Jumps the one-shot animations to their end so a recycled row does not resume them
        // mid-play.
        lockdoorSequence.Complete();
        levelupIconAnimation.Complete();
        boxAnimation.Complete();
    }

    private void InitProductPos()
    {
        // 多材料 初始化偏移量
        int posIndex = 1;
        // Fills 15 consecutive entries of BattleConfig.goodsPosList (1+2+3+4+5). For example, j =
        // 3 takes posIndex 4, 5 and 6 as products 1, 2 and 3.
        for (int j = 1; j <= 5; j++)
        {
            Dictionary<int, Vector3> posList = new Dictionary<int, Vector3>();
            for (int i = 1; i <= j; i++)
            {
                // Every slot is shifted by (131, -40) within productContainer.
                posList.Add(i, BattleConfig.goodsPosList[posIndex] + new Vector3(131, -40));
                posIndex++;
            }
            productPos.Add(j, posList);
        }
    }

    private void InitBtnEvents()
    {
        upgradeBtn.onClick.AddListener(OnUpgrade);
        advanceBtn.onClick.AddListener(OnAdvance);
        unlockBtn.onClick.AddListener(OnUnlock);
        videoBtn.onClick.AddListener(OnVideoUnlock);
    }

    private Sequence InitLockDoorSeq()
    {
        // Horizontal distance each door travels; the left door moves +348 and the right door -348,
        // then both move back by the same amount.
        float offsetX = 348f;

        Sequence seq = DOTween.Sequence();
        seq.AppendCallback(() =>
        {
            outer.gameObject.SetActive(true);
            // audio
            SoundManager.instance.PlaySound("FactoryUnlock");
            // Puts the doors back at their resting positions before the blendable move-by tweens
            // run, because those tweens move relative to where the doors are.
            leftDoor.localPosition = leftDoorPos;
            rightDoor.localPosition = rightDoorPos;
        });
        seq.Append(leftDoor.DOBlendableLocalMoveBy(new Vector3(offsetX, 0), BattleConfig.doorMoveTime));
        // Inserted at time 0 so both doors move together over doorMoveTime.
        seq.Insert(0, rightDoor.DOBlendableLocalMoveBy(new Vector3(-offsetX, 0), BattleConfig.doorMoveTime));
        seq.AppendCallback(() =>
        {
            buildingText.gameObject.SetActive(true);
            buildingTextSeq.Play();
        });
        // Doors stay put for doorLockTime while the looping "Building" text plays; the next
        // callback pauses and hides it.
        seq.AppendInterval(BattleConfig.doorLockTime);
        seq.AppendCallback(() =>
        {
            buildingTextSeq.Pause();

            buildingText.gameObject.SetActive(false);
        });
        seq.Append(leftDoor.DOBlendableLocalMoveBy(new Vector3(-offsetX, 0), BattleConfig.doorMoveTime));

        // Starts at doorLockTime + doorMoveTime, the same time the left door's return move is
        // appended, so both doors return together. Total length is 2 * doorMoveTime +
        // doorLockTime.
        seq.Insert(BattleConfig.doorLockTime + (BattleConfig.doorMoveTime), rightDoor.DOBlendableLocalMoveBy(new Vector3(offsetX, 0), BattleConfig.doorMoveTime));
        // Kept alive and paused so UpgradeFactory, UnlockFactory and AdvanceFactory can Restart it
        // any number of times.
        seq.SetAutoKill(false);
        seq.Pause();

        return seq;
    }

    private Tweener InitLevelUpIconAnimation()
    {
        // Rises to local y = 45 over 0.5 s and hides itself on completion; it is kept alive for
        // ShowLevelUpEffect to Restart.
        Tweener levelUpAnimation = levelUpIconEffect.DOLocalMoveY(45, 0.5f)
                                                    .SetEase(Ease.Linear)
                                                    .SetAutoKill(false)
                                                    .OnComplete(() => { levelUpIconEffect.gameObject.SetActive(false); })
                                                    .Pause();

        return levelUpAnimation;
    }

    private Sequence InitBoxAnimation()
    {
        // Several origin boxes shrink into one target box with a spinning light behind them.
        Transform light = boxEffect.Find("Light");
        Transform targetBox = boxEffect.Find("TargetBox");
        Transform originBoxParent = boxEffect.Find("OriginBox");
        Transform[] originBoxList = originBoxParent.GetChildren();

        // Origin positions are captured once so every replay starts the boxes from the same
        // layout.
        List<Vector3> originPosList = new List<Vector3>();
        for (int i = 0; i < originBoxList.Length; i++)
        {
            originPosList.Add(originBoxList[i].localPosition);
        }

        Sequence seq = DOTween.Sequence();
        seq.AppendCallback(() =>
        {
            boxEffect.gameObject.SetActive(true);
            targetBox.gameObject.SetActive(false);
            light.gameObject.SetActive(true);
            light.localEulerAngles = Vector3.zero;
            // The light spins 2000 degrees over 2.7 s, matching the 0.7 s merge plus the 2.0 s
            // hold below.
            light.DORotate(Vector3.forward * 2000, 2.7f, RotateMode.FastBeyond360).SetEase(Ease.Linear);

            targetBox.localScale = Vector3.zero;

            for (int i = 0; i < originBoxList.Length; i++)
            {
                Transform box = originBoxList[i];
                box.gameObject.SetActive(true);
                box.localScale = Vector3.one;

                Image img = box.GetComponent<Image>();
                // Origin boxes use the box sprite for parentLevel - 1 and the target box uses
                // parentLevel, so with parentLevel 3 it shows Box2 boxes merging into a Box3.
                img.sprite = ResManager.boxesRes["Box" + (data.parentLevel - 1).ToString()];
                img.SetNativeSize();

                Image icon = box.Find("Icon").GetComponent<Image>();
                icon.sprite = ResManager.materialsRes[data.tmpl["Material"] + data.advance.ToString()];
                icon.SetNativeSize();
                icon.transform.localScale = Vector3.one * 0.1f;
                

                box.localPosition = originPosList[i];

                // Each box shrinks to zero while moving to the target box over 0.7 s, then
                // deactivates.
                box.DOScale(0, 0.7f);
                box.DOLocalMove(targetBox.localPosition, 0.7f).OnComplete(() => { box.gameObject.SetActive(false); });
            }
        });
        // Waits out the 0.7 s merge before revealing the target box.
        seq.AppendInterval(0.7f);
        seq.AppendCallback(() =>
        {
            targetBox.gameObject.SetActive(true);
            Image targetImg = targetBox.GetComponent<Image>();
            // The target box grows from scale 0 (set in the first callback) to 1 over 0.5 s.
            targetImg.sprite = ResManager.boxesRes["Box" + (data.parentLevel).ToString()];
            targetImg.SetNativeSize();

            Image icon = targetBox.Find("Icon").GetComponent<Image>();
            icon.sprite = ResManager.materialsRes[data.tmpl["Material"] + data.advance.ToString()];
            icon.SetNativeSize();
            icon.transform.localScale = Vector3.one * 0.1f;

            targetBox.DOScale(Vector3.one, 0.5f);
        });
        // Holds the result for 2.0 s, then hides the target and stops the light's spin tween.
        seq.AppendInterval(2.0f);
        seq.AppendCallback(() =>
        {
            targetBox.gameObject.SetActive(false);
            // Stops the spin tween that the first callback started on the light.
            light.DOKill(false);
            light.gameObject.SetActive(false);
        });

        seq.SetAutoKill(false);
        seq.Pause();
        return seq;
    }

    private Sequence InitLateUpdateInnerSeq()
    {
        Sequence seq = DOTween.Sequence();
        // Fires halfway through the doorLockTime hold (after the first door move), so the inner UI
        // refresh happens between the two door moves.
        seq.AppendInterval(BattleConfig.doorLockTime / 2 + BattleConfig.doorMoveTime);
        seq.AppendCallback(() =>
        {
            DebugUtil.Log("late update inner ui" );
            UpdateInner();
        });
        seq.SetAutoKill(false);
        seq.Pause();
        return seq;
    }

    private Sequence InitBuildingTextSeq()
    {
        // Every 0.25 s the text shows 3, then 2, 1 and 0 fewer characters, looping.
        string building = "Building...";
        int leftCount = 3;
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(0.25f);
        seq.AppendCallback(() =>
        {
            // Trace: length 11, leftCount 3 gives "Building", then "Building.", "Building..",
            // "Building...", then leftCount resets to 3.
            buildingText.text = building.Substring(0, building.Length - leftCount);
            leftCount--;
            if (leftCount < 0)
            {
                leftCount = 3;
            }
        });
        // Loops forever; the door sequence plays and pauses it instead of restarting it.
        seq.SetLoops(-1);
        seq.Pause();
        return seq;
    }

    #region call from ScrollRectItemsAdapter's UpdateViewsHolder method
    /// <summary>
    /// Money changes affect the unlock, upgrade and advance affordability checks but not video
    /// availability.
    /// </summary>
    public void OnMoneyEvent()
    {
        SetUnlockBtnState();
        SetUpgradeBtnState();
        SetAdvanceBtnState();
    }

    /// <summary>
    /// Level changes affect the unlock and video level checks and the advance condition.
    /// </summary>
    public void OnLevelEvent()
    {
        SetUnlockBtnState();
        SetVideoBtnState();
        SetAdvanceBtnState();
    }

    public void OnVideoLoaded()
    {
        SetVideoBtnState();
    }

    public void OnVideoClosed()
    {
        SetVideoBtnState();
    }

    #endregion

    #region 输入管线动画 inner
    private Sequence InitInputSeq()
    {
        Sequence seq = DOTween.Sequence();

        // Spawns one material every 1.5 s; with a 2 s travel time, at most two materials are
        // usually on screen.
        seq.AppendCallback(() => { Input(); });
        seq.AppendInterval(1.5f);

        seq.SetLoops(-1);

        seq.Pause();

        seq.OnPause(() => { });
        seq.OnPlay(() => { });
        return seq;
    }

    /// <summary>
    /// Pausing first despawns the current materials, so a rebind starts the material stream fresh.
    /// </summary>
    private void StartInputPipeline()
    {
        if (inputSequence.IsPlaying())
        {
            StopInputPipeline();
        }

        inputSequence.Play();
    }

    /// <summary>
    /// Pauses the spawner, kills the travel tweens, and returns the remaining materials to the pool
    /// under container.
    /// </summary>
    private void StopInputPipeline()
    {
        inputSequence.Pause();

        for (int i = 0; i < inputMovingTweenerList.Count; i++)
        {
            inputMovingTweenerList[i].Kill(false);
        }
        inputMovingTweenerList.Clear();
        for (int i = 0; i < inputItemList.Count; i++)
        {
            Transform t = inputItemList[i];
            t.DOKill(false);
            // Only items still active are despawned.
            if (t.gameObject.activeSelf)
            {
                pool.Despawn(t, container);
            }
        }
        inputItemList.Clear();
    }

    private void ClearInputPipeline()
    {
        StopInputPipeline();
        inputSequence.Kill(false);
    }

    private void Input()
    {
        // Spawned under productContainer and tracked until its travel tween completes or
        // StopInputPipeline runs.
        Transform material = pool.Spawn("Material", productContainer);
        inputItemList.Add(material);
        InitMaterial(material);

        // Moves 200 units left over 2 s at constant speed.
        Tweener tween = material.DOBlendableLocalMoveBy(new Vector3(-200f, 0, 0), 2f).SetEase(Ease.Linear);
        tween.OnComplete(() =>
        {
            // Despawns and untracks the material only while the pool's GameObject is active.
            if (pool.gameObject.activeSelf)
            {
                pool.Despawn(material, productContainer);
                material.DOKill(false);
                inputItemList.Remove(material);
                inputMovingTweenerList.Remove(tween);
            }
        });
        inputMovingTweenerList.Add(tween);
    }

    private void InitMaterial(Transform material)
    {
        material.GetComponent<Image>().sprite = ResManager.materialsRes[data.tmpl["Material"] + data.advance.ToString()];
        material.GetComponent<Image>().SetNativeSize();
        float scale = 0.25f;
        material.localScale = Vector3.one * scale;
        // Starts at x = 375 with the bottom edge at y = -68: for a sprite 200 high at scale 0.25,
        // y = -68 + 100 * 0.25 = -43.
        material.localPosition = new Vector3(375, -68 + ((material.GetComponent<RectTransform>().sizeDelta.y * 0.5f) * scale));
    }
    #endregion

    #region 输出管线动画 inner
    private Tweener InitOutputTweener(float interval)
    {
        // Fill tween drives the production bar. Each loop lasts interval seconds and loops
        // forever.
        Tweener tweener = progress.DOFillAmount(1, interval).SetEase(Ease.Linear)
                         .OnStart(() =>
                         {
                             progress.fillAmount = 0;
                             progressCountDownText.text = StringUtil.CountdownFormatHMSM(data.GetProductInterval());
                         })
                         .OnUpdate(() =>
                         {
                             // The bar and countdown follow data.processPercent rather than the
                             // tween's own value, so they stay in step with the pipeline's timer.
                             progress.fillAmount = data.processPercent;
                             // Example: interval 10 s and processPercent 0.3 give 7 s remaining.
                             progressCountDownText.text = StringUtil.CountdownFormatHMSM((1 - data.processPercent) * data.GetProductInterval());
                         })
                         .OnStepComplete(() =>
                         {
                             // Each completed loop counts as one production cycle and spawns its
                             // products.
                             Output();
                         }).SetLoops(-1);


        return tweener;
    }

    private void StartOutputPipeline()
    {
        StopOutputPipeline();
        // A new tween is built each time so its duration matches the current productInterval.
        outputTweener = InitOutputTweener(data.productInterval);
        // Jumps to the pipeline's elapsed processTimer and plays, so a rebound row resumes
        // mid-cycle instead of from zero.
        outputTweener.Goto(data.processTimer, true);
    }

    private void StopOutputPipeline()
    {
        // Nothing to stop before the first StartOutputPipeline.
        if (outputTweener != null)
        {
            for (int i = 0; i < outputMovingTweenerList.Count; i++)
            {
                outputMovingTweenerList[i].Kill(false);
            }
            outputMovingTweenerList.Clear();
            for (int i = 0; i < outputItemList.Count; i++)
            {
                Transform t = outputItemList[i];
                t.DOKill(false);
                if (t.gameObject.activeSelf)
                {
                    pool.Despawn(t, container);
                }
            }
            outputItemList.Clear();
            outputTweener.Kill(false);
        }
    }

    private void Output()
    {
        // One product per childLevel; childLevel has to be 1 to 5 because productPos only has
        // those keys.
        for (int i = 1; i <= data.childLevel; i++)
        {
            Transform product = pool.Spawn("Product", productContainer);

            outputItemList.Add(product);

            InitProduct(product, i);

            // Products slide 500 units left over 2 s, then despawn themselves if still active.
            Tweener tween = product.DOBlendableLocalMoveBy(new Vector3(-500f, 0, 0), 2f).SetEase(Ease.Linear);
            tween.OnComplete(() =>
            {
                if (product.gameObject.activeSelf)
                {
                    product.DOKill(false);
                    pool.Despawn(product, container);
                    outputItemList.Remove(product);
                    outputMovingTweenerList.Remove(tween);
                }
            });
            outputMovingTweenerList.Add(tween);
        }
    }

    private void InitProduct(Transform product, int i)
    {
        Image boxImg = product.Find("Box").GetComponent<Image>();
        Image materialImg = product.Find("Box").Find("Icon").GetComponent<Image>();

        boxImg.sprite = ResManager.boxesRes["Box" + data.parentLevel.ToString()];
        boxImg.SetNativeSize();
        
        materialImg.sprite = ResManager.materialsRes[data.tmpl["Material"] + data.advance.ToString()];
        materialImg.SetNativeSize();
        materialImg.transform.localScale = Vector3.one * 0.1f;

        // Places product i in its slot for the current product count, e.g. childLevel 2 uses
        // productPos[2][1] and productPos[2][2].
        product.localPosition = productPos[data.childLevel][i];
    }
    #endregion

    public void UpdateViews(FactoryParams p)
    {
        // Pool and container are taken only from the first params; later calls reuse them.
        if (!isInitialized)
        {
            isInitialized = true;
            pool = p.pool;
            container = p.container;
        }

        // Rows are recycled, so every call rebinds data and restarts or stops every animation for
        // the new entry.
        data = p.Data[ItemIndex];

        // Locked rows show only the unlock panel; pipelines and workers left from an earlier
        // binding are stopped.
        if (data.IsLocked())
        {
            background.sprite = ResManager.backgroundsRes["bg0"];
            ShowUnlockPanel();
            inner.gameObject.SetActive(false);
            outer.gameObject.SetActive(false);
            StopInputPipeline();
            StopOutputPipeline();
            StopManagers();
        }
        else
        {
            HideUnlockPanel();
            inner.gameObject.SetActive(true);
            outer.gameObject.SetActive(false);
            buildingText.gameObject.SetActive(false);
            background.sprite = ResManager.backgroundsRes["bg" + data.parentLevel.ToString()];

            // Both pipelines restart for the newly bound entry; UpdateManagers then respawns its
            // workers and refreshes the head UI.
            StartInputPipeline();
            StartOutputPipeline();

            UpdateInner();
            UpdateManagers();
        }
        // One-shot effects from a previous binding are hidden in both branches.
        fadeTextEffect.gameObject.SetActive(false);
        levelUpIconEffect.gameObject.SetActive(false);
        boxEffect.gameObject.SetActive(false);

        CityManager.Instance().ChangeResetCitySprite();

        return;
    }

    private void ShowUnlockPanel()
    {
        unlockPanel.gameObject.SetActive(true);

        unlockTitle.text = data.id;
        materialMaskImage.sprite = ResManager.masksRes[data.tmpl["UnlockMask"]];
        materialMaskImage.SetNativeSize();

        unlockLevelText.text = data.unlockLevel.ToString();

        unlockMoneyText.text = StringUtil.MoneyFormat(data.strengthPrice);
        // Shows the active city's watched-video count against this stage's required count, e.g. "1
        // / 3".
        videoNumberText.text = (CityManager.Instance().GetActiveCity().data.unlockVideo.ToString() + " / " + data.unlockVideo);

        SetUnlockBtnState();
        SetVideoBtnState();
    }

    private void HideUnlockPanel()
    {
        unlockPanel.gameObject.SetActive(false);
    }

    private void SetUnlockBtnState()
    {
        // Unlock button shows only once the unlock level is reached, and is interactable only when
        // money covers strengthPrice.
        if (data.IsLocked())
        {
            if (data.IsUnlockLevelEnough())
            {
                unlockBtn.gameObject.SetActive(true);
                if (data.IsStrengthenMoneyEnough())
                {
                    unlockBtn.GetComponent<UpgradeBtn>().SetEnabled();
                    unlockBtn.GetComponent<Button>().interactable = true;
                }
                else
                {
                    unlockBtn.GetComponent<UpgradeBtn>().SetDisabled();
                    unlockBtn.GetComponent<Button>().interactable = false;
                }
            }
            else
            {
                unlockBtn.gameObject.SetActive(false);
            }
        }
    }

    private void SetVideoBtnState()
    {
        if (data.IsLocked())
        {
            // Video button shows only while the level requirement is unmet and videos are
            // required, so it never shows at the same time as the unlock button.
            if (data.unlockVideo > 0 && !data.IsUnlockLevelEnough())
            {
                videoBtn.gameObject.SetActive(true);

                if (GoogleMobileAdsHelper.instance.IsVideoReady())
                {
                    videoBtn.GetComponent<UpgradeBtn>().SetEnabled();
                    videoBtn.GetComponent<Button>().interactable = true;
                    // Logs an analytics event each time the button is refreshed with a video
                    // ready.
                    FacebookAppEvent.FactoryVideoReady();
                }
                else
                {
                    videoBtn.GetComponent<UpgradeBtn>().SetDisabled();
                    videoBtn.GetComponent<Button>().interactable = false;
                }
            }
            else
            {
                videoBtn.gameObject.SetActive(false);
            }
        }
    }

    private void SetUpgradeBtnState()
    {
        // Hidden while locked or at max level.
        if (data.IsLocked() || data.IsLevelMax())
        {
            upgradeBtn.GetComponent<UpgradeBtn>().SetDisabled();
            upgradeBtn.gameObject.SetActive(false);
        }
        else
        {
            upgradeBtn.gameObject.SetActive(true);
            double upgradeMoney = data.strengthPrice;

            // Enabled only when the price is strictly below the city's money; an equal amount
            // leaves it disabled.
            if (upgradeMoney < CityManager.Instance().GetActiveCity().data.money)
            {
                upgradeBtn.GetComponent<UpgradeBtn>().SetEnabled();
                upgradeBtn.GetComponent<Button>().interactable = true;
            }
            else
            {
                upgradeBtn.GetComponent<UpgradeBtn>().SetDisabled();
                upgradeBtn.GetComponent<Button>().interactable = false;
            }
        }
    }

    private void SetAdvanceBtnState()
    {
        // Advance appears only at max level while further advances remain.
        if (data.IsLevelMax() && !data.IsAdvanceMax())
        {
            advanceBtn.gameObject.SetActive(true);
            if (data.IsAdvanceLevelEnough())
            {
                advanceLevelBack.gameObject.SetActive(false);
                advanceText.gameObject.SetActive(true);
                advanceBtn.GetComponent<Button>().enabled = true;
                // Here an equal amount is enough: the mask hides when advance money is at most the
                // city's money.
                if(AdvanceLogic.GetAdvanceMoney(data.tmpl["Advance"]) <= CityManager.Instance().GetActiveCity().data.money)
                {
                    advanceMask.gameObject.SetActive(false);
                }
                else
                {
                    advanceMask.gameObject.SetActive(true);
                }
            }
            else
            {
                // Level too low: shows the required level and disables the Button component; the
                // button stays visible.
                advanceLevelText.text = data.tmpl["AdvanceLevel"];
                advanceLevelBack.gameObject.SetActive(true);
                advanceText.gameObject.SetActive(false);
                advanceBtn.GetComponent<Button>().enabled = false;
                advanceMask.gameObject.SetActive(true);
            }
        }
        else
        {
            advanceBtn.gameObject.SetActive(false);
        }

    }

    // inner UI 

    private void UpdateInner()
    {
        // Refreshes all inner texts, stars, machine and button states from data; also run by
        // lateUpdateInnerSeq between door moves.
        inner.gameObject.SetActive(true);

        // Localized text "9" is the format string, with ":" appended and data.id as its argument.
        stageText.text = (string.Format(LocalizationManager.Instance().GetText("9") + ":", data.id));
        nameText.text = (LocalizationManager.Instance().GetText(data.tmpl["Name" + data.advance.ToString()]));
        upgradeMoneyText.text = StringUtil.MoneyFormat(data.strengthPrice);

        // Shows price per product and products per cycle, e.g. a price of 50 with childLevel 3
        // shows "50 X 3".
        progressMoneyText.text = StringUtil.MoneyFormat(data.GetProducePrice(), false) + " X " + data.childLevel;

        UpdateLevelText();
        UpdateStars();
        UpdateMachine();
        UpdateUpgradeMoneyText();

        SetUpgradeBtnState();
        SetAdvanceBtnState();
    }

    private void UpdateUpgradeMoneyText()
    {
        upgradeMoneyText.text = StringUtil.MoneyFormat(data.strengthPrice);
    }

    private void UpdateLevelText()
    {
        if (data.IsLevelMax())
        {
            levelText.text = "Lv. MAX";
        }
        else
        {
            levelText.text = "Lv. " + data.level.ToString();
        }
    }

    private void UpdateMachine()
    {
        background.sprite = ResManager.backgroundsRes["bg" + data.parentLevel.ToString()];
        machine.gameObject.SetActive(true);
        machine.GetComponent<MachineEffect>().Upgrade(data.parentLevel.ToString());
    }

    private void UpdateStars()
    {
        // Star i is lit when i < childLevel, e.g. maxSubLevel 5 and childLevel 2 light stars 0 and
        // 1 and hide 2 to 4; starList needs maxSubLevel children.
        for (int i = 0; i < data.maxSubLevel; i++)
        {
            if (i < data.childLevel)
            {
                starList[i].GetComponent<Star>().Show();
            }
            else
            {
                starList[i].GetComponent<Star>().Hide();
            }
        }
    }

    private void UpdateManagerHeadUI()
    {
        // Flattens managers of every type into one list so heads fill slots in dictionary order.
        List<ManagerData> managerList = new List<ManagerData>();
        foreach (KeyValuePair<ManagerType, Dictionary<string, ManagerData>> pair in data.managerList)
        {
            foreach (KeyValuePair<string, ManagerData> managerKP in pair.Value)
            {
                managerList.Add(managerKP.Value);
            }
        }

        if (managerList.Count > 0)
        {
            //show UI
            managerHeadContainer.gameObject.SetActive(true);
            // Head backing sprite: workers use back 1, global directors back 3, other directors
            // back 2; non-worker managers are cast to DirectorData.
            for (int i = 0; i < managerList.Count; i++)
            {
                managerHeadList[i].gameObject.SetActive(true);
                if (managerList[i].type == ManagerType.Worker)
                {
                    managerHeadList[i].GetComponent<Image>().sprite = ResManager.uiRes["WorkerSmallHeadBack1"];
                }
                else
                {
                    DirectorData d = managerList[i] as DirectorData;
                    if (d.isGlobal)
                    {
                        managerHeadList[i].GetComponent<Image>().sprite = ResManager.uiRes["WorkerSmallHeadBack3"];
                    }
                    else
                    {
                        managerHeadList[i].GetComponent<Image>().sprite = ResManager.uiRes["WorkerSmallHeadBack2"];
                    }
                }

                managerHeadList[i].Find("FactoryManagerHead").GetComponent<Image>().sprite = ResManager.workerRes[managerList[i].SmallHeadRes];
            }
            // Hides unused head slots left over from a previous binding.
            for (int i = managerList.Count; i < managerHeadList.Length; i++)
            {
                managerHeadList[i].gameObject.SetActive(false);
            }

            managerTextImg.gameObject.SetActive(true);
            // The bonus label follows the last head, e.g. 3 managers put it at x = 3 * 40 - 30 =
            // 90.
            managerTextImg.localPosition = new Vector3((managerList.Count * 40) - 30, 120);
            // Time scale shown as a percent bonus: a scale of 1.5 gives "+50%".
            managerText.text = "+" + ((data.GetTimeScale() - 1) * 100).ToString() + "%";
        }
        else
        {
            managerHeadContainer.gameObject.SetActive(false);
            managerTextImg.gameObject.SetActive(false);
        }
        
        // Managers speed up production by scaling the output tween.
        if(outputTweener != null)
            outputTweener.timeScale = data.GetTimeScale();
    }
    #region 管理 管线动画 add feature
    private void UpdateManagers()
    {
        // Despawns existing figures first so each manager in data gets exactly one new figure.
        StopManagers();
        foreach (KeyValuePair<ManagerType, Dictionary<string, ManagerData>> pair in data.managerList)
        {
            foreach (KeyValuePair<string, ManagerData> managerKP in pair.Value)
            {
                StartManager(managerKP.Value);
            }
        }

        UpdateManagerHeadUI();
    }

    private void StopManagers()
    {
        for (int i = 0; i < managerMovingTweenerList.Count; i++)
        {
            managerMovingTweenerList[i].Kill(false);
        }
        managerMovingTweenerList.Clear();
        foreach (KeyValuePair<ManagerType, Dictionary<string, Transform>> pair in managerTransformList)
        {
            foreach (KeyValuePair<string, Transform> tKP in pair.Value)
            {
                tKP.Value.DOKill(false);
                pool.Despawn(tKP.Value, container);
            }
        }
        managerTransformList.Clear();
    }

    public void StartManager(ManagerData manager)
    {
        DebugUtil.Log("StartManager: " + manager.Id + "  stage " + data.id);
        // Worker figures live under the background so they walk behind the inner UI.
        Transform managerEntity = pool.Spawn("Worker", background.transform);
        // If this manager's Id is already registered, the existing entry is kept as it is.
        if (managerTransformList.ContainsKey(manager.type))
        {
            Dictionary<string, Transform> tDic = managerTransformList[manager.type];
            if (!tDic.ContainsKey(manager.Id))
            {
                tDic.Add(manager.Id, managerEntity);
            }
        }
        else
        {
            Dictionary<string, Transform> tDic = new Dictionary<string, Transform>();
            tDic.Add(manager.Id, managerEntity);
            managerTransformList.Add(manager.type, tDic);
        }

        // Every figure starts at (0, 10) before its first walk.
        managerEntity.localPosition = new Vector3(0, 10);

        Image workerImage = managerEntity.Find("Person").GetComponent<Image>();
        GameObject bubble = managerEntity.Find("Bubble").gameObject;

        workerImage.sprite = ResManager.workerRes[manager.Res];
        workerImage.SetNativeSize();


        // The bubble and click target are on only while the manager's money is ready to collect.
        bubble.SetActive(manager.isMoneyReady);
        managerEntity.GetComponent<Image>().raycastTarget = manager.isMoneyReady;

        if (manager.isMoneyReady)
        {
            managerEntity.GetComponent<WorkerClick>().InitCallback(AddManagerMoney, manager);
        }
        else
        {
            managerEntity.GetComponent<WorkerClick>().RemoveCallback();
        }
        // Starts the endless random walk.
        ManagerMove(managerEntity);
        UpdateManagerHeadUI();
    }

    /// <summary>
    /// Only the head UI changes on upgrade; the walking figure is kept.
    /// </summary>
    public void UpgradeManager(ManagerData manager)
    {
        UpdateManagerHeadUI();
    }

    public void RemoveManager(ManagerData manager)
    {
        // Only managers with a tracked figure are removed; unknown ones are ignored.
        if (managerTransformList.ContainsKey(manager.type) && managerTransformList[manager.type].ContainsKey(manager.Id))
        {
            Transform tManager = managerTransformList[manager.type][manager.Id];
            tManager.DOKill(false);
            pool.Despawn(tManager, container);
            managerTransformList[manager.type].Remove(manager.Id);
            UpdateManagerHeadUI();
        }
    }

    private Tweener ManagerMove(Transform t)
    {
        // Random.Range with ints gives -300 to 299.
        float targetX = UnityEngine.Random.Range(-300, 300);
        Vector3 pos = t.localPosition;

        // Faces the figure toward its target by flipping the sprite 180 degrees about y when
        // walking right.
        if (targetX > t.localPosition.x)
        {
            t.Find("Person").localRotation = Quaternion.Euler(0, 180, 0);
        }
        else
        {
            t.Find("Person").localRotation = Quaternion.Euler(0, 0, 0);
        }

        // Walk speed is 75 units per second: from x = 0 to 150 takes 10 * 150 / 750 = 2 s.
        return t.DOLocalMoveX(targetX, 10 * Mathf.Abs(targetX - t.localPosition.x) / 750).SetEase(Ease.Linear)
                              .OnStart(() =>
                              {
                                  // Bobs up 3 units and back every 0.3 s while walking; tracked so
                                  // StopManagers can kill it.
                                  Tweener upDown = t.DOBlendableLocalMoveBy(new Vector3(0, 3), 0.3f).SetLoops(-1, LoopType.Yoyo);
                                  managerMovingTweenerList.Add(upDown);
                              })
                              .OnComplete(() =>
                              {
                                  // Restores the base height lost to bobbing, kills the figure's
                                  // tweens (including the bob), prunes finished tweeners, then
                                  // picks a new target.
                                  t.localPosition = new Vector3(t.localPosition.x, pos.y);
                                  t.DOKill(false);
                                  managerMovingTweenerList.RemoveAll(tweener => !tweener.IsPlaying());
                                  ManagerMove(t);
                              });
    }

    public void ManagerMoneyReady(ManagerData manager)
    {
        // Turns the bubble and click callback back on for a tracked figure.
        if (managerTransformList.ContainsKey(manager.type) && managerTransformList[manager.type].ContainsKey(manager.Id))
        {
            Transform tManager = managerTransformList[manager.type][manager.Id];

            tManager.Find("Bubble").gameObject.SetActive(true);
            tManager.GetComponent<Image>().raycastTarget = true;
            tManager.GetComponent<WorkerClick>().InitCallback(AddManagerMoney, manager);
        }
    }

    private void AddManagerMoney(ManagerData manager, Vector3 pos)
    {
        if (manager.isMoneyReady)
        {
            // Example: price 100, childLevel 3 and interval 6 s give 50 per second.
            double incomePerSecond = data.GetProducePrice() * data.childLevel / data.GetProductInterval();
            // The manager computes its payout from income per second scaled by the money bonus.
            double money = manager.GetMoney(incomePerSecond * data.GetMoneyPlus());
            Transform tManager = managerTransformList[manager.type][manager.Id];

            tManager.Find("Bubble").gameObject.SetActive(false);
            tManager.GetComponent<Image>().raycastTarget = false;

            // Money fly effect runs from the figure to the main panel's money icon.
            Vector3 endPos = UIManager.Instance().GetPanel("UIMain").GetComponent<UIMain>().moneyIcon.position;
            UIManager.Instance().Open("EffectPanel", "MoneyFly", tManager.position, endPos);
            ShowFadeText(money, pos);
        }
    }

    private void ShowFadeText(double money, Vector3 pos)
    {
        // Floating "+$" text rises 50 units over 1 s at the click position, then hides.
        fadeTextEffect.position = pos;
        fadeTextEffect.gameObject.SetActive(true);
        fadeTextEffect.GetComponent<Text>().text = "+$" + StringUtil.MoneyFormat(money);
        fadeTextEffect.DOBlendableLocalMoveBy(new Vector3(0, 50), 1).SetEase(Ease.Linear).OnComplete(() =>
        {
            fadeTextEffect.gameObject.SetActive(false);
        });
        fadeTextEffect.gameObject.SetActive(true);
    }
    #endregion

    private void ShowLevelUpEffect()
    {
        levelUpIconEffect.gameObject.SetActive(true);
        Image icon = levelUpIconEffect.GetComponent<Image>();
        // Finishes any fade left from a previous play before the colour is reset to opaque.
        icon.DOComplete(false);
        icon.color = Color.white;
        // Replays the 0.5 s rise; the fade below starts after 0.3 s and lasts 0.2 s, ending with
        // the rise.
        levelupIconAnimation.Restart(true, -1);
        icon.DOFade(0, 0.2f).SetEase(Ease.Linear).SetDelay(0.3f);
    }

    #region UI Btn Events
    private void OnUnlock()
    {
        SoundManager.instance.PlaySound("Click");
        GuideLogic.HideGuidePanel();
        GuideLogic.SaveGuideData(GuideStepDefine.factory_unlock_finish);
        // The guide step is saved before the unlock request.
        data.UnlockWithMoney();
    }

    private void OnVideoUnlock()
    {
        SoundManager.instance.PlaySound("Click");
        FacebookAppEvent.FactoryVideoClick();
        // OnReward runs when the rewarded video reports a reward.
        GoogleMobileAdsHelper.instance.ShowRewardBasedVideo(OnReward);
    }

    private void OnReward()
    {
        // The watched-video count is stored on the active city rather than on this stage.
        int videoCount = CityManager.Instance().GetActiveCity().data.unlockVideo;
        videoCount++;
        // Example: 3 required and 2 watched gives 3, so the count resets to 0 and the stage
        // unlocks.
        if (videoCount >= data.unlockVideo)
        {
            videoCount = 0;
            // Unlock is deferred 0.1 s through an unstored sequence that plays on its own.
            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(0.1f);
            seq.AppendCallback(() =>
            {
                data.UnlockWithVideo();
            });
        }
        else
        {
            videoNumberText.text = (videoCount.ToString() + " / " + data.unlockVideo);
        }
        // The new count is saved under the active city's id on both paths.
        CityManager.Instance().GetActiveCity().data.unlockVideo = videoCount;
        GameSave.Instance().Save(GameSave.Instance().saveData.City, CityManager.Instance().GetActiveCity().id, "unlockVideo", videoCount);
    }

    private void OnUpgrade()
    {
        SoundManager.instance.PlaySound("Click");
        GuideLogic.HideGuidePanel();
        // Marks the upgrade guide step before the upgrade request.
        GuideLogic.SaveGuideData(GuideStepDefine.factory_upgrade_one);
        data.Upgrade();
    }

    private void OnAdvance()
    {
        SoundManager.instance.PlaySound("Click");
        // Advancing goes through a separate panel that receives this row's data.
        UIManager.Instance().Open("AdvancePanel", data);
    }
    #endregion

    #region call from Adapter : UpdateInner

    public void UpgradeFactory()
    {
        // childLevel 1 after an upgrade gets the door and box animations; other levels only pulse
        // the button, refresh and light the new star.
        if (data.childLevel == 1)
        {
            lockdoorSequence.Restart(true, -1);
            // DOTween's OnComplete holds one callback, so this replaces any callback set by an
            // earlier Upgrade, Unlock or Advance call.
            lockdoorSequence.OnComplete(() =>
            {
                DebugUtil.Log(" lock door complete.... UpgradeFactory");
                boxAnimation.Restart(true, -1);
            });
            // Refreshes the inner UI between the door moves.
            lateUpdateInnerSeq.Restart(true, -1);
        }
        else
        {
            upgradeBtn.GetComponent<UpgradeBtn>().Play();
            UpdateInner();
            // The newly earned star is at index childLevel - 1, e.g. childLevel 3 plays star 2.
            starList[data.childLevel - 1].GetComponent<Star>().Play();
        }
        ShowLevelUpEffect();
    }

    /// <summary>
    /// Pipelines and workers start at once; the inner UI is filled later by lateUpdateInnerSeq.
    /// </summary>
    public void UnlockFactory()
    {
        HideUnlockPanel();
        StartInputPipeline();
        StartOutputPipeline();
        UpdateManagers();

        lockdoorSequence.Restart(true, -1);

        lockdoorSequence.OnComplete(() =>
        {
            // An interstitial ad is requested for this stage once the doors finish.
            AdsLogic.ShowInterstitial("Stage", data.id, null);
            DebugUtil.Log(" lock door complete.... UnlockFactory");
        });
        lateUpdateInnerSeq.Restart(true, -1);
    }

    /// <summary>
    /// Resets the door callback to a log-only action and sets the outer sprite for the new advance.
    /// </summary>
    public void AdvanceFactory()
    {
        lockdoorSequence.Restart(true, -1);

        lockdoorSequence.OnComplete(() =>
        {
            DebugUtil.Log(" lock door complete.... AdvanceFactory");
        });

        lateUpdateInnerSeq.Restart(true, -1);

        // The outer sprite is picked by advance number.
        outerImage.sprite = ResManager.outerRes["Outer_" + data.advance];
    }

    public void OnChangCitySprite()
    {
        // With a reset city and advance 1, the Outer_3 sprite is used; otherwise the sprite
        // matches the advance.
        if (CityManager.Instance().GetActiveCity().data.resetQuantity > 0 && data.advance == 1)
        {
            outerImage.sprite = ResManager.outerRes["Outer_3"];
        }
        else
        {
            outerImage.sprite = ResManager.outerRes["Outer_" + data.advance];
        }
    }
    #endregion

    #region call from Adapter when dispose
    /// <summary>
    /// Returns every spawned item to the pool and settles the animations so the row can be rebound
    /// later.
    /// </summary>
    public void Stop()
    {
        StopInputPipeline();
        StopOutputPipeline();

        StopManagers();

        StopAnimations();
        // Moves the paused refresh sequence to its end before data is cleared.
        lateUpdateInnerSeq.Complete();
        // Cleared so no callback can reach the previous entry's data.
        data = null;
      
    }

    /// <summary>
    /// Kills every tween, including the reusable ones, so the row cannot animate again after this.
    /// </summary>
    public void Clear()
    {
        inputSequence.Kill(false);
        outputTweener.Kill(false);
        buildingTextSeq.Kill(false);
        for (int i = 0; i < inputMovingTweenerList.Count; i++)
        {
            inputMovingTweenerList[i].Kill(false);
        }
        inputMovingTweenerList.Clear();
        for (int i = 0; i < outputMovingTweenerList.Count; i++)
        {
            outputMovingTweenerList[i].Kill(false);
        }
        outputMovingTweenerList.Clear();

        for (int i = 0; i < managerMovingTweenerList.Count; i++)
        {
            managerMovingTweenerList[i].Kill(false);
        }
        managerMovingTweenerList.Clear();
        // Worker figures have their tweens killed but are not despawned here.
        foreach (KeyValuePair<ManagerType, Dictionary<string, Transform>> pair in managerTransformList)
        {
            foreach (KeyValuePair<string, Transform> tKP in pair.Value)
            {
                tKP.Value.DOKill(false);
            }
        }
        managerTransformList.Clear();

        // These were kept alive with SetAutoKill(false), so they must be killed explicitly.
        lockdoorSequence.Kill(false);
        lateUpdateInnerSeq.Kill(false);
        boxAnimation.Kill(false);
        levelupIconAnimation.Kill(false);
    }
    #endregion
}
