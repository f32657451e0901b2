using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots the game in process as the player does, with its own persistent data folder, and drives
/// it with the player's commands. Every static of the game and the stand-ins is reset first, as a
/// new process would have them.
/// </summary>
public sealed class GameHarness : IDisposable
{
    public readonly string DataPath;

    /// <summary>Boots a game whose save file holds the given data (edited from a new save).</summary>
    public GameHarness(Action<NewSaveData> save) : this(path => WriteSave(path, save))
    {
    }

    public GameHarness(Action<string> prepare = null)
    {
        ResetStatics();
        DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(DataPath, "GameSave"));
        if (prepare != null) prepare(DataPath);
        Engine.PersistentDataPath = DataPath;
        UnityEngine.Random.InitState(1);
        Scenes.Boot();
    }

    /// <summary>Restarts the game on the same data folder, as a new launch.</summary>
    public void Restart()
    {
        ResetStatics();
        Engine.PersistentDataPath = DataPath;
        UnityEngine.Random.InitState(1);
        Scenes.Boot();
    }

    /// <summary>Runs the player's commands, one after another, and returns what they print.</summary>
    public string Run(params string[] commands)
    {
        string output = "";
        foreach (string command in commands) output += Commands.Run(command);
        return output;
    }

    /// <summary>Waits until the main screen is up (scene "Game" with UIMain open).</summary>
    public UIMain Main()
    {
        for (int i = 0; i < 600 && (Engine.ActiveScene != "Game" || UIMain.instance == null); i++) Engine.Frame();
        Wait(1);
        return UIMain.instance;
    }

    public CityData City
    {
        get { return CityManager.Instance().GetActiveCity(); }
    }

    public NewSaveData SaveData
    {
        get { return GameSave.Instance().saveData; }
    }

    /// <summary>The panel of that name when it is open, else null.</summary>
    public T Panel<T>(string name) where T : BaseUI
    {
        BaseUI panel = UIManager.Instance().GetPanel(name);
        return panel != null && panel.gameObject.activeInHierarchy ? panel as T : null;
    }

    /// <summary>A save past the tutorial: city 1 at that level and money, stages 1.. at the given levels.</summary>
    public static Action<NewSaveData> Progress(int level, double money, params int[] stageLevels)
    {
        return save =>
        {
            save.GuideId = 6;
            save.LastLogout = DateTime.Now;
            save.City["1"] = CityEntry(money, level, DateTime.Now);
            for (int i = 0; i < stageLevels.Length; i++)
            {
                save.ProductList[(i + 1).ToString()] = new Dictionary<string, object> { { "level", stageLevels[i] }, { "advance", 1 } };
            }
        };
    }

    /// <summary>The save entry of a city with that money, level and leave time.</summary>
    public static Dictionary<string, object> CityEntry(double money, int level, DateTime leaveTime)
    {
        return new Dictionary<string, object>
        {
            { "money", money }, { "level", level }, { "experience", 0.0 }, { "leaveTime", leaveTime }, { "unlockVideo", 0 }, { "resetQuantity", 0 }
        };
    }

    public static void WriteSave(string dataPath, Action<NewSaveData> edit)
    {
        NewSaveData data = new NewSaveData();
        edit(data);
        File.WriteAllText(Path.Combine(dataPath, "GameSave", "newsave.json"), Newtonsoft.Json.JsonConvert.SerializeObject(data));
    }

    /// <summary>Runs the action as on a device whose decimal separator is a comma (de-DE).</summary>
    public static void OnADecimalCommaDevice(Action action)
    {
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            action();
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    public void Wait(float seconds)
    {
        Engine.Run(seconds);
    }

    public string SavePath
    {
        get { return Path.Combine(DataPath, "GameSave", "newsave.json"); }
    }

    public void Dispose()
    {
        try
        {
            Directory.Delete(DataPath, true);
        }
        catch (IOException)
        {
        }
    }

    static void ResetStatics()
    {
        Assembly[] assemblies = { typeof(Engine).Assembly, typeof(GameManager).Assembly, typeof(Scenes).Assembly };
        foreach (Assembly assembly in assemblies)
        {
            foreach (Type type in assembly.GetTypes())
            {
                if (type.ContainsGenericParameters) continue;
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsLiteral) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                }
            }
        }
        foreach (Assembly assembly in assemblies)
        {
            foreach (Type type in assembly.GetTypes())
            {
                if (!type.ContainsGenericParameters && type.TypeInitializer != null) type.TypeInitializer.Invoke(null, null);
            }
        }
    }
}
