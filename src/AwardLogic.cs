using System.Collections.Generic;

/// <summary>
/// What an award panel offers: the diamond price of the diamond claim, the picture in the middle
/// (a Resources path) and the video and diamond multiples.
/// </summary>
public struct AwardStructure
{
    public int diamond;
    public string midImage;
    public float videoMultiple;
    public float diamondMultiple;
}

/// <summary>
/// Offline and investor awards. The money is worked out when the panel opens; GetAward pays it
/// with the claim's multiple and tells the panel through the "getAward" event.
/// </summary>
public static class AwardLogic
{
    public static Dictionary<AwardPanelType, AwardStructure> awardDic = new Dictionary<AwardPanelType, AwardStructure>();

    public static void Init()
    {
        awardDic[AwardPanelType.Offline] = new AwardStructure
        {
            diamond = DiamondConfig.offlineAward,
            midImage = "Images/OfflineAward",
            videoMultiple = BattleConfig.offlineMultiple,
            diamondMultiple = BattleConfig.offlineMultiple
        };
        awardDic[AwardPanelType.Investor] = new AwardStructure
        {
            diamond = DiamondConfig.investorAward,
            midImage = "Images/InvestorAward",
            videoMultiple = BattleConfig.investorMultiple,
            diamondMultiple = BattleConfig.investorMultiple
        };
    }

    public static double GetAwardMoney(AwardPanelType type)
    {
        if (type == AwardPanelType.Offline)
        {
            // GetOfflineMoney holds the VIP factor; the panel shows and GetAward pays it on the base.
            return CityManager.Instance().GetActiveCity().GetOfflineMoney() / (Player.Instance().VIP ? 1.2f : 1f);
        }
        return InvestorData.Instance().GetInvestorAward();
    }

    public static void GetAward(double money, AwardPanelType type, AwardType awardType)
    {
        AwardStructure structure = awardDic[type];
        if (awardType == AwardType.Video)
        {
            money *= structure.videoMultiple;
        }
        else if (awardType == AwardType.Diamond)
        {
            if (!Player.Instance().ConsumeDiamond(structure.diamond))
            {
                return;
            }
            money *= structure.diamondMultiple;
        }

        CityData city = CityManager.Instance().GetActiveCity();
        if (type == AwardPanelType.Offline)
        {
            // The VIP bonus of 20% on top of the base amount, as the panel shows it.
            if (Player.Instance().VIP)
            {
                money *= 1.2f;
            }
            city.SaveLeaveTime();
        }
        else
        {
            InvestorData.Instance().RemoveInvestor();
        }
        city.AddMoney(money);
        EventManager.Instance().Dispatch("getAward", awardType);
    }
}
