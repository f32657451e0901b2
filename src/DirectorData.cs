/*
 * Builds a director from its "Director" record and runs its effect on DOTween timers. A money
 * timer sets a ready flag that lets GetMoney pay a lump of city income, and global directors also
 * get a looping cycle that places them on a random stage for part of each 30 s. Init must run
 * first, because it parses the record and creates the sequences that Start restarts, Stop pauses
 * and Clear kills.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System.Globalization;

// 员工
public class DirectorData : ManagerData
{  
    public string des;
    public string headBg;
    public int star;
    public int price;
    public DirectorStageType stageType;
    public DirectorFuncType funcType;
    /// <summary>
    /// True when the record's Global field is non-empty; only such directors get the moving
    /// sequence.
    /// </summary>
    public bool isGlobal;

    public float speedUp;
    /// <summary>
    /// Seconds of the active city's income paid per collection in GetMoney (first parameter for
    /// MoneyAll).
    /// </summary>
    public float moneyTime;
    /// <summary>
    /// Seconds the money timer waits before the money is ready (second parameter for MoneyAll).
    /// </summary>
    public float moneyInterval;
    DG.Tweening.Sequence moneySeq;
    DG.Tweening.Sequence movingSeq;
    public List<float> parameters = new List<float>(); 
    public List<string> stages = new List<string>();
    /// <summary>
    /// Stage index picked at the start of the current moving cycle, or -1 if none was picked; the
    /// 25 s removal does not reset it.
    /// </summary>
    public int currentStageIndex = -1;
    
    
    public override void Init(string id)
    {
        tmpl =  GameData.getRecord("Director", id);

        type = ManagerType.Director;
        Id = tmpl["ID"];
        Name = tmpl["Name"];
        Res = tmpl["Res"];
        HeadRes = tmpl["HeadRes"];
        SmallHeadRes = tmpl["SmallHeadRes"];
        des = tmpl["Des"];
        headBg = tmpl["HeadBg"];
        star = int.Parse(tmpl["Stars"]);
        stageType = (DirectorStageType)System.Enum.Parse(typeof(DirectorStageType), tmpl["StageType"]);
        funcType = (DirectorFuncType)System.Enum.Parse(typeof(DirectorFuncType), tmpl["Function"]);
        isGlobal = !GameData.isNull(tmpl["Global"]);
        
        if(isGlobal)
        {
            movingSeq = InitMovingSequence(); 
        }

        if (!GameData.isNull(tmpl["Price"]))
        {
            price = int.Parse(tmpl["Price"]);
        }
        // Only Stage, Special and SpecialLast directors read a stage list, written as ids separated by '|'.
        if (stageType == DirectorStageType.Stage || stageType == DirectorStageType.Special || stageType == DirectorStageType.SpecialLast)
        {
            string[] stageArray = tmpl["Stage"].Split('|');
            for (int i = 0; i < stageArray.Length; i++)
            {
                stages.Add(stageArray[i]);
            }
        }
        
        // 初始化参数
        for (int i = 1; i <= 3; ++i)
        {
			// Empty ParamN fields are skipped rather than stored, so parameters[0] is the first
			// non-empty one: with Param1 empty, Param2 becomes parameters[0].
			if(!GameData.isNull(tmpl["Param" + i.ToString()]))
			{
		        parameters.Add(float.Parse(tmpl["Param" + i.ToString()], CultureInfo.InvariantCulture));
			}
		}

        // Each branch needs as many stored parameters as it indexes: one for SpeedUp and
        // WorkerMoneyPlus, two for MoneyAll.
        switch (funcType)
        {
            case DirectorFuncType.SpeedUp:
                speedUp= parameters[0];
                break;
            case DirectorFuncType.MoneyAll:
                // 金钱加速
                moneyTime = parameters[0];
                moneyInterval = parameters[1];
                moneySeq = InitStartMoneySequence();
                break;
            case DirectorFuncType.Duplicate:
                break;
            case DirectorFuncType.AddGood:
                break;
            case DirectorFuncType.WorkerMoneyPlus:
                // The parameter is a bonus added to 1, e.g. 0.25 gives a money multiplier of 1.25.
                moneyPlus = 1 + parameters[0];
                break;
        }
    }

    // 投入使用得时候调用
    public void Start()
    {
        DebugUtil.Log("director id : " + Id);

        // MoneyAll restarts its money timer from zero, and WorkerMoneyIntervalReduce hands its
        // stages and first parameter to ManagerManager. SpeedUp and WorkerMoneyPlus take effect
        // through GetAcceleration and GetMoneyPlus instead.
        switch (funcType)
        {
            case DirectorFuncType.SpeedUp:
                break;
            case DirectorFuncType.MoneyAll:
                moneySeq.Restart();
                break;
            case DirectorFuncType.Duplicate:
                break;
            case DirectorFuncType.AddGood:
                break;
            case DirectorFuncType.WorkerMoneyIntervalReduce:
                ManagerManager.Instance().ReduceMoneyInterval(stages, parameters[0]);
                break;
        }

        if(isGlobal)
        {
            movingSeq.Restart();
        }
    }

    public void Stop()
    {
        if(isGlobal)
        {
            movingSeq.Pause();
            moneySeq.Pause();
            // A pause before 25 s skips the cycle's removal, so the director leaves its stage here.
            if (currentStageIndex > -1)
            {
                CityManager.Instance().GetActiveCity().GetStage(currentStageIndex).RemoveManager(this);
                if (ManagerManager.Instance().OnRemoveManager != null)
                    ManagerManager.Instance().OnRemoveManager.Invoke(currentStageIndex, this);
            }
        }
        else
        {
            moneySeq.Pause();
        }
    }

    /// <summary>
    /// This is a one-shot timer: after moneyInterval seconds it flags the money as ready and
    /// notifies the manager when the director is at a stage; otherwise its bubble shows when it
    /// next joins one. Auto-kill is off so that GetMoney can Restart it after each
    /// collection.
    /// </summary>
    DG.Tweening.Sequence InitStartMoneySequence()
    {
        DG.Tweening.Sequence seq = DOTween.Sequence();
        seq.AppendInterval(moneyInterval);
        seq.AppendCallback(() =>
        {
            isMoneyReady = true;
            if (currentStageIndex > -1)
                ManagerManager.Instance().ManagerMoneyReady(this);
        });
        seq.SetAutoKill(false);
        seq.Pause();
        return seq;
    }

    /// <summary>
    /// Builds the paused, endlessly looping 30 s cycle: at 0 s the director joins a random stage,
    /// at 25 s it leaves, and for the last 5 s it is on none. When RandomStageIndex returns -1,
    /// neither callback touches a stage.
    /// </summary>
    DG.Tweening.Sequence InitMovingSequence()
    {
        DG.Tweening.Sequence seq = DOTween.Sequence();
        seq.AppendCallback(() =>
        {
            currentStageIndex = RandomStageIndex();
            if (currentStageIndex > -1)
            {
                CityManager.Instance().GetActiveCity().GetStage(currentStageIndex).AddManager(this);
                if (ManagerManager.Instance().OnAddManager != null)
                    ManagerManager.Instance().OnAddManager.Invoke(currentStageIndex, this);
            }
        });
        seq.AppendInterval(30);
        seq.InsertCallback(25, () => {
            if (currentStageIndex > -1)
            {
                CityManager.Instance().GetActiveCity().GetStage(currentStageIndex).RemoveManager(this);
                if (ManagerManager.Instance().OnRemoveManager != null)
                    ManagerManager.Instance().OnRemoveManager.Invoke(currentStageIndex, this);
            }
        });
        seq.SetLoops(-1);
        seq.Pause();
        return seq;
    }

    /// <summary>
    /// Ignores moneyPerSec and uses the active city's current rate; e.g. moneyTime 60 at 10 per
    /// second pays 600. It adds the money to the city itself, returns it and restarts the timer;
    /// when not ready it returns 0 and leaves the timer alone.
    /// </summary>
    public override double GetMoney(double moneyPerSec)
    {
        double money = 0;
        if(isMoneyReady)
        {
            isMoneyReady = false;
            money = moneyTime * CityManager.Instance().GetActiveCity().GetMoneyPerSec();
            
            CityManager.Instance().GetActiveCity().AddMoney(money);
            moneySeq.Restart();
        }
        return money;
    }

    public override float GetAcceleration()
    {
        DebugUtil.Log("Get director accelration" + speedUp);
        return speedUp;
    }

    public override float GetMoneyPlus()
    {
        return moneyPlus;
    }

    /// <summary>
    /// Only the All and Last stage types pick a stage; any other type, or a city with no active
    /// stages, gives -1. Random.Range with ints excludes the top, so Last with 5 stages gives 3 or
    /// 4, and with 1 stage gives 0.
    /// </summary>
    int RandomStageIndex()
    {
        int index = -1;
        int stageCount = CityManager.Instance().GetActiveCity().GetActiveStageCount();
        if(stageCount >= 1)
        {
            if (stageType == DirectorStageType.All)
            {
                index = UnityEngine.Random.Range(0, stageCount);
            }
            else if (stageType == DirectorStageType.Last)
            {
                index = UnityEngine.Random.Range(stageCount<2?0:stageCount-2, stageCount);
            }
        }
        return index;
    }

    public override void Clear()
    {
        moneySeq.Kill(false);
        movingSeq.Kill(false);
    }
}
