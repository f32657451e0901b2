// Part of the engine stand-in: what Unity serializes, Instantiate's deep copy, and the placeholder
// prefab that stands in for a missing prefab or scene object.
//
// A placeholder's root carries the component named like its asset path's last part. Every field that
// Unity would serialize and that refers to a GameObject, Component or Sprite is bound to a placeholder
// child named after the field (or a blank sprite of that name); Transform.Find on a placeholder object
// creates a missing child and GetComponent adds a missing concrete component. Values that code cannot
// supply come from a JSON file beside the asset path, applied like JsonUtility.FromJsonOverwrite:
//   "field": value            a plain value; for a reference, the '/' path of the object under the
//                             root ("Resources/<path>" for a prefab asset), or a sprite's name
//   "list": [ ... ]           the entries of an array or list
//   "$objects": { "path": { "Type": { values } } }   children and components that no field names
//   "$inactive": [ "path" ]   objects that start inactive
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class Serialization
    {
        static readonly Dictionary<Type, List<FieldInfo>> fields = new Dictionary<Type, List<FieldInfo>>();

        public static bool IsUnityObject(Type t)
        {
            return typeof(Object).IsAssignableFrom(t);
        }

        public static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        public static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || IsUnityObject(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t == typeof(object) || t.IsPointer) return false;
            Type element = ElementType(t);
            if (element != null) return (!t.IsArray || t.GetArrayRank() == 1) && ElementType(element) == null && IsSerializable(element);
            if (t.IsGenericTypeDefinition || t.IsAbstract) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>The fields Unity would serialize: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
        public static List<FieldInfo> Fields(Type type)
        {
            List<FieldInfo> list;
            if (fields.TryGetValue(type, out list)) return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (IsSerializable(f.FieldType)) list.Add(f);
                }
            }
            fields[type] = list;
            return list;
        }

        public static object New(Type t)
        {
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(t, true);
            }
            return FormatterServices.GetUninitializedObject(t);
        }
    }

    internal static class Clone
    {
        /// <summary>Instantiate: a deep copy whose references inside the copied hierarchy point at the copies.</summary>
        public static Object Copy(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject;
            if (original is Component) source = ((Component)original).gameObject;
            // An object that is neither a GameObject nor a Component comes back as a new default
            // instance with none of its fields copied, whereas Unity's Instantiate copies the
            // serialized fields of, for example, a ScriptableObject.
            if (source == null) return (Object)Serialization.New(original.GetType());
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CopyTree(source, map, pairs);
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                foreach (FieldInfo f in Serialization.Fields(pair.Key.GetType()))
                {
                    f.SetValue(pair.Value, CopyValue(f.GetValue(pair.Key), map));
                }
            }
            if (parent != null) copy.transform.SetParent(parent, false);
            else Engine.AddRoot(copy.transform);
            foreach (Object o in map.Values)
            {
                GameObject go = o as GameObject;
                if (go != null) go.asset = false;
            }
            if (place)
            {
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            if (copy.activeInHierarchy) Engine.Activate(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = new GameObject(source.name, true, source.placeholder, source.transform is RectTransform);
            copy.activeSelfState = source.activeSelfState;
            copy.layer = source.layer;
            copy.tag = source.tag;
            map[source] = copy;
            foreach (Component c in source.components)
            {
                if (c.destroyed) continue;
                Component made;
                if (c is Transform)
                {
                    made = copy.transform;
                }
                else
                {
                    made = (Component)Serialization.New(c.GetType());
                    made.gameObjectRef = copy;
                    copy.components.Add(made);
                    if (c is Behaviour) ((Behaviour)made).enabledState = ((Behaviour)c).enabledState;
                }
                map[c] = made;
                pairs.Add(new KeyValuePair<Component, Component>(c, made));
            }
            foreach (Transform child in source.transform.children)
            {
                if (child.destroyed) continue;
                GameObject childCopy = CopyTree(child.gameObject, map, pairs);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            Object obj = value as Object;
            if (obj != null)
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Type t = value.GetType();
            // A struct is returned as it stands, so references to objects of the copied hierarchy
            // inside it keep pointing at the originals and any array or list in it is shared,
            // unlike Unity, which remaps and duplicates them.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return value;
            if (t.IsArray)
            {
                Array source = (Array)value;
                Array made = Array.CreateInstance(t.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++) made.SetValue(CopyValue(source.GetValue(i), map), i);
                return made;
            }
            if (value is IList)
            {
                IList made = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) made.Add(CopyValue(item, map));
                return made;
            }
            object copy = Serialization.New(t);
            foreach (FieldInfo f in Serialization.Fields(t)) f.SetValue(copy, CopyValue(f.GetValue(value), map));
            return copy;
        }
    }

    public static class Placeholder
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static int depth;

        /// <summary>A component type by its plain name, the game's own first.</summary>
        public static Type FindType(string name)
        {
            Type found;
            if (types.TryGetValue(name, out found)) return found;
            List<Assembly> assemblies = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            assemblies.Sort((a, b) => (b.GetName().Name == "Assembly-CSharp").CompareTo(a.GetName().Name == "Assembly-CSharp"));
            foreach (Assembly assembly in assemblies)
            {
                Type[] all;
                try
                {
                    all = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    all = Array.FindAll(e.Types, t => t != null);
                }
                found = Array.Find(all, t => t.Name == name && CanGrow(t));
                if (found != null) break;
            }
            types[name] = found;
            return found;
        }

        internal static bool CanGrow(Type t)
        {
            return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters && t != typeof(Transform) && t != typeof(RectTransform);
        }

        /// <summary>A prefab asset (outside the scene) standing in for the one the repo lacks.</summary>
        internal static GameObject Prefab(string name, string json)
        {
            GameObject root = new GameObject(name, true, true);
            Type main = FindType(name);
            Apply(root, main, json);
            return root;
        }

        /// <summary>
        /// An object of the scene, built like a placeholder prefab: the host builds the scenes'
        /// objects with it. The components are bound before Awake runs.
        /// </summary>
        public static GameObject SceneObject(string name, Transform parent, string json, params Type[] components)
        {
            GameObject root = new GameObject(name, true, true);
            Apply(root, null, json, components);
            return (GameObject)Clone.Copy(root, parent, false, Vector3.zero, Quaternion.identity);
        }

        static void Apply(GameObject root, Type main, string json, params Type[] more)
        {
            JObject values = json == null ? new JObject() : JObject.Parse(json);
            JObject objects = values["$objects"] as JObject;
            if (objects != null)
            {
                foreach (JProperty entry in objects.Properties())
                {
                    Transform child = root.transform.Find(entry.Name);
                    foreach (JProperty comp in ((JObject)entry.Value).Properties())
                    {
                        if (comp.Name == "RectTransform" || comp.Name == "Transform")
                        {
                            Overwrite(child, comp.Value as JObject, child.gameObject, root);
                            continue;
                        }
                        Type t = FindType(comp.Name);
                        if (t == null) throw new ArgumentException("no component type " + comp.Name);
                        Component c = child.gameObject.Find(t) ?? child.gameObject.AddComponent(t);
                        BindComponent(c, comp.Value as JObject, root);
                    }
                }
            }
            if (main != null) BindComponent(root.AddComponent(main), values, root);
            foreach (Type t in more) BindComponent(root.AddComponent(t), values[t.Name] as JObject, root);
            JArray inactive = values["$inactive"] as JArray;
            if (inactive != null)
            {
                foreach (JToken path in inactive) root.transform.Find((string)path).gameObject.activeSelfState = false;
            }
        }

        internal static Transform CreateChild(Transform parent, string name)
        {
            GameObject go = new GameObject(name, parent.gameObject.asset, true);
            go.transform.SetParent(parent, false);
            return go.transform;
        }

        /// <summary>Binds a component's serialized fields: JSON values first, placeholders for the rest.</summary>
        internal static void BindComponent(Component c, JObject values, GameObject root)
        {
            if (root == null) root = c.transform.root.gameObject;
            Overwrite(c, values, c.gameObject, root);
        }

        /// <summary>Applies JSON values to an asset such as a ScriptableObject or a SpriteAtlas.</summary>
        internal static void Overwrite(object target, string json, GameObject root)
        {
            Overwrite(target, JObject.Parse(json), null, root);
        }

        static void Overwrite(object target, JObject values, GameObject owner, GameObject root)
        {
            if (depth > 12) return;
            depth++;
            try
            {
                bool engineType = target.GetType().Namespace != null && target.GetType().Namespace.StartsWith("UnityEngine");
                HashSet<string> done = new HashSet<string>();
                foreach (FieldInfo f in Serialization.Fields(target.GetType()))
                {
                    JToken v = values == null ? null : values[f.Name];
                    if (v == null && engineType) continue;
                    done.Add(f.Name);
                    f.SetValue(target, Bind(f.FieldType, v, f.GetValue(target), owner, f.Name, root));
                }
                if (values == null) return;
                // Keys that match no serialized field are also tried as settable properties,
                // public or not, which JsonUtility.FromJsonOverwrite never does, since it only
                // writes serialized fields.
                foreach (JProperty p in values.Properties())
                {
                    if (done.Contains(p.Name) || p.Name.StartsWith("$")) continue;
                    PropertyInfo prop = target.GetType().GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (prop != null && prop.GetSetMethod(true) != null)
                    {
                        prop.SetValue(target, Bind(prop.PropertyType, p.Value, prop.GetValue(target, null), owner, p.Name, root), null);
                    }
                }
            }
            finally
            {
                depth--;
            }
        }

        static object Bind(Type type, JToken v, object current, GameObject owner, string name, GameObject root)
        {
            if (v != null && v.Type == JTokenType.Null) return null;
            if (Serialization.IsUnityObject(type))
            {
                if (v == null) return current != null && (Object)current ? current : Default(type, owner, name);
                if (v.Type == JTokenType.String) return Reference(type, (string)v, root);
                object made = current ?? (typeof(ScriptableObject).IsAssignableFrom(type) ? Serialization.New(type) : null);
                if (made != null) Overwrite(made, (JObject)v, owner, root);
                return made;
            }
            Type element = Serialization.ElementType(type);
            if (element != null)
            {
                JArray items = v as JArray;
                if (items == null) return current ?? (type.IsArray ? (object)Array.CreateInstance(element, 0) : Activator.CreateInstance(type));
                IList list = type.IsArray ? (IList)Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                {
                    object item = Bind(element, items[i], null, owner, name + (i + 1), root);
                    if (type.IsArray) list[i] = item;
                    else list.Add(item);
                }
                return list;
            }
            if (!type.IsPrimitive && !type.IsEnum && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false) && (!type.IsValueType || v is JObject))
            {
                object made = current ?? Serialization.New(type);
                Overwrite(made, v as JObject, owner, root);
                return made;
            }
            return v == null ? current : v.ToObject(type);
        }

        /// <summary>What a prefab would hold in an unset reference field: a child named after it, or a blank asset.</summary>
        static object Default(Type type, GameObject owner, string name)
        {
            if (type == typeof(Sprite)) return new Sprite(name);
            if (type == typeof(Material)) return new Material();
            if (type == typeof(AudioClip)) return new AudioClip { name = name };
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract) return Serialization.New(type);
            if (owner == null || !owner.placeholder) return null;
            if (type == typeof(GameObject)) return owner.transform.Find(name).gameObject;
            if (type == typeof(Transform) || type == typeof(RectTransform)) return owner.transform.Find(name);
            if (!CanGrow(type)) return null;
            return owner.transform.Find(name).gameObject.GetComponent(type);
        }

        static object Reference(Type type, string path, GameObject root)
        {
            if (type == typeof(Sprite)) return new Sprite(path);
            if (type == typeof(AudioClip)) return new AudioClip { name = path };
            GameObject go;
            if (path.StartsWith("Resources/"))
            {
                string asset = path.Substring("Resources/".Length);
                if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject)) return Resources.Load(asset, type);
                go = Resources.Load<GameObject>(asset);
            }
            else
            {
                go = root.transform.Find(path).gameObject;
            }
            if (type == typeof(GameObject)) return go;
            if (type == typeof(Transform) || type == typeof(RectTransform)) return go.transform;
            return go.GetComponent(type);
        }
    }
}
