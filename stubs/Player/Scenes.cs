// Part of the player stand-in: the objects that the game's scenes hold, built as plainly as possible.
// Each object is built like a placeholder prefab (stubs/UnityEngine/Placeholder.cs), with the values
// code cannot supply read from src/Assets/Scenes/<scene>/<object>.json.
using System;
using System.IO;
using PathologicalGames;
using UnityEngine;

public static class Scenes
{
    /// <summary>Registers the scenes, creates the singletons that live across scenes and loads "Loading".</summary>
    public static void Boot()
    {
        Engine.RegisterScene("Loading", BuildLoading);
        Engine.RegisterScene("Game", BuildGame);
        Add("Boot", "GameManager", null, typeof(GameManager));
        Add("Boot", "SoundManager", null, typeof(SoundManager));
        Add("Boot", "Purchaser", null, typeof(Purchaser));
        Engine.BuildScene("Loading");
    }

    static void BuildLoading()
    {
        Add("Loading", "LoadingHandler", Canvas(), typeof(LoadingHandler));
    }

    static void BuildGame()
    {
        Transform canvas = Canvas();
        Add("Game", "BattleManager", null, typeof(BattleManager));
        Transform transfer = Add("Game", "Transfer", canvas).transform;
        Add("Game", "TransferFactory", transfer, typeof(SpawnPool), typeof(TransferFactory));
        Add("Game", "TransferFadeTextPool", transfer, typeof(SpawnPool));
    }

    static Transform Canvas()
    {
        GameObject canvas = new GameObject("UICanvas");
        return canvas.AddComponent<RectTransform>();
    }

    static GameObject Add(string scene, string name, Transform parent, params Type[] components)
    {
        string file = Path.Combine(Application.dataPath, "Scenes", scene, name + ".json");
        string json = File.Exists(file) ? File.ReadAllText(file) : null;
        return Placeholder.SceneObject(name, parent, json, components);
    }
}
