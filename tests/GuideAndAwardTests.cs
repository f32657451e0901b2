/*
 * Drives the game through GameHarness commands ("click", "wait", "focus off" and "focus on") to
 * check the tutorial, the level-gated main-screen controls and the offline and investor awards.
 * Each test builds a harness from a callback that edits the save, boots with Main, then advances
 * game time with Wait or with WaitUntil polling. Tutorial progress is read from SaveData.GuideId
 * and from the dialogue text that Dialogue finds in GuidePanel. Award checks share AssertClaim,
 * which compares city money before and after a click, and Return, which fakes an absence by
 * rewinding leaveTime between losing and regaining focus. Every test ends by asserting that
 * Engine.Exceptions is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The tutorial (GuideLogic with GuidePanel), the level-gated main-screen buttons, and the offline
/// and investor awards (AwardLogic with AwardPanel), played through the host's boot.
/// </summary>
public class GuideAndAwardTests
{
    // Stage 1 at level 3: price 1 x 3 stars every 2 s earns 1.5 a second; an absence counts for at
    // most 7200 s at 0.1, and the video and diamond claims multiply by 5.
    const double OfflineAward = 1.5 * 7200 * 0.1;
    /// <summary>
    /// OfflineAward comes to 1.5 × 7200 × 0.1 = 1080, shown as "1.08K"; times Multiple it is 5400,
    /// the "5.40K" on the video line.
    /// </summary>
    const double Multiple = 5;

    [Fact]
    public void ANewGameRunsTheTutorialToItsEndAndThenTheInvestorAndTheRobotCome()
    {
        // A harness built without a save callback starts a new game, so the guide begins at its
        // first dialogue.
        using (GameHarness game = new GameHarness())
        {
            game.Main();
            // Polls in quarter-second steps for up to 10 s until the first dialogue, text 1002, is
            // on screen.
            WaitUntil(game, () => Dialogue() == Text("1002"), 10);
            game.Run("click NextBtn");
            Assert.Equal(1, game.SaveData.GuideId);
            // Money of 15 + 20 after the first NextBtn means the first step pays 20 on top of the
            // city's starting 15.
            Assert.Equal(15 + 20, game.City.data.money);
            Assert.Equal(Text("1003"), Dialogue());

            // The second NextBtn points at the unlock button; clicking it moves GuideId to 2 and
            // unlocks stage 0.
            game.Run("click NextBtn", "wait 1", "click UnlockBtn");
            Assert.Equal(2, game.SaveData.GuideId);
            // The guide panel is closed while the unlock reveal plays.
            Assert.Null(game.Panel<GuidePanel>("GuidePanel"));
            Assert.False(game.City.GetStage(0).IsLocked());

            // Closing the unlock reveal shows the next step.
            game.Run("wait 2", "click UnlockEffect");
            Assert.Equal(Text("1004"), Dialogue());
            // The upgrade click moves GuideId to 3 and raises stage 0 from level 1 to 2.
            game.Run("click NextBtn", "wait 1", "click UpgradeBtn");
            Assert.Equal(3, game.SaveData.GuideId);
            Assert.Equal(2, game.City.GetStage(0).level);

            // The next level-up points at the level button, a later one at the warehouse upgrade.
            WaitUntil(game, () => Dialogue() == Text("1005"), 120);
            game.Run("click NextBtn", "wait 1", "click LevelUpBtn");
            Assert.Equal(4, game.SaveData.GuideId);
            // The 200 s ceiling gives the city time to earn its way to level 3, where dialogue
            // 1007 points at the warehouse upgrade.
            WaitUntil(game, () => Dialogue() == Text("1007"), 200);
            Assert.True(game.City.data.level >= 3);
            game.Run("click NextBtn", "wait 1", "click TransferUpgradeBtn");
            // The warehouse click takes GuideId from 4 straight to 6, and no dialogue is left
            // after it.
            Assert.Equal(6, game.SaveData.GuideId);
            Assert.Null(Dialogue());

            // 61 s after the tutorial ends, both the investor award and the transfer robot are
            // ready.
            game.Wait(61);
            Assert.True(InvestorData.Instance().IsInvestorAwardReady());
            Assert.True(RobotData.Instance().IsTransferRobotReady());
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void AStepWaitsForTheOneBeforeAndTheTutorialDoesNotStartAgain()
    {
        // Resumes at guide step 2 with city 1 at money 15, level 1 and 18 experience, so the next
        // step waits for a level-up earned by play.
        using (GameHarness game = new GameHarness(save =>
        {
            save.GuideId = 2;
            save.ProductList["1"] = new Dictionary<string, object> { { "level", 1 }, { "advance", 1 } };
            save.City["1"] = GameHarness.CityEntry(15, 1, DateTime.Now);
            save.City["1"]["experience"] = 18;
        }))
        {
            game.Main();
            WaitUntil(game, () => game.City.data.level >= 2, 20);
            // Reaching level 2 shows no dialogue by itself; the UpgradeBtn click still advances
            // GuideId to 3, and only then does dialogue 1005 come.
            Assert.Null(Dialogue());
            game.Run("click UpgradeBtn");
            Assert.Equal(3, game.SaveData.GuideId);
            WaitUntil(game, () => Dialogue() == Text("1005"), 60);

            // Losing focus before Restart stands for leaving the app. After the reboot the step-3
            // dialogue that was open does not come back, and GuideId stays 3.
            game.Run("focus off");
            game.Restart();
            game.Main();
            game.Wait(6);
            Assert.Null(Dialogue());
            Assert.Equal(3, game.SaveData.GuideId);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void ReachingTheGateLevelsRevealsTheirButtons()
    {
        // Stage 1 at level 10 with advance 2 gives the income that carries the city from level 2
        // through each gate below.
        using (GameHarness game = new GameHarness(save =>
        {
            save.GuideId = 6;
            save.IsEvaluated = true;
            save.ProductList["1"] = new Dictionary<string, object> { { "level", 10 }, { "advance", 2 } };
            save.City["1"] = GameHarness.CityEntry(0, 2, DateTime.Now);
        }))
        {
            UIMain main = game.Main();
            // The locked tabs' icons carry the prefab's grey material.
            Material managerLocked = Icon(main.managerToggle).material;
            Material prestigeLocked = Icon(main.prestigeToggle).material;
            // The grey material is kept so that later checks can compare by reference whether the
            // icon has changed.
            Assert.Equal("Grey", managerLocked.name);
            Assert.False(main.transferUpgradeBtn.gameObject.activeSelf);

            // Level 3 reveals the warehouse upgrade, while the manager tab keeps its grey icon.
            WaitForLevel(game, 3);
            Assert.True(main.transferUpgradeBtn.gameObject.activeSelf);
            Assert.Same(managerLocked, Icon(main.managerToggle).material);

            // Level 5 swaps the manager tab's material, but the VIP, wheel and earning buttons
            // stay hidden.
            WaitForLevel(game, 5);
            Assert.NotSame(managerLocked, Icon(main.managerToggle).material);
            Assert.False(main.vipBtn.gameObject.activeSelf);
            Assert.False(main.TurntableBtn.gameObject.activeSelf);
            Assert.False(main.EarningEfficiencyBtn.gameObject.activeSelf);

            // Level 6 shows all three of those buttons.
            WaitForLevel(game, 6);
            Assert.True(main.vipBtn.gameObject.activeSelf);
            Assert.True(main.TurntableBtn.gameObject.activeSelf);
            Assert.True(main.EarningEfficiencyBtn.gameObject.activeSelf);

            // The prestige tab stays grey through level 12 and changes only at 13.
            WaitForLevel(game, 12);
            Assert.Same(prestigeLocked, Icon(main.prestigeToggle).material);
            WaitForLevel(game, 13);
            Assert.NotSame(prestigeLocked, Icon(main.prestigeToggle).material);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void TheOfflineAwardPaysEachClaimOnStartAndOnReturnAndClosesThePanel()
    {
        using (GameHarness game = new GameHarness(save =>
        {
            save.GuideId = 6;
            save.Diamond = 15;
            save.ProductList["1"] = new Dictionary<string, object> { { "level", 3 }, { "advance", 1 } };
            // Money 100 at level 2, left three hours ago: the absence is capped at 7200 s, giving
            // the 1080 base award.
            save.City["1"] = GameHarness.CityEntry(100, 2, DateTime.Now.AddHours(-3));
        }))
        {
            game.Main();
            AwardPanel panel = game.Panel<AwardPanel>("AwardPanel");
            Assert.NotNull(panel);
            Assert.Equal(LocalizationManager.Instance().GetText("14"), panel.titleText.text);
            // 1080 formats as "1.08K", and the video line shows five times it.
            Assert.Equal("1.08K", panel.moneyText.text);
            Assert.Equal("5.40K", panel.videoMoneyText.text);
            Assert.Equal("X5", panel.videoFlagText.text);
            // Closing the panel pays the base award only, and the guide step is left alone.
            AssertClaim(game, "closeBtn", OfflineAward);
            Assert.Equal(6, game.SaveData.GuideId);
            // The award levels the city up, and the save holds the experience that the level-up reset.
            Assert.Equal(3, game.City.data.level);
            Assert.Equal(game.City.data.experience, Convert.ToDouble(game.SaveData.City["1"]["experience"]));

            // On return after a long absence: the leave time written on leaving is set back.
            Return(game, 3);
            // The video claim pays 5400, five times the base.
            AssertClaim(game, "videoBtn", OfflineAward * Multiple);
            Return(game, 3);
            AssertClaim(game, "diamondBtn", OfflineAward * Multiple);
            // The diamond claim also pays 5400, and takes 15 diamonds down to 5.
            Assert.Equal(5, Player.Instance().Diamond);

            // Too few diamonds: the diamond claim does nothing and the panel stays.
            Return(game, 3);
            double money = game.City.data.money;
            game.Run("click diamondBtn", "wait 0.5");
            Assert.NotNull(game.Panel<AwardPanel>("AwardPanel"));
            Assert.Equal(5, Player.Instance().Diamond);
            // Money rises by no more than the 10 that shipments may pay, so the 5400 was not paid.
            Assert.InRange(game.City.data.money - money, 0, 10);

            // A short absence gives no award.
            game.Run("click closeBtn", "wait 0.5", "focus off", "wait 5", "focus on", "wait 0.5");
            Assert.Null(game.Panel<AwardPanel>("AwardPanel"));

            // A VIP is shown the base plus its 20 % and paid that once.
            Player.Instance().SetVIP(true);
            Return(game, 3);
            // 20 % of 1080 is 216, appended in colour after the formatted base.
            Assert.Equal("1.08K+<color=#FDBA02>216</color>", game.Panel<AwardPanel>("AwardPanel").moneyText.text);
            // The claim pays 1080 × 1.2 = 1296 once, not the base plus a second VIP share.
            AssertClaim(game, "closeBtn", OfflineAward * 1.2);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void AnInvestorVisitsAndItsAwardPaysEachClaimAndSendsItAway()
    {
        // No city entry is written, so city 1 starts from the game's defaults with stage 1 at
        // level 3.
        using (GameHarness game = new GameHarness(save =>
        {
            save.GuideId = 6;
            save.Diamond = 10;
            save.ProductList["1"] = new Dictionary<string, object> { { "level", 3 }, { "advance", 1 } };
        }))
        {
            game.Main();
            double diamonds = Player.Instance().Diamond;
            // One investor visit for each claim button in turn: close pays the base, and video and
            // diamond pay five times it.
            foreach (string button in new[] { "closeBtn", "videoBtn", "diamondBtn" })
            {
                // Up to 70 s of game time is allowed for the next investor to become ready.
                WaitUntil(game, () => InvestorData.Instance().IsInvestorAwardReady(), 70);
                game.Run("click Investor");
                AwardPanel panel = game.Panel<AwardPanel>("AwardPanel");
                Assert.Equal(LocalizationManager.Instance().GetText("15"), panel.titleText.text);
                // The award is the city's income a second (1.5) times the investor's MoneyRate (300,
            // 500 or 1000) times 0.1.
                double award = AwardLogic.GetAwardMoney(AwardPanelType.Investor);
                // Rounding to three places absorbs floating-point error in 1.5 × rate × 0.1.
                Assert.Contains(Math.Round(award, 3), new[] { 45.0, 75.0, 150.0 });
                AssertClaim(game, button, button == "closeBtn" ? award : award * Multiple);
                Assert.False(InvestorData.Instance().IsInvestorAwardReady());
                game.Run("click Investor");
                // After a claim the investor is gone, so clicking where it stood opens no award
                // panel.
                Assert.Null(game.Panel<AwardPanel>("AwardPanel"));
            }
            // Only the diamond claim spends diamonds, costing 10 across the three visits.
            Assert.Equal(diamonds - 10, Player.Instance().Diamond);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void InvestorsStillVisitAfterACitySwitch()
    {
        // Both cities get a level-2 entry, stage 1 of each at level 3, and a warehouse, so either
        // city can run on its own.
        using (GameHarness game = new GameHarness(save =>
        {
            save.GuideId = 6;
            save.ProductList["1"] = new Dictionary<string, object> { { "level", 3 }, { "advance", 1 } };
            save.ProductList["11"] = new Dictionary<string, object> { { "level", 3 }, { "advance", 1 } };
            save.City["1"] = GameHarness.CityEntry(100, 2, DateTime.Now);
            save.City["2"] = GameHarness.CityEntry(100, 2, DateTime.Now);
            save.WareHouse["1"] = WareHouse();
            save.WareHouse["2"] = WareHouse();
        }))
        {
            game.Main();
            WaitUntil(game, () => InvestorData.Instance().IsInvestorAwardReady(), 70);
            game.Run("click Investor", "click closeBtn", "wait 1");
            Assert.False(InvestorData.Instance().IsInvestorAwardReady());

            // What the map's city button does.
            CityManager.Instance().ChangeCity("2");
            // Main re-enters the main screen of the city switched to.
            game.Main();
            Assert.Equal("2", game.City.id);
            // The investor timer runs again in city 2 after the visit claimed in city 1.
            WaitUntil(game, () => InvestorData.Instance().IsInvestorAwardReady(), 70);
            Assert.Empty(Engine.Exceptions);
        }
    }

    /// <summary>
    /// Measures the money paid by one claim click and checks that the panel closed.
    /// </summary>
    static void AssertClaim(GameHarness game, string button, double expected)
    {
        double money = game.City.data.money;
        game.Run("click " + button, "wait 0.5");
        // A shipment may pay a few coins in the same frames.
        Assert.InRange(game.City.data.money - money, expected - 0.01, expected + 10);
        Assert.Null(game.Panel<AwardPanel>("AwardPanel"));
    }

    /// <summary>
    /// Simulates returning after hoursAway hours and checks that the award panel opened.
    /// </summary>
    static void Return(GameHarness game, int hoursAway)
    {
        game.Run("focus off");
        // The rewind must fall between the two focus commands, because losing focus writes the
        // leave time itself.
        game.City.data.leaveTime = DateTime.Now.AddHours(-hoursAway);
        game.Run("focus on", "wait 0.5");
        Assert.NotNull(game.Panel<AwardPanel>("AwardPanel"));
    }

    static Dictionary<string, object> WareHouse()
    {
        // A level-1 warehouse whose robot ends now and has type None.
        return new Dictionary<string, object> { { "level", 1 }, { "robotEndTime", DateTime.Now }, { "robotType", RobotTimeScaleType.None } };
    }

    /// <summary>
    /// Checks the condition before each 0.25 s step of game time, so a condition already true costs
    /// no waiting; 10 s allows at most 40 steps. It asserts once more at the end, with the time
    /// limit in the message.
    /// </summary>
    static void WaitUntil(GameHarness game, Func<bool> condition, float seconds)
    {
        for (float t = 0; t < seconds && !condition(); t += 0.25f) game.Wait(0.25f);
        Assert.True(condition(), "not reached in " + seconds + " s");
    }

    static void WaitForLevel(GameHarness game, int level)
    {
        // Waits up to 60 s, then requires the exact level, so a jump past a gate level fails the
        // test.
        WaitUntil(game, () => game.City.data.level >= level, 60);
        Assert.Equal(level, game.City.data.level);
        // One more tenth of a second lets the main screen react to the level-up before the caller
        // reads it.
        game.Wait(0.1f);
    }

    static Image Icon(Toggle toggle)
    {
        // The tab's image is the child named "Icon".
        return toggle.transform.Find("Icon").GetComponent<Image>();
    }

    /// <summary>
    /// Returns the visible dialogue text, or null when the guide panel is missing or inactive or
    /// its Dialogue child is hidden. Null therefore means no tutorial step is on screen.
    /// </summary>
    static string Dialogue()
    {
        BaseUI panel = UIManager.Instance().GetPanel("GuidePanel");
        if (panel == null || !panel.gameObject.activeInHierarchy) return null;
        Transform dialogue = panel.transform.Find("DialogueBack/Dialogue");
        return dialogue.gameObject.activeInHierarchy ? dialogue.GetComponent<Text>().text : null;
    }

    static string Text(string id)
    {
        // Looks up the localised description for the given id, the text the guide shows.
        return LocalizationManager.Instance().getDes(id);
    }
}
