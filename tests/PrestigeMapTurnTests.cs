/*
 * Covers prestige selling, the city map and the prize wheel. Progressed builds a city-1 save at
 * level 13 with 1e8 earned, which individual tests change further. Sell drives the whole prestige
 * sequence with a chosen confirm command, requires the commands to produce no output, and
 * re-enters the reloaded main screen. Spin, Award and CloseAward do the same for wheel spins.
 * Results are checked on Player, CityManager, SaveData and panel texts found by their child paths.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Prestige (PrestigePanel), the map (MapPanel) and the prize wheel (TurnPanel).</summary>
public class PrestigeMapTurnTests
{
    /// <summary>City 1 at level 13 past the tutorial, stage 1 at level 5, 1e8 earned: 369 medals to sell.</summary>
    static void Progressed(NewSaveData s)
    {
        s.GuideId = 10;
        s.FirstLogin = DateTime.Now;
        // LastLogout set to now keeps the daily check from counting a new day at boot; a test that
        // sets it a day back lands on day 2.
        s.LastLogout = DateTime.Now;
        s.Day = 1;
        s.City["1"] = GameHarness.CityEntry(1e6, 13, DateTime.Now);
        s.ProductList["1"] = new Dictionary<string, object> { { "level", 5 }, { "advance", 1 } };
        // Statistics of 1e8 earned are what yield the 369 medals.
        s.StatisticsByCity["1"] = new Dictionary<string, object> { { "totalMoney", 1e8 }, { "totalAdvance", 0 }, { "totalUnlock", 1 } };
    }

    static string Text(BaseUI panel, string path)
    {
        // Find returns null for a missing path, so a wrong path throws rather than returning empty
        // text.
        return panel.transform.Find(path).GetComponent<Text>().text;
    }

    static bool Active(BaseUI panel, string path)
    {
        return panel.transform.Find(path).gameObject.activeInHierarchy;
    }

    /// <summary>ResetBtn → SellBtn → ResetNowBtn, through the signature and the fade, back in the reloaded city.</summary>
    static void Sell(GameHarness game, string confirm)
    {
        // The joined output of all the commands must be empty. The 10 s wait covers the fade and
        // reload before Main re-enters the city.
        Assert.Equal("", game.Run("click PrestigeToggle", "wait 2", "click ResetBtn", "wait 1", confirm, "wait 1", "click ResetNowBtn", "wait 10"));
        game.Main();
    }

    [Fact]
    public void PlainSellResetsTheCityForMedalsThatRaisePricesAndUnlocksTheNextCity()
    {
        using (GameHarness game = new GameHarness(s =>
        {
            Progressed(s);
            // A level-3 warehouse with a robot, so the reset can be seen returning it to level 1
            // and base capacity.
            s.WareHouse["1"] = new Dictionary<string, object> { { "level", 3 }, { "robotEndTime", DateTime.Now }, { "robotType", 1 } };
        }))
        {
            game.Main();
            game.Run("click MapToggle", "wait 1");
            // Before the first sell only one city exists, so the map does not open.
            Assert.Null(game.Panel<MapPanel>("MapPanel"));

            game.Run("click PrestigeToggle", "wait 2");
            PrestigePanel panel = game.Panel<PrestigePanel>("PrestigePanel");
            Assert.Equal("369", Text(panel, "All/Back/Prestige/ResetMedalText"));
            Assert.True(panel.transform.Find("All/Back/Prestige/ResetBtn").GetComponent<Button>().interactable);
            game.Run("click PrestigeClose", "wait 1");

            Sell(game, "click SellBtn");

            // The sell credits 369 medals, unlocks a second city and resets city 1 to level 1,
            // money 15 and one stage. It also drops stage 1 from the save and counts one reset.
            Assert.Equal(369f, Player.Instance().Medal);
            Assert.Equal(369f, game.SaveData.Medal);
            Assert.Equal(2, CityManager.Instance().GetCities().Count);
            Assert.Equal("1", CityManager.Instance().SelectedCity);
            Assert.Equal(1, game.City.data.level);
            Assert.Equal(15, game.City.data.money);
            Assert.Equal(1, game.City.data.resetQuantity);
            Assert.Equal(1, game.City.GetStageCount());
            Assert.False(game.SaveData.ProductList.ContainsKey("1"));
            WareHouseData wareHouse = WareHouseManager.Instance().GetActiveWareHouse();
            Assert.Equal(1, wareHouse.data.level);
            // The warehouse's capacity falls back to the TransferPipeline record "1".
            Assert.Equal(int.Parse(GameData.getRecord("TransferPipeline", "1")["Capacity"]), wareHouse.Capacity);
            Assert.Equal("15", game.Main().moneyText.text);

            // Stage 1 sells at ProductPrice1 = 1, times the medal rate 369 × 0.01.
            game.Run("click UnlockBtn", "wait 1");
            // 1 × 369 × 0.01 = 3.69.
            Assert.Equal(3.69, game.City.GetStage(0).GetProducePrice(), 4);

            game.Run("click MapToggle", "wait 1");
            Assert.NotNull(game.Panel<MapPanel>("MapPanel"));
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void VideoSellAddsTenPercentAndDiamondSellKeepsTheCity()
    {
        // Starts with 100 medals.
        using (GameHarness game = new GameHarness(s => { Progressed(s); s.Medal = 100; }))
        {
            game.Main();
            // The video sell confirms with Tips/WatchAdsBtn instead of ResetNowBtn.
            Assert.Equal("", game.Run("click PrestigeToggle", "wait 2", "click ResetBtn", "wait 1", "click SellBtn", "wait 1", "click Tips/WatchAdsBtn", "wait 10"));
            game.Main();
            // 369 plus ten percent is 405.9, and 405 is credited on top of the 100 already held.
            Assert.Equal(100f + 405f, Player.Instance().Medal);
            Assert.Equal(1, game.City.data.level);
            Assert.Equal(2, CityManager.Instance().GetCities().Count);
            Assert.Empty(Engine.Exceptions);
        }
        // 1200 + 369 medals pass both thresholds (300, 1500): cities 2 and 3 unlock in one sell.
        using (GameHarness game = new GameHarness(s => { Progressed(s); s.Medal = 1200; s.Diamond = 150; }))
        {
            game.Main();
            // The diamond sell costs 100 of the 150 diamonds and still pays 369 medals.
            Sell(game, "click UseDiamondBtn");
            Assert.Equal(50, Player.Instance().Diamond);
            Assert.Equal(1200f + 369f, Player.Instance().Medal);
            // The city keeps level 13, stage level 5 and a reset count of 0.
            Assert.Equal(13, game.City.data.level);
            Assert.Equal(0, game.City.data.resetQuantity);
            Assert.Equal(5, game.City.GetStage(0).level);
            Assert.Equal(3, CityManager.Instance().GetCities().Count);
            game.Run("click MapToggle", "wait 1");
            // City 3's Go button is live once its threshold has been passed.
            Assert.True(Active(game.Panel<MapPanel>("MapPanel"), "MapView/Content/City3/Go"));
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void SellNeedsThreeHundredMedalsBeforeTheFirstResetAndOneAfter()
    {
        // 1e6 earned gives 169 medals: too few before the first reset.
        using (GameHarness game = new GameHarness(s => { Progressed(s); s.StatisticsByCity["1"]["totalMoney"] = 1e6; }))
        {
            game.Main();
            // Opens the panel under a decimal-comma culture, and the amounts must still read 169
            // and 20M.
            GameHarness.OnADecimalCommaDevice(() => game.Run("click PrestigeToggle", "wait 2"));
            PrestigePanel panel = game.Panel<PrestigePanel>("PrestigePanel");
            Assert.Equal("169", Text(panel, "All/Back/Prestige/ResetMedalText"));
            // 300 medals need 2e7 earned.
            Assert.Equal("20M", Text(panel, "All/Back/Prestige/ResetMoneyText"));
            // The disabled reset button does not open the Sell section.
            Assert.False(panel.transform.Find("All/Back/Prestige/ResetBtn").GetComponent<Button>().interactable);
            game.Run("click ResetBtn", "wait 1");
            Assert.False(Active(panel, "All/Back/Sell"));
            Assert.Empty(Engine.Exceptions);
        }
        // After a reset, 3e4 earned (17 medals) is enough; the reset count goes on to 2.
        using (GameHarness game = new GameHarness(s => { Progressed(s); s.City["1"]["resetQuantity"] = 1; s.StatisticsByCity["1"]["totalMoney"] = 3e4; }))
        {
            game.Main();
            Sell(game, "click SellBtn");
            // 17 medals are credited, which is short of the 300 for a second city, so only one
            // city remains.
            Assert.Equal(17f, Player.Instance().Medal);
            Assert.Equal(2, game.City.data.resetQuantity);
            Assert.Single(CityManager.Instance().GetCities());
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void MapShowsEachCityAndSwitchesThroughLoadingKeepingEachCityState()
    {
        // City 2 was left two hours ago, so it has offline money; city 1 was left just now and
        // shows 0.
        using (GameHarness game = new GameHarness(s =>
        {
            Progressed(s);
            s.City["2"] = GameHarness.CityEntry(500, 3, DateTime.Now.AddHours(-2));
            s.ProductList["11"] = new Dictionary<string, object> { { "level", 2 }, { "advance", 1 } };
            foreach (string id in new[] { "1", "2" })
                s.WareHouse[id] = new Dictionary<string, object> { { "level", 1 }, { "robotEndTime", DateTime.Now }, { "robotType", 1 } };
        }))
        {
            game.Main();
            Assert.Equal("", game.Run("click MapToggle", "wait 1"));
            MapPanel map = game.Panel<MapPanel>("MapPanel");
            Assert.Equal("0", Text(map, "MapView/Content/City1/Offline/Money"));
            string offline = StringUtil.MoneyFormat(CityManager.Instance().GetCity("2").GetOfflineMoney());
            Assert.NotEqual("0", offline);
            Assert.Equal(offline, Text(map, "MapView/Content/City2/Offline/Money"));
            // Each city shows its unlocked stages out of 10.
            Assert.Equal("1/10", Text(map, "MapView/Content/City1/Stages/Count"));
            Assert.Equal("1/10", Text(map, "MapView/Content/City2/Stages/Count"));
            Assert.False(Active(map, "MapView/Content/City3/Go"));
            Assert.Equal("Harbor City", Text(map, "MapView/Content/City2/Name"));

            // Go loads the Loading scene first; Main then completes the switch.
            Assert.Equal("", game.Run("click City2/Go", "wait 0.5"));
            Assert.Equal("Loading", Engine.ActiveScene);
            game.Main();
            Assert.Equal("2", CityManager.Instance().SelectedCity);
            // The switch is saved as CurrentCity.
            Assert.Equal("2", game.SaveData.CurrentCity);
            Assert.Equal(3, game.City.data.level);
            Assert.Equal(2, game.City.GetStage(0).level);
            Assert.Equal("3", game.Main().levelText.text);

            // Returning to city 1 restores its level 13, stage level 5 and money.
            Assert.Equal("", game.Run("click MapToggle", "wait 1", "click City1/Go", "wait 0.5"));
            Assert.Equal("Loading", Engine.ActiveScene);
            game.Main();
            Assert.Equal("1", CityManager.Instance().SelectedCity);
            Assert.Equal(13, game.City.data.level);
            Assert.Equal(5, game.City.GetStage(0).level);
            Assert.True(game.City.data.money >= 1e6);
            // Production and shipping run again in the city entered a second time.
            double money = game.City.data.money;
            game.Wait(20);
            Assert.True(game.City.data.money > money);
            // City 2 keeps its level 3 while city 1 is active.
            Assert.Equal(3, CityManager.Instance().GetCity("2").data.level);
            Assert.Empty(Engine.Exceptions);
        }
    }

    static bool Spin(GameHarness game, string button)
    {
        // The 6 s wait covers the wheel's turn before the award effect is checked.
        string output = game.Run("click Turntable", "wait 1", "click " + button, "wait 6");
        Assert.Equal("", output);
        // True when the award effect is showing after the spin.
        return Active(game.Panel<TurnPanel>("TurnPanel"), "AwardEffect");
    }

    static string Award(GameHarness game)
    {
        return Text(game.Panel<TurnPanel>("TurnPanel"), "AwardEffect/AwardText");
    }

    static void CloseAward(GameHarness game)
    {
        // Closing the award effect also closes the wheel panel.
        Assert.Equal("", game.Run("click AwardEffectBtn", "wait 1"));
        Assert.Null(game.Panel<TurnPanel>("TurnPanel"));
    }

    [Fact]
    public void WheelGivesAFreeSpinEveryFifteenMinutesAndThreeAdSpinsADay()
    {
        using (GameHarness game = new GameHarness(Progressed))
        {
            game.Main();
            Assert.True(Spin(game, "FreeBtn"));
            CloseAward(game);
            TimeSpan wait = game.SaveData.NextFreeTurntableTime - DateTime.Now;
            // A free spin pushes the next free time fifteen minutes ahead, give or take a tenth of
            // a minute.
            Assert.InRange(wait.TotalMinutes, 14.9, 15);

            game.Run("click Turntable", "wait 1");
            TurnPanel panel = game.Panel<TurnPanel>("TurnPanel");
            Assert.False(panel.transform.Find("FreeBtn").GetComponent<Button>().interactable);
            Assert.StartsWith("00:14:", Text(panel, "FreeBtn/CountdownText"));
            Assert.Equal("3/3", Text(panel, "WatchAdsBtn/AdsNumber"));
            // The last moment of the fifteen minutes: the countdown reaches zero and frees the button.
            game.SaveData.NextFreeTurntableTime = DateTime.Now.AddSeconds(0.3);
            // NextFreeTurntableTime is compared with the wall clock, not game time, so the test
            // really sleeps past it.
            Thread.Sleep(400);
            game.Wait(0.1f);
            Assert.True(panel.transform.Find("FreeBtn").GetComponent<Button>().interactable);
            game.Run("click Close", "wait 1");

            // All three of the day's ad spins each pay a prize, and the counter goes down to 0.
            for (int i = 0; i < 3; i++)
            {
                Assert.True(Spin(game, "WatchAdsBtn"));
                CloseAward(game);
            }
            Assert.Equal(0, game.SaveData.TurnTableTimesByAds);
            // With the day's ad spins used up the main screen hides the wheel button.
            Assert.False(game.Main().TurntableBtn.gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void EachWheelSlotPaysItsPrize()
    {
        using (GameHarness game = new GameHarness(Progressed))
        {
            game.Main();
            HashSet<string> seen = new HashSet<string>();
            // Spins up to 40 times until diamonds, medals and money have each been seen.
            for (int i = 0; i < 40 && seen.Count < 3; i++)
            {
                // Clearing the next free time allows a free spin on every pass.
                game.SaveData.NextFreeTurntableTime = DateTime.MinValue;
                int diamonds = Player.Instance().Diamond;
                float medals = Player.Instance().Medal;
                double perSecond = game.City.GetMoneyPerSec();
                Assert.True(Spin(game, "FreeBtn"));
                string award = Award(game);
                // Each spin is classed by what changed. Diamonds rise by 5 or 20, medals by 5, or
                // else money of 60 or 300 seconds of income, formatted as the award text shows it.
                if (Player.Instance().Diamond != diamonds)
                {
                    seen.Add("Diamond");
                    Assert.Contains(Player.Instance().Diamond - diamonds, new[] { 5, 20 });
                    Assert.Equal((Player.Instance().Diamond - diamonds).ToString(), award);
                    Assert.Equal(medals, Player.Instance().Medal);
                }
                else if (Player.Instance().Medal != medals)
                {
                    seen.Add("Prestige");
                    Assert.Equal(medals + 5, Player.Instance().Medal);
                    Assert.Equal("5", award);
                }
                else
                {
                    seen.Add("Money");
                    Assert.Contains(award, new[] { StringUtil.MoneyFormat(60 * perSecond, true), StringUtil.MoneyFormat(300 * perSecond, true) });
                }
                CloseAward(game);
            }
            Assert.Equal(3, seen.Count);
            Assert.Empty(Engine.Exceptions);
        }
    }

    /// <summary>A new day (the game's own daily check), landing on the given login day.</summary>
    static void NewDay(GameHarness game, int day)
    {
        // Setting the day one short and LastLogout a day back makes IsGetRewardTime count a new
        // day that lands on the given day. The wheel is then freed for a spin.
        game.SaveData.Day = day - 1;
        game.SaveData.LastLogout = DateTime.Now.AddDays(-1);
        Player.Instance().IsGetRewardTime();
        game.SaveData.NextFreeTurntableTime = DateTime.MinValue;
    }

    [Fact]
    public void AwardDaysOpenTheTreasureBoxOnceWithDiamondsMedalsOrADirector()
    {
        // With the logout a day back, boot moves Day from 1 to 2, a box day.
        using (GameHarness game = new GameHarness(s => { Progressed(s); s.LastLogout = DateTime.Now.AddDays(-1); }))
        {
            game.Main();
            Assert.Equal(2, game.SaveData.Day);
            Assert.True(Spin(game, "FreeBtn"));
            Assert.True(Active(game.Panel<TurnPanel>("TurnPanel"), "AwardEffect/Box"));
            // The box pays 30 diamonds and uses the day's only box.
            Assert.Equal(30, Player.Instance().Diamond);
            Assert.Equal("30", Award(game));
            Assert.Equal(0, game.SaveData.TurnTableBoxAwardTimes);
            CloseAward(game);
            // One box a day.
            game.SaveData.NextFreeTurntableTime = DateTime.MinValue;
            Spin(game, "FreeBtn");
            // A second spin that day is not another box, so diamonds do not reach 60.
            Assert.NotEqual(60, Player.Instance().Diamond);
            CloseAward(game);

            NewDay(game, 7);
            float medals = Player.Instance().Medal;
            Spin(game, "FreeBtn");
            // Day 7's box pays 20 medals.
            Assert.Equal(medals + 20, Player.Instance().Medal);
            CloseAward(game);

            NewDay(game, 15);
            Spin(game, "FreeBtn");
            // Day 15's box gives one director, whose name is shown in place of the award text.
            Assert.Single(game.SaveData.DirectorList);
            string id = new List<string>(game.SaveData.DirectorList.Keys)[0];
            Assert.NotEqual("", Text(game.Panel<TurnPanel>("TurnPanel"), "AwardEffect/PinkBack/WorkerName"));
            Assert.False(Active(game.Panel<TurnPanel>("TurnPanel"), "AwardEffect/AwardText"));
            Assert.True(ManagerManager.Instance().HasDirector(id));
            CloseAward(game);
            Assert.Empty(Engine.Exceptions);
        }
        // With every director owned, the director box gives the spare prize: 50 diamonds.
        using (GameHarness game = new GameHarness(s =>
        {
            Progressed(s);
            // Day 29 with a day-old logout becomes day 30 at boot.
            s.Day = 29;
            s.LastLogout = DateTime.Now.AddDays(-1);
            // All seven directors, 101 to 107, are owned.
            for (int id = 101; id <= 107; id++) s.DirectorList[id.ToString()] = new Dictionary<string, object>();
        }))
        {
            game.Main();
            Spin(game, "FreeBtn");
            Assert.Equal(50, Player.Instance().Diamond);
            Assert.Equal("50", Award(game));
            // No director is added; the box pays the 50 diamonds instead.
            Assert.Equal(7, game.SaveData.DirectorList.Count);
            CloseAward(game);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
