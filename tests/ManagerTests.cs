/*
 * Covers hiring and upgrading workers, buying directors with diamonds or through the store, and
 * the VIP subscription, played through GameHarness commands and the manager singletons. Progress
 * layers a diamond count over GameHarness.Progress to build each save. Stage and OnStage read a
 * stage's managerList to see which managers sit where. Store purchases succeed only while
 * UnityPurchasing.ApprovePurchasesInTests is on, so BuyApproved, and one test inline, turn it on
 * for a single purchase and off again in finally. Assertions check live objects such as levels,
 * time scales and money, and also the entries written to SaveData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Workers and directors (WorkerPanel), and VIP (VipPanel).</summary>
public class ManagerTests
{
    /// <summary>A save of city 1 at the given level, money and diamonds, with stages 1..n at the given levels.</summary>
    private static Action<NewSaveData> Progress(int level, double money, int diamonds, params int[] stageLevels)
    {
        return save =>
        {
            // Applies the harness's own Progress to the same save first, then overrides its
            // diamond count.
            GameHarness.Progress(level, money, stageLevels)(save);
            save.Diamond = diamonds;
        };
    }

    private static ProductPipeline Stage(string id)
    {
        return StageManager.Instance().GetStage(id);
    }

    private static bool OnStage(string stageId, ManagerType type, string managerId)
    {
        // False when the stage has no managers of that type, as well as when the id is absent.
        Dictionary<ManagerType, Dictionary<string, ManagerData>> list = Stage(stageId).managerList;
        return list.ContainsKey(type) && list[type].ContainsKey(managerId);
    }

    /// <summary>Buys a store product, the purchase approved as only a test may.</summary>
    private static void BuyApproved(string productId)
    {
        // Approval is switched on for this one call and off in finally, so a purchase that throws
        // cannot leave later purchases approved.
        UnityPurchasing.ApprovePurchasesInTests = true;
        try
        {
            Purchaser.instance.BuyProductID(productId);
        }
        finally
        {
            UnityPurchasing.ApprovePurchasesInTests = false;
        }
    }

    private static bool Active(string path)
    {
        // False when the path resolves to nothing or to an object hidden in the hierarchy.
        GameObject go = Commands.Resolve(path);
        return go != null && go.activeInHierarchy;
    }

    [Fact]
    public void WorkerIsHiredWithMoneyUpgradedByVideoAndItsBubbleIsCollected()
    {
        // City level 5, 100000 money and no diamonds, with stages 1–3 at levels 10, 5 and 1.
        using (GameHarness game = new GameHarness(Progress(5, 100000, 0, 10, 5, 1)))
        {
            game.Main();
            game.Run("click ManagerToggle");
            Assert.NotNull(game.Panel<WorkerPanel>("WorkerPanel"));

            // The last card is the dearest worker: worker 3 of stage 3 (11000).
            game.Run("click WorkerPanel/workerSria/content/itemPrefab/upgradeBtn");
            WorkerData worker = ManagerManager.Instance().GetWorker("3");
            Assert.Equal(1, worker.level);
            // 100000 − 11000 leaves 89000, and the hire is saved as level 1 under worker 3.
            Assert.Equal(89000, game.City.data.money, 0);
            Assert.Equal(1L, Convert.ToInt64(game.SaveData.WorkerList["3"]["level"]));

            // The video button raises the worker to level 2, which runs stage 3 at 1.5 times
            // speed.
            game.Run("click WorkerPanel/workerSria/content/itemPrefab/watchAdsBtn", "wait 1");
            Assert.Equal(2, worker.level);
            Assert.Equal(1.5f, Stage("3").GetTimeScale());

            game.Run("click WorkerPanel/closeBtn");
            // "screen" returns a dump of the visible UI, which here shows the worker's head and
            // the +50% on stage 3.
            string screen = game.Run("screen");
            Assert.Contains("FactoryManagerHead <WorkerSmallHead3>", screen);
            Assert.Contains("ManagerText \"+50%\"", screen);

            // After 11 s the worker has money ready, and its bubble is shown.
            game.Wait(11);
            Assert.True(worker.isMoneyReady);
            Assert.True(Active("Bubble"));
            double before = game.City.data.money;
            game.Run("click Bubble");
            Assert.False(worker.isMoneyReady);
            Assert.False(Active("Bubble"));
            // The bubble pays at least 10 s of stage 3's price over its interval, less 1 for
            // rounding.
            Assert.True(game.City.data.money >= before + 10 * Stage("3").GetProducePrice() / Stage("3").GetProductInterval() - 1);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void DirectorBoughtWithDiamondsShowsOnItsStagesAndWorksAfterARestart()
    {
        // Level 7 with 1e6 money and 500 diamonds, enough for the 300-diamond director.
        using (GameHarness game = new GameHarness(Progress(7, 1000000, 500, 10, 5, 1)))
        {
            game.Main();
            game.Run("click ManagerToggle", "click DirectorToggle");
            // Switching to directors hides the worker list.
            Assert.False(Active("WorkerPanel/workerSria"));

            // The last row is director 107: stages 1-10 three times as fast, 300 diamonds.
            game.Run("click DiamondBtn");
            // 500 − 300 leaves 200 diamonds.
            Assert.Equal(200, Player.Instance().Diamond);
            Assert.True(ManagerManager.Instance().HasDirector("107"));
            // One director speeds up stage 1 and stage 3 alike, each to three times.
            Assert.Equal(3f, Stage("1").GetTimeScale());
            Assert.Equal(3f, Stage("3").GetTimeScale());
            game.Run("click WorkerPanel/closeBtn");
            Assert.Contains("FactoryManagerHead <DirectorSmallHead7>", game.Run("screen"));

            game.Run("focus off");
            game.Restart();
            game.Main();
            // After a restart the director is put back on stage 2 from the save.
            Assert.True(OnStage("2", ManagerType.Director, "107"));
            Assert.Equal(3f, Stage("2").GetTimeScale());
            // A time scale of 3 is shown as +200%.
            Assert.Contains("ManagerText \"+200%\"", game.Run("screen"));

            // A stage unlocked later gets the owned director too.
            game.Run("click UnlockBtn");
            Assert.False(Stage("4").IsLocked());
            Assert.True(OnStage("4", ManagerType.Director, "107"));
            Assert.Equal(3f, Stage("4").GetTimeScale());
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void DirectorRowsOfStageTypeStageAndSpecialShowTheirStages()
    {
        // This harness callback gets the save path: it writes the save, then edits the Director
        // records before the game boots.
        using (GameHarness game = new GameHarness(path =>
        {
            GameHarness.WriteSave(path, Progress(5, 1000, 0, 10));
            GameData.getRecord("Director", "101")["StageType"] = "Stage";
            GameData.getRecord("Director", "102")["StageType"] = "Special";
        }))
        {
            game.Main();
            game.Run("click ManagerToggle", "click DirectorToggle");
            DirectorSria list = game.Panel<WorkerPanel>("WorkerPanel").directorSria;
            // With 101 set to Stage and 102 to Special, their rows list stages 1, 2, 3 and 4, 5,
            // 6, 7 after a run of leading spaces.
            Assert.Equal("                1, 2, 3", list.GetItemViewsHolder(0).stageText.text);
            Assert.Equal("                4, 5, 6, 7", list.GetItemViewsHolder(1).stageText.text);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void OwnedWorkerDirectorsHalveTheIntervalAndRaiseTheBubbleMoney()
    {
        using (GameHarness game = new GameHarness(save =>
        {
            Progress(5, 1000, 0, 10)(save);
            // Worker 1 is hired at level 1, and directors 103 and 104 are owned from the start.
            save.WorkerList["1"] = new Dictionary<string, object> { { "level", 1 } };
            save.DirectorList["103"] = new Dictionary<string, object>();
            save.DirectorList["104"] = new Dictionary<string, object>();
        }))
        {
            game.Main();
            WorkerData worker = ManagerManager.Instance().GetWorker("1");
            // Interval 10 s, halved by director 104.
            game.Wait(5);
            Assert.True(worker.isMoneyReady);

            // Stage 1's income a second: price × childLevel ÷ interval.
            double perSecond = Stage("1").GetProducePrice() * Stage("1").childLevel / Stage("1").GetProductInterval();
            double before = game.City.data.money;
            game.Run("click Bubble");
            // Worker 1 brings 10 s of its stage's income, and director 103 adds half of it.
            Assert.Equal(before + perSecond * 10 * 1.5, game.City.data.money, 3);
            // The floating text shows the same 15 s worth of income, formatted as money.
            Assert.Contains("FadeText \"+$" + StringUtil.MoneyFormat(perSecond * 10 * 1.5) + "\"", game.Run("screen"));
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void DirectorBoughtInTheStoreJoinsItsStagesAtOnce()
    {
        using (GameHarness game = new GameHarness(Progress(5, 1000, 0, 10, 5)))
        {
            game.Main();
            // A store purchase adds director 107 and places it on the stages at once, with no
            // panel opened.
            BuyApproved("director_turbo");
            Assert.True(ManagerManager.Instance().HasDirector("107"));
            Assert.True(OnStage("1", ManagerType.Director, "107"));
            Assert.Equal(3f, Stage("2").GetTimeScale());
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void WorkersAndDirectorsAreRefusedWithoutLevelMoneyOrDiamonds()
    {
        using (GameHarness game = new GameHarness(Progress(4, 1000, 0, 10)))
        {
            game.Main();
            game.Run("click ManagerToggle");
            // At city level 4 the manager tab opens nothing.
            Assert.Null(game.Panel<WorkerPanel>("WorkerPanel"));
        }
        // Level 5 with only 60 money and 10 diamonds.
        using (GameHarness game = new GameHarness(Progress(5, 60, 10, 10)))
        {
            game.Main();
            game.Run("click ManagerToggle");
            // Worker 31 costs 100: not enough money.
            game.Run("click WorkerPanel/workerSria/content/itemPrefab/upgradeBtn");
            Assert.Equal(0, ManagerManager.Instance().GetWorker("31").level);
            // A refused hire changes neither the live level nor the save.
            Assert.False(game.SaveData.WorkerList.ContainsKey("31"));
            // Money earned while the list is open reaches the card: then worker 31 is hired.
            game.Wait(30);
            game.Run("click WorkerPanel/workerSria/content/itemPrefab/upgradeBtn");
            Assert.Equal(1, ManagerManager.Instance().GetWorker("31").level);

            game.Run("click DirectorToggle", "click DiamondBtn");
            // A diamond director that cannot be afforded keeps the 10 diamonds, saves no director
            // and raises WarningPanel.
            Assert.Equal(10, Player.Instance().Diamond);
            Assert.Empty(game.SaveData.DirectorList);
            Assert.NotNull(game.Panel<WarningPanel>("WarningPanel"));
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void VipSubscriptionAnswersUnpaid()
    {
        using (GameHarness game = new GameHarness(Progress(6, 1000, 0, 10)))
        {
            game.Main();
            game.Run("click VIP");
            Assert.NotNull(game.Panel<VipPanel>("VipPanel"));
            // Without approval the subscription click leaves VIP off in both Player and the save,
            // and the subscribe button stays up.
            game.Run("click subScriptionsBtn", "wait 1");
            Assert.False(Player.Instance().VIP);
            Assert.False(game.SaveData.IsVIP);
            Assert.True(Active("VipPanel/subScriptionsBtn"));
            Assert.False(Active("VipPanel/drawDiamondBtn"));
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void ApprovedVipDrawsDiamondsOnceADayAndBringsTheVipDirectors()
    {
        using (GameHarness game = new GameHarness(Progress(6, 1000, 0, 10, 5, 1)))
        {
            game.Main();
            game.Run("click VIP");
            UnityPurchasing.ApprovePurchasesInTests = true;
            try
            {
                game.Run("click subScriptionsBtn");
            }
            finally
            {
                UnityPurchasing.ApprovePurchasesInTests = false;
            }
            Assert.True(Player.Instance().VIP);
            Assert.True(game.SaveData.IsVIP);
            // Once subscribed, the draw button shows and the mask that blocks it is hidden.
            Assert.True(Active("VipPanel/drawDiamondBtn"));
            Assert.False(Active("VipPanel/mask"));

            // The first draw pays 10 diamonds and raises the mask; a second draw the same day pays
            // nothing.
            game.Run("click drawDiamondBtn", "wait 1");
            Assert.Equal(10, Player.Instance().Diamond);
            Assert.True(Active("VipPanel/mask"));
            game.Run("click drawDiamondBtn", "wait 1");
            Assert.Equal(10, Player.Instance().Diamond);

            // The VIP directors roam the unlocked stages; 9998 pays 30 s of city income every 60 s.
            DirectorData vip = null;
            // Finds whichever of stages 1–3 the roaming director 9998 currently sits on.
            for (int i = 1; i <= 3; i++)
            {
                if (OnStage(i.ToString(), ManagerType.Director, "9998")) vip = (DirectorData)Stage(i.ToString()).managerList[ManagerType.Director]["9998"];
            }
            Assert.NotNull(vip);
            game.Wait(61);
            Assert.True(vip.isMoneyReady);
            double before = game.City.data.money;
            // The expected payout is 30 s of the whole city's income, read before the click.
            double expected = 30 * game.City.GetMoneyPerSec();
            game.Run("click Bubble");
            Assert.False(vip.isMoneyReady);
            Assert.Equal(before + expected, game.City.data.money, 3);

            // The next day the diamonds can be drawn again.
            game.SaveData.LastLogout = DateTime.Now.AddDays(-1);
            // By 61 s later the draw is open again and pays another 10, taking the total to 20.
            game.Wait(61);
            game.Run("click VIP", "click drawDiamondBtn", "wait 1");
            Assert.Equal(20, Player.Instance().Diamond);

            // VIP ships 50% faster.
            game.Run("click TransferUpgradeBtn");
            // The strengthen panel reports VIP shipping as 1.5X.
            Assert.Equal("1.5X", game.Panel<StrengthenPanel>("StrengthenPanel").speedText.text);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void VipDirectorsLeaveTheirStagesWhenTheCityIsLeft()
    {
        using (GameHarness game = new GameHarness(save =>
        {
            Progress(6, 1000, 0, 10, 5, 1)(save);
            // City 2 exists at level 3 with money 500 and stage 11, so the map can switch to it.
            save.City["2"] = GameHarness.CityEntry(500, 3, DateTime.Now);
            save.ProductList["11"] = new Dictionary<string, object> { { "level", 2 }, { "advance", 1 } };
        }))
        {
            game.Main();
            BuyApproved("vip_weekly");
            game.Wait(1);
            // Within a second of the purchase, director 9998 is on one of stages 1–3.
            Assert.Contains(new[] { "1", "2", "3" }, id => OnStage(id, ManagerType.Director, "9998"));

            // Left 1 s into its 25 s on a stage.
            game.Run("click MapToggle", "wait 1", "click City2/Go", "wait 0.5");
            // After the switch, neither 9998 nor 9999 is left on city 1's stages.
            Assert.DoesNotContain(new[] { "1", "2", "3" }, id => OnStage(id, ManagerType.Director, "9998") || OnStage(id, ManagerType.Director, "9999"));
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void VipDirectorsReadyWithNoOpenStageKeepTheirMoneyForTheNextStage()
    {
        // A new game, with no stage unlocked yet.
        using (GameHarness game = new GameHarness())
        {
            game.Main();
            BuyApproved("vip_weekly");
            // No stage is open when 9998 is ready at 60 s.
            game.Wait(61);
            Assert.Empty(Engine.Exceptions);

            // Once stage 1 is unlocked, 30 s bring 9998 onto it, and its bubble pays out the money
            // it held.
            game.Run("click UnlockBtn", "wait 30");
            Assert.True(OnStage("1", ManagerType.Director, "9998"));
            double before = game.City.data.money;
            game.Run("click Bubble");
            Assert.True(game.City.data.money > before);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
