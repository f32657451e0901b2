/*
 * Plain container for everything the save file holds, which GameSave serializes to and from JSON
 * through its public properties. Most properties are simple get/set pairs over fields whose
 * initializers are the starting values of a new save; only StatisticsGlobal does work in its
 * getter. Per-city and per-item data live in nested string-keyed dictionaries, with city ids such
 * as "1" and "2" as outer keys.
 */
using System;
using System.Collections.Generic;

public class NewSaveData
{

    /// <summary>
    /// The outer key is the city id; inner keys are names such as money, level and leaveTime, as
    /// GenerateNewSaveData writes them.
    /// </summary>
    private Dictionary<string, Dictionary<string, object>> _city = new Dictionary<string, Dictionary<string, object>>();
    private Dictionary<string, Dictionary<string, object>> _wareHouse = new Dictionary<string, Dictionary<string, object>>();
    /// <summary>
    /// Like every object-valued dictionary here, values reloaded by Newtonsoft come back as JSON
    /// types, whole numbers as long and nested objects as JObject, so an (int) cast on them throws;
    /// convert them instead.
    /// </summary>
    private Dictionary<string, Dictionary<string, object>> _productList = new Dictionary<string, Dictionary<string, object>>();
    private Dictionary<string, Dictionary<string, object>> _workerList = new Dictionary<string, Dictionary<string, object>>();
    private Dictionary<string, Dictionary<string, object>> _directorList = new Dictionary<string, Dictionary<string, object>>();
    private Dictionary<string, Dictionary<string, object>> _statisticsByCity = new Dictionary<string, Dictionary<string, object>>();
    private Dictionary<string, object> _statisticsGlobal = new Dictionary<string, object>();
    /// <summary>
    /// The outer key is a shop item id; migration stores inner keys such as "WarehouseMoney" and
    /// "Rate", and "BonusPerFame" under "10".
    /// </summary>
    private Dictionary<string, Dictionary<string, float>> _shopList = new Dictionary<string, Dictionary<string, float>>();
    private int _diamond;
    /// <summary>
    /// Migration stores the old Medal plus BuyMedal here.
    /// </summary>
    private float _medal;
    /// <summary>
    /// "1" matches the first city key that GenerateNewSaveData creates.
    /// </summary>
    private string _currentCity = "1";
    /// <summary>
    /// MinValue stays until something assigns a real time; migration copies the old login and
    /// logout times over these two.
    /// </summary>
    private DateTime _firstLogin = DateTime.MinValue;
    private DateTime _lastLogout = DateTime.MinValue;
    private int _day = 0;
    /// <summary>
    /// A fresh save starts with 3 ad-driven turntable uses and 3 ad-driven free diamonds; migration
    /// overwrites both from the old quantities.
    /// </summary>
    private int _turnTableTimesByAds = 3;
    private int _freeDiamondTimesByAds = 3;
    private bool _isEvaluated = false;
    /// <summary>
    /// Null until set; migration copies the old language.
    /// </summary>
    private string _language;
    private bool _music = true;
    private bool _sound = true;
    private int _guideId;
    private bool _isVIP = false;
    /// <summary>
    /// Migration does not set IsNoAds, VipDiamondTimesBuyFree, NextFreeTurntableTime or
    /// EarningEfficiencyTime, so migrated saves keep these defaults.
    /// </summary>
    private bool _isNoAds = false;
    private int _vipDiamondTimesBuyFree = 1;
    private DateTime _nextFreeTurntableTime = DateTime.MinValue;
    /// <summary>
    /// Starts at 1; migration copies the old box award quantity.
    /// </summary>
    private int _turnTableBoxAwardTimes = 1;
    private DateTime _EarningEfficiencyTime = DateTime.MinValue;


