/*
 * Holds an editor-filled array of booster entries, each with an ID, type, icon, Seconds, Price and
 * money, prestige and fame values. GetData indexes the array and GetLenth returns its size;
 * because Data is a struct, GetData returns a copy.
 */
using UnityEngine;

public class BoosterData : ScriptableObject
{

    [System.Serializable]
    public struct Data
    {
        public string ID;
        public BoosterType type;
        public Sprite Icon;
        public int Seconds;
        public int Price;
        public double delauftMoney;
        public float MoneyRate;
        public float Prestige;
        public float bonusPerFame;
    }
    public Data[] dataArray;
    public Data GetData(int index)
    {
        return dataArray[index];
    }

    public int GetLenth()
    {
        return dataArray.Length;
    }
}
