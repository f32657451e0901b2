/*
 * Xunit tests that start the game from a save already past the tutorial, drive it with scripted
 * clicks, drags and waits through GameHarness, and then check panels, the active warehouse, city
 * money and the save data. ShippingSpeed reads the warehouse's private tween sequence to get the
 * combined shipping time scale, Payouts records each city money increment over a wait, and Offered
 * calls the interstitial entry point and then closes any guide panel it opened. Each test ends by
 * asserting that the engine logged no exceptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The warehouse (capacity, full arrow, swipe boost, upgrade), the robot boosts, the earning boost,
/// the warnings and the interstitials.
/// </summary>
public class WarehouseTests
{
    /// <summary>A game past the tutorial, with the first stage at level 5 and the given city money and level.</summary>
    private static GameHarness Progressed(double money, int level, Action<NewSaveData> more = null)
    {
        // The extra mutation runs after the base progression, so it can overwrite what Progress
        // wrote, such as the warehouse entry "1".
        return new GameHarness(save =>
        {
            // Progress returns a save mutator, which is applied here right away.
            GameHarness.Progress(level, money, 5)(save);
            if (more != null) more(save);
        });
    }

    private static WareHouseData WareHouse
    {
        // The manager is queried on every access, so each assertion sees whichever warehouse is
        // active at that moment.
        get { return WareHouseManager.Instance().GetActiveWareHouse(); }
    }

    [Fact]
    public void StrengthenPanelUpgradesTheWarehouseForItsPrice()
    {
        using (GameHarness game = Progressed(5000, 5))
        {
            game.Main();
            game.Run("click TransferUpgradeBtn");
            StrengthenPanel panel = game.Panel<StrengthenPanel>("StrengthenPanel");
            Assert.NotNull(panel);
            Assert.Equal("LV.1", panel.levelText.text);
            Assert.Equal("10", panel.capacityText.text);
            Assert.Equal("1X", panel.speedText.text);
            Assert.Equal("50", panel.priceText.text);

            // One upgrade from level 1 is traced here: capacity goes from 10 to 15, speed from 1X
            // to 1.2X, money from 5000 to 4950 at the price of 50, and the next price shown
            // becomes 400.
            game.Run("click StrengthenPanel/upgradeBtn");
            Assert.Equal(2, WareHouse.data.level);
            Assert.Equal(15, WareHouse.Capacity);
            Assert.Equal(1.2f, WareHouse.GetTimeScale(), 3);
            Assert.Equal(4950, game.City.data.money, 3);
            Assert.Equal("LV.2", panel.levelText.text);
            Assert.Equal("15", panel.capacityText.text);
            Assert.Equal("1.2X", panel.speedText.text);
            Assert.Equal("400", panel.priceText.text);
            // The saved level is read back through Convert because the save holds it as an object
            // rather than a typed int.
            Assert.Equal(2, Convert.ToInt32(game.SaveData.WareHouse["1"]["level"]));

            game.Run("click StrengthenPanel/closeBtn");
            Assert.Null(game.Panel<StrengthenPanel>("StrengthenPanel"));
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void WarehouseUpgradeIsRefusedWhenMoneyIsShort()
    {
        // With money 10 against a level-1 price of 50, the upgrade button stays non-interactable.
        using (GameHarness game = Progressed(10, 3))
        {
            game.Main();
            game.Run("click TransferUpgradeBtn");
            StrengthenPanel panel = game.Panel<StrengthenPanel>("StrengthenPanel");
            Assert.False(panel.upgradeBtn.interactable);
            // Clicking the disabled button does nothing, and calling Upgrade directly confirms
            // that the model also refuses: no callback, no charge and no level change.
            game.Run("click StrengthenPanel/upgradeBtn");
            double money = game.City.data.money;
            bool called = false;
            WareHouse.Upgrade(() => called = true);
            Assert.False(called);
            Assert.Equal(money, game.City.data.money);
            Assert.Equal(1, WareHouse.data.level);
            Assert.Equal(10, WareHouse.Capacity);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void LastWarehouseLevelEndsTheUpgrade()
    {
        // The save starts at level 9 with no robot boost, so one upgrade reaches level 10 and
        // capacity 100. At that level both upgrade buttons are hidden, and a further Upgrade call
        // changes neither level nor money.
        using (GameHarness game = Progressed(1e9, 20, save => save.WareHouse["1"] = new Dictionary<string, object>
            {
                { "level", 9 }, { "robotEndTime", DateTime.Now }, { "robotType", RobotTimeScaleType.None }
            }))
        {
            UIMain main = game.Main();
            game.Run("click TransferUpgradeBtn", "click StrengthenPanel/upgradeBtn");
            StrengthenPanel panel = game.Panel<StrengthenPanel>("StrengthenPanel");
            Assert.Equal("LV.10", panel.levelText.text);
            Assert.Equal("100", panel.capacityText.text);
            Assert.False(panel.upgradeBtn.gameObject.activeSelf);
            Assert.False(main.transferUpgradeBtn.gameObject.activeSelf);
            double money = game.City.data.money;
            WareHouse.Upgrade(() => { });
            Assert.Equal(10, WareHouse.data.level);
            Assert.Equal(money, game.City.data.money);
            Assert.Empty(Engine.Exceptions);
        }
    }

    /// <summary>The speed the warehouse's shipping timer runs at.</summary>
    private static float ShippingSpeed()
    {
        // Reflection reads the private field mainSequence, a DOTween Sequence, and returns its
        // timeScale. Renaming that field breaks this helper.
        return ((DG.Tweening.Sequence)typeof(WareHouseData).GetField("mainSequence", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(WareHouse)).timeScale;
    }

    [Fact]
    public void UpgradedWarehouseShipsAtItsLevelSpeedAfterARestart()
    {
        // The level-3 warehouse comes from the save, so capacity 20 and speed 1.5 show that level
        // effects are applied on load, not only when upgrading.
        using (GameHarness game = Progressed(5000, 5, save => save.WareHouse["1"] = new Dictionary<string, object>
            {
                { "level", 3 }, { "robotEndTime", DateTime.Now }, { "robotType", RobotTimeScaleType.None }
            }))
        {
            game.Main();
            Assert.Equal(20, WareHouse.Capacity);
            Assert.Equal(1.5f, ShippingSpeed(), 3);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void FullWarehouseShowsTheArrowAndARightSwipeSpeedsShippingForASecond()
    {
        using (GameHarness game = Progressed(5000, 5))
        {
            UIMain main = game.Main();
            Assert.False(main.transferDragArrow.activeSelf);
            // Fifteen seconds of play fill the level-1 warehouse to its capacity of 10, which
            // shows the arrow.
            game.Wait(15);
            Assert.True(WareHouse.IsFull());
            Assert.Equal(10, WareHouse.GetGoodsCount());
            Assert.Equal("10", main.transferCapacityText.text);
            Assert.True(main.transferDragArrow.activeSelf);

            // A leftward drag of -200 leaves the arrow up and sets no boost. Only the rightward
            // drag of 200 triggers it.
            game.Run("drag Drag -200 0");
            Assert.True(main.transferDragArrow.activeSelf);
            Assert.False(WareHouse.DragTimeScale);

            game.Run("drag Drag 200 0");
            Assert.False(main.transferDragArrow.activeSelf);
            Assert.True(WareHouse.DragTimeScale);
            // The swipe boost sets the speed to 9. About 1.5 seconds later it has run out and the
            // speed is back to 1.
            Assert.Equal(9f, ShippingSpeed(), 3);
            game.Wait(1.5f);
            Assert.False(WareHouse.DragTimeScale);
            Assert.Equal(1f, ShippingSpeed(), 3);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void RobotVisitsAndItsFreeBoostDoublesShippingWithACountdown()
    {
        using (GameHarness game = Progressed(5000, 5))
        {
            UIMain main = game.Main();
            // Before the robot is ready, a click opens no panel. After 60 seconds it is ready.
            game.Run("click Robot");
            Assert.Null(game.Panel<RobotPanel>("RobotPanel"));
            game.Wait(60);
            Assert.True(RobotData.Instance().IsTransferRobotReady());
            game.Run("click Robot");
            Assert.NotNull(game.Panel<RobotPanel>("RobotPanel"));

            // Closing the panel applies the free Normal boost: X2 with a 01:00 countdown, 00:30
            // after 30.5 seconds, and ended after 31 more seconds.
            game.Run("click RobotPanel/closeBtn");
            Assert.Null(game.Panel<RobotPanel>("RobotPanel"));
            Assert.False(RobotData.Instance().IsTransferRobotReady());
            Assert.Equal(RobotTimeScaleType.Normal, WareHouse.RobotTimeScale);
            Assert.Equal(2f, ShippingSpeed(), 3);
            Assert.True(main.transferCountDownUI.activeSelf);
            Assert.Equal("X2", main.transferSpeedUpText.text);
            Assert.Equal("01:00", main.transferSpeedUpTimeText.text);
            game.Wait(30.5f);
            Assert.Equal("00:30", main.transferSpeedUpTimeText.text);
            game.Wait(31);
            Assert.Equal(RobotTimeScaleType.None, WareHouse.RobotTimeScale);
            Assert.Equal(1f, ShippingSpeed(), 3);
            Assert.False(main.transferCountDownUI.activeSelf);

            // Stopped, as when the city is left, the robot's next visit waits.
            RobotData.Instance().Stop();
            // After Stop, 40 seconds pass without the robot becoming ready again.
            game.Wait(40);
            Assert.False(RobotData.Instance().IsTransferRobotReady());
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void RobotVideoAndDiamondBoostsRunForTheirTimeAndDiamondsAreChecked()
    {
        // The 10 diamonds are exactly enough for one diamond boost.
        using (GameHarness game = Progressed(5000, 5, save => save.Diamond = 10))
        {
            UIMain main = game.Main();
            game.Wait(60);
            // The video boost gives X3 for 90 seconds, shown as 01:30.
            game.Run("click Robot", "click RobotPanel/videoBtn", "wait 0.5");
            Assert.Null(game.Panel<RobotPanel>("RobotPanel"));
            Assert.Equal(3f, ShippingSpeed(), 3);
            Assert.Equal("X3", main.transferSpeedUpText.text);
            Assert.Equal("01:30", main.transferSpeedUpTimeText.text);

            game.Wait(100);
            Assert.Equal(1f, ShippingSpeed(), 3);
            // The diamond boost spends all 10 diamonds and gives X4 for 150 seconds, shown as
            // 02:30.
            game.Run("click Robot", "click RobotPanel/diamondBtn");
            Assert.Equal(0, Player.Instance().Diamond);
            Assert.Equal(4f, ShippingSpeed(), 3);
            Assert.Equal("X4", main.transferSpeedUpText.text);
            Assert.Equal("02:30", main.transferSpeedUpTimeText.text);
            game.Wait(151);
            Assert.Equal(1f, ShippingSpeed(), 3);
            // The countdown steps by WaitForSeconds(1), which resumes a frame late each second.
            game.Wait(3);
            Assert.False(main.transferCountDownUI.activeSelf);

            // This wait brings the robot back. With 0 diamonds left the diamond button is
            // disabled, and clicking it leaves the panel open with no boost applied.
            game.Wait(96);
            game.Run("click Robot");
            Assert.False(game.Panel<RobotPanel>("RobotPanel").diamondBtn.interactable);
            game.Run("click RobotPanel/diamondBtn");
            Assert.NotNull(game.Panel<RobotPanel>("RobotPanel"));
            Assert.Equal(RobotTimeScaleType.None, WareHouse.RobotTimeScale);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void RobotComesOnlyAfterTheGuideReachesTheWarehouseUpgrade()
    {
        // With GuideId 5, the robot does not become ready even after 70 seconds.
        using (GameHarness game = Progressed(5000, 3, save => save.GuideId = 5))
        {
            game.Main();
            game.Wait(70);
            Assert.False(RobotData.Instance().IsTransferRobotReady());
            // Opening and closing the strengthen panel moves the guide to 6, and 61 seconds later
            // the robot is ready.
            game.Run("click TransferUpgradeBtn", "click StrengthenPanel/closeBtn");
            Assert.Equal(6, game.SaveData.GuideId);
            game.Wait(61);
            Assert.True(RobotData.Instance().IsTransferRobotReady());
            Assert.Empty(Engine.Exceptions);
        }
    }

    /// <summary>The city money added by each payout while the game runs for the given time.</summary>
    private static List<double> Payouts(GameHarness game, float seconds)
    {
        // Each recorded entry is the money now minus the money at the previous event, or at the
        // start for the first one.
        List<double> payouts = new List<double>();
        double last = game.City.data.money;
        Action record = () => { payouts.Add(game.City.data.money - last); last = game.City.data.money; };
        CityManager.Instance().AddMoneyEvent(record);
        game.Wait(seconds);
        // The handler is removed before returning, so it does not keep recording after the wait.
        CityManager.Instance().RemoveMoneyEvent(record);
        return payouts;
    }

    [Fact]
    public void EarningBoostVideoTriplesThePayoutForTwoHoursWithItsCountdown()
    {
        using (GameHarness game = Progressed(5000, 6))
        {
            UIMain main = game.Main();
            Assert.False(main.EarningEfficiencyCountDownText.gameObject.activeSelf);
            // Without the boost at least one payout is not a multiple of 3, so the later
            // all-multiples check really detects tripling.
            Assert.Contains(Payouts(game, 20), p => p % 3 != 0);

            game.Run("click EarningEfficiency");
            EarningEfficiencyPanel panel = game.Panel<EarningEfficiencyPanel>("EarningEfficiencyPanel");
            Assert.False(panel.countDown.gameObject.activeSelf);
            game.Run("click EarningEfficiencyPanel/draw", "wait 1");
            // Two hours is 7200 seconds. After the 1-second wait, the time left falls between 7190
            // and 7200, and the countdown reads 01:59:59.
            double left = (game.SaveData.EarningEfficiencyTime - DateTime.Now).TotalSeconds;
            Assert.InRange(left, 7190, 7200);
            Assert.True(panel.countDown.gameObject.activeSelf);
            Assert.Equal("01:59:59", panel.countDown.text);
            Assert.True(main.EarningEfficiencyCountDownText.gameObject.activeSelf);
            Assert.Equal("01:59:59", main.EarningEfficiencyCountDownText.text);

            game.Run("click EarningEfficiencyPanel/close");
            List<double> payouts = Payouts(game, 20);
            Assert.NotEmpty(payouts);
            Assert.All(payouts, p => Assert.Equal(0, p % 3));
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void InterstitialAfterItsIntervalIsOfferedByTheGuideAndRewardsDiamonds()
    {
        using (GameHarness game = Progressed(5000, 5))
        {
            game.Main();
            // After 184 seconds the interstitial interval has passed and the show flag is set.
            game.Wait(184);
            Assert.True(AdsLogic.s_isShowAds);
            // Closing the robot panel is what brings up the guide with the interstitial's start
            // dialogue.
            game.Run("click Robot", "click RobotPanel/closeBtn", "wait 1");
            GuidePanel guide = game.Panel<GuidePanel>("GuidePanel");
            Assert.NotNull(guide);
            Assert.Contains(AdsLogic.s_dialogueStart, game.Run("screen"));

            // Watching grants DiamondConfig.interstitialReward diamonds, shows the effect panel
            // and the end dialogue, and clears the flag. A second click then closes the guide.
            game.Run("click GuidePanel/m_WatchAdsBtn", "wait 1.5");
            Assert.Equal(DiamondConfig.interstitialReward, Player.Instance().Diamond);
            Assert.NotNull(game.Panel<EffectPanel>("EffectPanel"));
            Assert.Contains(AdsLogic.s_dialogueEnd, game.Run("screen"));
            Assert.False(AdsLogic.s_isShowAds);
            game.Run("click GuidePanel/m_WatchAdsBtn");
            Assert.Null(game.Panel<GuidePanel>("GuidePanel"));

            // The next robot visit comes before the interval has run again: no interstitial.
            game.Wait(101);
            game.Run("click Robot", "click RobotPanel/closeBtn", "wait 1");
            Assert.Equal(RobotTimeScaleType.Normal, WareHouse.RobotTimeScale);
            Assert.Null(game.Panel<GuidePanel>("GuidePanel"));
            Assert.Equal(DiamondConfig.interstitialReward, Player.Instance().Diamond);
            Assert.Empty(Engine.Exceptions);
        }
    }

    /// <summary>Whether the tag asks for an interstitial now; the offer is closed again.</summary>
    private static bool Offered(GameHarness game, string tag, object condition, Action callback = null)
    {
        // The guide panel is checked right after the call and then closed, so each call starts
        // without a leftover offer.
        AdsLogic.ShowInterstitial(tag, condition, callback);
        bool offered = game.Panel<GuidePanel>("GuidePanel") != null;
        UIManager.Instance().Close("GuidePanel");
        return offered;
    }

    [Fact]
    public void InterstitialTagsAskForAnAdOnlyUnderTheirConditions()
    {
        // A medal and one unlocked stage are set up before the interstitial conditions are
        // checked.
        using (GameHarness game = Progressed(5000, 5, save =>
            {
                save.Medal = 1;
                save.StatisticsGlobal["totalUnlock"] = 1;
            }))
        {
            game.Main();
            bool called = false;
            // Before the interval passes, Map is not offered and its callback runs at once.
            Assert.False(Offered(game, "Map", null, () => called = true));
            Assert.True(called);

            game.Wait(181);
            Assert.True(Offered(game, "Map", null));
            Assert.True(Offered(game, "Advance", null));
            Assert.True(Offered(game, "Robot", null));
            // The Investor tag is offered only for the Investor award type, not for Offline, and
            // the Stage tag only for "1", not for "2".
            Assert.True(Offered(game, "Investor", AwardPanelType.Investor));
            Assert.False(Offered(game, "Investor", AwardPanelType.Offline));
            Assert.True(Offered(game, "Stage", "1"));
            Assert.False(Offered(game, "Stage", "2"));
            called = false;
            // The Task tag is not offered here, and its callback runs in place of the ad.
            Assert.False(Offered(game, "Task", null, () => called = true));
            Assert.True(called);

            // The second stage unlocked in all: the unlock asks for one.
            game.Run("click UnlockBtn", "wait 0.2");
            // The unlock raises totalUnlock from 1 to 2 and opens the guide with an offer.
            Assert.Equal(2, Player.Instance().GetStatisticsGlobalData("totalUnlock"));
            Assert.NotNull(game.Panel<GuidePanel>("GuidePanel"));
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void NoAdsSkipsTheInterstitialAndGoesOn()
    {
        // IsNoAds is set in the save, so every check below runs with ads turned off.
        using (GameHarness game = Progressed(5000, 5, save => save.IsNoAds = true))
        {
            game.Main();
            game.Wait(181);
            bool called = false;
            // The interval has passed, yet Map is still not offered, and the callback goes
            // straight on.
            Assert.False(Offered(game, "Map", null, () => called = true));
            Assert.True(called);

            // Nor on a return after a long absence.
            game.Run("focus off");
            // Backdating LastLogout by two hours between focus off and on makes the return look
            // like a long absence. Clearing Sent first means only events from the return are
            // checked.
            game.SaveData.LastLogout = DateTime.Now.AddHours(-2);
            AppsFlyer.Sent.Clear();
            game.Run("focus on", "wait 1");
            Assert.DoesNotContain(AppsFlyer.Sent, sent => sent.StartsWith("ad_open"));
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void WithoutAVideoTheBoostButtonsAreOffUntilOneLoads()
    {
        using (GameHarness game = Progressed(5000, 6))
        {
            // Reachability is cut before Main, so no video is loaded when the panel opens: the
            // draw button is disabled, the mask is shown, and clicking starts no boost.
            Application.internetReachability = NetworkReachability.NotReachable;
            game.Main();
            game.Run("click EarningEfficiency");
            EarningEfficiencyPanel earning = game.Panel<EarningEfficiencyPanel>("EarningEfficiencyPanel");
            Assert.False(earning.draw.interactable);
            Assert.True(earning.mask.gameObject.activeSelf);
            game.Run("click EarningEfficiencyPanel/draw");
            Assert.False(BattleData.Instance().IsIncreasedRevenueEfficiency());

            // Once the network is back, six seconds are enough for a video to load and for the
            // button to become interactable again.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            game.Wait(6);
            Assert.True(earning.draw.interactable);
            Assert.False(earning.mask.gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
