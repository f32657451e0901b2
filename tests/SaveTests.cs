/*
 * Drives the game through GameHarness, which seeds a save through a callback, starts the main
 * scene with Main, feeds scripted input through Run and Wait, and reloads with Restart; the tests
 * then check the singleton managers, the UI texts and the save file on disk. Saves are seeded
 * either as a typed object or, for the old format, as raw JSON written into the data folder before
 * the start. The persistence checks rely on the Restart then Main round trip. Each harness test
 * ends by asserting that Engine.Exceptions is empty, so a swallowed error still fails it. The
 * database tests call GameData and Sqlite directly, without the harness.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The save (written on losing focus, read at the next start), the old save's conversion, the
/// built database, the statistics panel, the daily counters and the return reminders.
/// </summary>
public class SaveTests
{
    [Fact]
    public void LosingFocusWritesTheSaveAndTheNextStartRestoresEveryCity()
    {
        // Stage 1 is seeded at level 7 and upgraded once in play, so the file must show 7 until
        // focus is lost and 8 after it; city 2 and the warehouses are never touched, so they must
        // come back exactly as seeded.
        using (GameHarness game = new GameHarness(save =>
        {
            save.GuideId = 6;
            save.Diamond = 25;
            save.Medal = 40;
            save.Music = false;
            save.Sound = false;
            save.Language = "De";
            save.IsEvaluated = true;
            save.City["1"] = City(500, 8, 3);
            save.City["2"] = City(900, 4, 7);
            save.WareHouse["1"] = WareHouse(2);
            save.WareHouse["2"] = WareHouse(3);
            save.ProductList["1"] = Stage(7, 1);
            save.ProductList["11"] = Stage(2, 1);
            save.WorkerList["1"] = new Dictionary<string, object> { { "level", 2 } };
            save.DirectorList["101"] = new Dictionary<string, object>();
        }))
        {
            game.Main();
            game.Run("click UpgradeBtn", "wait 3");
            Assert.Equal(8, StageManager.Instance().GetStage("1").level);
            // Nothing is written before the game loses focus.
            Assert.Equal(7L, SavedStageLevel(game, "1"));
            // Losing focus is the write trigger; the next assertion reads the file itself rather
            // than the live managers.
            game.Run("focus off");
            Assert.Equal(8L, SavedStageLevel(game, "1"));

            CityDataModel city1 = game.City.data;
            // City 1's figures change during play, so they are captured here and compared after
            // the restart, instead of against the seeded 500, 8 and 3.
            object[] played1 = { city1.money, city1.level, city1.experience };
            game.Restart();
            game.Main();

            Assert.Equal("1", game.City.id);
            city1 = game.City.data;
            Assert.Equal(played1, new object[] { city1.money, city1.level, city1.experience });
            CityDataModel city2 = CityManager.Instance().GetCity("2").data;
            // The City helper stores money and experience as doubles, so the expected values are
            // 900.0 and 7.0 and the level stays an int.
            Assert.Equal(new object[] { 900.0, 4, 7.0 }, new object[] { city2.money, city2.level, city2.experience });
            Assert.Equal(8, StageManager.Instance().GetStage("1").level);
            Assert.Equal(2, StageManager.Instance().GetStage("11").level);
            Assert.Equal(2, ManagerManager.Instance().GetWorker("1").level);
            Assert.True(ManagerManager.Instance().HasDirector("101"));
            Assert.Equal(2, WareHouseManager.Instance().GetWareHouseByCity("1").data.level);
            Assert.Equal(3, WareHouseManager.Instance().GetWareHouseByCity("2").data.level);
            Assert.Equal(25, Player.Instance().Diamond);
            Assert.Equal(40f, Player.Instance().Medal);

            // The settings: no music, no sounds, the German texts.
            Assert.False(SoundManager.instance.music.isPlaying);
            // Counting played clips before and after a click shows whether the saved sound-off
            // setting was applied at the start.
            int played = AudioSource.Played.Count;
            game.Run("click HistoryBtn");
            Assert.Equal(played, AudioSource.Played.Count);
            // The German stage label proves that the saved language was loaded.
            Assert.Equal("Stufe 1:", UIMain.instance.factorySria.GetItemViewsHolder(0).stageText.text);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void AnOldSaveIsConvertedIntoTheNewOneAtTheStart()
    {
        // A last logout of yesterday makes the start count a new login day, which the Day
        // assertion below depends on.
        string yesterday = DateTime.Today.AddDays(-1).ToString("s");
        Dictionary<string, object> products = new Dictionary<string, object>();
        // Twelve products at level 10 give two cities under the one-city-per-ten rule asserted
        // below.
        for (int i = 1; i <= 12; i++) products[i.ToString()] = new Dictionary<string, object> { { "level", 10 } };
        Dictionary<string, object> old = new Dictionary<string, object>
        {
            { "PlayerLevel", 14 }, { "Experience", 5 }, { "Money", 100000000 }, { "Medal", 30 }, { "BuyMedal", 12 },
            { "ProductList", products }, { "WorkerList", new Dictionary<string, object> { { "1", new Dictionary<string, object> { { "level", 2 } } } } },
            { "DirectorList", new Dictionary<string, object> { { "101", new Dictionary<string, object>() } } },
            { "GuideId", 6 }, { "PlayTime", 500 }, { "UnlockSceneQuantity", 1 }, { "TransferLevel", 2 }, { "Diamond", 7 },
            { "BounsPerFame", 0.05 }, { "LastLogout", yesterday }, { "CoutinuousLoginQuantity", 4 }, { "Music", false }, { "IsEvaluated", true },
            { "ShopList", new Dictionary<string, object> { { "4", 1 }, { "6", 1 }, { "9", 1 } } }
        };
        // The old format is written as raw JSON to GameSave/save.json under the data path; after
        // Main that file must be gone.
        using (GameHarness game = new GameHarness(path => File.WriteAllText(Path.Combine(path, "GameSave", "save.json"), JsonConvert.SerializeObject(old))))
        {
            // The conversion runs on a device whose decimal separator is a comma.
            GameHarness.OnADecimalCommaDevice(() => GameSave.Instance());
            game.Main();
            Assert.False(File.Exists(Path.Combine(game.DataPath, "GameSave", "save.json")));
            // Bought medals merge into the medals; one city per ten products, each with the old
            // money, level and warehouse level.
            Assert.Equal(42f, Player.Instance().Medal);
            // Medals are the old 30 plus the 12 bought, giving the 42 asserted above.
            Assert.Equal(2, CityManager.Instance().GetCities().Count);
            foreach (string id in new[] { "1", "2" })
            {
                // Both cities take the old 100000000 money and level 14, and each warehouse level
                // matches the old TransferLevel of 2.
                Assert.Equal(100000000, CityManager.Instance().GetCity(id).data.money);
                Assert.Equal(14, CityManager.Instance().GetCity(id).data.level);
                Assert.Equal(2, WareHouseManager.Instance().GetWareHouseByCity(id).data.level);
            }
            Assert.Equal(10, StageManager.Instance().GetStage("11").level);
            Assert.Equal(1, StageManager.Instance().GetStage("11").advance);
            Assert.Equal(2, ManagerManager.Instance().GetWorker("1").level);
            Assert.True(ManagerManager.Instance().HasDirector("101"));
            // The bonus per medal becomes shop item "10": 0.05 is the base 1% and 4 purchases of 1%.
            Assert.Equal(42 * 0.05f, Player.Instance().GetMedalRate(), 3);
            // Old shop keys 4 and 6 become the warehouse items 5 and 7 with their rates (0.2 and 1);
            // the bonus takes key 10 from old key 9.
            Assert.Equal(new[] { "10", "5", "7" }, game.SaveData.ShopList.Keys.OrderBy(key => key).ToArray());
            // A base rate of 1, plus 0.2 from item 5 and 1 from item 7, gives 2.2X.
            Assert.Equal("2.2X", UIMain.instance.moneyRateText.text);
            Assert.Equal(7, Player.Instance().Diamond);
            Assert.Equal(6, game.SaveData.GuideId);
            Assert.False(game.SaveData.Music);
            // The check uses >= because play time keeps counting up from the converted 500
            // seconds.
            Assert.True(Player.Instance().PlayTime >= 500);
            // The old login days, and one more for today.
            Assert.Equal(5, game.SaveData.Day);
            // A prestige-ready city reads its reset count, as the start did for the tab's mark.
            Assert.True(BattleData.Instance().IsReset());

            // The converted save is written at once: a restart after quitting with no focus loss
            // keeps it.
            game.Restart();
            // Repeating the rate, medal, city and level checks after a restart shows that the
            // converted values were written to disk, not only held in memory.
            game.Main();
            Assert.Equal("2.2X", UIMain.instance.moneyRateText.text);
            Assert.Equal(42f, Player.Instance().Medal);
            Assert.Equal(2, CityManager.Instance().GetCities().Count);
            Assert.Equal(14, game.City.data.level);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void GetRecordsReadsTheBuiltDatabaseWithAndWithoutConditions()
    {
        // Assert.Same shows that repeat calls return the same list instance, so callers share it.
        List<Dictionary<string, string>> workers = GameData.getRecords("Worker");
        Assert.Same(workers, GameData.getRecords("Worker"));
        // Conditions are a flat array of name, value pairs; values match as exact strings, so "01"
        // finds nothing where "1" does.
        List<Dictionary<string, string>> stage1 = GameData.getRecords("Worker", new[] { "ProductPipeline", "1" });
        Assert.NotEmpty(stage1);
        Assert.True(stage1.Count < workers.Count);
        Assert.All(stage1, worker => Assert.Equal("1", worker["ProductPipeline"]));
        // Every pair must match.
        List<Dictionary<string, string>> diamonds = GameData.getRecords("Shop", new[] { "ShopType", "Crystal", "ProductType", "Diamond" });
        // Only these four rows match both pairs, in this order.
        Assert.Equal(new[] { "11", "12", "13", "14" }, diamonds.ConvertAll(row => row["ID"]).ToArray());
        Assert.Empty(GameData.getRecords("Worker", new[] { "ProductPipeline", "01" }));
        // getRecord looks up a single row by ID and returns null when no row matches.
        Assert.Equal("100", GameData.getRecord("City", "2")["SeedMoney"]);
        Assert.Null(GameData.getRecord("City", "02"));
    }

    [Fact]
    public void SqliteUpdateChangesTheRowsThatMatchEveryCondition()
    {
        // A unique temp file keeps runs apart; the finally block closes the connection before
        // deleting the file.
        string path = Path.Combine(Path.GetTempPath(), "sqlite-test-" + Guid.NewGuid().ToString("N") + ".db");
        Sqlite db = new Sqlite("data source=" + path);
        try
        {
            db.ExecuteQuery("CREATE TABLE Stage (ID TEXT, City TEXT, Level TEXT)");
            // Values are passed as SQL literals that include their own quotes.
            db.InsertInto("Stage", new[] { "'1'", "'1'", "'1'" });
            db.InsertInto("Stage", new[] { "'2'", "'1'", "'1'" });
            db.InsertInto("Stage", new[] { "'1'", "'2'", "'1'" });
            // Both conditions must hold, and only the first row has ID 1 and City 1, so the levels
            // read back as 5, 1, 1 in insert order.
            db.Update("Stage", new[] { "Level = '5'" }, new[] { "ID = '1'", "City = '1'" });
            Assert.Equal(new[] { "5", "1", "1" }, db.readData("Stage").ConvertAll(row => row["Level"]).ToArray());
        }
        finally
        {
            db.Close();
            File.Delete(path);
        }
    }

    [Fact]
    public void TheStatisticsPanelShowsTheFiguresAndThePlayTimeOfEarlierRuns()
    {
        // The seed holds 4 unlocks overall and 1 for city 1, so after the single unlock below the
        // panel should show 2 for the city and 5 overall; 3725 seconds of play is 1 hour 2 minutes
        // 5 seconds.
        using (GameHarness game = new GameHarness(save =>
        {
            save.GuideId = 6;
            save.Medal = 3;
            save.City["1"] = City(1000, 3, 0);
            save.ProductList["1"] = Stage(3, 1);
            save.StatisticsGlobal = new Dictionary<string, object> { { "totalMoney", 5000 }, { "totalUnlock", 4 }, { "totalAdvance", 2 }, { "playTime", 3725 } };
            save.StatisticsByCity["1"] = new Dictionary<string, object> { { "totalMoney", 3000 }, { "totalUnlock", 1 }, { "totalAdvance", 0 } };
        }))
        {
            game.Main();
            game.Run("click UnlockBtn", "wait 2", "click UnlockEffect", "click HistoryBtn");
            // Info maps the name of each Text object to its string.
            Dictionary<string, string> info = Info(game);
            Assert.Equal("LV.3", info["level"]);
            Assert.Equal(StringUtil.MoneyFormat(game.City.data.money), info["availableCash"]);
            Assert.Equal("2", info["totalUnlockPipeline"]);
            Assert.Equal("5", info["totalAllUnlockPipeline"]);
            Assert.Equal("2", info["totalAllUnlockAdvance"]);
            Assert.Equal("3", info["currentFame"]);
            Assert.Equal("1", info["totalCity"]);
            // The check uses StartsWith because the seconds after the 1H2M prefix keep ticking.
            Assert.StartsWith("1H2M", info["playtime"]);
            float playTime = Player.Instance().PlayTime;
            // The range allows for the seconds the script itself played.
            Assert.InRange(playTime, 3725, 3725 + 10);

            // Closing, losing focus and restarting checks that play time keeps growing across runs
            // and that the totals survive.
            game.Run("click CloseBtn", "focus off");
            game.Restart();
            game.Main();
            game.Run("click HistoryBtn");
            Assert.True(Player.Instance().PlayTime > playTime);
            // The panel must show the current play time formatted by TimeUtil.
            Assert.Equal(TimeUtil.TimeFormat(Player.Instance().PlayTime), Info(game)["playtime"]);
            Assert.Equal("5", Info(game)["totalAllUnlockPipeline"]);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void TheDailyCountersResetOnANewDayOnly()
    {
        // LastLogout is 10:00 yesterday and all four counters are zero, so the start must see a
        // new day, refill the counters and count day 4.
        using (GameHarness game = new GameHarness(save =>
        {
            save.GuideId = 6;
            save.City["1"] = City(100, 6, 0);
            save.Day = 3;
            save.LastLogout = DateTime.Today.AddDays(-1).AddHours(10);
            save.TurnTableTimesByAds = 0;
            save.FreeDiamondTimesByAds = 0;
            save.VipDiamondTimesBuyFree = 0;
            save.TurnTableBoxAwardTimes = 0;
        }))
        {
            UIMain main = game.Main();
            // The refilled values are 3 turntable ads, 3 free diamonds, 1 VIP diamond and 1 box
            // award.
            AssertCounters(3, 3, 1, 1);
            Assert.Equal(4, game.SaveData.Day);
            Assert.True(main.TurntableBtn.gameObject.activeSelf);

            // Later the same day nothing is given again, on a restart or while playing.
            Player.Instance().ConsumeTurnTableTimesByAds();
            game.Run("focus off");
            game.Restart();
            game.Main();
            // Waiting over a minute lets the in-play day check run; it must not refill the
            // turntable ad consumed above.
            game.Wait(61);
            AssertCounters(2, 3, 1, 1);
            Assert.Equal(4, game.SaveData.Day);

            // Playing past midnight resets them within a minute.
            game.SaveData.LastLogout = DateTime.Today.AddSeconds(-1);
            // A logout one second before today's midnight makes the next check see a day change,
            // giving day 5 and full counters.
            game.Wait(61);
            AssertCounters(3, 3, 1, 1);
            Assert.Equal(5, game.SaveData.Day);
            Assert.Empty(Engine.Exceptions);
        }
    }

    [Fact]
    public void LosingFocusSchedulesTheThreeRemindersAndReturningCancelsThem()
    {
        // No seed callback, so the game starts from the default save.
        using (GameHarness game = new GameHarness())
        {
            game.Main();
            game.Run("focus off");
            // Delays of 2, 12 and 24 hours are expected in that order, and returning with focus
            // empties the list.
            Assert.Equal(3, NotificationManager.Scheduled.Count);
            Assert.StartsWith("7200s ", NotificationManager.Scheduled[0]);
            Assert.StartsWith("43200s ", NotificationManager.Scheduled[1]);
            Assert.StartsWith("86400s ", NotificationManager.Scheduled[2]);
            game.Run("focus on");
            Assert.Empty(NotificationManager.Scheduled);
            Assert.Empty(Engine.Exceptions);
        }
    }

    /// <summary>
    /// All four counters are compared as one array, so a failure shows the whole set in the order
    /// of the Player properties listed.
    /// </summary>
    static void AssertCounters(int turntableAds, int freeDiamonds, int vipDiamonds, int boxAwards)
    {
        Assert.Equal(new[] { turntableAds, freeDiamonds, vipDiamonds, boxAwards }, new[] {
            Player.Instance().TurnTableTimesByAds, Player.Instance().FreeDiamondTimesByAds,
            Player.Instance().VipDiamondTimesBuyFree, Player.Instance().TurnTableBoxAwardTimes });
    }

    static Dictionary<string, string> Info(GameHarness game)
    {
        Dictionary<string, string> texts = new Dictionary<string, string>();
        // Inactive children are included; a later Text with the same name overwrites an earlier
        // one.
        foreach (Text text in game.Panel<InfoPanel>("InfoPanel").GetComponentsInChildren<Text>(true)) texts[text.name] = text.text;
        return texts;
    }

    static long SavedStageLevel(GameHarness game, string stage)
    {
        // Reads the file on disk, not the live managers; Json.NET parses whole numbers inside
        // object-typed values as long, hence the cast and the long expectations.
        NewSaveData saved = JsonConvert.DeserializeObject<NewSaveData>(File.ReadAllText(game.SavePath));
        return (long)saved.ProductList[stage]["level"];
    }

    /// <summary>
    /// Builds a seed city entry with leaveTime set to the current time and unlockVideo and
    /// resetQuantity set to zero.
    /// </summary>
    static Dictionary<string, object> City(double money, int level, double experience)
    {
        return new Dictionary<string, object>
        {
            { "money", money }, { "level", level }, { "experience", experience }, { "leaveTime", DateTime.Now }, { "unlockVideo", 0 }, { "resetQuantity", 0 }
        };
    }

    /// <summary>
    /// Builds a seed warehouse entry whose robot type is None.
    /// </summary>
    static Dictionary<string, object> WareHouse(int level)
    {
        return new Dictionary<string, object> { { "level", level }, { "robotEndTime", DateTime.Now }, { "robotType", RobotTimeScaleType.None } };
    }

    static Dictionary<string, object> Stage(int level, int advance)
    {
        return new Dictionary<string, object> { { "level", level }, { "advance", advance } };
    }
}
