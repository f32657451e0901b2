/*
 * Fills a scrolling list with one row per director from ManagerManager and lets the player unlock
 * a director with diamonds. DirectorSria installs a model creator that fetches each row's
 * DirectorData by index, then sizes the data to the director list and resets the rows. Each
 * DirectorItemViewHolder finds its widgets by child path in CollectViews and wires its buy button
 * there. UpdateViews(p) binds the texts, sprites, stage list, price state and stars, and caches
 * the row's data. OnBuy works on that cached data, so a row must be bound before its button is
 * pressed.
 */
using UnityEngine;
using frame8.ScrollRectItemsAdapter.Util;
using frame8.Logic.Misc.Other.Extensions;
using frame8.Logic.Misc.Visual.UI;
using frame8.Logic.Misc.Visual.UI.MyScrollView;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;
using System;
using UnityEngine.UI;

public class DirectorSria : SRIA <DirectorParams, DirectorItemViewHolder>
{
    public DirectorSria() { }

    protected override void Start()
    {
        // The adapter builds data entries on demand through this creator, so list index i maps to
        // director i in ManagerManager.
        _Params.NewModelCreator = delegate (int index)
        {
            return CreateNewModel(index);
        };
        base.Start();
        // UpdateViews does nothing while Initialized is false, so it is called only after
        // base.Start.
        UpdateViews();
    }

    protected override DirectorItemViewHolder CreateViewsHolder(int itemIndex)
    {
        var instance = new DirectorItemViewHolder();
        instance.Init(_Params.itemPrefab, itemIndex, true, true);
        return instance;
    }

    protected override void UpdateViewsHolder(DirectorItemViewHolder newOrRecycled)
    {
        newOrRecycled.UpdateViews(_Params);
    }

    private DirectorData CreateNewModel(int itemIndex)
    {
        return ManagerManager.Instance().GetDirector(itemIndex);
    }

    /// <summary>
    /// Clearing before InitWithNewCount drops models already built, so they are fetched again.
    /// ResetItems then rebinds the rows; with 5 directors the list shows 5 rows.
    /// </summary>
    public void UpdateViews()
    {
        if (this.Initialized)
        {
            _Params.Data.Clear();
            _Params.Data.InitWithNewCount(ManagerManager.Instance().GetDirectorList().Count);
            ResetItems(_Params.Data.Count);
        }
    }
}

[Serializable]
public class DirectorParams : BaseParamsWithPrefabAndLazyData<DirectorData>
{
    public DirectorParams() : base() { }
}


public class DirectorItemViewHolder : BaseItemViewsHolder
{
	public Image headBackImg;
	public Image headImg;
	public Image diamondMask;
	public Image unlocked;
	public Text nameText;
	public Text stageText;
	public Text effectText;
	public Text diamondText;
	public Text priceText;
	public Transform diamond;
	public Button diamondBtn;
	public Transform[] stars;

	/// <summary>
	/// Set by UpdateViews for the item this holder currently shows; OnBuy acts on whichever
	/// director was bound last.
	/// </summary>
	DirectorData data;

	public DirectorItemViewHolder() : base() { }

	/// <summary>
	/// Paths are relative to the row root, so renaming a child in the prefab leaves the matching
	/// field unset. The buy listener is added here, once per created holder, not per rebind.
	/// </summary>
	public override void CollectViews()
	{
		base.CollectViews();
		this.root.GetComponentAtPath("HeadBack", out headBackImg);
		this.root.GetComponentAtPath("HeadBack/Head", out headImg);
		this.root.GetComponentAtPath("NameText", out nameText);
		this.root.GetComponentAtPath("StageDes", out stageText);
		this.root.GetComponentAtPath("EffectDes", out effectText);
		this.root.GetComponentAtPath("DiamondBtn/DiamondText", out diamondText);
		this.root.GetComponentAtPath("DiamondBtn/Unlocked", out unlocked);
		this.root.GetComponentAtPath("DiamondBtn", out diamondBtn);
		this.root.GetComponentAtPath("DiamondBtn/Mask", out diamondMask);
		this.root.GetComponentAtPath("DiamondBtn/Icon", out diamond);
		this.root.GetComponentAtPath("DiamondBtn/PriceText", out priceText);
		// Star children keep their hierarchy order, which UpdateViews relies on when it lights the
		// first data.star entries.
		stars = this.root.Find("Stars").GetChildren();
        diamondBtn.onClick.AddListener(OnBuy);
	}

