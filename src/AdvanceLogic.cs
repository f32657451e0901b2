/*
 * Runs a paid or video-granted weighted spin over six outcomes read from a "ProductAdvance"
 * record, then pays out the chosen outcome. All state is static and shared: the spin count, the
 * cumulative weight table and the accumulated progress. Callers run Init first, then Advance or
 * AdvanceWithVideo to get an index, then GetAdvanceAward with that index. Each award raises the
 * count, so every later spin costs more.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;
/// <summary>
/// 提升逻辑
/// </summary>
public static class AdvanceLogic
{
    /// <summary>
    /// 提升的次数
    /// </summary>
    public static int advanceCount = 0;

    /// <summary>
    /// Sum of all six weights. It is the upper bound of the random draw in RandomItem.
    /// </summary>
    private static float oddsTotal = 0;

    /// <summary>
    /// Pairs each outcome 1..6 with its running weight total, so the Values only grow. For example,
    /// weights 10,20,30,40,0,0 give 10,30,60,100,100,100.
    /// </summary>
    private static List<KeyValuePair<int, float>> randomList = new List<KeyValuePair<int, float>>();

    public static float progress = 0f;

    public static event System.Action ProgressEvent;
    /// <summary>
    /// 初始化提升数
    /// </summary>
    /// <param name="advanceId"></param>
    public static void Init(string advanceId)
    {
        // Clearing first stops a repeated Init from adding a second set of six entries on top of
        // the first.
        Clear();
        Dictionary<string, string> data = GameData.getRecord("ProductAdvance", advanceId);
        for (int i = 1; i <= 6; ++i)
        {
            float odds = float.Parse(data["Weight" + i], CultureInfo.InvariantCulture);
            oddsTotal += odds;
            KeyValuePair<int, float> keyValue = new KeyValuePair<int, float>(i, oddsTotal);
            randomList.Add(keyValue);
        }
    }

    public static double GetAdvanceMoney(string advanceId)
    {
        Dictionary<string, string> data = GameData.getRecord("ProductAdvance", advanceId);
        // Cost times Rate raised to the spin count. For example, Cost 100, Rate 1.5 and two
        // earlier spins give 225.
        return double.Parse(data["Cost"], CultureInfo.InvariantCulture) * Mathf.Pow(float.Parse(data["Rate"], CultureInfo.InvariantCulture), advanceCount);
    }

    public static void GetAdvanceAward(string advanceId, int index)
    {
        Dictionary<string, string> data = GameData.getRecord("ProductAdvance", advanceId);
        // Even outcomes add to progress and fire ProgressEvent. Odd outcomes pay money.
        if (index % 2 == 0)
        {
            if (Player.Instance().VIP)
            {
                progress += float.Parse(data["Item" + index], CultureInfo.InvariantCulture) * 2;
            }
            else
            {
                progress += float.Parse(data["Item" + index], CultureInfo.InvariantCulture);
            }

            if (ProgressEvent != null)
            {
                ProgressEvent();
            }
        }
        else
        {
            // The cost is read before AddCount, so the payout scales with the price of the spin
            // just paid. For example, cost 225 and Item3 = 2 pay 450.
            double moneyAward = GetAdvanceMoney(advanceId) * float.Parse(data["Item" + index], CultureInfo.InvariantCulture);
            CityManager.Instance().GetActiveCity().AddMoney(moneyAward);
        }
        // Incrementing after the payout makes the next GetAdvanceMoney one Rate step higher.
        AddCount();
    }

    private static void AddCount()
    {
        ++advanceCount;
    }


    public static void Clear()
    {
        advanceCount = 0;
        oddsTotal = 0;
        randomList.Clear();
        progress = 0;
    }

    public static int Advance(string advanceId)
    {
        //扣钱
        if (CityManager.Instance().GetActiveCity().ConsumeMoney(GetAdvanceMoney(advanceId)))
        {
            // Money is consumed before the draw, so a spin the player can't afford never rolls.
            return RandomItem();
        }
        DebugUtil.Log("not enough money to advance!!!");
        //不转
        return 0;
    }
    /// <summary>
    /// 播放广告之后提升
    /// </summary>
    /// <returns></returns>
    public static int AdvanceWithVideo()
    {
        //随机
        return RandomItem();
    }
    /// <summary>
    /// 返回 1-6中的随机数
    /// </summary>
    /// <returns></returns>
    public static int RandomItem()
    {
        // Picks the first outcome whose running total is at least the draw. With totals
        // 10,30,60,100, a draw of 45 returns 3. Before Init the table is empty and the result is
        // 0.
        float odds = Random.Range(0f, oddsTotal);
        for (int i = 0; i < randomList.Count; ++i)
        {
            if (odds <= randomList[i].Value)
            {
                return randomList[i].Key;
            }
        }
        return 0;
    }
}
