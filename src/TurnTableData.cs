/*
 * Asset data for a prize wheel and its day-based treasure rewards. GetRandomItemIndex picks a
 * wheel slot by weight, but on award days 2, 7, 15 and 30 it forces slot 0 once enough ad spins
 * are recorded and box awards remain. GetTreasyreItem pairs each award day with the treasure entry
 * at the same position, so the two lists must line up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TurnTableData : ScriptableObject
{
    [Serializable]
    public struct Data
    {
        [Range(0, 100)]
        public float Percent;
        public int Quantity;
        public TurntableType type;
        public Sprite Icon;
    }

    public List<int> GetAwardDay;
    public Data[] turntableItemArray;
    public Data[] treasyreArray;
    public Data TempData;

    public TurnTableData()
    {
        List<int> dayList = new List<int>();
        dayList.Add(2); dayList.Add(7); dayList.Add(15); dayList.Add(30);
        GetAwardDay = dayList;
    }

    public int GetRandomItemIndex()
    {
        int day = GameSave.Instance().saveData.Day;
        if (GetAwardDay.Contains(day)
            && GameSave.Instance().saveData.TurnTableTimesByAds >= 3
            && Player.Instance().TurnTableBoxAwardTimes != 0)
        {
            // Uses up one box award each time slot 0 is forced.
            Player.Instance().ConsumeTurnTableBoxAwardTimes();
            return 0;
        }

        float totalPercent = 0f;
        float percentSum = 0f;

        for (int i = 0; i < turntableItemArray.Length; i++)
        {
            totalPercent += turntableItemArray[i].Percent;
        }
        // The draw starts at 1, not 0. For example, with weights 50, 30 and 20, rnd 40 selects
        // index 0 and rnd 65 selects index 1.
        float rnd = UnityEngine.Random.Range(1f, totalPercent);
        for (int i = 0; i < turntableItemArray.Length; i++)
        {
            percentSum += turntableItemArray[i].Percent;
            if (percentSum >= rnd)
                return i;
        }

        // Uniform fallback, used only if the cumulative sum never reaches rnd.
        return UnityEngine.Random.Range(0, turntableItemArray.Length);
    }

    public int GetQuantity(int index)
    {
        return turntableItemArray[index].Quantity;
    }

    public Data GetTreasyreItem()
    {
        int day = GameSave.Instance().saveData.Day;
        for (int i = 0; i < GetAwardDay.Count; i++)
        {
            if (GetAwardDay[i] == day)
            {
                // Index i follows GetAwardDay's order, so treasyreArray needs an entry for each
                // award day; other days fall back to entry 0.
                return treasyreArray[i];
            }
        }
        return treasyreArray[0];
    }

    public Data GetTurntableItem(int index)
    {
        return turntableItemArray[index];
    }

    public TurntableType GetTurnType(int index)
    {
        return turntableItemArray[index].type;
    }

    public Data GetTempData()
    {
        return TempData;
    }

    public int GetLenth()
    {
        return turntableItemArray.Length;
    }
}
