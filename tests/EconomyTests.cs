/*
 * Scenario tests that boot the game in a GameHarness, some of them from a saved state built by
 * GameHarness.Progress. Each one drives play with simulated time through Wait and scripted input
 * through Run, whose "click", "press" and "wait" scripts must return an empty string. The tests
 * then check three places against each other: model state in CityData and ProductPipeline, what
 * the stage rows and panels show, and what was written to SaveData. Row and RevealedName read the
 * stage list and the unlock-reveal popup. Every test ends by asserting that Engine.Exceptions is
 * empty, so any exception recorded during play fails it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Production and payout, unlocking, upgrading and advancing stages, level-ups and the rate-the-app
/// prompt, and the production pipeline and panel manager they rest on.
/// </summary>
public class EconomyTests
{
    /// <summary>
    /// Returns the view holder of the stage list item at index; index 0 is the first stage.
    /// </summary>
    private static FactoryViewsHolder Row(UIMain main, int index)
    {
        return main.factorySria.GetItemViewsHolder(index);
    }

    private static string RevealedName()
    {
        // Reaches the reveal's Name text by path. If the reveal objects are absent, Transform.Find
        // returns null and the GetComponent call throws.
        return GameObject.Find("UICanvas").transform.Find("popLayer/PopupPanel/effectPool/UnlockEffect/Name").GetComponent<Text>().text;
    }

    [Fact]
    public void ProductionShipsGoodsAndThePayoutRaisesMoneyExperienceAndLevelOnTheHud()
    {
        using (GameHarness game = new GameHarness(GameHarness.Progress(1, 0, 1)))
        {
            UIMain main = game.Main();
            Assert.Equal("1", main.levelText.text);
            // Sixty simulated seconds of production are enough for the payouts to cross level 1.
            game.Wait(60);
            CityData city = game.City;
            Assert.Equal(2, city.data.level);
            Assert.Equal("2", main.levelText.text);
            Assert.Equal(StringUtil.MoneyFormat(city.data.money, true), main.moneyText.text);
            Assert.Equal(city.GetExpPercent(), main.experienceImage.fillAmount, 3);
            // Each payout adds the same to money and experience; the level-up took level 1's 20
            // and drops what went past it.
            Assert.True(city.data.money >= 20 + city.data.experience);
            Assert.True(city.data.experience > 0);
            // The saved money equals the in-memory money, so payouts reach the save.
            Assert.Equal(city.data.money, Convert.ToDouble(game.SaveData.City["1"]["money"]));
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void NewGameUnlocksTheFirstStageWithMoneyThroughTheTutorialAndTheRevealClosesOnATap()
    {
        using (GameHarness game = new GameHarness())
        {
            UIMain main = game.Main();
            game.Wait(5);
            Assert.Equal("", game.Run("click NextBtn"));
            // After the tutorial step the HUD shows 35. The unlock then costs 10, which leaves the
            // 25 checked below.
            Assert.Equal("35", main.moneyText.text);
            Assert.Equal("", game.Run("click UnlockBtn", "wait 2"));
            Assert.Equal(25, game.City.data.money);
            Assert.Equal(1, game.City.GetStage(0).level);
            Assert.NotNull(game.Panel<PopupPanel>("PopupPanel"));
            Assert.Equal("Wheat", RevealedName());
            // A second stage row comes in, locked.
            Assert.Equal(2, main.factorySria.VisibleItemsCount);
            Assert.True(Row(main, 1).unlockPanel.gameObject.activeSelf);

            Assert.Equal("", game.Run("click UnlockEffect", "wait 2"));
            Assert.Null(game.Panel<PopupPanel>("PopupPanel"));
            // The unlocked row runs its production line at once.
            FactoryViewsHolder row = Row(main, 0);
            Assert.False(row.unlockPanel.gameObject.activeSelf);
            Assert.Equal("Lv. 1", row.levelText.text);
            // A running line shows a countdown and a partly filled bar.
            Assert.NotEqual("", row.progressCountDownText.text);
            Assert.True(row.progress.fillAmount > 0);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void AStageUnlocksAfterItsNumberOfVideos()
    {
        using (GameHarness game = new GameHarness(GameHarness.Progress(2, 0, 1, 1)))
        {
            UIMain main = game.Main();
            FactoryViewsHolder row = Row(main, 2);
            Assert.True(row.videoBtn.gameObject.activeSelf);
            // The label reads as videos watched / videos needed.
            Assert.Equal("0 / 2", row.videoNumberText.text);

            Assert.Equal("", game.Run("click VideoBtn", "wait 1"));
            Assert.Equal("1 / 2", row.videoNumberText.text);
            // The partial count is saved, and the stage stays locked until the count is reached.
            Assert.Equal(1, Convert.ToInt32(game.SaveData.City["1"]["unlockVideo"]));
            Assert.True(game.City.GetStage(2).IsLocked());

            Assert.Equal("", game.Run("click VideoBtn", "wait 1"));
            Assert.Equal(1, game.City.GetStage(2).level);
            // On the second video the counter resets in the save, and money stays at 0: unlocking
            // by video costs nothing.
            Assert.Equal(0, Convert.ToInt32(game.SaveData.City["1"]["unlockVideo"]));
            Assert.Equal(0, game.City.data.money);
            Assert.Equal("Eggs", RevealedName());
            // The next stage comes in and counts its videos from 0 again.
            Assert.Equal("0 / 2", Row(main, 3).videoNumberText.text);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void UpgradingAStageRaisesItsStarsParentLevelMachineAndPriceAlsoByHoldingTheButton()
    {
        using (GameHarness game = new GameHarness(GameHarness.Progress(3, 1000, 5)))
        {
            UIMain main = game.Main();
            ProductPipeline stage = game.City.GetStage(0);
            FactoryViewsHolder row = Row(main, 0);
            double money = game.City.data.money;
            // The price is captured before the click so the deduction can be checked exactly, to 6
            // decimal places.
            double price = stage.strengthPrice;

            Assert.Equal("", game.Run("click UpgradeBtn"));
            Assert.Equal(money - price, game.City.data.money, 6);
            // With five sublevels per parent, level 6 is parent level 2, child level 1.
            Assert.Equal(6, stage.level);
            Assert.Equal(2, stage.parentLevel);
            Assert.Equal(1, stage.childLevel);
            Assert.True(stage.strengthPrice > price);
            // A new parent level shows behind the closing doors.
            game.Wait(3.5f);
            Assert.Equal("Lv. 6", row.levelText.text);
            Assert.Equal("Machine2", row.machine.sprite.name);
            Assert.Equal("bg2", row.background.sprite.name);
            Assert.Equal(StringUtil.MoneyFormat(stage.strengthPrice), row.upgradeMoneyText.text);
            Assert.Equal(StringUtil.MoneyFormat(stage.GetProducePrice(), false) + " X 1", row.progressMoneyText.text);
            // Stars follow the child level: at child 1 only the first star is lit, and at level 7
            // the second one lights too.
            Assert.True(row.starList[0].Find("StarImage").gameObject.activeSelf);
            Assert.False(row.starList[1].Find("StarImage").gameObject.activeSelf);

            // Holding for 0.5 s gave exactly one more upgrade here.
            Assert.Equal("", game.Run("press UpgradeBtn 0.5"));
            Assert.Equal(7, stage.level);
            Assert.Equal("Lv. 7", row.levelText.text);
            Assert.True(row.starList[1].Find("StarImage").gameObject.activeSelf);
            // The new level is written under the stage's ProductList entry "1".
            Assert.Equal(7, Convert.ToInt32(game.SaveData.ProductList["1"]["level"]));
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void UpgradeNeedsMoreMoneyThanItsPriceAndStopsAtTheMaximumLevelWhereAdvanceShows()
    {
        using (GameHarness game = new GameHarness(GameHarness.Progress(3, 0, 24)))
        {
            UIMain main = game.Main();
            ProductPipeline stage = game.City.GetStage(0);
            FactoryViewsHolder row = Row(main, 0);
            // Money equal to the price is not enough for the button.
            game.City.AddMoney(stage.strengthPrice);
            // The check is strict: money equal to the price leaves the button off. One more unit
            // of money enables it.
            Assert.False(row.upgradeBtn.interactable);
            // Run's result is not asserted on the disabled button; only the unchanged level
            // counts.
            game.Run("click UpgradeBtn");
            Assert.Equal(24, stage.level);

            game.City.AddMoney(1);
            Assert.True(row.upgradeBtn.interactable);
            Assert.Equal("", game.Run("click UpgradeBtn"));
            Assert.Equal(25, stage.level);
            Assert.True(stage.IsLevelMax());
            // At level 25 the stage is at its maximum, so the upgrade button hides and the advance
            // button takes its place.
            Assert.False(row.upgradeBtn.gameObject.activeSelf);
            // Level 3 is below stage 1's advance level 9: the button shows that level, locked.
            Assert.True(row.advanceBtn.gameObject.activeSelf);
            Assert.False(row.advanceBtn.enabled);
            Assert.Equal("9", row.advanceLevelText.text);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void AdvancingOnTheWheelWithMoneyAndVideoFillsTheProgressAndTheStageTakesItsNextMaterial()
    {
        // On a device with a decimal comma, which must read the game data's rates the same.
        GameHarness.OnADecimalCommaDevice(AdvanceAndTakeTheNextMaterial);
    }

    private static void AdvanceAndTakeTheNextMaterial()
    {
        using (GameHarness game = new GameHarness(GameHarness.Progress(9, 1000000, 25)))
        {
            UIMain main = game.Main();
            ProductPipeline stage = game.City.GetStage(0);
            Assert.Equal("", game.Run("click Inner/AdvanceBtn"));
            AdvancePanel panel = game.Panel<AdvancePanel>("AdvancePanel");
            Assert.NotNull(panel);
            // The wheel starts at 0 of 10 progress, and the first spin costs 1000, shown as "1K".
            Assert.Equal("0 / 10", panel.progressText.text);
            Assert.Equal("1K", panel.advanceMoneyText.text);

            double money = game.City.data.money;
            Assert.Equal("", game.Run("click AdvancePanel/VideoBtn", "wait 4"));
            // AdvanceLogic.advanceCount counts spins. After one video spin it is 1.
            Assert.Equal(1, AdvanceLogic.advanceCount);
            // A video spin costs nothing, and the next spin costs 15% more.
            Assert.True(game.City.data.money >= money);
            // The price after one spin is 1000 × 1.15¹ = 1150.
            Assert.Equal(StringUtil.MoneyFormat(1000 * Math.Pow(1.15, 1)), panel.advanceMoneyText.text);

            // The loop spins for money until the panel closes, capped at 40 tries. Each spin must
            // charge exactly GetAdvanceMoney("1"), which is read before the click. The 4 s wait
            // lets the wheel finish.
            for (int i = 0; i < 40 && game.Panel<AdvancePanel>("AdvancePanel") != null; i++)
            {
                money = game.City.data.money;
                double cost = AdvanceLogic.GetAdvanceMoney("1");
                Assert.Equal("", game.Run("click AdvancePanel/AdvanceBtn"));
                Assert.Equal(money - cost, game.City.data.money, 3);
                game.Wait(4);
            }
            Assert.Null(game.Panel<AdvancePanel>("AdvancePanel"));
            // When the panel closes the stage has advanced to 2, its level is back to 1, and both
            // facts are saved.
            Assert.Equal(2, stage.advance);
            Assert.Equal(1, stage.level);
            Assert.Equal(2, Convert.ToInt32(game.SaveData.ProductList["1"]["advance"]));
            Assert.Equal("Bread", RevealedName());
            game.Wait(3);
            FactoryViewsHolder row = Row(main, 0);
            Assert.Equal("Bread", row.nameText.text);
            Assert.Equal("Lv. 1", row.levelText.text);
            Assert.Equal("Outer_2", row.outerImage.sprite.name);
            Assert.False(row.advanceBtn.gameObject.activeSelf);
            // The row's payout now uses the advanced product price scaled by the player's medal
            // rate.
            Assert.Equal(StringUtil.MoneyFormat(5000 * Player.Instance().GetMedalRate(), false) + " X 1", row.progressMoneyText.text);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void TheTenthLevelAsksForARatingAndFourStarsOpenTheStorePage()
    {
        using (GameHarness game = new GameHarness(GameHarness.Progress(9, 0, 25)))
        {
            game.Main();
            // Experience is set in advance so that the payouts during 15 s carry the city to level
            // 10.
            game.City.data.experience = 669;
            game.Wait(15);
            Assert.True(game.City.data.level >= 10);
            Assert.NotNull(game.Panel<EvaluatePanel>("EvaluatePanel"));

            Assert.Equal("", game.Run("click EvaluatePanel/Stars/Star4"));
            EvaluatePanel panel = game.Panel<EvaluatePanel>("EvaluatePanel");
            // Picking Star4 lights stars one to four.
            Assert.Equal(new[] { true, true, true, true, false }, Array.ConvertAll(panel.stars, s => s.activeSelf));
            Assert.Equal("", game.Run("click EvaluatePanel/SubmitBtn"));
            // AndroidJavaObject.Calls records Android calls. Four stars build an intent aimed at
            // the Play Store package.
            Assert.Contains(AndroidJavaObject.Calls, c => c.Contains("setPackage(com.android.vending)"));
            Assert.True(game.SaveData.IsEvaluated);
            Assert.Null(game.Panel<EvaluatePanel>("EvaluatePanel"));
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void LevelUpsTakeOneLevelAPayoutAndTheRatingPromptComesBackEveryTenthLevelUntilSubmitted()
    {
        using (GameHarness game = new GameHarness(GameHarness.Progress(1, 0)))
        {
            game.Main();
            CityData city = game.City;
            city.AddMoney(1000);
            // A payout of 1000 at level 1 raises exactly one level and leaves experience at 0, so
            // the surplus is dropped.
            Assert.Equal(2, city.data.level);
            Assert.Equal(0, city.data.experience);

            while (city.data.level < 10) city.AddMoney(1000);
            Assert.NotNull(game.Panel<EvaluatePanel>("EvaluatePanel"));
            Assert.Equal("", game.Run("click EvaluatePanel/CancelBtn"));
            Assert.Null(game.Panel<EvaluatePanel>("EvaluatePanel"));
            Assert.False(game.SaveData.IsEvaluated);
            // After Cancel, further payouts before the next tenth level do not reopen the prompt,
            // and IsEvaluated stays false.
            city.AddMoney(1e7);
            Assert.Null(game.Panel<EvaluatePanel>("EvaluatePanel"));

            while (city.data.level < 20) city.AddMoney(1e7);
            Assert.NotNull(game.Panel<EvaluatePanel>("EvaluatePanel"));
            // The stars of the last showing are cleared; three stars or fewer write a mail.
            Assert.False(game.Panel<EvaluatePanel>("EvaluatePanel").stars[0].activeSelf);
            game.Run("click EvaluatePanel/Stars/Star3", "click EvaluatePanel/SubmitBtn");
            // Three stars build a mailto intent instead of opening the store, and still mark the
            // game as evaluated.
            Assert.Contains(AndroidJavaObject.Calls, c => c.Contains("mailto:"));
            Assert.True(game.SaveData.IsEvaluated);

            while (city.data.level < 30) city.AddMoney(1e12);
            // Once submitted, the prompt stays away even at level 30.
            Assert.Null(game.Panel<EvaluatePanel>("EvaluatePanel"));
            Assert.Equal("30", UIMain.instance.levelText.text);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void AProductionSequenceDeliversItsGoodsAfterItsInterval()
    {
        using (GameHarness game = new GameHarness(GameHarness.Progress(1, 0, 6)))
        {
            game.Main();
            WareHouseData house = WareHouseManager.Instance().GetActiveWareHouse();
            // Both the warehouse and the stage are stopped so the baseline goods and money cannot
            // move before the timed run.
            house.Stop();
            ProductPipeline stage = game.City.GetStage(0);
            stage.Stop();
            int goods = house.GetGoodsCount();
            double held = house.GetMoney();
            stage.Start();
            // 2 s to produce, 2 s on the line; level 6 sends one box.
            game.Wait(3.9f);
            Assert.Equal(goods, house.GetGoodsCount());
            // The progress counts the second cycle only.
            Assert.InRange(stage.processTimer, 1.8f, 2f);
            game.Wait(0.2f);
            // At 4.1 s the first box has landed: goods rise by one and money by one produce price.
            Assert.Equal(goods + 1, house.GetGoodsCount());
            Assert.Equal(held + stage.GetProducePrice(), house.GetMoney(), 6);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void APanelOpenedByUIManagerLandsInItsLayerAndShows()
    {
        using (GameHarness game = new GameHarness(GameHarness.Progress(1, 0)))
        {
            game.Main();
            UIManager.Instance().Open("EvaluatePanel");
            EvaluatePanel panel = game.Panel<EvaluatePanel>("EvaluatePanel");
            Assert.NotNull(panel);
            Assert.Equal("panelLayer", panel.transform.parent.name);
            // Opening a panel turns on its layer's mask graphic, and closing it turns that graphic
            // off again, as checked below.
            Assert.True(panel.transform.parent.GetComponent<Mask>().showMaskGraphic);
            UIManager.Instance().Close("EvaluatePanel");
            Assert.Null(game.Panel<EvaluatePanel>("EvaluatePanel"));
            Assert.False(panel.transform.parent.GetComponent<Mask>().showMaskGraphic);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
