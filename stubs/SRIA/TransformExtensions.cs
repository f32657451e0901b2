// Stand-in for the Transform extensions of frame8's ScrollRectItemsAdapter package that src calls.
using UnityEngine;

namespace frame8.Logic.Misc.Other.Extensions
{
    public static class TransformExtensions
    {
        /// <summary>Finds the '/' path under the transform and gets the component of type T there.</summary>
        public static T GetComponentAtPath<T>(this Transform transform, string path, out T foundComponent) where T : Component
        {
            Transform child = transform.Find(path);
            foundComponent = child == null ? null : child.GetComponent<T>();
            return foundComponent;
        }

        /// <summary>The direct children in sibling order.</summary>
        public static Transform[] GetChildren(this Transform transform)
        {
            Transform[] children = new Transform[transform.childCount];
            for (int i = 0; i < children.Length; i++) children[i] = transform.GetChild(i);
            return children;
        }
    }
}