    /// <summary>
    /// Returns early if the director is already owned. Otherwise it acts only when ConsumeDiamond
    /// reports success. It then records the Id in the save data with an empty attribute dictionary,
    /// registers and starts the director, and switches this row to its unlocked look directly
    /// instead of rebinding. On failure it opens the warning panel with the "Diamond" argument.
    /// </summary>
    void OnBuy()
    {
        if (ManagerManager.Instance().HasDirector(data.Id)) return;
        if (Player.Instance().ConsumeDiamond(data.price))
        {
            var directorList = GameSave.Instance().saveData.DirectorList;
            FacebookAppEvent.DiamondConsume(DiamondConsumeType.Director, data.Id);
            var attr = new System.Collections.Generic.Dictionary<string, object>();
            directorList.Add(data.Id, attr);
            ManagerManager.Instance().AddManager(data);
            data.Start();
            diamondMask.gameObject.SetActive(true);
            diamondBtn.interactable = false;
            diamond.gameObject.SetActive(false);
            diamondText.text = "UNLOCKED";
            diamondText.transform.localPosition = new Vector3(0, 3, 0);
        }
        else
        {
            UIManager.Instance().Open("WarningPanel", "Diamond");
        }
    }

    public void UpdateViews(DirectorParams p)
    {
        data = p.Data[ItemIndex];
        headImg.sprite = ResManager.workerRes[data.HeadRes];
        headImg.SetNativeSize();
        effectText.text = "              " + LocalizationManager.Instance().GetText(data.des);
        nameText.text = LocalizationManager.Instance().GetText(data.Name); ;
        // headBg "3" gives a purple name and any other value an orange one. The same value picks
        // the frame sprite, so "3" loads "LvBack3".
        if (data.headBg == "3") nameText.color = new Color(174f / 255f, 102f / 255f, 207f / 255f);
        else nameText.color = new Color(227f / 255f, 138f / 255f, 54f / 255f);
        headBackImg.sprite = ResManager.workerRes["LvBack" + data.headBg];
        switch (data.stageType)
        {
            case DirectorStageType.Stage:
            case DirectorStageType.Special:
            case DirectorStageType.SpecialLast:
                // Stages are joined with ", " and the trailing separator is cut off, so stages [2,
                // 5] give the spaces followed by "2, 5". With no stages the cut removes two of the
                // leading spaces instead.
                string text = "                ";
                for (int i = 0; i < data.stages.Count; i++)
                {
                    text += data.stages[i] + ", ";
                }
                stageText.text = text.Substring(0, text.Length - 2);
                break;
            case DirectorStageType.Last:
                stageText.text = "                " + "Last";
                break;
            case DirectorStageType.All:
                stageText.text = "                " + "ALL";
                break;
        }
        // A price of zero or below counts as already unlocked, just like an owned director. The
        // row then shows the unlocked badge and a disabled button.
        if (data.price <=0 || ManagerManager.Instance().HasDirector(data.Id))
        {
            diamondMask.gameObject.SetActive(true);
            diamondBtn.interactable = false;
            diamond.gameObject.SetActive(false);
            priceText.gameObject.SetActive(false);
            unlocked.gameObject.SetActive(true);
            diamondText.gameObject.SetActive(false);
            diamondText.transform.localPosition = new Vector3(0, 3, 0);
        }
        else
        {
            diamondBtn.interactable = true;
            unlocked.gameObject.SetActive(false);
            diamondMask.gameObject.SetActive(false);
            diamondText.gameObject.SetActive(true);
            diamond.gameObject.SetActive(true);
            diamondText.text = data.price.ToString();
            // The price text sits at x 30 when the diamond icon is visible and at x 0 otherwise.
            diamondText.transform.localPosition = new Vector3(30, 3, 0);
        }
        // Lights the first data.star stars. For example, star 3 with 5 slots shows slots 0 to 2. A
        // value at or above the slot count lights all of them, and zero or below lights none.
        for (int i =0;i < stars.Length;i++)
        {
            if (i < data.star)
            {
                stars[i].gameObject.SetActive(true);
            }
            else
            {
                stars[i].gameObject.SetActive(false);
            }
        }
    }
}
