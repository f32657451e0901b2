// Stand-in for Unity's player: it boots the game (Scenes), runs the frame loop and reads typed
// commands on standard input, one a line, until end of input:
//   click PATH          a pointer click on the active object (Button, Toggle or IPointerClickHandler)
//   press PATH [SEC]    pointer down, held for SEC seconds (default none), up, and the click of the release
//   drag PATH DX DY     begin, drag and end, moved by DX, DY
//   wait SECONDS        runs frames of 1/60 s
//   screen              prints the active objects under UICanvas: texts, buttons, toggles, sprites
//   focus on|off        OnApplicationFocus to every component
//   quit
// PATH is a '/' path of object names or the name of an active object.
// Options: --data DIR points Application.persistentDataPath at DIR.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--data") Engine.PersistentDataPath = args[i + 1];
        }
        Scenes.Boot();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (line == "quit") break;
            string output = Commands.Run(line);
            if (output.Length > 0) Console.Write(output);
            Console.Out.Flush();
        }
        return 0;
    }
}
