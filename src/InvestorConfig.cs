/// <summary>
/// Tuning values for the investor timers, in seconds, and the fallback award amount.
/// </summary>
public struct InvestorConfig
{
    // 时间间隔
    public static int investorFirstInTime = 60;
    public static int investorStayTime = 30;
    public static int investorRepeatInterval = 45;

    // 展示奖励时长(时间越长，离线奖励越多)
    public static int investorAwardTime = 500;
    public static double investorDefaultMoney = 500;
}
