/*
 * Runs timed investor visits as a singleton. Once guide step 6 is reached, Start waits the
 * first-in time, then an investor chosen by weighted odds arrives for the stay time, and after it
 * leaves the repeat timer brings the next one. Three paused, non-auto-killed sequences hand
 * control to each other through StartInvestor and RemoveInvestor, sharing hasInvestor and
 * investorId. Arrivals and departures are announced through EventManager, and GetInvestorAward
 * prices the current investor from the city's income.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using System.Globalization;

public class InvestorData
{
    void _init()
    {
        List<Dictionary<string, string>> records = GameData.getRecords("Investor");

        for (int i = 0; i < records.Count; ++i)
        {
            int odds = int.Parse(records[i]["Odds"]);
            oddsTotal += odds;
            // Stores running totals, so odds 10 and 30 give entries 10 and 40 with oddsTotal 40;
            // each entry's range ends at its value.
            KeyValuePair<string, int> entry = new KeyValuePair<string, int>(records[i]["ID"], oddsTotal);
            oddsList.Add(entry);
        }

        startSeq = _initStartSequence();
        runningSeq = _initRunningSequence();
        repeatSeq = _initRepeatSequence();
    }

    DG.Tweening.Sequence _initStartSequence()
    {
        DG.Tweening.Sequence seq = DOTween.Sequence();
        seq.AppendInterval(InvestorConfig.investorFirstInTime);
        seq.AppendCallback(() => { StartInvestor(); });
        seq.Pause();
        seq.SetAutoKill(false);
        return seq;
    }

    DG.Tweening.Sequence _initRunningSequence()
    {
        DG.Tweening.Sequence seq = DOTween.Sequence();
        seq.AppendInterval(InvestorConfig.investorStayTime);
        seq.AppendCallback(() => { RemoveInvestor(); });
        seq.Pause();
        seq.SetAutoKill(false);
        return seq;
    }

    DG.Tweening.Sequence _initRepeatSequence()
    {
        DG.Tweening.Sequence seq = DOTween.Sequence();
        seq.AppendInterval(InvestorConfig.investorRepeatInterval);
        seq.AppendCallback(() => { StartInvestor(); });
        seq.Pause();
        seq.SetAutoKill(false);
        return seq;
    }

    // 开始计时激活投资人
    public void Start()
    {
        // 判断引导步骤是否完成
        if (GameSave.Instance().saveData.GuideId < 6)
        {
            return;
        }
        // isStarted keeps repeated Start calls from restarting a timer that is already counting.
        if (!isStarted)
        {
            isStarted = true;
            startSeq.Restart();
        }
    }

    // 停止投资人计时
    public void Stop()
    {
        isStarted = false;

        // Clears the visit without dispatching investorLeave.
        hasInvestor = false;

        startSeq.Pause();
        runningSeq.Pause();
        repeatSeq.Pause();
    }

    // 随机投资人
    void RandomInvestor()
    {
        // Next's upper bound is exclusive, so random falls in 1..oddsTotal; with totals 10 and 40,
        // a roll of 25 picks the second investor.
        int random = new System.Random().Next(1, oddsTotal + 1);
        for (int i = 0; i < oddsList.Count; ++i)
        {
            if (random <= oddsList[i].Value)
            {
                investorId = oddsList[i].Key;
                break;
            }
        }
    }

    // 启动投资人
    void StartInvestor()
    {
        FacebookAppEvent.InvestorEnter();
        hasInvestor = true;
        RandomInvestor();
        EventManager.Instance().Dispatch(new object[] { "investorEnter", investorId });
        runningSeq.Restart();
    }

    // 移除投资人
    public bool RemoveInvestor()
    {
        if (hasInvestor)
        {
            hasInvestor = false;
            // Pausing the first-in timer leaves the repeat timer as the only one scheduling the
            // next visit.
            startSeq.Pause();
            EventManager.Instance().Dispatch(new object[] { "investorLeave" });
            repeatSeq.Restart();
            return true;
        }

        // Returns false when there is no investor, so the stay timer's callback after an earlier
        // removal does nothing.
        return false;
    }

    public bool IsInvestorAwardReady()
    {
        return hasInvestor;
    }

    public double GetInvestorAward()
    {
        Dictionary<string, string> tmpl = GameData.getRecord("Investor", investorId);
        double money = CityManager.Instance().GetActiveCity().GetMoneyPerSec();
        // With no income yet, a fixed default is paid; otherwise e.g. 10 per second and MoneyRate
        // 2 give 20 times offlineParam.
        if (money == 0)
        {
            return InvestorConfig.investorDefaultMoney;
        }
        else
        {
            return money * float.Parse(tmpl["MoneyRate"], CultureInfo.InvariantCulture) * BattleConfig.offlineParam;
        }
    }

    private static InvestorData _instance = null;

    static public InvestorData Instance()
    {
        if (_instance == null)
        {
            _instance = new InvestorData();
        }
        return _instance;
    }
    InvestorData()
    {
        _init();
    }

    List<KeyValuePair<string, int>> oddsList = new List<KeyValuePair<string, int>>();

    int oddsTotal;

    bool hasInvestor;
    string investorId;

    DG.Tweening.Sequence startSeq;
    DG.Tweening.Sequence runningSeq;
    DG.Tweening.Sequence repeatSeq;

    bool isStarted;
}
