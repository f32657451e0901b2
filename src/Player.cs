/*
 * Keeps the player's diamonds, medals, daily counters, shop purchases and global statistics as a
 * singleton. Init copies them from GameSave's save data and must run before the rate methods,
 * which read shopList. Most changes write the new value straight back into the save data, and the
 * three events tell listeners about diamond, play-time and money-rate changes. Shop purchases set
 * the money rate (items 5 to 8) and the fame rate (item 10), and AddPlayTime checks for a new
 * calendar day about once a minute.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

// 玩家类
public class Player
{   
    // 钻石
    private int diamond;

    public int Diamond
    {
        get { return diamond; }
        private set { diamond = value; }
    }

    // 勋章
    public System.Single Medal { get; private set; }

    // 登录天数
    public int Day { get; private set; }
    // 转盘看广告免费抽奖次数
    public int TurnTableTimesByAds { get; private set; }
    // 免费钻石看广告获取钻石
    public int FreeDiamondTimesByAds { get; private set; }
    // vip购买免费钻石次数
    public int VipDiamondTimesBuyFree { get; private set; }
    // 转盘宝箱抽奖次数
    public int TurnTableBoxAwardTimes { get; private set; }

    // shopList
    public Dictionary<string, Dictionary<string, float>> shopList;
    // 游戏统计
    private Dictionary<string, object> statisticsGlobal;

    // 统计时间
    private System.Single m_UpdateDateTime;

    /// <summary>
    /// Running sum of every amount passed to SetStatisticsGlobalData.
    /// </summary>
    public System.Double TotalMoney { get; private set; } // 全局总收益
    public System.Single PlayTime { get; private set; } // 总游戏时长
    public System.Boolean VIP 
    {
        get { return vip; }
        private set { vip = value; }
    }

    private System.Boolean vip; 
    public System.Boolean NoAds
    {
        get { return noAds; }
        private set
        {
            noAds = value;
        }
    }

    private System.Boolean noAds;

    public event System.Action DiamondEvent;
    public event System.Action PlayerEvent;
    public event System.Action MoneyRateEvent;

    /// <summary>
    /// Multiplier applied to every Goods price; refreshed only by SetMoneyRate.
    /// </summary>
    public System.Single MoneyRate { get; private set; }
    /// <summary>
    /// Per-medal rate used by GetMedalRate.
    /// </summary>
    public System.Single FameRate { get; private set; }

    #region public 方法

    // 引用玩家数据
    public void Init()
    {
        NewSaveData data = GameSave.Instance().saveData;
        Diamond = data.Diamond;
        Medal = data.Medal;
        Day = data.Day;
        TurnTableTimesByAds = data.TurnTableTimesByAds;
        FreeDiamondTimesByAds = data.FreeDiamondTimesByAds;
        VipDiamondTimesBuyFree = data.VipDiamondTimesBuyFree;
        TurnTableBoxAwardTimes = data.TurnTableBoxAwardTimes;

        // totalMoney is read directly, while playTime goes through GetStatisticsGlobalData and
        // falls back to 0 when absent.
        TotalMoney = Convert.ToDouble(data.StatisticsGlobal["totalMoney"]);

        shopList = data.ShopList;
        statisticsGlobal = data.StatisticsGlobal;
        PlayTime = Convert.ToSingle(GetStatisticsGlobalData("playTime"));

        // Rates are computed after shopList is assigned, since both read it.
        SetMoneyRate();
        SetFameRate();

        VIP = data.IsVIP;
        NoAds = data.IsNoAds;
    }

    // 退出关卡
    public void Clear()
    {

    }

    public void AddDiamond(int value)
    {
        Diamond += value;
        GameSave.Instance().saveData.Diamond = Diamond;
        if (DiamondEvent != null)
        {
            DiamondEvent();
        }
    }

    // 消耗钻石
    public bool ConsumeDiamond(int value)
    {
        // Insufficient funds leave everything unchanged; e.g. 5 diamonds and a cost of 8 return
        // false.
        if (Diamond < value)
        {
            return false;
        }
        Diamond -= value;
        GameSave.Instance().saveData.Diamond = Diamond;
        if (DiamondEvent != null)
        {
            DiamondEvent();
        }
        return true;
    }

    // 设置繁荣度比率
    public void SetMoneyRate()
    {
        MoneyRate = GetMoneyRate();
        if (MoneyRateEvent != null)
        {
            MoneyRateEvent();
        }
    }

    // 获取繁荣度比率
    public float GetMoneyRate()
    {
        // Starts at 1 and adds WarehouseMoney times Rate for each bought item with id 5 to 8; item
        // 5 alone with 2 and 0.5 gives 2.
        float moneyRate = 100 * .01f;
        for (int i = 5; i <= 8; i++)
        {
            Dictionary<string, float> shopItem = new Dictionary<string, float>();
            if (shopList.TryGetValue(i.ToString(), out shopItem))
            {
                moneyRate += shopItem["WarehouseMoney"] * shopItem["Rate"];
            }
        }
        return moneyRate;
    }

    // 设置产品价格比率
    public void SetFameRate()
    {
        FameRate = GetFameRate();
    }

    // 获取产品价格比率
    private float GetFameRate()
    {
        Dictionary<string, float> shopItem = new Dictionary<string, float>();
        // Shop item "10" with BonusPerFame 5 (five purchases) gives 0.06 per medal, and without
        // that item it is 0.01.
        if (shopList.TryGetValue("10", out shopItem))
        {
            return .01f + shopItem["BonusPerFame"] * .01f;
        }
        return .01f;
    }

    // 获取登陆天数
    public Int32 GetLoginDays()
    {
        DateTime _firstLogin = GameSave.Instance().saveData.FirstLogin;
        // Counts calendar days, so a first login yesterday evening gives 1 and one today gives 0.
        return (DateTime.Now.Date - _firstLogin.Date).Days;
    }

    // 增加勋章
    public void SetMedal(Int32 medal)
    {
        // medal is a delta added to the current count, not a new total.
        Medal += medal;
        GameSave.Instance().saveData.Medal = Medal;
    }

    // 道具列表存档保存
    public void SetShopList(String _id, String _key)
    {
        // Reloads shopList from the save data, then counts one more purchase under _key, starting
        // a new item at 1.
        shopList = GameSave.Instance().saveData.ShopList;

        if (shopList.ContainsKey(_id))
        {
            shopList[_id][_key]++;
        }
        else
        {
            Dictionary<String, float> _shopItem = new Dictionary<String, float>();
            _shopItem.Add(_key, 1);
            shopList.Add(_id, _shopItem);
        }
        GameSave.Instance().saveData.ShopList = shopList;
    }

    // 道具列表存档保存
    public void SetShopList(String _id, String _key, Single _rate)
    {
        // Adds _key only if absent, so the first rate stored for an item is kept; the item must
        // already exist.
        if (shopList[_id].ContainsKey(_key))
        {
            return;
        }
        shopList[_id].Add(_key, _rate);
    }

    // 统计数据保存
    public void SetStatisticsGlobalData(String _key, Double? _totalMoney = null)
    {
        // With an amount, the running TotalMoney rather than the amount is stored under _key; e.g.
        // a total of 100 plus 50 stores 150.
        if (_totalMoney != null)
        {
            TotalMoney += Convert.ToDouble(_totalMoney);
            statisticsGlobal[_key] = TotalMoney;
            GameSave.Instance().saveData.StatisticsGlobal = statisticsGlobal;
        }
        else
        {
            // Without an amount, _key is a counter: an existing value is incremented and a new key
            // starts at 1.
            if (statisticsGlobal.ContainsKey(_key))
            {
                int _keyValue = Convert.ToInt16(statisticsGlobal[_key]);
                _keyValue++;
                statisticsGlobal[_key] = _keyValue;
            }
            else
            {
                statisticsGlobal.Add(_key, 1);
            }
            GameSave.Instance().saveData.StatisticsGlobal = statisticsGlobal;
        }
    }

    // 获取统计数据
    public object GetStatisticsGlobalData(String _key)
    {
        if (statisticsGlobal.ContainsKey(_key))
        {
            return statisticsGlobal[_key];
        }
        // Missing keys read as a boxed int 0.
        return 0;
    }

    // 设置VIP状态
    public void SetVIP(bool vip)
    {
        VIP = vip;
        GameSave.Instance().saveData.IsVIP = VIP;

        // Granting VIP also adds the VIP directors; revoking only clears the flag.
        if (vip)
        {
            ManagerManager.Instance().AddVIPDirectors();
        }
    }

    // 设置广告状态
    public void SetNoAds(bool _noAds)
    {
        NoAds = _noAds;
        GameSave.Instance().saveData.IsNoAds = NoAds;
    }

    // 获取勋章相对倍率
    public float GetMedalRate()
    {
        // Medal times FameRate, never below 1; e.g. 50 medals at 0.01 give 1, and 300 medals give
        // 3.
        float medalRate = Medal * FameRate;
        return medalRate > 1 ? medalRate : 1;
    }

    // 添加游戏时长
    public void AddPlayTime(Single time)
    {
        PlayTime += time;
        m_UpdateDateTime += time;
        GameSave.Instance().saveData.StatisticsGlobal["playTime"] = PlayTime;

        AdsLogic.UpdateIntervalState(time);

        if (PlayerEvent != null)
        {
            PlayerEvent();
        }

        // 大于60秒重置时间 判断是否第二天登陆
        if (m_UpdateDateTime >= 60)
        {
            IsGetRewardTime();
            // Resetting to 0 drops any excess over 60, so with 1 s steps the check runs every 60
            // calls.
            m_UpdateDateTime = 0;
        }
    }

    // 更新连续登陆天数
    public void SetDailyLogin()
    {
        // Increments the saved count first, then mirrors it into Day.
        GameSave.Instance().saveData.Day++;
        Day = GameSave.Instance().saveData.Day;
    }

    // 更新Vip免费补给时间次数
    public void SetVipDiamondTimesBuyFree(int _value)
    {
        VipDiamondTimesBuyFree = _value;
        GameSave.Instance().saveData.VipDiamondTimesBuyFree = VipDiamondTimesBuyFree;
    }

    // 消耗更新Vip免费补给时间次数
    public void ConsumeVipDiamondTimesBuyFree()
    {
        VipDiamondTimesBuyFree--;
        GameSave.Instance().saveData.VipDiamondTimesBuyFree = VipDiamondTimesBuyFree;
    }

    // 转盘看广告免费抽奖次数
    public void SetTurnTableTimesByAds(int _value)
    {
        TurnTableTimesByAds = _value;
        GameSave.Instance().saveData.TurnTableTimesByAds = TurnTableTimesByAds;
    }

    public void ConsumeTurnTableTimesByAds()
    {
        TurnTableTimesByAds--;
        GameSave.Instance().saveData.TurnTableTimesByAds = TurnTableTimesByAds;
    }

    // 看广告获取钻石次数
    public void SetFreeDiamondTimesByAds(int _value)
    {
        FreeDiamondTimesByAds = _value;
        GameSave.Instance().saveData.FreeDiamondTimesByAds = FreeDiamondTimesByAds;
    }

    public void ConsumeFreeDiamondTimesByAds()
    {
        FreeDiamondTimesByAds--;
        GameSave.Instance().saveData.FreeDiamondTimesByAds = FreeDiamondTimesByAds;
    }

    // 转盘抽奖次数
    public void SetTurnTableBoxAwardTimes(int _value)
    {
        TurnTableBoxAwardTimes = _value;
        GameSave.Instance().saveData.TurnTableBoxAwardTimes = TurnTableBoxAwardTimes;
    }

    public void ConsumeTurnTableBoxAwardTimes()
    {
        TurnTableBoxAwardTimes--;
        GameSave.Instance().saveData.TurnTableBoxAwardTimes = TurnTableBoxAwardTimes;
    }

    // 判断非消耗性道具是否购买
    public bool IsBuyNonConsumable(string ID)
    {
        if (shopList.ContainsKey(ID))
        {
            return true;
        }
        return false;
    }

    // 判断下次获取奖励时间
    public void IsGetRewardTime()
    {
        DateTime _dateTimeNow = DateTime.Now;
        
        DateTime logoutTime = GameSave.Instance().saveData.LastLogout;
        // The deadline is midnight after the last logout's date; e.g. a logout at 23:50 sets it to
        // 00:00 the next day.
        DateTime _dateTimeEnd = new DateTime(logoutTime.Year, logoutTime.Month, logoutTime.Day).AddDays(1);
        
        // 已跨天
        if (_dateTimeNow.CompareTo(_dateTimeEnd) >= 0)
        {
            // The daily counters are set to fixed amounts, not added to, so unused ones from the
            // day before are lost. LastLogout then moves to now, so this reset happens once per
            // day.
            SetVipDiamondTimesBuyFree(1);
            SetTurnTableTimesByAds(3);
            SetDailyLogin();
            SetFreeDiamondTimesByAds(3);
            SetTurnTableBoxAwardTimes(1);
            // 上次退出时间
            GameSave.Instance().saveData.LastLogout = _dateTimeNow;
        }
    }

    #endregion

    private static Player _instance = null;

    /// <summary>
    /// Created lazily on first call; Init must still be called to load the save data.
    /// </summary>
    static public Player Instance()
    {
        if (_instance == null)
        {
            _instance = new Player();
        }
        return _instance;
    }

    #region private 方法

    private Player()
    {

    }
    #endregion
}
