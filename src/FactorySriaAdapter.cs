/*
 * Shows one scrolling row per stage of the active city, keeps the visible rows in step with game
 * events, and toggles jump-to-top and jump-to-bottom buttons. Start installs a creator that
 * fetches each stage by index, sizes the data to the stage count, resets the rows, and wires the
 * buttons and the scroll callback. OnEnable and OnDisable subscribe to and unsubscribe from the
 * stage, city, language, director and ad events. Broadcast events go to every visible holder,
 * while indexed events go only to the holder at that index if it is on screen. Unity calls
 * OnEnable before Start, so the handlers can fire before Start has sized the data.
 */
using UnityEngine;
using frame8.ScrollRectItemsAdapter.Util;
using frame8.Logic.Misc.Other.Extensions;
using frame8.Logic.Misc.Visual.UI;
using frame8.Logic.Misc.Visual.UI.MyScrollView;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;
using System;
using PathologicalGames;
using UnityEngine.UI;

public class FactorySriaAdapter : SRIA<FactoryParams, FactoryViewsHolder>
{
    public Button topBtn;
    public Button bottomBtn;
    /// <summary>
    /// These flags mirror the buttons' active state so OnScroll calls SetActive only when
    /// visibility actually changes.
    /// </summary>
    private bool isTopShow;
    private bool isBottomShow;

    public FactorySriaAdapter() { }

    protected override void Start()
    {
        DebugUtil.Log("factory sria adapter start.....");
        _Params.NewModelCreator = delegate (int index)
        {
            return CreateNewModel(index);
        };
        base.Start();

        _Params.Data.Clear();
        _Params.Data.InitWithNewCount(CityManager.Instance().GetActiveCity().GetStageCount());

        ResetItems(_Params.Data.Count);

        // OnClick dispatches on the button's GameObject name, so the two buttons must be named
        // "Top" and "Bottom".
        topBtn.onClick.AddListener(() => OnClick(topBtn));
        bottomBtn.onClick.AddListener(() => OnClick(bottomBtn));
        topBtn.gameObject.SetActive(false);
        // The bottom button starts hidden when the content is shorter than the viewport.
        // isBottomShow then copies its real state, while isTopShow keeps its default false to
        // match the hidden top button.
        if (GetContentSize() < _Params.viewport.GetComponent<RectTransform>().rect.height) bottomBtn.gameObject.SetActive(false);
        isBottomShow = bottomBtn.gameObject.activeSelf;
        ScrollPositionChanged += OnScroll;
    }	

	void OnEnable()
	{
        DebugUtil.Log("factory sria on enabled!!!");
		AddDelegates();
	}

	void OnDisable()
	{
        DebugUtil.Log("factory sria on disabled!!!");
		RemoveDelegates();

		// need release view because sript gameobje ondisable but the item prefab is still running
		for (int i = 0; i < VisibleItemsCount; i++)
		{
			_VisibleItems[i].Clear();
		}
	}

    void OnClick(Button button)
    {
        switch (button.name)
        {
            case "Top":
                // "Top" scrolls to item 0 and "Bottom" to the last index, Count - 1.
                SmoothScrollTo(0, 0.5f);
                break;
            case "Bottom":
                SmoothScrollTo(_Params.Data.Count-1, 0.5f);
                break;
        }
    }

    /// <summary>
    /// As the checks read, a position of 1 is the top and 0 is the bottom. The top button shows
    /// below 1 and the bottom button above 0.001, so 0.5 shows both, 1 shows only bottom, and
    /// 0.0005 shows only top. Content shorter than the viewport hides both buttons and resets both
    /// flags.
    /// </summary>
    void OnScroll(float normalizedPosition)
    {
        if (GetContentSize() < _Params.viewport.GetComponent<RectTransform>().rect.height)
        {
            bottomBtn.gameObject.SetActive(false);
            topBtn.gameObject.SetActive(false);
            isTopShow = isBottomShow = false;
            return;
        }
        if (normalizedPosition < 1f)
        {
            if (!isTopShow)
            {
                topBtn.gameObject.SetActive(true);
                isTopShow = true;
            }
        }
        else if (isTopShow)
        {
            topBtn.gameObject.SetActive(false);
            isTopShow = false;
        }
        if (normalizedPosition > 0.001f)
        {
            if (!isBottomShow)
            {
                bottomBtn.gameObject.SetActive(true);
                isBottomShow = true;
            }
        }
        else if (isBottomShow)
        {
            bottomBtn.gameObject.SetActive(false);
            isBottomShow = false;
        }
    }

