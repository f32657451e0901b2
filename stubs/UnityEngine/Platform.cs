// Stand-in for Unity's platform classes: Time (driven by Engine's frame loop), Application (an editor
// platform whose dataPath is the repo's src/Assets), PlayerPrefs (kept in a file under
// persistentDataPath), Screen, SystemInfo, Input, Debug and the attributes that scripts use.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        German = 15,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum KeyCode
    {
        None = 0,
        A = 97,
        D = 100,
        S = 115
    }

    public static class Time
    {
        internal static double elapsed;

        public static float deltaTime { get; internal set; }

        public static float time
        {
            get { return (float)elapsed; }
        }

        public static int frameCount { get; internal set; }
        public static float timeScale = 1f;
    }

    public static class Application
    {
        static string assets;

        public static RuntimePlatform platform
        {
            // Fixed at WindowsEditor in this stub; Unity reports the platform the game actually
            // runs on.
            get { return RuntimePlatform.WindowsEditor; }
        }

        /// <summary>The repo's src/Assets, found from where the program runs.</summary>
        public static string dataPath
        {
            get
            {
                if (assets == null)
                {
                    DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                    while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "src/Assets"))) dir = dir.Parent;
                    if (dir == null) throw new DirectoryNotFoundException("src/Assets not found above " + AppDomain.CurrentDomain.BaseDirectory);
                    assets = Path.Combine(dir.FullName, "src/Assets");
                }
                return assets;
            }
        }

        public static string streamingAssetsPath
        {
            get { return dataPath + "/StreamingAssets"; }
        }

        public static string persistentDataPath
        {
            get
            {
                if (Engine.PersistentDataPath == null)
                {
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    Engine.PersistentDataPath = Path.Combine(home, ".config/unity3d/DefaultCompany/" + productName);
                }
                Directory.CreateDirectory(Engine.PersistentDataPath);
                return Engine.PersistentDataPath;
            }
        }

        public static string version
        {
            get { return "1.0.0"; }
        }

        public static string identifier
        {
            get { return "com.example.idlefactory"; }
        }

        public static string productName
        {
            get { return "IdleFactory"; }
        }

        public static int targetFrameRate { get; set; }

        public static SystemLanguage systemLanguage = SystemLanguage.English;

        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>URLs the game asked to open; nothing leaves the machine.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static void OpenURL(string url)
        {
            // Only records and logs the URL; Unity opens it in the system's browser.
            OpenedUrls.Add(url);
            Debug.Log("OpenURL " + url);
        }
    }

    public static class Screen
    {
        public static int width = 750;
        public static int height = 1334;
    }

    public static class SystemInfo
    {
        public static string operatingSystem
        {
            get { return Environment.OSVersion.ToString(); }
        }
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            // Always false in this stub; Unity reports whether the key went down in this frame.
            return false;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int i = line.IndexOf('=');
                            if (i > 0) values[line.Substring(0, i)] = line.Substring(i + 1);
                        }
                    }
                }
                return values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static string GetString(string key)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : "";
        }

        /// <summary>
        /// Rewrites the whole file on every call; Unity keeps changes in memory until
        /// PlayerPrefs.Save or quit.
        /// </summary>
        public static void SetString(string key, string value)
        {
            Values[key] = value;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> kv in Values) lines.Add(kv.Key + "=" + kv.Value);
            File.WriteAllLines(FilePath, lines.ToArray());
        }
    }

    public static class Debug
    {
        /// <summary>Where Debug.Log writes; the host sends it to standard error.</summary>
        public static TextWriter Output = Console.Error;

        public static void Log(object message)
        {
            Output.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Output.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Output.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Engine.Exceptions.Add(exception.ToString());
            Output.WriteLine("Exception: " + exception);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The text is dropped here; Unity's HeaderAttribute keeps it in its header field.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }
}
