/*
 * Xunit tests for two warning paths. A VIP click with no network shows the loading panel and then
 * a warning, and closing the advance panel asks for confirmation, where cancel keeps the panel and
 * close confirms.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Warnings whose paths the other areas do not take: no network for the store, and the advance
/// wheel's close confirmation.
/// </summary>
public class WarningTests
{
    [Fact]
    public void WithNoNetworkTheVipButtonWaitsForTheStoreThenWarnsAndCancelCloses()
    {
        // This overload hands over the save path, so the test writes the save and cuts the network
        // before the game starts.
        using (GameHarness game = new GameHarness(path =>
        {
            GameHarness.WriteSave(path, GameHarness.Progress(6, 100, 1));
            Application.internetReachability = NetworkReachability.NotReachable;
        }))
        {
            game.Main();
            game.Run("click VIP");
            // While the store waits, only the loading panel shows. Ten seconds later it is
            // replaced by the warning with localized text "35" and a hidden shop button.
            Assert.NotNull(game.Panel<LoadingPanel>("LoadingPanel"));
            Assert.Null(game.Panel<VipPanel>("VipPanel"));
            game.Wait(10);
            WarningPanel warning = game.Panel<WarningPanel>("WarningPanel");
            Assert.Equal(LocalizationManager.Instance().GetText("35"), warning.warningText.text);
            Assert.Null(game.Panel<LoadingPanel>("LoadingPanel"));
            Assert.False(warning.shopBtn.gameObject.activeSelf);
            game.Run("click WarningPanel/cancelBtn");
            Assert.Null(game.Panel<WarningPanel>("WarningPanel"));
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void ClosingTheAdvanceWheelAsksFirstAndCancelKeepsIt()
    {
        using (GameHarness game = new GameHarness(GameHarness.Progress(9, 1000000, 25)))
        {
            game.Main();
            // Closing the advance panel shows the warning with text "30" first, and cancel leaves
            // the advance panel open.
            game.Run("click Inner/AdvanceBtn", "click AdvancePanel/CloseBtn");
            WarningPanel warning = game.Panel<WarningPanel>("WarningPanel");
            Assert.Equal(LocalizationManager.Instance().GetText("30"), warning.warningText.text);
            game.Run("click WarningPanel/cancelBtn");
            Assert.Null(game.Panel<WarningPanel>("WarningPanel"));
            Assert.NotNull(game.Panel<AdvancePanel>("AdvancePanel"));
            // Closing the warning this time confirms, so both panels go away.
            game.Run("click AdvancePanel/CloseBtn", "click WarningPanel/closeBtn");
            Assert.Null(game.Panel<WarningPanel>("WarningPanel"));
            Assert.Null(game.Panel<AdvancePanel>("AdvancePanel"));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
