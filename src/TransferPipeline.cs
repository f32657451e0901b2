/*
 * Keeps one shared conveyor. Its level and carried value come from the save data, and its
 * per-level stats come from the TransferPipeline table. Goods enter at the back through AddGoods
 * until capacity is reached and leave from the front in random-sized batches through RemoveGoods.
 * _money tracks the summed price of what is on board. Both paths raise transferMoneyEvent and
 * transferCapacityEvent after a change. Upgrade spends player money, advances the level and
 * reloads the stats through _setData.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DG.Tweening;

public class TransferPipeline
{
    private int _level;
    private double _money;
    private float _interval;
    private int _capacity;
    private float _priceRate;
    private double _upgradePrice;
    private int _maxLevel;
    private float _rate;
    private Sequence transferSeq;
    /// <summary>
    /// Maps each goods count that has a Rate entry to the running total of rates up to it, forming
    /// a cumulative weight table.
    /// </summary>
    private Dictionary<int, float> _rateDic = new Dictionary<int, float>();
    private float acceleration = 1.0f;
    private List<Goods> goodsList = new List<Goods>();
    private static TransferPipeline _instance = null;
    private TransferPipeline()
    {
        _init();
    }

    public static TransferPipeline Instance()
    {
        if (_instance == null)
        {
            _instance = new TransferPipeline();
        }
        return _instance;
    }

    public event Action transferMoneyEvent;
    public event Action transferCapacityEvent;
    void _init()
    {
        _level = GameSave.Instance().saveData.TransferLevel;
        _money = GameSave.Instance().saveData.TransferMoney;
        // The maximum level equals the number of rows in the table, and IsLevelMax compares the
        // current level against this count.
        _maxLevel = GameData.getRecords("TransferPipeline", null).Count;
        _setData(_level);
    }

    void AddEvents()
    {

    }

    void _setData(int level)
    {
        Dictionary<string, string> record = GameData.getRecord("TransferPipeline", level.ToString());
        // Interval in the table is a rate, so it is inverted: a value of 2 gives 0.5.
        _interval = 1.0f / float.Parse(record["Interval"]);
        _capacity = int.Parse(record["Capacity"]);
        _priceRate = float.Parse(record["PriceRate"]);
        _upgradePrice = double.Parse(record["Money"]);

        // Rates are accumulated rather than stored individually: Rate1 = 5 and Rate3 = 3, with
        // Rate2 empty, give entries {1: 5, 3: 8} and a total _rate of 8.
        _rate = 0.0f;
        _rateDic.Clear();
        for (int i = 1; i <= BattleConfig.transferGoodsNum; i++)
        {
            if (!GameData.isNull(record["Rate" + i.ToString()]))
            {
                _rate += float.Parse(record["Rate" + i.ToString()]);
                _rateDic.Add(i, _rate);
            }
        }
    }

    /// <summary>
    /// 传送带升级
    /// </summary>
    public void Upgrade(Action callback)
    {
        if (IsLevelMax())
        {
            return;
        }
        // Nothing changes unless the player can pay. The callback runs after the new stats are
        // loaded and before the new level is written to the save data.
        if (Player.Instance().ConsumeMoney(_upgradePrice))
        {
            _level++;
            _setData(_level);
            callback();
            GameSave.Instance().saveData.TransferLevel = _level;
            FacebookAppEvent.TransferPipelineEvent(_level);
        }
    }

    /// <summary>
    /// 等级是否为最高
    /// </summary>
    public bool IsLevelMax()
    {
        if(_level >= _maxLevel)
        {
            Debug.Log("Transfer pipeline level max!!!");
            return true;
        }
        return false;
    }
    /// <summary>
    /// 添加商品
    /// </summary>
    public void AddGoods(Goods goods)
    {
        // IsFull also shows the transfer guide panel when the pipeline is full, so adding to a
        // full pipeline drops the goods and shows that panel.
        if(!IsFull())
        {
            goodsList.Add(goods);
            _money += goods.GetPrice();

            if (transferMoneyEvent != null)
                transferMoneyEvent();

            if (transferCapacityEvent != null)
                transferCapacityEvent();
        }
    }

    /// <summary>
    /// 移除商品
    /// </summary>
    public List<Goods> RemoveGoods()
    {
        List<Goods> resultList = new List<Goods>();
        if (!IsEmpty())
        {
            int removeNum;
            // The batch size is drawn from the weight table and capped at the number of goods on
            // board. A draw of 0 removes nothing but still raises both events.
            int randomCount = RandomGoods();
            if(goodsList.Count < randomCount)
            {
                removeNum = goodsList.Count;
            }
            else
            {
                removeNum = randomCount;
            }
            for (int i = 0; i < removeNum; i++)
            {
                // Always takes the front item, so goods leave in the order they were added.
                Goods goods = goodsList[0];
                
                goodsList.Remove(goods);
                _money -= goods.GetPrice();
                resultList.Add(goods);
            }

            if (transferMoneyEvent != null)
                transferMoneyEvent();

            if (transferCapacityEvent != null)
                transferCapacityEvent();
        }
        return resultList;
    }

    /// <summary>
    /// 随机获取可运送种类商品
    /// </summary>
    int RandomGoods()
    {
        // Float Range includes both ends. With weights {1: 5, 3: 8}, a draw of 6 skips 1 and
        // returns 3, and a draw of exactly 8 matches nothing and returns 0.
        float randomNum = UnityEngine.Random.Range(0.0f, _rate);
        for (int i = 1; i <= BattleConfig.transferGoodsNum; i++)
        {
            if (_rateDic.ContainsKey(i))
            {
                if (_rateDic[i] > randomNum)
                {
                    return i;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// 判断是否已满
    /// </summary>
    public bool IsFull()
    {
        if (goodsList.Count >= _capacity)
        {
            //提示传送带已满
            Debug.Log("transfer pipeline is full!!!");
            GuideLogic.ShowGuidePanel(GuideIndex.Transfer);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 判断是否为空
    /// </summary>
    bool IsEmpty()
    {
        if (goodsList.Count <= 0)
        {
            return true;
        }
        return false;
    }

    public List<Goods> GetGoodsList()
    {
        // Returns the live list, not a copy, so changes made through it skip the _money total and
        // the events.
        return goodsList;
    }
    /// <summary>
    /// 获取传送带总价值
    /// </summary>
    public double GetMoney()
    {
        // The reported value is clamped at zero even when the running total is negative.
        if (_money < 0)
        {
            return 0;
        }
        return _money;
    }

    public float GetInterval()
    {
        return _interval;
    }

    public double GetUpgradePrice()
    {
        return _upgradePrice;
    }
    public int GetLevel()
    {
        return _level;
    }

    public float GetPriceRate()
    {
        return _priceRate;
    }

    /// <summary>
    /// 拖拽加速
    /// </summary>
    public void AccelerationByDrag(bool value)
    {
        if (value)
        {
            acceleration = BattleConfig.transferAccelerate;
        }
        else
        {
            acceleration = 1.0f;
        }
        // The factor is pushed to TransferFactory on every call, whether or not it changed.
        TransferFactory.instance.Accelerate(acceleration);
    }
}