    /// <summary>
    /// Newtonsoft writes these public properties by default; the private fields are not written on
    /// their own.
    /// </summary>
    public Dictionary<string, Dictionary<string, object>> City
    {
        get
        {
            return _city;
        }
        set
        {
            _city = value;
        }
    }
    public Dictionary<string, Dictionary<string, object>> WareHouse
    {
        get { return _wareHouse; }
        set { _wareHouse = value; }
    }
    public Dictionary<string, Dictionary<string, object>> ProductList
    {
        get
        {
            return _productList;
        }
        set
        {
            _productList = value;
        }
    }
    public Dictionary<string, Dictionary<string, object>> WorkerList
    {
        get
        {
            return _workerList;
        }
        set
        {
            _workerList = value;
        }
    }
    public Dictionary<string, Dictionary<string, object>> DirectorList
    {
        get
        {
            return _directorList;
        }
        set
        {
            _directorList = value;
        }
    }

    public Dictionary<string, Dictionary<string, object>> StatisticsByCity
    {
        get { return _statisticsByCity; }
        set { _statisticsByCity = value; }
    }

    public Dictionary<string, object> StatisticsGlobal
    {
        get
        {
            // Empty counters are seeded on read, so a fresh or emptied dictionary offers
            // totalMoney, totalUnlock and totalAdvance at 0. These seeds are ints until a save and
            // reload turns them into long.
            if(_statisticsGlobal.Count == 0)
            {
                _statisticsGlobal.Add("totalMoney", 0);
                _statisticsGlobal.Add("totalUnlock", 0);
                _statisticsGlobal.Add("totalAdvance", 0);
            }
            return _statisticsGlobal;
        }
        set
        {
            _statisticsGlobal = value;
        }
    }
    public Dictionary<string, Dictionary<string, float>> ShopList
    {
        get
        {
            return _shopList;
        }
        set
        {
            _shopList = value;
        }
    }
    public int Diamond
    {
        get
        {
            return _diamond;
        }
        set
        {
            _diamond = value;
        }
    }
    public float Medal
    {
        get
        {
            return _medal;
        }
        set
        {
            _medal = value;
        }
    }
    public string CurrentCity
    {
        get
        {
            return _currentCity;
        }
        set
        {
            _currentCity = value;
        }
    }
    public DateTime FirstLogin
    {
        get
        {
            return _firstLogin;
        }
        set
        {
            _firstLogin = value;
        }
    }
    public DateTime LastLogout
    {
        get
        {
            return _lastLogout;
        }
        set
        {
            _lastLogout = value;
        }
    }
    public int Day
    {
        get
        {
            return _day;
        }
        set
        {
            _day = value;
        }
    }
    public int TurnTableTimesByAds
    {
        get
        {
            return _turnTableTimesByAds;
        }
        set
        {
            _turnTableTimesByAds = value;
        }
    }
    public int FreeDiamondTimesByAds
    {
        get
        {
            return _freeDiamondTimesByAds;
        }
        set
        {
            _freeDiamondTimesByAds = value;
        }
    }
    public bool IsEvaluated
    {
        get { return _isEvaluated; }
        set { _isEvaluated = value; }
    }
    public string Language
    {
        get { return _language; }
        set { _language = value; }
    }
    public bool Music
    {
        get
        {
            return _music;
        }
        set
        {
            _music = value;
        }
    }
    public bool Sound
    {
        get
        {
            return _sound;
        }
        set
        {
            _sound = value;
        }
    }
    public bool IsVIP
    {
        get
        {
            return _isVIP;
        }
        set
        {
            _isVIP = value;
        }
    }
    public int GuideId
    {
        get
        {
            return _guideId;
        }
        set
        {
            _guideId = value;
        }
    }
    public bool IsNoAds
    {
        get
        {
            return _isNoAds;
        }
        set
        {
            _isNoAds = value;
        }
    }
    public int VipDiamondTimesBuyFree
    {
        get
        {
            return _vipDiamondTimesBuyFree;
        }
        set
        {
            _vipDiamondTimesBuyFree = value;
        }
    }
    public DateTime NextFreeTurntableTime
    {
        get
        {
            return _nextFreeTurntableTime;
        }
        set
        {
            _nextFreeTurntableTime = value;
        }
    }
    public int TurnTableBoxAwardTimes
    {
        get
        {
            return _turnTableBoxAwardTimes;
        }
        set
        {
            _turnTableBoxAwardTimes = value;
        }
    }
    public DateTime EarningEfficiencyTime
    {
        get
        {
            return _EarningEfficiencyTime;
        }
        set
        {
            _EarningEfficiencyTime = value;
        }
    }
}
