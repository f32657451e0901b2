/*
 * Holds a warehouse's queue of goods and drives its transfers. A looping DOTween timer removes a
 * weighted-random batch every BaseInterval seconds and hands it to TransferFactory. Level settings
 * come from the "TransferPipeline" records, and the loop speed combines level, drag boost, VIP and
 * the active robot speed-up. Init must run before SetData and Start, because it builds the timers
 * and reads the base interval that SetLevel divides by. Robot speed-ups are saved with an end
 * time, restored on Start and cleared by a per-type timer when they run out.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;

public struct WareHouseConfig
{
	public static int MaxGoodsNum = 9;         // 一次转移产品堆（0-MaxGoodsNum）
	public static float transferMoveTimes = 3; // 汽车路线耗时
}

public class WareHouseData
{
	public WareHouseDataModel data;

	public string id;

	private Sequence mainSequence;
	private Sequence robotNormalSeq; //计算所有机器人定时回收时间
	private Sequence robotVideoSeq; //计算所有机器人定时回收时间
	private Sequence robotDiamondSeq; //计算所有机器人定时回收时间



	public Action CapacityEvent; // 转移前后改变
	public Action MoneyEvent; // 转移前后改变


	/// <summary>
	/// Pairs of (batch size as text, weight) from the level record; RemoveGoods draws a key and
	/// parses it back to an int.
	/// </summary>
	private List<KeyValuePair<string, float>> goodsWeightList = new List<KeyValuePair<string, float>>();
	/// <summary>
	/// First-in, first-out store: AddGoods appends and RemoveGoods takes from the front.
	/// </summary>
	private List<Goods> goodsList = new List<Goods>();
	/// <summary>
	/// Level speed relative to level 1: BaseInterval divided by this level's interval.
	/// </summary>
	public float normalTimeScale = 1;
	public float BaseInterval { get; private set; }
	public int MaxLevel { get; private set; }
	public int Capacity { get; private set; }
	public double UpgradePrice { get; private set; }
	public RobotTimeScaleType RobotTimeScale { get; private set; }
	public bool DragTimeScale { get; private set; }

	public void Init(string id)
	{
		this.id = id;

		Dictionary<string, string> tmpl = GameData.getRecord("TransferPipeline", "1");
		// Seconds per transfer, the reciprocal of Interval, e.g. Interval 2 gives 0.5 s; the loop
		// keeps this level-1 value and is sped up by timeScale.
		BaseInterval = 1 / float.Parse(tmpl["Interval"], CultureInfo.InvariantCulture);
		// The number of TransferPipeline records is the highest level.
		MaxLevel = GameData.getRecords("TransferPipeline").Count;
		RobotTimeScale = RobotTimeScaleType.None;
		mainSequence = _initMainSequence();
		robotNormalSeq = _initSequence(RobotConfig.robotLastTime[RobotTimeScaleType.Normal]);
		robotVideoSeq = _initSequence(RobotConfig.robotLastTime[RobotTimeScaleType.Video]);
		robotDiamondSeq = _initSequence(RobotConfig.robotLastTime[RobotTimeScaleType.Diamond]);
	}


	public void SetData(Dictionary<string, object> info = null)
	{
		// With nothing saved, it starts at level 1 with no robot and saves that default, going
		// through JSON to get a plain dictionary for GameSave.
		if (info == null)
		{
			data = new WareHouseDataModel() { level = 1, robotType = RobotTimeScaleType.None, robotEndTime = DateTime.Now };
			var json = Newtonsoft.Json.JsonConvert.SerializeObject(data);
			Dictionary<string, object> dict = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
			GameSave.Instance().Save(GameSave.Instance().saveData.WareHouse, id, dict);
		}
		else
		{
			// Saved data returns to the model the same way, through JSON.
			var json = Newtonsoft.Json.JsonConvert.SerializeObject(info);
			data = Newtonsoft.Json.JsonConvert.DeserializeObject<WareHouseDataModel>(json);
		}

		SetLevel(data.level);
	}
	private void SetLevel(int level)
	{
		// 配置表
		Dictionary<string, string> tmpl = GameData.getRecord("TransferPipeline", level.ToString());
		float interval = 1 / float.Parse(tmpl["Interval"], CultureInfo.InvariantCulture);
		// Level-1 Interval 2 (BaseInterval 0.5) and this level's Interval 3 (interval 0.333) give
		// normalTimeScale 1.5.
		this.normalTimeScale = this.BaseInterval / interval;
		this.Capacity = int.Parse(tmpl["Capacity"]);
		this.UpgradePrice = double.Parse(tmpl["Money"], CultureInfo.InvariantCulture);

		// 转移产品堆权重列表
		goodsWeightList.Clear();
		for (int i = 1; i <= WareHouseConfig.MaxGoodsNum; i++)
		{
			string key = i.ToString();
			string rateFloat = tmpl["Rate" + key];
			// Empty RateN cells are skipped, so that batch size is never drawn at this level.
			if (GameData.isNull(rateFloat))
			{
				continue;
			}
			KeyValuePair<string, float> goodsWeight = new KeyValuePair<string, float>(i.ToString(), float.Parse(rateFloat, CultureInfo.InvariantCulture));
			goodsWeightList.Add(goodsWeight);
		}

	}
	/// <summary>
	/// Level settings and the loop speed stay as they were until SetData or Start runs again.
	/// </summary>
	public void Reset()
	{
		goodsList.Clear();
		RobotTimeScale = RobotTimeScaleType.None;
		DragTimeScale = false;
		data = new WareHouseDataModel() { level = 1, robotType = RobotTimeScaleType.None, robotEndTime = DateTime.Now };
		var json = Newtonsoft.Json.JsonConvert.SerializeObject(data);
		Dictionary<string, object> dict = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
		GameSave.Instance().Save(GameSave.Instance().saveData.WareHouse, id, dict);
	}
	/// <summary>
	/// One-shot expiry timer for a speed-up of the given length; when it fires it clears the robot
	/// type and reapplies the speed.
	/// </summary>
	private Sequence _initSequence(float interval)
	{
		Sequence timerSeq = DOTween.Sequence();
		timerSeq.AppendInterval(interval);
		timerSeq.AppendCallback(() =>
		{
			RobotTimeScale = RobotTimeScaleType.None;
			SetTimeScale();
		});
		timerSeq.Pause();
		timerSeq.SetAutoKill(false);
		return timerSeq;
	}
	/// <summary>
	/// Each BaseInterval of scaled time, a batch (possibly empty) goes from the store to
	/// TransferFactory.
	/// </summary>
	private Sequence _initMainSequence()
	{
		Sequence seq = DOTween.Sequence();
		seq.AppendInterval(BaseInterval);
		seq.AppendCallback(() =>
		{
			List<Goods> goods = RemoveGoods();
			TransferFactory.instance.RemoveGoodsFromHouse(goods);

		});
		seq.SetLoops(-1);
		seq.Pause();
		return seq;
	}

	// 加入产品堆
	public void AddGoods(Goods goods)
	{
		// When full, the goods are dropped and UIMain's arrow is shown; the listeners fire only
		// when something was added.
		if (IsFull())
		{
			UIMain.instance.StartArrow();
			return;
		}
		goodsList.Add(goods);

		if (CapacityEvent != null)
		{
			CapacityEvent();
		}
		if (MoneyEvent != null)
		{
			MoneyEvent();
		}

	}
	private List<Goods> RemoveGoods()
	{
		List<Goods> removedGoods = new List<Goods>();
		if (!IsEmpty())
		{
			int goodsNum = 0;
			// Draw 5 with 3 stored takes all 3; draw 2 with 3 stored takes the oldest 2.
			int random = int.Parse(RandomUtil.RandomByWeight(goodsWeightList));
			if (goodsList.Count < random)
			{
				goodsNum = goodsList.Count;
			}
			else
			{
				goodsNum = random;
			}

			for (int i = 0; i < goodsNum; i++)
			{
				Goods goods = goodsList[0];
				goodsList.Remove(goods);
				removedGoods.Add(goods);
			}
			if (CapacityEvent != null)
			{
				CapacityEvent();
			}
			if (MoneyEvent != null)
			{
				MoneyEvent();
			}
		}

		return removedGoods;
	}
	// 开始
	public void Start()
	{
		SetLevel(data.level);
		// 加速状态
		int leftTime = (int)(this.data.robotEndTime - DateTime.Now).TotalSeconds;
		RobotTimeScaleType robotType = this.data.robotType;
		// 状态为空不处理
		if (robotType != RobotTimeScaleType.None)
		{
			// 剩余时长异常或超过最大时长 重置
			if (leftTime < 0 || RobotConfig.robotLastTime[robotType] < leftTime)
			{
				RobotTimeScale = RobotTimeScaleType.None;
				// SetRobotState also saves the cleared state and switches RobotData's repeat wait
				// off the speed-up interval.
				SetRobotState(RobotTimeScale);
			}
			else 
			{
				RobotTimeScale = robotType;
				// Resumes the saved boost with its remaining time.
				SetRobotState(RobotTimeScale, leftTime);
			}
		}

		// 启动运营
		SetTimeScale();
		// Play resumes the loop from where it was paused.
		mainSequence.Play();
	}
	public void Stop()
	{
		mainSequence.Pause();
		StopSequences();
	}
	private void Clear()
	{
		Stop();
		mainSequence.Kill();
	}
	/// <summary>
	/// The callback runs only after money is taken and the new level's settings and speed are
	/// applied; the level is saved last.
	/// </summary>
	public void Upgrade(Action callback)
	{
		if (IsLevelMax())
		{
			return;
		}
		if (CityManager.Instance().GetActiveCity().ConsumeMoney(this.UpgradePrice))
		{
			this.data.level++;
			SetLevel(this.data.level);
			SetTimeScale();
			callback();
			GameSave.Instance().Save(GameSave.Instance().saveData.WareHouse, this.id, "level", data.level);
		}
	}

	public bool IsLevelMax()
	{
		// Levels run from 1 to MaxLevel, the record count.
		if (this.data.level < MaxLevel)
		{
			return false;
		}
		return true;
	}
	public bool IsFull()
	{
		if (goodsList.Count >= Capacity)
		{
			return true;
		}
		return false;
	}
	private bool IsEmpty()
	{
		if (goodsList.Count <= 0)
		{
			return true;
		}
		return false;
	}
	private float GetDragScale()
	{
		if (DragTimeScale)
		{
			// With the purchase term at 0, drag adds 8, e.g. normalTimeScale 1.5 becomes 9.5.
			return 4 * GetDragPurchaseScale() / 100 + 8;
		}
		return 0;
	}
	private float GetDragPurchaseScale()
	{
		// 因为拖版可重置故不用加成
		return 0;
	}
	private float GetTransferPurchaseScale()
	{
		return 0;
	}
	private float GetVIPScale()
	{
		if (Player.Instance().VIP)
		{
			// VIP adds 50 percent through GetTimeScale's multiplier.
			return 50;
		}
		return 0;
	}
	private float GetRobotScale()
	{
		// The enum's numeric value is used directly as a multiplier.
		return (int)this.RobotTimeScale;
	}

	public float GetTimeScale()
	{
		// With normalTimeScale 2, drag off and VIP on, this gives 2 × 1.5 × the robot value.
		return (normalTimeScale + GetDragScale()) * (1 + (GetVIPScale() + GetTransferPurchaseScale()) / 100) * GetRobotScale();
	}

	private void SetTimeScale()
	{

		// The same scale goes to the local loop and to TransferFactory, so both run at one speed.
		this.mainSequence.timeScale = GetTimeScale();
		TransferFactory.instance.ChangeTimeScale(GetTimeScale());
	}

	// 开启拖板加速 设为空需要立即重置
	public void SetDragState(bool value)
	{
		// Takes effect at once by recomputing the speed.
		DragTimeScale = value;
		SetTimeScale();
	}
	// 设置机器人
	public void SetRobotState(RobotTimeScaleType robotTimeScaleType, float leftTime = 0)
	{
		// Turning a boost on or off also switches RobotData's repeat wait between its two
		// intervals.
		RobotData.Instance().SetSpeedUpState(robotTimeScaleType != RobotTimeScaleType.None);
		DebugUtil.Log("SetRobotState: " + robotTimeScaleType + "  " + leftTime);
		RobotTimeScale = robotTimeScaleType;
		this.data.robotType = robotTimeScaleType;
		this.data.robotEndTime = DateTime.Now.AddSeconds(leftTime);
		GameSave.Instance().Save(GameSave.Instance().saveData.WareHouse, this.id, "robotType", RobotTimeScale);
		// End time is leftTime seconds from now; Start later compares it with the clock to resume
		// or drop the boost.
		GameSave.Instance().Save(GameSave.Instance().saveData.WareHouse, this.id, "robotEndTime", DateTime.Now.AddSeconds(leftTime));
		SetTimeScale();

		// Removing the robot starts its repeat wait with the interval just set.
		RobotData.Instance().RemoveRobot();

		EventManager.Instance().Dispatch("robotCountdown", RobotTimeScale, (int)leftTime);

		// Every expiry timer is paused first, so only the current type's timer runs.
		StopSequences();
		StartSequenceByScaleType(leftTime);
	}
	private void StopSequences()
	{
		robotVideoSeq.Pause();
		robotDiamondSeq.Pause();
		robotNormalSeq.Pause();
	}
	private void StartSequenceByScaleType(float leftTime)
	{
		// Goto(duration − leftTime) then play makes the timer fire after leftTime seconds, e.g.
		// Normal 60 with 45 left starts at 15; None starts no timer.
		if (RobotTimeScale == RobotTimeScaleType.Normal)
		{
			robotNormalSeq.Goto(RobotConfig.robotLastTime[RobotTimeScale] - leftTime, true);
			return;
		}
		if (RobotTimeScale == RobotTimeScaleType.Video)
		{
			robotVideoSeq.Goto(RobotConfig.robotLastTime[RobotTimeScale] - leftTime, true);
			return;
		}
		if (RobotTimeScale == RobotTimeScaleType.Diamond)
		{
			robotDiamondSeq.Goto(RobotConfig.robotLastTime[RobotTimeScale] - leftTime, true);
			return;
		}
	}

	public int GetGoodsCount()
	{
		return goodsList.Count;
	}
	public double GetMoney()
	{
		// Sum of the stored goods' prices; 0 when empty.
		double money = 0;
		for (int i = 0; i < this.goodsList.Count; i++)
		{
			money += this.goodsList[i].GetPrice();
		}
		return money;
	}

	public bool CanUpgrade()
	{
		// Needs more money than the price, not merely equal.
		if (this.UpgradePrice < CityManager.Instance().GetActiveCity().data.money)
		{
			return true;
		}
		return false;
	}
}
