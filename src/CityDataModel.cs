/*
 * Holds one city's saved progress: money, level, experience, leave time and two counters.
 */
using System;

public class CityDataModel
{
    public double money;
    public int level;
    public double experience;
    public DateTime leaveTime;
    public int unlockVideo;
    public int resetQuantity;
}
