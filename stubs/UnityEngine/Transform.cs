// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy (parent, children in sibling
// order, Find with '/' paths) and positions. World positions follow the parents' positions and
// scales; rotation does not move children.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World,
        Self
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] Vector3 m_LocalPosition = Vector3.zero;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? m_LocalScale : Vector3.Scale(parentTransform.lossyScale, m_LocalScale); }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? m_LocalPosition : parentTransform.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? m_LocalRotation : parentTransform.rotation * m_LocalRotation; }
            set { m_LocalRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 TransformPoint(Vector3 local)
        {
            return position + Vector3.Scale(lossyScale, local);
        }

        public Vector3 InverseTransformPoint(Vector3 world)
        {
            return Vector3.Divide(world - position, lossyScale);
        }

        public Vector3 InverseTransformVector(Vector3 world)
        {
            return Vector3.Divide(world, lossyScale);
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null) t = t.parentTransform;
                return t;
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTransform) return;
            Vector3 world = position;
            bool wasActive = gameObject.activeInHierarchy;
            if (wasActive && p != null && !p.gameObject.activeInHierarchy) Engine.Deactivate(gameObject);
            if (parentTransform != null) parentTransform.children.Remove(this);
            else Engine.RemoveRoot(this);
            parentTransform = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            else if (!gameObject.asset)
            {
                Engine.AddRoot(this);
            }
            if (worldPositionStays) position = world;
            if (!wasActive && gameObject.activeInHierarchy) Engine.Activate(gameObject);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> list = parentTransform != null ? parentTransform.children : null;
            // A root object is left where it is; Unity reorders root objects among the scene's
            // roots.
            if (list == null) return;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public int GetSiblingIndex()
        {
            // Gives 0 for any root object; Unity gives its place among the scene's root objects.
            return parentTransform != null ? parentTransform.children.IndexOf(this) : 0;
        }

        /// <summary>
        /// Finds a descendant by a '/' path of names. On a placeholder object a missing child is
        /// created, as the prefab would have held it.
        /// </summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part && !child.destroyed)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    if (!current.gameObject.placeholder || current.destroyed) return null;
                    next = Placeholder.CreateChild(current, part);
                }
                current = next;
            }
            return current;
        }

        public void Translate(Vector3 translation)
        {
            Translate(translation, Space.Self);
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            // In Self space the offset is turned by the local rotation only and added to
            // localPosition, so a parent's rotation and scale change the move; Unity moves along
            // the object's world axes by the given, unscaled distance.
            if (relativeTo == Space.World) position = position + translation;
            else localPosition = localPosition + m_LocalRotation * translation;
        }

        public void Rotate(Vector3 eulers)
        {
            m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers);
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(children).GetEnumerator();
        }

        internal T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) return default(T);
            Component c = gameObject.Find(typeof(T));
            if (c != null) return (T)(object)c;
            foreach (Transform child in children)
            {
                T found = child.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default(T);
        }

        internal T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeSelf) return;
            list.AddRange(gameObject.GetComponents<T>());
            foreach (Transform child in children) child.Collect(list, includeInactive);
        }

        /// <summary>
        /// Puts another transform in this one's place (AddComponent of RectTransform on a plain
        /// object does this in Unity).
        /// </summary>
        internal void ReplaceWith(Transform other)
        {
            GameObject go = gameObject;
            other.gameObjectRef = go;
            other.m_LocalPosition = m_LocalPosition;
            other.m_LocalRotation = m_LocalRotation;
            other.m_LocalScale = m_LocalScale;
            other.parentTransform = parentTransform;
            other.children.AddRange(children);
            foreach (Transform child in children) child.parentTransform = other;
            if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(this)] = other;
            else Engine.ReplaceRoot(this, other);
            go.components[go.components.IndexOf(this)] = other;
            go.transformComponent = other;
            children.Clear();
            parentTransform = null;
            destroyed = true;
        }
    }

    public class RectTransform : Transform
    {
        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { m_AnchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { m_AnchorMax = value; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        /// <summary>
        /// Kept in step with localPosition's x and y, as in Unity with centred anchors.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        /// <summary>
        /// Plain stored values, not tied to anchors, size or position; Unity computes offsetMin and
        /// offsetMax from anchoredPosition, sizeDelta, pivot and anchors, and setting them changes
        /// those.
        /// </summary>
        public Vector2 offsetMin { get; set; }

        public Vector2 offsetMax { get; set; }

        public Rect rect
        {
            // Built from sizeDelta and pivot only: sizeDelta (100, 100) with pivot (0.5, 0.5)
            // gives x -50, y -50, width 100, height 100; Unity also adds the parent's size when
            // the anchors are spread apart.
            get { return new Rect(-m_SizeDelta.x * m_Pivot.x, -m_SizeDelta.y * m_Pivot.y, m_SizeDelta.x, m_SizeDelta.y); }
        }
    }
}
