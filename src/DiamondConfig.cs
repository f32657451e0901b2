/// <summary>
/// Groups diamond reward and cost amounts as static ints, shared program-wide rather than held per
/// struct value.
/// </summary>
public struct DiamondConfig
{
    public static int robot = 10;
    public static int levelUpAward = 10;
    public static int offlineAward = 10;
    public static int investorAward = 10;
    public static int resetConsumeDiamond = 100;
    public static int vipRewardDiamond = 10;
    public static int turntableDiamond = 10;
    public static int turntableTreasureDiamond = 30;
    public static int interstitialReward = 2;
}
