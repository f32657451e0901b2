/*
 * Tests the ad and store paths through the shop. A rewarded video pays the free diamond reward,
 * with a three-a-day counter and a mask while no video is loaded. Store purchases grant their
 * product only once approved. Each test flips a static switch, internet reachability or
 * UnityPurchasing.ApprovePurchasesInTests, inside try/finally so that later tests start from the
 * default.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ServicesTests
{
    /// <summary>
    /// Reads the Text at a scene path that Commands resolves.
    /// </summary>
    static string ScreenText(string path)
    {
        return Commands.Resolve(path).GetComponent<Text>().text;
    }

    [Fact]
    public void RewardedVideoRunsTheShopsFreeDiamondReward()
    {
        using (GameHarness game = new GameHarness())
        {
            game.Main();
            game.Run("click DiamondPlusBtn");
            try
            {
                // Offline the next video cannot load once this one is shown.
                Application.internetReachability = NetworkReachability.NotReachable;
                // The first video pays 5 diamonds and leaves 2 of 3; with no connection the next
                // video cannot load, so the mask appears and the second click only warns.
                game.Run("click 11/buyBtn");
                Assert.Equal(5, Player.Instance().Diamond);
                Assert.Equal("2/3", ScreenText("11/free/freeAwardText"));
                Assert.True(Commands.Resolve("11/freeMaskImage") != null);
                game.Run("click 11/buyBtn");
                Assert.Equal("No video available. Try again later.", ScreenText("warningText"));
                Assert.Equal(5, Player.Instance().Diamond);
                game.Run("click cancelBtn");
            }
            finally
            {
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
            // One second after reconnecting, the mask is gone and a video is ready again; two more
            // videos bring the total to 15 diamonds and 0/3.
            game.Wait(1);
            Assert.Null(Commands.Resolve("11/freeMaskImage"));
            game.Run("click 11/buyBtn", "click 11/buyBtn");
            Assert.Equal(15, Player.Instance().Diamond);
            Assert.Equal("0/3", ScreenText("11/free/freeAwardText"));
            // Three a day: the fourth video is not shown.
            game.Run("click 11/buyBtn");
            Assert.Equal("No free rewards left. Come back tomorrow.", ScreenText("warningText"));
            Assert.Equal(15, Player.Instance().Diamond);
            Assert.Equal("15", ScreenText("diamondText"));
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void StorePurchaseGrantsNothingUnpaidAndTheProductWhenApproved()
    {
        using (GameHarness game = new GameHarness(GameHarness.Progress(1, 15, 1)))
        {
            game.Main();
            // When called directly without approval, neither purchase grants anything.
            Purchaser.instance.BuyProductID("diamonds_100");
            Purchaser.instance.BuyProductID("noads");
            Assert.Equal(0, Player.Instance().Diamond);
            Assert.False(Player.Instance().NoAds);

            // The store's director is on the crystal tab.
            game.Run("click DiamondPlusBtn", "click 107/buyBtn");
            Assert.False(ManagerManager.Instance().HasDirector("107"));
            try
            {
                UnityPurchasing.ApprovePurchasesInTests = true;
                game.Run("click 12/buyBtn");
                Assert.Equal(100, Player.Instance().Diamond);
                Assert.Equal("100", ScreenText("diamondText"));
                game.Run("click 15/buyBtn");
                Assert.True(Player.Instance().NoAds);
                // Item 15 is non-consumable: it is recorded as bought and its card is removed from
                // the crystal list.
                Assert.True(Player.Instance().IsBuyNonConsumable("15"));
                Assert.Null(Commands.Resolve("CrystalScrollView/Content/15"));
                game.Run("click 107/buyBtn");
                Assert.True(StageManager.Instance().GetStage("1").managerList[ManagerType.Director].ContainsKey("107"));
            }
            finally
            {
                // Resetting in finally keeps a failed assertion from leaving approvals on for
                // other tests.
                UnityPurchasing.ApprovePurchasesInTests = false;
            }
            Assert.Empty(Engine.Exceptions);
        }
    }
}
