/*
 * Keeps one city's game state: money, level, experience and leave time in data, plus lifetime
 * totals. Every change is mirrored into GameSave at once. Init(id) must run first, because it
 * loads or creates data and the statistics record. AddStage and AddWorker then fill the lists that
 * Start, Stop, Reset and the income methods walk. AddMoney chains into AddExperience, then
 * CanLevelUp, then LevelUp; each step saves and fires its event. Offline and secretary income are
 * both derived from GetMoneyPerSec.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using System.Globalization;

public class CityData
{
    /// <summary>
    /// Stays null until Init has run InitData, and most members read it.
    /// </summary>
    public CityDataModel data;
    public string id;
    public double totalMoney;
    public int totalAdvance;
    public int totalPipeLine;
    /// <summary>
    /// Each pipeline's index matches its position here, because AddStage assigns the current count
    /// before adding it.
    /// </summary>
    private List<ProductPipeline> _stageList = new List<ProductPipeline>();
    private List<WorkerData> _workerList = new List<WorkerData>();

    //money事件
    public Action MoneyEvent;
    //经验事件
    public Action ExperienceEvent;
    //等级事件
    public Action LevelEvent;
    //是否激活
    public bool isActive;
    
    //初始化
    public void Init(string id)
    {
        this.id = id;
        this.InitData();
        this.InitStatisticsByCityData();
    }

    void InitData()
    {
        var cityDic = GameSave.Instance().saveData.City;
        if (cityDic.ContainsKey(id))
        {
            // A saved city is an untyped dictionary; serialising it and parsing it back converts
            // it into a typed CityDataModel.
            var cityDataStr = JsonConvert.SerializeObject(cityDic[id]);
            data = JsonConvert.DeserializeObject<CityDataModel>(cityDataStr);
        }
        else
        {
            // A city with no save starts with the SeedMoney value from the City table, parsed with
            // the invariant culture so "1.5" reads the same on any device locale. The record is
            // saved at once, so the next load takes the branch above.
            var res = GameData.getRecord("City", id);
            data = new CityDataModel {
                money = double.Parse(res["SeedMoney"], CultureInfo.InvariantCulture),
                level = 1,
                experience = 0,
                leaveTime = DateTime.Now,
                resetQuantity = 0,
                unlockVideo = 0
            };

            var cityDataStr = JsonConvert.SerializeObject(data);
            var cityModel = JsonConvert.DeserializeObject<Dictionary<string, object>>(cityDataStr);

            GameSave.Instance().Save(GameSave.Instance().saveData.City, id, cityModel);
        }
    }

    //初始化统计数据
    public void InitStatisticsByCityData()
    {
        var statsDic = GameSave.Instance().saveData.StatisticsByCity;
        if (statsDic.ContainsKey(id))
        {
            var model = statsDic[id];
            this.totalMoney = Convert.ToDouble(model["totalMoney"]);
            // Convert.ToInt16 throws an OverflowException if a saved count is above 32767.
            this.totalAdvance = Convert.ToInt16(model["totalAdvance"]);
            this.totalPipeLine = Convert.ToInt16(model["totalUnlock"]);
        }
        else
        {
            // A new city gets a statistics record with all three counters saved as 0.
            totalMoney = data.money;
            totalAdvance = 0;
            totalPipeLine = 0;
            Dictionary<string, object> model = new Dictionary<string, object>();
            model["totalMoney"] = 0;
            model["totalAdvance"] = 0;
            model["totalUnlock"] = 0;
            GameSave.Instance().Save(GameSave.Instance().saveData.StatisticsByCity, id, model);
        }
    }

    //添加流水线物品
    public void AddStage(ProductPipeline stageData)
    {
        stageData.index = _stageList.Count;
        _stageList.Add(stageData);
    }
    //添加工人
    public void AddWorker(WorkerData workerData)
    {
        _workerList.Add(workerData);
    }

    //添加重置次数
    public void AddResetQuantity()
    {
        // Only the reset count changes here; Reset carries this value into the fresh data.
        data.resetQuantity++;
        GameSave.Instance().Save(GameSave.Instance().saveData.City, id, "resetQuantity", data.resetQuantity);
    }
    
    //重新排序工人
    public void SortWorkerList()
    {
        // Cheapest upgrade comes first. Ties are broken by the stage parsed as an integer, so
        // stage "2" sorts before "10". A non-numeric stage makes int.Parse throw.
        _workerList.Sort(delegate (WorkerData a, WorkerData b) {
            if (a.upgradeMoney.CompareTo(b.upgradeMoney) != 0)
                return a.upgradeMoney.CompareTo(b.upgradeMoney);
            return int.Parse(a.stage).CompareTo(int.Parse(b.stage));
        });
    }

    //工人是否可研升级
    public bool CanUpgradeWorker()
    {
        for (int i = 0; i < _workerList.Count; i++)
        {
            // The comparison is strict: a worker whose upgrade costs exactly the current money
            // does not count.
            if (_workerList[i].upgradeMoney < data.money)
            {
                return true;
            }
        }
        return false;
    }

    //开始计时
    public void Start()
    {
        // The isActive flag turns repeated calls into no-ops, so pipelines and workers are not
        // started twice. Workers are re-sorted after they start.
        if (!isActive)
        {
            isActive = true;
            for (int i = 0; i < _stageList.Count; i++)
            {
                _stageList[i].Start();
            }
            for (int i = 0; i < _workerList.Count; i++)
            {
                _workerList[i].Start();
            }
            SortWorkerList();
        }
    }

    //结束计时
    public void Stop()
    {
        // On stop, the current time is saved as the leave time, which GetOfflineMoney and
        // IsOfflineAwardReady measure from.
        if (isActive)
        {
            isActive = false;
            for (int i = 0; i < _stageList.Count; i++)
            {
                _stageList[i].Stop();
            }
            for (int i = 0; i < _workerList.Count; i++)
            {
                _workerList[i].Stop();
            }
            SaveLeaveTime();
        }
    }

    //添加金钱
    public void AddMoney(double money)
    {
        // Money raises both the spendable balance and the lifetime total. Experience grows by the
        // same amount, so earning 100 also adds 100 experience.
        data.money += money;
        this.totalMoney += money;
        //玩家统计数据
        Player.Instance().SetStatisticsGlobalData("totalMoney", money);
        //城市统计数据
        GameSave.Instance().Save(GameSave.Instance().saveData.StatisticsByCity, id, "totalMoney", totalMoney);

        //保存数据
        GameSave.Instance().Save(GameSave.Instance().saveData.City, id, "money", data.money);

        //触发金钱变动事件
        if (MoneyEvent != null)
        {
            MoneyEvent();
        }
        //添加经验
        AddExperience(money);
    }
    //添加通全线
    public void AddTotalPipeLine()
    {
        this.totalPipeLine++;
        //玩家统计数据
        Player.Instance().SetStatisticsGlobalData("totalUnlock");
        //城市统计数据
        GameSave.Instance().Save(GameSave.Instance().saveData.StatisticsByCity, id, "totalUnlock", totalPipeLine);
    }
    //添加通进阶
    public void AddTotalAdvance()
    {
        this.totalAdvance++;
        //玩家统计数据
        Player.Instance().SetStatisticsGlobalData("totalAdvance");
        //城市统计数据
        GameSave.Instance().Save(GameSave.Instance().saveData.StatisticsByCity, id, "totalAdvance", totalAdvance);
    }
    //消费金钱
    public bool ConsumeMoney(double money)
    {
        // If the balance is short, the method returns false and changes nothing. An equal amount
        // is allowed and leaves 0. Spending never lowers totalMoney or experience.
        if (data.money < money)
        {
            return false;
        }
        data.money -= money;

        //保存数据
        GameSave.Instance().Save(GameSave.Instance().saveData.City, id, "money", data.money);

        //触发金钱变动事件
        if (MoneyEvent != null)
        {
            MoneyEvent();
        }

        return true;
    }
    //添加经验
    void AddExperience(double money)
    {
        // Experience is saved before CanLevelUp, which may reset it to 0. ExperienceEvent fires
        // afterwards, so listeners see the value after any level-up.
        data.experience += money;
        //保存数据
        GameSave.Instance().Save(GameSave.Instance().saveData.City, id, "experience", data.experience);

        CanLevelUp();

        //触摸经验触发事件
        if (ExperienceEvent != null)
        {
            ExperienceEvent();
        }
    }
    //升级
    void LevelUp()
    {
        data.level++;

        // The evaluate panel opens at levels 10, 20, 30 and so on, for as long as the save has not
        // been marked as evaluated.
        GuideLogic.ShowGuideByLevel(data.level);
        //保存数据
        GameSave.Instance().Save(GameSave.Instance().saveData.City, id, "level", data.level);

        //评估
        if (data.level % 10 == 0 && !GameSave.Instance().saveData.IsEvaluated)
        {
            //触发事件
            UIManager.Instance().Open("EvaluatePanel");
        }

        //触发等级事件
        if (LevelEvent != null)
        {
            LevelEvent();
        }
    }
    //是否升级
    bool CanLevelUp()
    {
        //玩家配置数据
        var res = GameData.getRecord("PlayerLevel", data.level.ToString());
        // Hitting the threshold resets experience to 0 and drops any surplus. With a threshold of
        // 1000 and 1200 experience, the result is level + 1 with 0 experience, not 200, and at
        // most one level is gained per call.
        double experience = double.Parse(res["Experience"], CultureInfo.InvariantCulture);

        if (data.experience >= experience)
        {
            data.experience = 0;
            GameSave.Instance().Save(GameSave.Instance().saveData.City, id, "experience", data.experience);
            LevelUp();
            return true;
        }
        return false;
    }
    //获取经验百分比
    public float GetExpPercent()
    {
        //玩家配置数据
        var res = GameData.getRecord("PlayerLevel", data.level.ToString());
        double experience = double.Parse(res["Experience"], CultureInfo.InvariantCulture);
        // Gives the fraction of the current level's threshold: 250 experience against 1000 returns
        // 0.25.
        return (float)(data.experience / experience);
    }
    //获取产品数量
    public int GetStageCount()
    {
        return _stageList.Count;
    }
    //获取激活的产品数量
    public int GetActiveStageCount()
    {
        int count = 0;
        for (int i = 0; i < _stageList.Count; i++)
        {
            if (!_stageList[i].IsLocked())
            {
                count++;
            }
        }
        return count;
    }
    //检测是否全部解锁
    public bool HasUnlockAllStage()
    {
        // Counts every pipeline in the list, locked or not, and treats 10 or more as all unlocked.
        return _stageList.Count >= 10;
    }
    //获取产品对象
    public ProductPipeline GetStage(int index)
    {
        return _stageList[index];
    }
    //获取工人数量
    public int GetWorkerCount()
    {
        return _workerList.Count;
    }
    //获取工人
    public WorkerData GetWorker(int index)
    {
        return _workerList[index];
    }
    //保存离线时间
    public void SaveLeaveTime()
    {
        data.leaveTime = DateTime.Now;
        //保存数据
        GameSave.Instance().Save(GameSave.Instance().saveData.City, id, "leaveTime", data.leaveTime);
    }

    //重置城市
    public void Reset()
    {
        // The city is rebuilt from its seed money at level 1, and only the reset count is kept.
        // The new record overwrites the saved one.
        var res = GameData.getRecord("City", id);
        data = new CityDataModel {
            money = double.Parse(res["SeedMoney"], CultureInfo.InvariantCulture),
            level = 1,
            experience = 0,
            leaveTime = DateTime.Now,
            resetQuantity = data.resetQuantity,
            unlockVideo = 0
        };
        var cityDataStr = JsonConvert.SerializeObject(data);
        var cityModel = JsonConvert.DeserializeObject<Dictionary<string, object>>(cityDataStr);
        GameSave.Instance().Save(GameSave.Instance().saveData.City, id, cityModel);

        var productList = GameSave.Instance().saveData.ProductList;
        // For each pipeline, its saved product entry and its StageManager registration are
        // removed. The list is then cleared, and StageManager.AddNext is called for this city id.
        for (int i = 0; i < _stageList.Count; i++)
        {
            var stageId = _stageList[i].id;
            if (productList.ContainsKey(stageId))
            {
                productList.Remove(stageId);
            }
            var stage = StageManager.Instance().GetStage(stageId);
            if (stage != null)
            {
                StageManager.Instance().RemoveStage(stageId);
            }
        }
        _stageList.Clear();
        StageManager.Instance().AddNext(id);

        var workerList = GameSave.Instance().saveData.WorkerList;
        // Workers are removed the same way, from the save and from ManagerManager, before the list
        // is cleared.
        for (int i = 0; i < _workerList.Count; i++)
        {
            var workerId = _workerList[i].Id;
            if (workerList.ContainsKey(workerId))
            {
                workerList.Remove(workerId);
            }
            var worker = ManagerManager.Instance().GetWorker(workerId);
            if (worker != null)
            {
                ManagerManager.Instance().RemoveWorker(workerId);
            }
        }
        _workerList.Clear();
        
        var statsData = GameSave.Instance().saveData.StatisticsByCity[id];
        // The statistics are zeroed both in memory and directly in the saved dictionary, without a
        // GameSave.Save call.
        totalMoney = 0;
        totalPipeLine = 0;
        totalAdvance = 0;
        statsData["totalMoney"] = 0;
        statsData["totalAdvance"] = 0;
        statsData["totalUnlock"] = 0;
    }

    public double GetMoneyPerSec()
    {
        double moneyPerSec = 0;
        for (int i = 0; i < _stageList.Count; i++)
        {
            ProductPipeline stage = _stageList[i];
            // Pipelines at level 0 add nothing. Each other pipeline adds price × childLevel /
            // interval: a price of 10, childLevel 3 and an interval of 2 give 15 per second.
            if (stage.level > 0)
            {
                moneyPerSec += stage.GetProducePrice() * stage.childLevel / stage.GetProductInterval();
            }
        }
        return moneyPerSec;
    }

    //离线收益
    public double GetOfflineMoney()
    {
        // Time away is capped at maxOfflineTime (7200 seconds). With 3 hours away and 20 per
        // second, the result is 20 × 7200 × 0.1 = 14400, or 17280 with the 1.2 VIP factor.
        double offlineTime = (DateTime.Now - data.leaveTime).TotalSeconds;
        if (offlineTime > BattleConfig.maxOfflineTime)
        {
            offlineTime = BattleConfig.maxOfflineTime;
        }
        float vipFactor = 1.0f;
        if (Player.Instance().VIP)
        {
            vipFactor = 1.2f;
        }
        return GetMoneyPerSec() * offlineTime * BattleConfig.offlineParam * vipFactor;
    }

    public bool IsOfflineAwardReady()
    {
        double offlineTime = (DateTime.Now - data.leaveTime).TotalSeconds;
        // An offline award needs at least minOfflineTime (60) seconds away and a positive income
        // rate.
        if (offlineTime < BattleConfig.minOfflineTime || GetMoneyPerSec() <= 0)
        {
            return false;
        }
        return true;
    }

    //秘书收益
    public double GetInvestorMoney()
    {
        // Uses the same rate and offlineParam as offline income, multiplied by
        // InvestorConfig.investorAwardTime, with no VIP factor and no cap.
        return GetMoneyPerSec() * BattleConfig.offlineParam * InvestorConfig.investorAwardTime;
    }
}
