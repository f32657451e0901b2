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
        s.LastLogout = DateTime.Now;
        s.Day = 1;
        s.City["1"] = CityEntry(1e6, 13, DateTime.Now);
        s.ProductList["1"] = new Dictionary<string, object> { { "level", 5 }, { "advance", 1 } };
        s.StatisticsByCity["1"] = new Dictionary<string, object> { { "totalMoney", 1e8 }, { "totalAdvance", 0 }, { "totalUnlock", 1 } };
    }

    static Dictionary<string, object> CityEntry(double money, int level, DateTime leaveTime)
    {
        return new Dictionary<string, object> { { "money", money }, { "level", level }, { "experience", 0.0 }, { "leaveTime", leaveTime }, { "unlockVideo", 0 }, { "resetQuantity", 0 } };
    }

    static string Text(BaseUI panel, string path)
    {
        return panel.transform.Find(path).GetComponent<Text>().text;
    }

    static bool Active(BaseUI panel, string path)
    {
        return panel.transform.Find(path).gameObject.activeInHierarchy;
    }

    /// <summary>ResetBtn → SellBtn → ResetNowBtn, through the signature and the fade, back in the reloaded city.</summary>
    static void Sell(GameHarness game, string confirm)
    {
        Assert.Equal("", game.Run("click PrestigeToggle", "wait 2", "click ResetBtn", "wait 1", confirm, "wait 1", "click ResetNowBtn", "wait 10"));
        game.Main();
    }

    [Fact]
    public void PlainSellResetsTheCityForMedalsThatRaisePricesAndUnlocksTheNextCity()
    {
        using (GameHarness game = new GameHarness(Progressed))
        {
            game.Main();
            game.Run("click MapToggle", "wait 1");
            Assert.Null(game.Panel<MapPanel>("MapPanel"));

            game.Run("click PrestigeToggle", "wait 2");
            PrestigePanel panel = game.Panel<PrestigePanel>("PrestigePanel");
            Assert.Equal("369", Text(panel, "All/Back/Prestige/ResetMedalText"));
            Assert.True(panel.transform.Find("All/Back/Prestige/ResetBtn").GetComponent<Button>().interactable);
            game.Run("click PrestigeClose", "wait 1");

            Sell(game, "click SellBtn");

            Assert.Equal(369f, Player.Instance().Medal);
            Assert.Equal(369f, game.SaveData.Medal);
            Assert.Equal(2, CityManager.Instance().GetCities().Count);
            Assert.Equal("1", CityManager.Instance().SelectedCity);
            Assert.Equal(1, game.City.data.level);
            Assert.Equal(15, game.City.data.money);
            Assert.Equal(1, game.City.data.resetQuantity);
            Assert.Equal(1, game.City.GetStageCount());
            Assert.False(game.SaveData.ProductList.ContainsKey("1"));
            Assert.Equal("15", game.Main().moneyText.text);

            // Stage 1 sells at ProductPrice1 = 1, times the medal rate 369 × 0.01.
            game.Run("click UnlockBtn", "wait 1");
            Assert.Equal(3.69, game.City.GetStage(0).GetProducePrice(), 4);

            game.Run("click MapToggle", "wait 1");
            Assert.NotNull(game.Panel<MapPanel>("MapPanel"));
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void VideoSellAddsTenPercentAndDiamondSellKeepsTheCity()
    {
        using (GameHarness game = new GameHarness(s => { Progressed(s); s.Medal = 100; }))
        {
            game.Main();
            Assert.Equal("", game.Run("click PrestigeToggle", "wait 2", "click ResetBtn", "wait 1", "click SellBtn", "wait 1", "click Tips/WatchAdsBtn", "wait 10"));
            game.Main();
            Assert.Equal(100f + 405f, Player.Instance().Medal);
            Assert.Equal(1, game.City.data.level);
            Assert.Equal(2, CityManager.Instance().GetCities().Count);
            Assert.Empty(Engine.Exceptions);
        }
        using (GameHarness game = new GameHarness(s => { Progressed(s); s.Medal = 100; s.Diamond = 150; }))
        {
            game.Main();
            Sell(game, "click UseDiamondBtn");
            Assert.Equal(50, Player.Instance().Diamond);
            Assert.Equal(100f + 369f, Player.Instance().Medal);
            Assert.Equal(13, game.City.data.level);
            Assert.Equal(0, game.City.data.resetQuantity);
            Assert.Equal(5, game.City.GetStage(0).level);
            Assert.Equal(2, CityManager.Instance().GetCities().Count);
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
            game.Run("click PrestigeToggle", "wait 2");
            PrestigePanel panel = game.Panel<PrestigePanel>("PrestigePanel");
            Assert.Equal("169", Text(panel, "All/Back/Prestige/ResetMedalText"));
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
            Assert.Equal(17f, Player.Instance().Medal);
            Assert.Equal(2, game.City.data.resetQuantity);
            Assert.Single(CityManager.Instance().GetCities());
            Assert.Empty(Engine.Exceptions);
        }
    }
}
