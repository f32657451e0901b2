/*
 * Models a worker on one production line. Its level caps, upgrade costs and accelerations come
 * from its data row, and a paused tween sequence times its money. Level 0 means not hired; the
 * first paid or ad upgrade starts the sequence and registers the worker with ManagerManager, and
 * later upgrades are reported as upgrades. When the interval elapses the worker is flagged ready
 * and ManagerManager is told; GetMoney then pays the active city and restarts the timer.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Globalization;

public class WorkerData : ManagerData
{
    public int level;
    public string stage;
    public string city;

    public float moneyRate;
    public double upgradeMoney;
    public float acceleration;

    Sequence moneySeq;
    List<double> upgradeMoneyList = new List<double>();
    List<float> accelerationList = new List<float>();

    public WorkerData()
    {

    }

    public override void Init(string id)
    {
        tmpl = GameData.getRecord("Worker", id);

        type = ManagerType.Worker;

        Id = tmpl["ID"];
        Name = tmpl["Name"];
        Res = tmpl["Res"];
        HeadRes = tmpl["HeadRes"];
        SmallHeadRes = tmpl["SmallHeadRes"];

        stage = tmpl["ProductPipeline"];
        moneyRate = float.Parse(tmpl["MoneyRate"], CultureInfo.InvariantCulture);
        // Both lists get MaxLevel entries, from columns UpgradeMoney1 and Acceleration1 onward.
        for (int i = 1; i <= int.Parse(tmpl["MaxLevel"]); i++)
        {
            string number = i.ToString();
            upgradeMoneyList.Add(double.Parse(tmpl["UpgradeMoney" + number], CultureInfo.InvariantCulture));
            accelerationList.Add(float.Parse(tmpl["Acceleration" + number], CultureInfo.InvariantCulture));
        }

        moneySeq = InitMoneySequence();
    }

    public void SetData(Dictionary<string, object> info = null)
    {
        if (info == null)
        {
            level = 0;
        }
        else
        {
            // The saved level is read back through Convert.ToInt16.
            level = Convert.ToInt16(info["level"]);
        }

        upgradeMoney = GetUpgradeMoney();
    }

    public void Start()
    {
        // An unhired worker's timer stays paused.
        if (level > 0)
        {
            moneySeq.Restart();
        }
    }

    public void Stop()
    {
        moneySeq.Pause();
    }

    public override void Clear()
    {
        moneySeq.Kill();
    }

    Sequence InitMoneySequence()
    {
        Sequence sequence = DOTween.Sequence();
        // Waits the row's Interval, scaled by timeScale, then flags money ready; with auto-kill
        // off, Restart can reuse the sequence.
        sequence.AppendInterval(float.Parse(tmpl["Interval"], CultureInfo.InvariantCulture));
        sequence.AppendCallback(() => {
            isMoneyReady = true;
            ManagerManager.Instance().ManagerMoneyReady(this);
        });
        sequence.SetAutoKill(false);
        sequence.Pause();
        return sequence;
    }

    public override double GetMoney(double moneyPerSec)
    {
        double coins = 0;
        // Pays once per cycle: with moneyPerSec 50 and moneyRate 2, 100 goes to the active city
        // and the timer restarts. Otherwise it returns 0.
        if (isMoneyReady)
        {
            isMoneyReady = false;
            coins = moneyPerSec * moneyRate;
            CityManager.Instance().GetActiveCity().AddMoney(coins);
            moneySeq.Restart();
        }
        return coins;
    }

    public double GetUpgradeMoney()
    {
        if (!IsLevelMax())
        {
            // The cost to go from the current level to the next: at level 0 it is UpgradeMoney1,
            // and at max level it is double.MaxValue.
            return upgradeMoneyList[level];
        }
        return double.MaxValue;
    }

    public override float GetAcceleration()
    {
        if (level > 0)
        {
            // Level n uses Acceleration n; an unhired worker adds 0.
            return accelerationList[level - 1];
        }
        return 0;
    }

    public override float GetMoneyPlus()
    {
        return 1.0f;
    }

    public void ReduceMoneyInterval(float timescale)
    {
        // A timeScale of 2 halves the wait between payouts.
        moneySeq.timeScale = timescale;
    }

    public string GetAccelerationText(int level)
    {
        // Indexed by level directly, so passing 0 shows Acceleration1; a value of 0.25 displays as
        // 25%.
        return (accelerationList[level] * 100).ToString() + "%";
    }

    public void Upgrade(Action callback)
    {
        if (IsLevelMax())
            return;

        // Money is taken from the active city; if ConsumeMoney refuses, nothing changes and the
        // callback is not run.
        if (CityManager.Instance().GetActiveCity().ConsumeMoney(GetUpgradeMoney()))
        {
            level++;
            upgradeMoney = GetUpgradeMoney();
            GameSave.Instance().Save(GameSave.Instance().saveData.WorkerList, Id, "level", level);
            FacebookAppEvent.WorkerLevelEvent(Id, level);
            // Level 1 means just hired, so the timer starts and the worker joins its stage; higher
            // levels go through UpgradeManager.
            if (level == 1)
            {
                moneySeq.Restart();
                ManagerManager.Instance().AddManager(this);
            }
            else
            {
                ManagerManager.Instance().UpgradeManager(this);
            }

            callback();
        }
    }

    public System.Collections.IEnumerator AdsUpgrade(Action callback)
    {
        // Runs as a coroutine, applying the upgrade after the frame ends and charging no money.
        yield return new UnityEngine.WaitForEndOfFrame();
        level++;
        upgradeMoney = GetUpgradeMoney();
        GameSave.Instance().Save(GameSave.Instance().saveData.WorkerList, Id, "level", level);
        FacebookAppEvent.WorkerLevelEvent(Id, level);
        if (level == 1)
        {
            moneySeq.Restart();
            ManagerManager.Instance().AddManager(this);
        }
        else
        {
            ManagerManager.Instance().UpgradeManager(this);
        }

        callback();
    }

    public bool IsLevelMax()
    {
        // MaxLevel is parsed again from the data row on each call.
        if (level < int.Parse(tmpl["MaxLevel"]))
        {
            return false;
        }
        return true;
    }

}
