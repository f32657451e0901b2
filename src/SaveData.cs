/*
 * Holds one player's save state as private fields behind public properties: currencies, levels,
 * unlock counters, timestamps, settings, reward allowances and nested dictionaries keyed by string
 * IDs. The field initializers give a fresh save its starting values, such as level 1, transfer
 * level 1 and three turntable ad views. Most properties pass straight through. The cumulative
 * counters fill themselves in lazily: when their field is zero, the getter derives a value from an
 * older field and writes it back, so the first read changes state. These backfills read raw fields
 * rather than each other's getters, so the order in which totals are first read decides what gets
 * copied.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 存档数据类
/// </summary>
 public class SaveData
{
    #region 私有变量
    private double _experience = 0;
    private int _playerLevel = 1;
    private double _money = 0;
    private double _totalMoney = 0;
    private int _totalUnlockPipeline = 0;
    private int _totalUnlockAdvance = 0;
    private int _diamond = 0;
    private float _medal = 0;
    private float _buyMedal = 0;
    private int _unlockSceneQuantity = 0;
    private int _pickOnScene = 0;
    private int _transferLevel = 1;
    /// <summary>
    /// Every timestamp starts at DateTime.MinValue, the earliest representable value, until
    /// something assigns it.
    /// </summary>
    private DateTime _firstLogin = DateTime.MinValue;
    private DateTime _lastLogout = DateTime.MinValue;
    private DateTime _getFreeDiamondTime = DateTime.MinValue;
    private DateTime _vipReward = DateTime.MinValue;
    private DateTime _TurntableRewardTime = DateTime.MinValue;
    private DateTime _continuousLoginTime = DateTime.MinValue;
    private DateTime _nextFreeTurntableTime = DateTime.MinValue;
    private bool _music = true;
    private bool _sound = true;
    private bool _hasRemoveAds = false;
    private bool _hasDoubleReward = false;
    /// <summary>
    /// Each outer key maps to an inner string-to-object map. TotalUnlockAdvance counts product
    /// entries whose inner map has at least two keys.
    /// </summary>
    private Dictionary<string, Dictionary<string, object>> _productList = new Dictionary<string, Dictionary<string, object>>();
    private Dictionary<string, Dictionary<string, object>> _workerList = new Dictionary<string, Dictionary<string, object>>();
    private Dictionary<string, Dictionary<string, object>> _directorList = new Dictionary<string, Dictionary<string, object>>();
    private Dictionary<string, object> _shopList = new Dictionary<string, object>();
    private int _guideId = 0;
    private int _unlockVideo = 0;
    private string _language = "En";        //游戏默认语言 
    private bool _isEvaluated = false;
    private double _allTotalMoney = 0;
    private int _totalAllUnlockPipeline = 0;
    private int _totalAllUnlockAdvance = 0;
    private float _playTime = 0f;
    private int _coutinuousLoginQuantity = 0;
    private bool _vip = false;
    private bool _noAds = false;
    private float _moneyRate = 1f;
    /// <summary>
    /// A fresh save starts this bonus at 0.01.
    /// </summary>
    private float _bounsPerFame = 0.01f;
    private int _vipAwardQuantity = 1;
    private int _turntableAdsRotateQuantity = 3; //转盘可以看广告的次数
    private int _shopAdsAwardQuantity = 3;//可看广告领取钻石的次数   
    private int _turntableBoxAwardQuantity = 1;//转盘可以免费领取的次数
    #endregion
    #region 兼容旧数据
    public int PlayerLevel
    {
        get { return _playerLevel; }
        set { _playerLevel = value; }
    }
    public double Experience
    {
        get { return _experience; }
        set { _experience = value; }
    }
    public double Money
    {
        get { return _money; }
        set { _money = value; }
    }
    public DateTime FirstLogin
    {
        get { return _firstLogin; }
        set { _firstLogin = value; }
    }
    public DateTime LastLogout
    {
        get { return _lastLogout; }
        set { _lastLogout = value; }
    }
    public bool Music
    {
        get { return _music; }
        set { _music = value; }
    }
    public bool Sound
    {
        get { return _sound; }
        set { _sound = value; }
    }
    public bool HasRemoveAds
    {
        get { return _hasRemoveAds; }
        set { _hasRemoveAds = value; }
    }
    public bool HasDoubleReward
    {
        get { return _hasDoubleReward; }
        set { _hasDoubleReward = value; }
    }
    public int GuideId
    {
        get { return _guideId; }
        set { _guideId = value; }
    }
    public Dictionary<string, Dictionary<string, object>> ProductList
    {
        get { return _productList; }
        set { _productList = value; }
    }
    public Dictionary<string, Dictionary<string, object>> WorkerList
    {
        get { return _workerList; }
        set { _workerList = value; }
    }
    public Dictionary<string, Dictionary<string, object>> DirectorList
    {
        get { return _directorList; }
        set { _directorList = value; }
    }
    public int TransferLevel
    {
        get { return _transferLevel; }
        set { _transferLevel = value; }
    }
    public int UnlockVideo
    {
        get { return _unlockVideo; }
        set { _unlockVideo = value; }
    }
    public string Language
    {
        get { return _language; }
        set { _language = value; }
    }
    public bool IsEvaluated
    {
        get { return _isEvaluated; }
        set { _isEvaluated = value; }
    }
    public float Medal
    {
        get { return _medal; }
        set { _medal = value; }
    }
    public int UnlockSceneQuantity
    {
        get { return _unlockSceneQuantity; }
        set { _unlockSceneQuantity = value; }
    }
    public int Diamond
    {
        get { return _diamond; }
        set { _diamond = value; }
    }
    public DateTime GetFreeDiamondTime
    {
        get { return _getFreeDiamondTime; }
        set { _getFreeDiamondTime = value; }
    }
    public int PickOnScene
    {
        get
        {
            // With no unlocked scenes the stored pick is reset to 0 and written back. For example,
            // a stored 3 with zero unlocked scenes reads as 0.
            if (_unlockSceneQuantity == 0)
            {
                _pickOnScene = _unlockSceneQuantity;
            }
            return _pickOnScene;
        }
        set { _pickOnScene = value; }
    }
    public double TotalMoney
    {
        get
        {
            // Backfills from the current money on first read. If money is also 0, the field stays
            // 0 and the next read tries again.
            if (_totalMoney == 0)
            {
                _totalMoney = _money;
            }
            return _totalMoney;
        }
        set { _totalMoney = value; }
    }
    public double AllTotalMoney
    {
        get
        {
            // Copies the raw _totalMoney field, not TotalMoney, so the backfilled money is picked
            // up only if TotalMoney was read first.
            if (_allTotalMoney == 0)
            {
                _allTotalMoney = _totalMoney;
            }
            return _allTotalMoney;
        }
        set { _allTotalMoney = value; }
    }
    public int TotalUnlockPipeline
    {
        get
        {
            // Falls back to the number of product entries.
            if (_totalUnlockPipeline == 0)
            {
                _totalUnlockPipeline = _productList.Count;
            }
            return _totalUnlockPipeline;
        }
        set { _totalUnlockPipeline = value; }
    }
    public int TotalUnlockAdvance
    {
        get
        {
            // Counts entries whose inner map holds two or more keys. For example, maps with 1, 2
            // and 4 keys give 2. The count is kept in the field, so it is computed once unless it
            // comes out 0.
            if (_totalUnlockAdvance == 0)
            {
                foreach (KeyValuePair<string, Dictionary<string, object>> it in _productList)
                {
                    if (it.Value.Count >= 2)
                    {
                        _totalUnlockAdvance++;
                    }
                }
            }
            return _totalUnlockAdvance;
        }
        set { _totalUnlockAdvance = value; }
    }
    public int TotalAllUnlockPipeline
    {
        get
        {
            if (_totalAllUnlockPipeline == 0)
            {
                // Copies the raw field, so it gets the product-count fallback only if
                // TotalUnlockPipeline was read earlier.
                _totalAllUnlockPipeline = _totalUnlockPipeline;
            }
            return _totalAllUnlockPipeline;
        }
        set { _totalAllUnlockPipeline = value; }
    }
    public int TotalAllUnlockAdvance
    {
        get
        {
            if (_totalAllUnlockAdvance == 0)
            {
                // Copies the raw field, so it reflects the counted value only if
                // TotalUnlockAdvance was read earlier.
                _totalAllUnlockAdvance = _totalUnlockAdvance;
            }
            return _totalAllUnlockAdvance;
        }
        set { _totalAllUnlockAdvance = value; }
    }
    public float PlayTime
    {
        get { return _playTime; }
        set { _playTime = value; }
    }
    public bool Vip
    {
        get { return _vip; }
        set { _vip = value; }
    }
    public float MoneyRate
    {
        get { return _moneyRate; }
        set { _moneyRate = value; }
    }
    public float BounsPerFame
    {
        get { return _bounsPerFame; }
        set { _bounsPerFame = value; }
    }
    public Dictionary<string, object> ShopList
    {
        get { return _shopList; }
        set { _shopList = value; }
    }
    public DateTime VipReward
    {
        get { return _vipReward; }
        set { _vipReward = value; }
    }
    public float BuyMedal
    {
        get { return _buyMedal; }
        set { _buyMedal = value; }
    }
    public DateTime TurntableRewardTime
    {
        get { return _TurntableRewardTime; }
        set { _TurntableRewardTime = value; }
    }
    public int TurntableAdsRotateQuantity
    {
        get { return _turntableAdsRotateQuantity; }
        set { _turntableAdsRotateQuantity = value; }
    }
    public int CoutinuousLoginQuantity
    {
        get { return _coutinuousLoginQuantity; }
        set { _coutinuousLoginQuantity = value; }
    }
    public DateTime ContinuousLoginTime
    {
        get { return _continuousLoginTime; }
        set { _continuousLoginTime = value; }
    }
    public int ShopAdsAwardQuantity
    {
        get { return _shopAdsAwardQuantity; }
        set { _shopAdsAwardQuantity = value; }
    }
    public int VipAwardQuantity
    {
        get { return _vipAwardQuantity; }
        set { _vipAwardQuantity = value; }
    }
    public DateTime NextFreeTurntableTime
    {
        get { return _nextFreeTurntableTime; }
        set { _nextFreeTurntableTime = value; }
    }
    public bool NoAds
    {
        get { return _noAds; }
        set { _noAds = value; }
    }
    public int TurntableBoxAwardQuantity
    {
        get { return _turntableBoxAwardQuantity; }
        set { _turntableBoxAwardQuantity = value; }
    }
    #endregion
}
