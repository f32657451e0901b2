/*
 * Saved warehouse fields: level, robot end time and robot time scale type.
 */
using System;

public class WareHouseDataModel
{
    public int level;  //仓库等级
    public DateTime robotEndTime;
    public RobotTimeScaleType robotType;
}
