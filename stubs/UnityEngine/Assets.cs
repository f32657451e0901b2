// Stand-in for Unity's assets: Resources (placeholder prefabs, blank sprites and atlases, values from
// a JSON file beside the asset path), Sprite, SpriteAtlas, AudioClip, AudioSource, Material,
// Animation, Animator, ScriptableObject and WWW. The repo holds no art: what it lacks is blank.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.U2D;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        internal Sprite(string name)
        {
            this.name = name;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material()
        {
            name = "Default";
        }

        public void SetFloat(string property, float value)
        {
            properties[property] = value;
        }

        public float GetFloat(string property)
        {
            object value;
            return properties.TryGetValue(property, out value) && value is float ? (float)value : 0f;
        }

        public void SetVector(string property, Vector4 value)
        {
            properties[property] = value;
        }
    }

    public sealed class AudioClip : Object
    {
        [SerializeField] float m_Length;

        public float length
        {
            get { return m_Length; }
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;

        /// <summary>Names of the clips played, for whoever listens (the log of the stand-in's speaker).</summary>
        public static readonly List<string> Played = new List<string>();

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public bool isPlaying { get; private set; }

        /// <summary>
        /// Play only records the clip name in Played and plays nothing, and isPlaying stays true
        /// until Stop, whereas Unity clears it when the clip ends.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
            Played.Add(m_Clip == null ? "" : m_Clip.name);
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public sealed class Animation : Behaviour
    {
        /// <summary>
        /// Always returns true and plays nothing, whereas Unity returns false when there is no
        /// animation to play.
        /// </summary>
        public bool Play()
        {
            return true;
        }
    }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    public sealed class WWW
    {
        /// <summary>
        /// The file is read at once and isDone is always true, and a missing file gives empty bytes
        /// with no error, unlike Unity's asynchronous download.
        /// </summary>
        public WWW(string url)
        {
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            bytes = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
        }

        public bool isDone
        {
            get { return true; }
        }

        public byte[] bytes { get; private set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static string LastPart(string path)
        {
            int i = path.LastIndexOf('/');
            return i < 0 ? path : path.Substring(i + 1);
        }

        /// <summary>The JSON of values beside an asset path, or null when there is none.</summary>
        public static string ValuesFor(string path)
        {
            string file = Path.Combine(Application.dataPath, "Resources", path + ".json");
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        /// <summary>
        /// A path with no asset still gives a placeholder for game objects, sprites and concrete
        /// non-component types, where Unity returns null; other types give null.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            Object asset;
            if (loaded.TryGetValue(key, out asset)) return asset;
            string json = ValuesFor(path);
            if (type == typeof(GameObject))
            {
                asset = Placeholder.Prefab(LastPart(path), json);
            }
            else if (type == typeof(Sprite))
            {
                asset = new Sprite(LastPart(path));
            }
            else if (typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                asset = (Object)Activator.CreateInstance(type, true);
                asset.name = LastPart(path);
                if (json != null) Placeholder.Overwrite(asset, json, null);
            }
            loaded[key] = asset;
            return asset;
        }

        /// <summary>One asset per file found in the folder of Assets/Resources (the blank placeholder files).</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            string dir = Path.Combine(Application.dataPath, "Resources", path);
            if (Directory.Exists(dir))
            {
                List<string> files = new List<string>(Directory.GetFiles(dir));
                files.Sort(StringComparer.Ordinal);
                foreach (string file in files)
                {
                    if (file.EndsWith(".json") || file.EndsWith(".meta")) continue;
                    T asset = Load<T>(path + "/" + Path.GetFileNameWithoutExtension(file));
                    if (asset != null) list.Add(asset);
                }
            }
            return list.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Finish();
            return op;
        }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        /// <summary>How many sprites the atlas holds; from the JSON beside the atlas path.</summary>
        public int spriteCount { get; private set; }

        /// <summary>
        /// Any name gives a blank sprite, cached per name, where Unity returns null for a name the
        /// atlas does not hold.
        /// </summary>
        public Sprite GetSprite(string name)
        {
            Sprite sprite;
            if (!sprites.TryGetValue(name, out sprite))
            {
                sprite = new Sprite(name);
                sprites[name] = sprite;
            }
            return sprite;
        }
    }
}
