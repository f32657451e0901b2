/*
 * Lazily creates a single shared instance whose construction initialises the player, city, stage,
 * manager and warehouse managers plus ad and award logic, in a fixed order. After that it answers
 * game-wide questions: entering the selected city, recording the first login, how many medals the
 * active city would earn, whether a reset is allowed, and whether the timed earnings boost is
 * still running. Call Instance() before Start, so that _init has run before CityManager is used.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using DG.Tweening;
using Newtonsoft.Json;

//战斗控制数据
public class BattleData
{
    //实例
    private static BattleData _instance = null;
    private List<DirectorData> _directorList;
    private Dictionary<string, List<DirectorData>> _directorsByStage;
    private Dictionary<string, DirectorData> _globalDirectors;
    private List<Sequence> globalSequenceList;
    private readonly List<string> VIPDirectors;

    //构造方法
    private BattleData()
    {
        _directorList = new List<DirectorData>();
        _directorsByStage = new Dictionary<string, List<DirectorData>>();
        _globalDirectors = new Dictionary<string, DirectorData>();
        globalSequenceList = new List<Sequence>();
        VIPDirectors = new List<string>() { "9998", "9999" };
        _init();
    }

    //实例对外接口
    public static BattleData Instance()
    {
        // The first call builds the object, and the constructor ends by calling _init, so all the
        // listed managers are initialised on first access only; later calls return the same object
        // without re-running _init.
        if (_instance == null)
        {
            _instance = new BattleData();
        }
        return _instance;
    }

    //初始化
    void _init()
    {
        DebugUtil.Log("Battle Data init:");
        Player.Instance().Init();
        CityManager.Instance().Init();
        StageManager.Instance().Init();
        ManagerManager.Instance().Init();
        WareHouseManager.Instance().Init();
        AdsLogic.GetInterstitialInterval();
        AwardLogic.Init();
    }
    
    public void Start()
    {
        // Enters whichever city CityManager reports as selected, then does the first-login
        // bookkeeping.
        CityManager.Instance().EnterCity(CityManager.Instance().SelectedCity);
        InitFirstLogin();
    }

    //第一次登录
    private void InitFirstLogin()
    {
        NewSaveData saveData = GameSave.Instance().saveData;
        DateTime time = saveData.FirstLogin;
        // An unset saved time is default(DateTime), so the first-login time is written only once
        // and kept on later launches; the start guide request below runs on every Start
        // regardless.
        if (time == default(DateTime))
        {
            GameSave.Instance().saveData.FirstLogin = DateTime.Now;
        }
        GuideLogic.ShowGuidePanel(GuideIndex.StartGuide);
    }

    //投行秘书Id
    private void InitInvestor()
    {
        // The investor only starts once the saved guide step has reached 6.
        if (GameSave.Instance().saveData.GuideId >= 6)
        {
            InvestorData.Instance().Start();
        }
    }

    //机器人
    private void InitRobot()
    {
        if (GameSave.Instance().saveData.GuideId >= 6)
        {
            RobotData.Instance().Start();
        }
    }

    //当前董事会可获得勋章数
    public int CurrentGetMedal()
    {
        double money = CityManager.Instance().GetActiveCity().totalMoney;
        // For example, a totalMoney of exactly 20000 gives (Log(20000) - Log(20000)) / 0.01 = 0
        // medals. Each further 0.01 that MathfUtil.Log(money) rises above Log(20000) adds one
        // medal, and FloorToInt rounds any part down.
        return Mathf.FloorToInt(((MathfUtil.Log(money) - MathfUtil.Log(20000d)) / 0.01f));
    }

    //是否可以重启
    public bool IsReset()
    {
        // The reset count is read from the saved record under city key "1", not from the active
        // city. If no reset has happened yet, 300 medals are required; after the first reset, 1
        // medal is enough.
        var resetQuantity = Convert.ToInt32(GameSave.Instance().saveData.City["1"]["resetQuantity"]);
        if (resetQuantity > 0)
        {
            if (this.CurrentGetMedal() >= 1)
            {
                return true;
            }
        }
        else
        {
            if (this.CurrentGetMedal() >= 300)
            {
                return true;
            }
        }

        return false;
    }

    public TimeSpan EarningEfficiencyTime()
    {
        var time = GameSave.Instance().saveData.EarningEfficiencyTime;
        // The result is positive while the boost end time lies in the future and negative once it
        // has passed.
        return time.Subtract(DateTime.Now);
    }

    public bool IsIncreasedRevenueEfficiency()
    {
        var endTime = GameSave.Instance().saveData.EarningEfficiencyTime;
        // DateTime.MinValue means no boost end time was ever saved, so the boost counts as
        // inactive.
        if (endTime == DateTime.MinValue)
        {
            return false;
        }
        return DateTime.Now.CompareTo(endTime) < 0;
    }
}
