/// <summary>
/// The game's enums. Members whose names are parsed from table cells (ShopTag, ProductsType,
/// IAPType, DirectorStageType, DirectorFuncType) keep their exact spelling.
/// </summary>
public enum UIType
{
    Main,
    Panel,
    Popup,
    Tip
}

public enum ManagerType
{
    Worker,
    Director
}

public enum ShopTag
{
    None,
    Booster,
    Crystal,
    Director
}

public enum ProductsType
{
    Money,
    WarehouseMoney,
    Prestige,
    BonusPerFame,
    VIP,
    Diamond,
    NoAds,
    Free,
    Director
}

public enum IAPType
{
    Consumable,
    NonConsumable,
    Subscription,
    Free
}

public enum CrystalType
{
}

public enum BoosterType
{
}

public enum TurntableType
{
    Diamond,
    Money,
    Prestige,
    Trensure,
    WorKer
}

public enum DirectorStageType
{
    One,
    Global,
    Stage,
    Special,
    SpecialLast,
    Last,
    All
}

public enum DirectorFuncType
{
    SpeedUp,
    MoneyAll,
    Duplicate,
    AddGood,
    WorkerMoneyPlus,
    WorkerMoneyIntervalReduce
}

/// <summary>
/// The value is the warehouse speed multiplier (WareHouseData.GetRobotScale): None keeps the
/// normal speed, and the boosts match their "X2", "X3" and "X4" labels.
/// </summary>
public enum RobotTimeScaleType
{
    None = 1,
    Normal = 2,
    Video = 3,
    Diamond = 4
}

public enum AwardPanelType
{
    Offline,
    Investor
}

public enum AwardType
{
    Normal,
    Video,
    Diamond
}

public enum DiamondConsumeType
{
    Director,
    Prestige,
    Robot
}
