/*
 * Runs one production line. It reads its settings from the "ProductPipeline" record, tracks a
 * level and an advance tier, and drives a looping DOTween timer that creates goods each cycle and
 * delivers them to the selected city's warehouse. Init must run after construction, since it sets
 * level and advance and fills the price table that GetProducePrice reads by parentLevel. Unlocking
 * and upgrading charge the active city's money, raise the level, save it and notify the stage
 * manager; advancing resets the level to 1 and rebuilds the prices. Attached managers speed the
 * loop by adding their accelerations to its time scale.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;


public class ProductPipeline
{
	/// <summary>
	/// Overall level across all tiers; 0 means locked (see IsLocked), and childLevel and
	/// parentLevel are derived from it.
	/// </summary>
	public int level = 0;
	public int advance = 0;
	public string id;
	public int index = 0;
	public string city;
	public float productInterval = 0;
	/// <summary>
	/// Position within the current tier, 1..maxSubLevel once unlocked; also the number of
	/// deliveries each Produce schedules.
	/// </summary>
	public int childLevel;
	/// <summary>
	/// Tier number, ceil(level / maxSubLevel); used as the key into _productPrice.
	/// </summary>
	public int parentLevel;
	public double strengthPrice;
	/// <summary>
	/// Total levels: the MaxLevel record value times maxSubLevel, e.g. 10 tiers of 5 sub-levels
	/// gives 50.
	/// </summary>
	public int maxLevel;
	public int maxSubLevel;
	public int unlockLevel;
	public int unlockVideo;
	public int advanceLevel;
	public int advanceMax;
	/// <summary>
	/// Elapsed time and fraction of the current production cycle, refreshed by the loop's OnUpdate.
	/// </summary>
	public float processTimer;
	public float processPercent;
	private Sequence productSequence;
	public Dictionary<string, string> tmpl = new Dictionary<string, string>();
	/// <summary>
	/// Base product price per tier, keyed 1..the record's MaxLevel; rebuilt on Init and on advance.
	/// </summary>
	private Dictionary<int, double> _productPrice = new Dictionary<int, double>();
	/// <summary>
	/// Pending deliveries from Produce, kept so Stop and Clear can kill them; each removes itself
	/// when it completes.
	/// </summary>
	private List<Sequence> sequenceList = new List<Sequence>();
	private bool isStarted = false;
	/// <summary>
	/// Managers grouped by type and keyed by Id; their accelerations set the loop speed and their
	/// money factors combine in GetMoneyPlus.
	/// </summary>
	public Dictionary<ManagerType, Dictionary<string, ManagerData>> managerList = new Dictionary<ManagerType, Dictionary<string, ManagerData>>();

	public ProductPipeline() { }
	/// <summary>
	/// Loads the settings for the stage id at once; the parameterless constructor skips this,
	/// leaving tmpl empty and productSequence unset.
	/// </summary>
	public ProductPipeline(string stage, string cityID = null)
	{
		id = stage;
		city = cityID;
		_init();
	}

	private void _init()
	{
		tmpl = GameData.getRecord("ProductPipeline", id);
		// Float and double settings are parsed with the invariant culture, so decimal points read
		// the same on any device locale.
		this.productInterval = float.Parse(tmpl["ProductInterval"], CultureInfo.InvariantCulture);
		maxSubLevel = int.Parse(tmpl["SubLevel"]);
		this.maxLevel = int.Parse(tmpl["MaxLevel"]) * maxSubLevel;
		this.unlockLevel = int.Parse(tmpl["UnlockLevel"]);
		this.unlockVideo = int.Parse(tmpl["Video"]);
		this.advanceLevel = int.Parse(tmpl["AdvanceLevel"]);
		this.advanceMax = int.Parse(tmpl["MaxAdvance"]);

		productSequence = InitProductSequence();
	}

	/// <summary>
	/// Builds the paused production timer: wait productInterval, then Produce. Start and _unlock
	/// restart it, and ChangeTimeScale sets its speed.
	/// </summary>
	private Sequence InitProductSequence()
	{
		Sequence seq = DOTween.Sequence();
		seq.AppendInterval(productInterval);
		seq.AppendCallback(() =>
		{
			Produce();
		});

		// Loops forever; Elapsed(false) and ElapsedPercentage(false) read only the current loop,
		// so processTimer runs 0..productInterval and processPercent 0..1 each cycle.
		seq.SetLoops(-1).OnUpdate(() =>
		{
			processTimer = seq.Elapsed(false);
			processPercent = seq.ElapsedPercentage(false);
		});

		seq.Pause();

		return seq;
	}

	// 初始化
	public void Init(Dictionary<string, object> info = null)
	{
		// No saved info means a fresh line: locked at level 0 with advance tier 1.
		if (info == null)
		{
			level = 0;
			advance = 1;
		}
		else
		{
			level = Convert.ToInt16(info["level"]);
			// Saved data without an advance key defaults to tier 1.
			if (info.ContainsKey("advance"))
			{
				advance = Convert.ToInt16(info["advance"]);
			}
			else
			{
				advance = 1;
			}
		}
		_setData();
		_setProductPrice();
	}

	// 开始
	public void Start()
	{
		// A locked line does not run; Restart begins a full interval.
		if (!IsLocked())
			productSequence.Restart();
	}
	// 停止
	public void Stop()
	{
		// Pausing the loop and killing pending deliveries means goods produced but not yet
		// delivered are dropped.
		productSequence.Pause();

		for (int i = 0; i < sequenceList.Count; i++)
		{
			sequenceList[i].Kill();
		}

		sequenceList.Clear();
	}
	//清理
	public void Clear()
	{
		// Unlike Stop, this kills the production loop itself rather than pausing it.
		productSequence.Kill();

		for (int i = 0; i < sequenceList.Count; i++)
		{
			sequenceList[i].Kill();
		}

		sequenceList.Clear();
	}

	private void _setData()
	{
		_setLevel();
		_setStrengthenPrice();
	}

	// 更新数据_ 关数
	private void _setLevel()
	{
		if (level == 0)
		{
			this.childLevel = 0;
			this.parentLevel = 0;
		}
		else
		{
			// With maxSubLevel 5, level 7 gives childLevel 2 and parentLevel 2, and level 10 gives
			// childLevel 5 (not 0) and parentLevel 2.
			this.childLevel = level % maxSubLevel == 0 ? maxSubLevel : level % maxSubLevel;
			this.parentLevel = Mathf.CeilToInt(level * 1.0f / maxSubLevel);
		}
	}
	// 更新数据_ 强化价格
	void _setStrengthenPrice()
	{
		// StrengthenPrice{advance} × StrengthenRate{advance}^level, e.g. base 100, rate 1.1 and
		// level 2 give 121; the power is computed in float.
		this.strengthPrice = double.Parse(tmpl["StrengthenPrice" + advance], CultureInfo.InvariantCulture) * Mathf.Pow(float.Parse(tmpl["StrengthenRate" + advance], CultureInfo.InvariantCulture), this.level);
	}
	// 更新数据_ 产品价格
	void _setProductPrice()
	{
		_productPrice.Clear();
		// One entry per tier: ProductPrice{advance} × ProductPriceRate^(tier−1), e.g. base 10 and
		// rate 2 give 10, 20, 40.
		for (int i = 1; i <= int.Parse(this.tmpl["MaxLevel"]); i++)
		{
			_productPrice.Add(i, double.Parse(this.tmpl["ProductPrice" + advance], CultureInfo.InvariantCulture) * Mathf.Pow(float.Parse(this.tmpl["ProductPriceRate"], CultureInfo.InvariantCulture), i - 1));
		}
	}

	/// <summary>
	/// Runs at the end of each cycle. It makes one Goods worth the tier price and schedules
	/// childLevel deliveries of that same object, each after productPipelineMoveTime, into the
	/// warehouse of the city selected at delivery time.
	/// </summary>
	public void Produce()
	{
		Goods goods = new Goods(this.parentLevel, GetProducePrice(), this.tmpl["Material"], advance);
		for (int i = 0; i < childLevel; i++)
		{
			Sequence produceSeq = DOTween.Sequence();
			produceSeq.AppendInterval(BattleConfig.productPipelineMoveTime);
			produceSeq.AppendCallback(() =>
			{
				WareHouseManager.Instance().GetWareHouseByCity(CityManager.Instance().SelectedCity).AddGoods(goods);
			});

			produceSeq.OnComplete(() =>
			{
				sequenceList.Remove(produceSeq);
			});
			sequenceList.Add(produceSeq);
		}
	}

	public void Upgrade()
	{
		// Money is taken only below maxLevel, and the level rises only if ConsumeMoney succeeds.
		if (!IsLevelMax() && CityManager.Instance().GetActiveCity().ConsumeMoney(this.strengthPrice))
		{
			_upgradeLevel();
			StageManager.Instance().UpgradeStage(this.id);
		}
	}

	public void UnlockWithMoney()
	{
		// At level 0 the rate factor is 1, so unlocking costs the tier's base StrengthenPrice.
		if (IsUnlockLevelEnough() && CityManager.Instance().GetActiveCity().ConsumeMoney(this.strengthPrice))
		{
			_unlock();
		}
	}
	/// <summary>
	/// The video path skips the city-level and money checks.
	/// </summary>
	public void UnlockWithVideo()
	{
		_unlock();
	}
	/// <summary>
	/// Used by both unlock paths: raises level 0 to 1, counts the line in the active city, adds the
	/// next stage, workers and existing directors, then starts the loop.
	/// </summary>
	private void _unlock()
	{
		CityManager.Instance().GetActiveCity().AddTotalPipeLine();
		AdsLogic.ShowInterstitial("Unlock");
		_upgradeLevel();
		if (StageManager.Instance().AddNext(city))
		{
			StageManager.Instance().OnAddStage();
		}

		// 解锁工人管理员
		ManagerManager.Instance().AddWorkersByStage(id);
		CityManager.Instance().GetCity(city).SortWorkerList();

		StageManager.Instance().UnlockStage(id);

		//解锁生产线存在的管理员
		ManagerManager.Instance().AddExistDirectorsByStage(id);

		productSequence.Restart();
	}

	public void Advance()
	{
		// Neither IsAdvanceLevelEnough nor money is checked here.
		if (IsAdvanceMax())
		{
			return;
		}
		CityManager.Instance().GetActiveCity().AddTotalAdvance();
		AdsLogic.ShowInterstitial("Advance");
		_upgradeAdvance();
		StageManager.Instance().AdvanceStage(id);
	}

	private void _upgradeLevel()
	{
		// Recomputes the tier data and strengthen price, then saves the new level under this id.
		level++;
		this._setData();
		GameSave.Instance().Save(GameSave.Instance().saveData.ProductList, this.id, "level", this.level);

		FacebookAppEvent.ProductPipeLineEvent(id, level, advance);
	}
	private void _upgradeAdvance()
	{
		// The new tier restarts at level 1 and rebuilds prices from ProductPrice{advance}; both
		// advance and level are saved.
		advance++;
		GameSave.Instance().Save(GameSave.Instance().saveData.ProductList, this.id, "advance", this.advance);
		level = 1;
		this._setData();
		this._setProductPrice();
		GameSave.Instance().Save(GameSave.Instance().saveData.ProductList, this.id, "level", this.level);
	}

	public float GetProductInterval()
	{
		if (IsLocked()) return 0;
		// Effective seconds per cycle, e.g. interval 4 at time scale 2 gives 2.
		return productInterval / productSequence.timeScale;
	}
	public double GetProducePrice()
	{
		if (IsLocked()) return 0;
		// The locked check runs first because parentLevel is then 0, a key the price table lacks.
		return this._productPrice[parentLevel] * Player.Instance().GetMedalRate();
	}

	public bool IsLevelMax()
	{
		if (level >= maxLevel)
		{
			return true;
		}
		return false;
	}
	public bool IsAdvanceMax()
	{
		if (advance >= advanceMax)
		{
			return true;
		}
		return false;
	}
	public bool IsAdvanceLevelEnough()
	{
		if (this.advanceLevel <= CityManager.Instance().GetCityLevel(city))
		{
			return true;
		}
		return false;
	}
	public bool IsLocked()
	{
		return this.level <= 0;
	}
	public bool IsUnlockLevelEnough()
	{
		if (this.unlockLevel <= CityManager.Instance().GetCityLevel(city))
		{
			return true;
		}
		return false;
	}
	public bool IsStrengthenMoneyEnough()
	{
		if (this.strengthPrice <= CityManager.Instance().GetCity(city).data.money)
		{
			return true;
		}
		return false;
	}

	// 改变时间刻度
	private void ChangeTimeScale()
	{
		// Starts at 1 and adds each acceleration, e.g. managers at 0.5 and 1 give a scale of 2.5.
		float timeScale = 1;
		foreach (var managerType in managerList)
		{
			foreach (var manager in managerType.Value)
			{
				timeScale += manager.Value.GetAcceleration();
			}
		}
		productSequence.timeScale = timeScale;
	}

	// 获取管理员加倍
	public float GetMoneyPlus()
	{
		// Multiplies the factors, so 1.5 and 2 give 3; with no managers it stays 1.
		float moneyPlus = 1;
		foreach (var managerType in managerList)
		{
			foreach (var manager in managerType.Value)
			{
				moneyPlus *= manager.Value.GetMoneyPlus();
			}
		}
		return moneyPlus;
	}

	public float GetTimeScale()
	{
		return productSequence.timeScale;
	}

	//刷新工人倒计时
	public void ReduceMoneyInterval(float timescale)
	{
		// Only Worker managers receive the call, each cast to WorkerData.
		if (managerList.ContainsKey(ManagerType.Worker))
		{
			foreach (var worker in managerList[ManagerType.Worker])
			{
				(worker.Value as WorkerData).ReduceMoneyInterval(timescale);
			}
		}
	}

	// 添加管理员
	public void AddManager(ManagerData manager)
	{
		// A duplicate Id within a type is ignored; the scale is recomputed only when the new
		// manager accelerates.
		if (managerList.ContainsKey(manager.type))
		{
			if (managerList[manager.type].ContainsKey(manager.Id))
			{
				return;
			}
			managerList[manager.type].Add(manager.Id, manager);
		}
		else
		{
			Dictionary<string, ManagerData> managerDict = new Dictionary<string, ManagerData>();
			managerDict.Add(manager.Id, manager);
			managerList.Add(manager.type, managerDict);
		}
		if (manager.GetAcceleration() != 0)
		{
			ChangeTimeScale();
		}
	}
	public void UpgradeManager(ManagerData manager)
	{
		ChangeTimeScale();
	}
	// 移除管理员
	public void RemoveManager(ManagerData manager)
	{
		// Unknown managers are ignored; a removal always recomputes the time scale.
		if (managerList.ContainsKey(manager.type) && managerList[manager.type].ContainsKey(manager.Id))
		{
			managerList[manager.type].Remove(manager.Id);
			ChangeTimeScale();
		}
	}
}
