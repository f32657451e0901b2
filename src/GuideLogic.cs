/// <summary>
/// Tutorial control. saveData.GuideId is the last finished step: a step (GuideIndex) shows only
/// when the one before it is finished, and it is finished when the player presses the button it
/// points at (HideGuidePanel) or by SaveGuideData. Step 6 ends the tutorial; from then on the
/// offline award, the investors and the robot start.
/// </summary>
public static class GuideLogic
{
    private static int shownStep;

    public static void ShowGuidePanel(int index)
    {
        if (GameSave.Instance().saveData.GuideId != index - 1)
        {
            return;
        }
        shownStep = index;
        UIManager.Instance().Open("GuidePanel", index);
    }

    public static void HideGuidePanel()
    {
        if (shownStep == 0)
        {
            return;
        }
        UIManager.Instance().Close("GuidePanel");
        SaveGuideData(shownStep);
        shownStep = 0;
    }

    /// <summary>
    /// Steps only move forward, so a later claim of an earlier step changes nothing.
    /// </summary>
    public static void SaveGuideData(int index)
    {
        if (index > GameSave.Instance().saveData.GuideId)
        {
            GameSave.Instance().saveData.GuideId = index;
        }
    }

    /// <summary>
    /// Reveals the main-screen buttons at the levels that unlock them, and shows the tutorial
    /// steps that wait for a level-up.
    /// </summary>
    public static void ShowGuideByLevel(int level)
    {
        switch (level)
        {
            case 3:
                EventManager.Instance().Dispatch("guideTransferUpgrade");
                break;
            case 5:
                EventManager.Instance().Dispatch("guideWorker");
                break;
            case 6:
                EventManager.Instance().Dispatch("guideVIPAndDailyTurnTable");
                break;
            case 13:
                EventManager.Instance().Dispatch("guidePrestige");
                break;
        }
        ShowGuidePanel(GuideIndex.LevelupDepartment);
        if (level >= 3)
        {
            ShowGuidePanel(GuideIndex.Transfer);
        }
    }
}
