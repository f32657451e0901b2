/*
 * Clicks through the main UI with GameHarness to check the shop's tabs, the diamond-priced
 * boosters and the settings panel. ShopShows judges the shown tab from the toggle and both content
 * objects together: a tab counts as shown only when its toggle is on, its content is active and
 * the other content is hidden. The settings tests follow the music, sound and language choices
 * into the save data and, after a restart, back into the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopSettingTests
{
    /// <summary>
    /// Returns the Text component itself so that callers read its text.
    /// </summary>
    static Text ScreenText(string path)
    {
        return Commands.Resolve(path).GetComponent<Text>();
    }

    static bool ShopShows(GameHarness game, ShopTag tag)
    {
        ShopPanel shop = game.Panel<ShopPanel>("ShopPanel");
        Toggle toggle = tag == ShopTag.Crystal ? shop.crystalToggle : shop.boosterToggle;
        Transform content = tag == ShopTag.Crystal ? shop.crystalContent : shop.boosterContent;
        Transform other = tag == ShopTag.Crystal ? shop.boosterContent : shop.crystalContent;
        return toggle.isOn && content.gameObject.activeInHierarchy && !other.gameObject.activeInHierarchy;
    }

    [Fact]
    public void ShopOpensOnTheTabAskedForAndTheWarningShopButtonSwitchesToCrystals()
    {
        using (GameHarness game = new GameHarness())
        {
            UIMain main = game.Main();
            // The diamond button opens the shop on the crystal tab and also turns the main shop
            // toggle on.
            game.Run("click DiamondPlusBtn");
            Assert.True(ShopShows(game, ShopTag.Crystal));
            Assert.True(main.shopToggle.isOn);
            // A diamond pack goes to the store, which answers unpaid: nothing is granted.
            game.Run("click 12/buyBtn");
            Assert.Equal(0, Player.Instance().Diamond);
            Assert.Equal("0", ScreenText("diamondText").text);

            game.Run("click CloseBtn");
            Assert.Null(game.Panel<ShopPanel>("ShopPanel"));
            Assert.False(main.shopToggle.isOn);

            game.Run("click MoneyPlusBtn");
            Assert.True(ShopShows(game, ShopTag.Booster));
            // Reopening the shop with the shop toggle must still show the booster tab.
            game.Run("click CloseBtn", "click ShopToggle");
            Assert.True(ShopShows(game, ShopTag.Booster));

            // Too few diamonds for a booster: the warning's shop button turns the open shop to
            // the crystal tab.
            game.Run("click 1/buyBtn");
            Assert.Equal("Not enough diamonds.", ScreenText("warningText").text);
            Assert.Equal(15, game.City.data.money, 3);
            // The warning's shop button closes the warning and switches the open shop to the
            // crystal tab.
            game.Run("click shopBtn");
            Assert.Null(game.Panel<WarningPanel>("WarningPanel"));
            Assert.True(ShopShows(game, ShopTag.Crystal));
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void BuyingBoostersWithDiamondsGrantsThem()
    {
        using (GameHarness game = new GameHarness(save =>
        {
            save.Diamond = 300;
            save.Medal = 2000;
            // City 1 holds 15 money and earns nothing yet, so the money booster adds the plain
            // 600, giving 615.
            save.City["1"] = GameHarness.CityEntry(15, 1, DateTime.Now);
            save.City["2"] = GameHarness.CityEntry(0, 1, DateTime.Now);
        }))
        {
            UIMain main = game.Main();
            game.Run("click MoneyPlusBtn");
            // Money: 600 seconds of income, or the plain 600 while the city earns nothing.
            game.Run("click 1/buyBtn");
            // Diamond costs as traced: 300 - 10 = 290 for money, 290 - 50 = 240 for warehouse
            // money, 240 - 200 = 40 for the medal bonus.
            Assert.Equal(290, Player.Instance().Diamond);
            Assert.Equal(615, game.City.data.money, 3);
            // Warehouse money is bought once: it raises the rate and its card is hidden.
            game.Run("click 5/buyBtn");
            Assert.Equal(240, Player.Instance().Diamond);
            Assert.True(Player.Instance().IsBuyNonConsumable("5"));
            Assert.Equal("1.2X", main.moneyRateText.text);
            Assert.Null(Commands.Resolve("BoosterScrollView/Content/5"));
            Assert.Equal("240", ScreenText("diamondText").text);

            // Each bonus per medal adds 1% to the base 1%: 2000 medals rate 40 after the first.
            Assert.Equal(20, Player.Instance().GetMedalRate(), 3);
            // 2000 medals at 1% give 20; one purchase raises the rate to 2%, which gives 40.
            game.Run("click 10/buyBtn");
            Assert.Equal(40, Player.Instance().Diamond);
            Assert.Equal(40, Player.Instance().GetMedalRate(), 3);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void SettingsSwitchMusicSoundAndLanguage()
    {
        using (GameHarness game = new GameHarness())
        {
            UIMain main = game.Main();
            // Unlocking stage 1 first gives StageText an English label to compare against.
            game.Run("click UnlockBtn", "wait 3");
            Assert.Equal("Stage 1:", ScreenText("StageText").text);
            game.Run("click SettingToggle");
            SettingPanel setting = game.Panel<SettingPanel>("SettingPanel");
            Assert.True(setting.musicToggle.isOn);
            Assert.True(setting.soundToggle.isOn);

            game.Run("click MusicToggle");
            Assert.False(game.SaveData.Music);
            Assert.False(SoundManager.instance.music.isPlaying);
            game.Run("click MusicToggle");
            Assert.True(game.SaveData.Music);
            Assert.True(SoundManager.instance.music.isPlaying);

            // With sound off a click plays nothing; with it on again it does.
            game.Run("click SoundToggle");
            Assert.False(game.SaveData.Sound);
            int played = AudioSource.Played.Count;
            // LevelUpBtn serves as a click that plays a sound: nothing with sound off, one more
            // clip once it is back on.
            game.Run("click LevelUpBtn");
            Assert.Equal(played, AudioSource.Played.Count);
            game.Run("click SoundToggle");
            Assert.True(game.SaveData.Sound);
            game.Run("click LevelUpBtn");
            Assert.Equal(played + 1, AudioSource.Played.Count);

            game.Run("click LanguageBtn");
            Assert.True(game.Panel<LanguagePanel>("LanguagePanel").flag_En.isOn);
            // Choosing German saves it, closes the picker and at once relabels the stage and the
            // product.
            game.Run("click De");
            Assert.Equal("De", game.SaveData.Language);
            Assert.Null(game.Panel<LanguagePanel>("LanguagePanel"));
            Assert.Equal("Stufe 1:", ScreenText("StageText").text);
            Assert.Equal("Weizen", ScreenText("NameText").text);

            game.Run("click SettingPanel/CloseBtn");
            Assert.Null(game.Panel<SettingPanel>("SettingPanel"));
            Assert.False(main.settingToggle.isOn);

            // After a start in German the picker opens on its flag and stays open.
            game.Run("focus off");
            game.Restart();
            game.Main();
            game.Run("click SettingToggle", "click LanguageBtn");
            Assert.True(game.Panel<LanguagePanel>("LanguagePanel").flag_De.isOn);
            game.Run("click En");
            Assert.Equal("En", game.SaveData.Language);
            Assert.Null(game.Panel<LanguagePanel>("LanguagePanel"));
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void SettingsShowTheSavedMusicAndSoundWithoutSwitchingThem()
    {
        // With music and sound saved off, opening the settings must show both toggles off, leave
        // the music stopped and keep the saved value off.
        using (GameHarness game = new GameHarness(save => { save.Music = false; save.Sound = false; }))
        {
            game.Main();
            game.Run("click SettingToggle");
            SettingPanel setting = game.Panel<SettingPanel>("SettingPanel");
            Assert.False(setting.musicToggle.isOn);
            Assert.False(setting.soundToggle.isOn);
            Assert.False(SoundManager.instance.music.isPlaying);
            Assert.False(game.SaveData.Music);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
