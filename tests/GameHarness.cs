using System;
using System.IO;
using System.Reflection;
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

    public string Run(string command)
    {
        return Commands.Run(command);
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