    protected override FactoryViewsHolder CreateViewsHolder(int itemIndex)
    {
        var instance = new FactoryViewsHolder();
        instance.Init(_Params.itemPrefab, itemIndex, true, true);
        return instance;
    }

    protected override void UpdateViewsHolder(FactoryViewsHolder newOrRecycled)
    {
        newOrRecycled.UpdateViews(_Params);
    }

    /// <summary>
    /// Stop runs only when newItemIndex is -1, meaning the holder is not being reassigned to
    /// another item. A holder recycled to a new index is rebound by UpdateViewsHolder instead.
    /// </summary>
    protected override void OnBeforeRecycleOrDisableViewsHolder(FactoryViewsHolder inRecycleBinOrVisible, int newItemIndex)
	{
		base.OnBeforeRecycleOrDisableViewsHolder(inRecycleBinOrVisible, newItemIndex);
        if (newItemIndex == -1)
        {
            inRecycleBinOrVisible.Stop();
        }
	}

    /// <summary>
    /// Item index equals stage index in the active city, which the indexed stage and director
    /// events below also assume.
    /// </summary>
    private ProductPipeline CreateNewModel(int itemIndex)
    {
        return CityManager.Instance().GetActiveCity().GetStage(itemIndex);
    }

    /// <summary>
    /// Every subscription here must have a matching removal in RemoveDelegates, or a disabled
    /// adapter keeps receiving events. Both city scene-change events share one handler.
    /// </summary>
    private void AddDelegates()
    {
        DebugUtil.Log("sria add delegates");
        StageManager.Instance().OnAddStage += OnAddStage;
        StageManager.Instance().OnUnlockStage += OnUnlockStage;
        StageManager.Instance().OnUpgradeStage += OnUpgradeStage;
        StageManager.Instance().OnAdvanceStage += OnAdvanceStage;
        
        CityManager.Instance().AddMoneyEvent(OnMoneyEvent);
        CityManager.Instance().AddLevelEvent(OnLevelEvent);
        CityManager.Instance().ChangeCityScene += OnChangeCityScene;
        CityManager.Instance().ChangeResetScene += OnChangeCityScene;
        LocalizationManager.Instance().ChangeLanguageEvent += OnUpdateView;
        ManagerManager.Instance().OnAddManager += OnAddManager;
        ManagerManager.Instance().OnUpgradeManager += OnUpgradeManager;
        ManagerManager.Instance().OnRemoveManager += OnRemoveManager;
        ManagerManager.Instance().OnManagerMoneyReady += OnManagerMoneyReady;

        GoogleMobileAdsHelper.instance.AddRewardVideoLoadedEvent(OnVideoLoaded);
        GoogleMobileAdsHelper.instance.AddRewardVideoClosedEvent(OnVideoClosed);
    }

    private void RemoveDelegates()
    {
        StageManager.Instance().OnAddStage -= OnAddStage;
        StageManager.Instance().OnUnlockStage -= OnUnlockStage;
        StageManager.Instance().OnUpgradeStage -= OnUpgradeStage;
        StageManager.Instance().OnAdvanceStage -= OnAdvanceStage;
     
        CityManager.Instance().RemoveMoneyEvent(OnMoneyEvent);
        CityManager.Instance().RemoveLevelEvent(OnLevelEvent);
        CityManager.Instance().ChangeCityScene -= OnChangeCityScene;
        CityManager.Instance().ChangeResetScene -= OnChangeCityScene;
        LocalizationManager.Instance().ChangeLanguageEvent -= OnUpdateView;
        ManagerManager.Instance().OnAddManager -= OnAddManager;
        ManagerManager.Instance().OnUpgradeManager -= OnUpgradeManager;
        ManagerManager.Instance().OnRemoveManager -= OnRemoveManager;
        ManagerManager.Instance().OnManagerMoneyReady -= OnManagerMoneyReady;

        GoogleMobileAdsHelper.instance.RemoveRewardVideoLoadedEvent(OnVideoLoaded);
        GoogleMobileAdsHelper.instance.RemoveRewardVideoClosedEvent(OnVideoClosed);
    }

