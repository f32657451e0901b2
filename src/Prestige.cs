/*
 * Maps a medal count to an unlock tier using an editor-filled price array, and returns city
 * sprites, prices and bounds by index.
 */
using UnityEngine;

public class Prestige : ScriptableObject
{
    public Sprite[] cityImag;
    public int[] unlockPriceArray;

    /// <summary>
    /// Scans the whole array and keeps the last index whose price the medal count reaches. With
    /// prices [0, 10, 50] and 30 medals this is 1. Below every price, or with an empty array, it
    /// stays 0.
    /// </summary>
    public int GetUnlockIndex(float _medal)
    {
        int index = 0;
        for (int i = 0; i < unlockPriceArray.Length; i++)
        {
            if (_medal >= unlockPriceArray[i])
            {
                index = i;
            }
        }
        // The loop never sets index past the array's end, so this branch is never taken.
        if (index >= unlockPriceArray.Length)
            return unlockPriceArray.Length - 1;
        return index;
    }

    public Sprite GetSprite(int index)
    {
        return cityImag[index];
    }
    public int GetUnlockPriceArrayData(int index)
    {
        return unlockPriceArray[index];
    }
    public  int GetMaxIndex()
    {
        return unlockPriceArray.Length - 1;
    }
    public int GetLenth()
    {
        return unlockPriceArray.Length;
    }
}
