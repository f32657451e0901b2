/*
 * Loads one row of the Worker table by id and exposes its fields through getters, with float
 * columns parsed under invariant culture. GetStage and CanDrop add randomness. GetStage picks a
 * stage within the worker's ProductPipeline range, capped by the unlocked stage. CanDrop makes a
 * coin-drop roll against DropRate.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;

public class Worker
{
    private string _res;
    private bool _hasGoods;
    private float _speed;
    private float _interval;
    private int _minStage;
    private int _maxStage;
    private int _dropMoneyTimes;
    private float _dropRate;
    private float _moneyRate;

    public Worker(string id)
    {
        Dictionary<string, string> record = GameData.getRecord("Worker", id);
        _res = record["Res"];
        _hasGoods = !GameData.isNull(record["Action2"]);
        _speed = float.Parse(record["Speed"], CultureInfo.InvariantCulture);
        _interval = float.Parse(record["Interval"], CultureInfo.InvariantCulture);
        // ProductPipeline holds the minimum and maximum stage separated by a bar.
        var stageArr = record["ProductPipeline"].Split('|');
        _minStage = int.Parse(stageArr[0]);
        _maxStage = int.Parse(stageArr[1]);

        _dropMoneyTimes = int.Parse(record["Times"]);
        _dropRate = float.Parse(record["DropRate"], CultureInfo.InvariantCulture);
        _moneyRate = float.Parse(record["MoneyRate"], CultureInfo.InvariantCulture);
    }

    public string GetRes()
    {
        return _res;
    }

    public bool hasGoods()
    {
        return _hasGoods;
    }

    public float GetSpeed()
    {
        return _speed;
    }

    public float GetInterval()
    {
        return _interval;
    }
    /// <summary>
    /// 获取当前阶段
    /// </summary>
    public int GetStage(int unlockStage)
    {
        int stage = unlockStage <= _maxStage ? unlockStage : _maxStage;
        // Integer Range excludes its upper bound, hence the + 1: with range 1|3 and unlockStage 5,
        // the cap is 3 and results run from 1 to 3.
        return UnityEngine.Random.Range(_minStage, stage + 1);
    }

    public int GetDropTimes()
    {
        return _dropMoneyTimes;
    }
    /// <summary>
    /// 是否掉落金币
    /// </summary>
    public bool CanDrop()
    {
        float randomMatch = UnityEngine.Random.Range(0.0f, 1.0f);
        // A DropRate of 0.25 succeeds about a quarter of the time, and a DropRate of 0 never
        // succeeds.
        return randomMatch < _dropRate;
    }

    /// <summary>
    /// 获取金币掉落倍率
    /// </summary>
    public float GetMoneyRate()
    {
        return _moneyRate;
    }
}
