// Stand-in for UnityEngine.GameObject: components, active state, Find. Objects that the game creates
// itself behave like Unity's; placeholder objects (built from a missing prefab) grow the children and
// components that code asks of them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfState = true;
        internal bool placeholder;
        internal bool asset;
        internal bool dontDestroy;
        internal Transform transformComponent;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false, false)
        {
        }

        internal GameObject(string name, bool isAsset, bool isPlaceholder) : this(name, isAsset, isPlaceholder, isPlaceholder)
        {
        }

        internal GameObject(string name, bool isAsset, bool isPlaceholder, bool rect)
        {
            base.name = name;
            asset = isAsset;
            placeholder = isPlaceholder;
            transformComponent = rect ? new RectTransform() : new Transform();
            transformComponent.gameObjectRef = this;
            components.Add(transformComponent);
            if (!asset) Engine.AddRoot(transformComponent);
        }

        public Transform transform
        {
            get { return transformComponent; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeSelfState; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (asset || destroyed) return false;
                for (Transform t = transformComponent; t != null; t = t.parentTransform)
                {
                    if (!t.gameObjectRef.activeSelfState) return false;
                }
                return true;
            }
        }

        public int layer { get; set; }

        /// <summary>
        /// The tag starts as null here, where Unity reports "Untagged", and any string is stored,
        /// where Unity throws for a tag that is not defined.
        /// </summary>
        public string tag { get; set; }

        public void SetActive(bool value)
        {
            if (activeSelfState == value) return;
            bool wasActive = activeInHierarchy;
            if (wasActive && !value) Engine.Deactivate(this);
            activeSelfState = value;
            if (!wasActive && activeInHierarchy) Engine.Activate(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            return AddComponent(type, null);
        }

        /// <summary>Adds a component; bind sets its serialized fields before Awake, as a prefab would.</summary>
        internal Component AddComponent(Type type, Action<Component> bind)
        {
            if (type == typeof(Transform)) return transformComponent;
            if (type == typeof(RectTransform))
            {
                if (transformComponent is RectTransform) return transformComponent;
                transformComponent.ReplaceWith(new RectTransform());
                return transformComponent;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectRef = this;
            components.Add(c);
            if (bind != null) bind(c);
            if (activeInHierarchy) Engine.ComponentAdded(c);
            return c;
        }

        internal Component Find(Type type)
        {
            for (int i = 0; i < components.Count; i++)
            {
                if (type.IsInstanceOfType(components[i]) && !components[i].destroyed) return components[i];
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            Component c = Find(type);
            // On a placeholder object that lacks the component, one is added and its fields bound,
            // where Unity would give null; abstract and interface types still give null here.
            if (c == null && placeholder && !destroyed && Placeholder.CanGrow(type))
            {
                c = AddComponent(type, x => Placeholder.BindComponent(x, null, null));
            }
            return c;
        }

        public T GetComponentInChildren<T>()
        {
            return transformComponent.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return transformComponent.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return transformComponent.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return transformComponent.GetComponentsInChildren<T>(includeInactive);
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed) list.Add((T)(object)c);
            }
            return list.ToArray();
        }

        public static GameObject Find(string name)
        {
            return Engine.FindActive(name);
        }
    }
}