    /// <summary>
    /// Appends one data slot at the current count, so with 4 stages the new one goes in at index 4.
    /// InsertItems then adds the row, and its model comes from the creator.
    /// </summary>
    private void OnAddStage()
    {
        var index = _Params.Data.Count;
        _Params.Data.Insert(index, 1);
        InsertItems(index, 1);
    }

    /// <summary>
    /// Appends a slot and a row at the end, the same way OnAddStage does.
    /// </summary>
    private void OnAddFactory()
    {
        var index = _Params.Data.Count;
        _Params.Data.Insert(index, 1);
        InsertItems(index, 1);
    }

    /// <summary>
    /// Only holders currently on screen are notified; rows scrolled off pick up current state when
    /// UpdateViews rebinds them.
    /// </summary>
    private void OnMoneyEvent()
    {
        DebugUtil.Log("sria on money event .....");
        for (int i = 0; i < _VisibleItemsCount; i++)
        {
            _VisibleItems[i].OnMoneyEvent();
        }
    }

    private void OnLevelEvent()
    {
        DebugUtil.Log("sria on level event .....");
        for (int i = 0; i < _VisibleItemsCount; i++)
        {
            _VisibleItems[i].OnLevelEvent();
        }
    }

    private void OnChangeCityScene()
    {
        for (int i = 0; i < _VisibleItemsCount; i++)
        {
            _VisibleItems[i].OnChangCitySprite();
        }
    }

    /// <summary>
    /// A language change fully rebinds each visible holder rather than updating its texts one by
    /// one.
    /// </summary>
    private void OnUpdateView()
    {
        for (int i = 0; i < _VisibleItemsCount; i++)
        {
            _VisibleItems[i].UpdateViews(_Params);
        }
    }

    private void OnVideoLoaded(object sender, EventArgs args)
    {
        for(int i = 0; i < _VisibleItemsCount; i ++)
        {
            _VisibleItems[i].OnVideoLoaded();
        }
    }

    private void OnVideoClosed(object sender, EventArgs args)
    {
        for (int i = 0; i < _VisibleItemsCount; i++)
        {
            _VisibleItems[i].OnVideoClosed();
        }
    }

    /// <summary>
    /// GetItemViewsHolderIfVisible gives null for rows off screen, so those events are ignored and
    /// the row shows the new state when it is next bound.
    /// </summary>
    private void OnUnlockStage(int itemIndex)
    {
        DebugUtil.Log("on unlock stage : " + itemIndex);
        var factory = GetItemViewsHolderIfVisible(itemIndex);
        if (factory != null)
        {
            factory.UnlockFactory();
        }
    }

    private void OnUpgradeStage(int itemIndex)
    {
        var factory = GetItemViewsHolderIfVisible(itemIndex);
        if (factory != null)
        {
            factory.UpgradeFactory();
        }
    }

    private void OnAdvanceStage(int itemIndex)
    {
        var factory = GetItemViewsHolderIfVisible(itemIndex);
        if (factory != null)
        {
            factory.AdvanceFactory();
        }
    }

    private void OnAddManager(int index, ManagerData manager)
    {
        var factory = GetItemViewsHolderIfVisible(index);
        if (factory != null)
        {
            factory.StartManager(manager);
        }
    }

    private void OnUpgradeManager(int index, ManagerData manager)
    {
        var factory = GetItemViewsHolderIfVisible(index);
        if(factory != null)
        {
            factory.UpgradeManager(manager);
        }
    }

    private void OnRemoveManager(int index, ManagerData manager)
    {
        var factory = GetItemViewsHolderIfVisible(index);
        if (factory != null)
        {
            factory.RemoveManager(manager);
        }
    }

    private void OnManagerMoneyReady(int index, ManagerData manager)
    {
        var factory = GetItemViewsHolderIfVisible(index);
        if(factory != null)
        {
            factory.ManagerMoneyReady(manager);
        }
    }

    /// <summary>
    /// Re-sizes the data to the active city's current stage count and resets the list so the rows
    /// match it.
    /// </summary>
    public void RefreshNew()
    {
        _Params.Data.InitWithNewCount(CityManager.Instance().GetActiveCity().GetStageCount());
        ResetItems(_Params.Data.Count);
    }
}

[Serializable]
public class FactoryParams : BaseParamsWithPrefabAndLazyData<ProductPipeline>
{
    public SpawnPool pool;
    public Transform container;
    public FactoryParams(): base(){ }
}
