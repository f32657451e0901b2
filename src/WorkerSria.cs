/*
 * Fills a recycling scroll list with one row per worker of the active city and keeps each visible
 * row's money event hooked while the list is enabled. Models are created on demand from the city
 * by index. The whole list is rebuilt on Start, on the worker upgrade event and through
 * RefreshViews. Each row hands its data and event hooks to the WorkerItem component on its root.
 */
using frame8.Logic.Misc.Other.Extensions;
using frame8.Logic.Misc.Visual.UI;
using frame8.Logic.Misc.Visual.UI.MyGridLayoutGroup;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter.Util;
using frame8.ScrollRectItemsAdapter.Util;
using System;
using UnityEngine;
using UnityEngine.UI;

public class WorkerSria : SRIA<WorkerParams, WorkerItemViewHolder>
{
    protected override void Start()
    {
        // The lazy data asks this delegate for a model when an index is first needed.
        this._Params.NewModelCreator = delegate (int index)
        {
            return CreateNewModel(index);
        };
        base.Start();
        UpdateViews();
    }

    private void OnEnable()
    {
        DebugUtil.Log("worker sria on enabled");
        // Subscribed only while enabled, so a disabled list is not rebuilt on upgrades.
        ManagerManager.Instance().OnUpgradeWorkerPanel += UpdateViews;
        AddEvents();
    }

    void OnDisable()
    {
        DebugUtil.Log("worker sria on disabled");
        ManagerManager.Instance().OnUpgradeWorkerPanel -= UpdateViews;
        RemoveEvents();
    }


    protected override WorkerItemViewHolder CreateViewsHolder(int itemIndex)
    {
        var instance = new WorkerItemViewHolder();

        instance.Init(_Params.itemPrefab, itemIndex, true, true);

        return instance;
    }

    protected override void UpdateViewsHolder(WorkerItemViewHolder newOrRecycled)
    {
        newOrRecycled.UpdateViews(_Params);
        // Rows made or bound after OnEnable are hooked here; a row bound again is unhooked first.
        newOrRecycled.RemoveEvent();
        newOrRecycled.AddEvent();
    }

    protected override void OnBeforeRecycleOrDisableViewsHolder(WorkerItemViewHolder inRecycleBinOrVisible, int newItemIndex)
    {
        base.OnBeforeRecycleOrDisableViewsHolder(inRecycleBinOrVisible, newItemIndex);
        if (newItemIndex == -1)
        {
            // the item will be recycled, not just disabled, so we must let it clear anything that references this model
            inRecycleBinOrVisible.RemoveEvent();
        }
    }

    WorkerData CreateNewModel(int itemIndex)
    {
        return CityManager.Instance().GetActiveCity().GetWorker(itemIndex);
    }
    void UpdateViews()
    {
        // Clearing and then re-counting makes every row's model be fetched again from the active
        // city.
        this._Params.Data.Clear();
        this._Params.Data.InitWithNewCount(CityManager.Instance().GetActiveCity().GetWorkerCount());
        this.ResetItems(this._Params.Data.Count);
    }

    public void RefreshViews()
    {
        // Skipped until the adapter has initialised, because Start performs the first rebuild
        // itself.
        if (this.Initialized)
        {
            UpdateViews();
        }
    }

    public void AddEvents()
    {
        DebugUtil.Log("workerSria addEvents" + _VisibleItemsCount);
        // Walks only the rows that are visible now; recycled rows are unhooked as they are
        // recycled.
        for (int i = 0; i < _VisibleItemsCount; i++)
        {
            _VisibleItems[i].AddEvent();
        }
    }

    public void RemoveEvents()
    {
        DebugUtil.Log("workerSria removeEvents");
        for (int i = 0; i < _VisibleItemsCount; i++)
        {
            _VisibleItems[i].RemoveEvent();
        }
    }
}

[Serializable]
public class WorkerParams : BaseParamsWithPrefabAndLazyData<WorkerData> { }


public class WorkerItemViewHolder : BaseItemViewsHolder
{
    public void UpdateViews(WorkerParams p)
    {
        // ItemIndex picks this row's model, which the lazy data creates on first access.
        WorkerData data = p.Data[ItemIndex];
        root.GetComponent<WorkerItem>().Refresh(data);
    }
    public void AddEvent()
    {
        root.GetComponent<WorkerItem>().AddMoneyEvent();
    }

    public void RemoveEvent()
    {
        root.GetComponent<WorkerItem>().RemoveMoneyEvent();
    }
}
