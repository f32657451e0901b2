/// <summary>
/// Tutorial steps saved in NewSaveData.GuideId; an older version saved 2 after the first unlock
/// and 3 after the first upgrade.
/// </summary>
public static class GuideStepDefine
{
    public const int factory_unlock_finish = 2;
    public const int factory_upgrade_one = 3;
}

/// <summary>
/// GuidePanel steps, opened with the step as param[0].
/// </summary>
public static class GuideIndex
{
    public const int StartGuide = 1;
    public const int LevelupFactory1 = 2;
    public const int WorkerDepartment = 3;
    public const int LevelupDepartment = 4;
    public const int Transfer = 5;
    public const int ResetAnimation = 8;
    public const int Interstitial = 9;
}
