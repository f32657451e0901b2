// Stand-in for DOTween's shortcut extensions (DG.Tweening) that src calls on Transform,
// RectTransform, Graphic (Image, Text), Material, Slider, ScrollRect and Tween. Each reads its start
// value when the tween starts and sets the real values on its target; DOKill and DOComplete act on
// every tween whose target is the object.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>A tween of one value from its value at start to 'end'; the last step sets 'end' exactly.</summary>
        static Tweener To<T>(object target, float duration, Func<T> get, Action<T> set, T end, Func<T, T, float, T> lerp)
        {
            // Values move linearly in f. DOTween applies an ease, OutQuad unless another is set,
            // so values in the middle of a tween differ from the real library's, while the start
            // and end values match.
            return new Tweener(target, duration, () =>
            {
                T start = get();
                return f => set(f >= 1f ? end : lerp(start, end, f));
            });
        }

        static float Lerp(float a, float b, float f)
        {
            return a + (b - a) * f;
        }

        static Vector2 Lerp(Vector2 a, Vector2 b, float f)
        {
            return a + (b - a) * f;
        }

        static Vector3 Lerp(Vector3 a, Vector3 b, float f)
        {
            return Vector3.LerpUnclamped(a, b, f);
        }

        // ---- Transform ----

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            // The snapping flag is ignored here and in every other shortcut that takes it. DOTween
            // with snapping on rounds the tweened values to whole numbers.
            return To(t, duration, () => t.position, v => t.position = v, endValue, Lerp);
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return To(t, duration, () => t.localPosition, v => t.localPosition = v, endValue, Lerp);
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return To(t, duration, () => t.localPosition.x, v => t.localPosition = new Vector3(v, t.localPosition.y, t.localPosition.z), endValue, Lerp);
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return To(t, duration, () => t.localPosition.y, v => t.localPosition = new Vector3(t.localPosition.x, v, t.localPosition.z), endValue, Lerp);
        }

        /// <summary>Moves by 'byValue' relative to wherever the transform is, adding only its own change
        /// each step, so it blends with other moves on the same transform.</summary>
        public static Tweener DOBlendableLocalMoveBy(this Transform t, Vector3 byValue, float duration, bool snapping = false)
        {
            return new Tweener(t, duration, () =>
            {
                Vector3 applied = Vector3.zero;
                return f =>
                {
                    Vector3 now = f >= 1f ? byValue : byValue * f;
                    t.localPosition += now - applied;
                    applied = now;
                };
            });
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return t.DOScale(Vector3.one * endValue, duration);
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return To(t, duration, () => t.localScale, v => t.localScale = v, endValue, Lerp);
        }

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // Only FastBeyond360 is told apart from the other modes. DOTween's WorldAxisAdd and
            // LocalAxisAdd add the given angles to the current rotation, but this stub treats them
            // like Fast.
            return To(t, duration, () => t.eulerAngles, v => t.rotation = Quaternion.Euler(v), endValue, (a, b, f) => Lerp(a, Turn(a, b, mode), f));
        }

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return To(t, duration, () => t.localEulerAngles, v => t.localRotation = Quaternion.Euler(v), endValue, (a, b, f) => Lerp(a, Turn(a, b, mode), f));
        }

        /// <summary>The end angles to turn to: as given beyond 360, else the nearest way per axis.</summary>
        static Vector3 Turn(Vector3 start, Vector3 end, RotateMode mode)
        {
            if (mode == RotateMode.FastBeyond360) return end;
            return start + new Vector3(Nearest(start.x, end.x), Nearest(start.y, end.y), Nearest(start.z, end.z));
        }

        static float Nearest(float from, float to)
        {
            float d = (to - from) % 360f;
            return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
        }

        /// <summary>Moves along straight lines from the current position through the points, at an even speed.</summary>
        public static Tweener DOLocalPath(this Transform t, Vector3[] path, float duration, PathType pathType, PathMode pathMode, int resolution)
        {
            // pathType, pathMode and resolution are ignored. A CatmullRom path, which DOTween
            // draws as a curve through the points, still runs on straight segments here.
            return new Tweener(t, duration, () =>
            {
                Vector3[] points = new Vector3[path.Length + 1];
                points[0] = t.localPosition;
                path.CopyTo(points, 1);
                float total = 0;
                for (int i = 1; i < points.Length; i++) total += Vector3.Distance(points[i - 1], points[i]);
                return f =>
                {
                    float left = total * f;
                    for (int i = 1; i < points.Length; i++)
                    {
                        float length = Vector3.Distance(points[i - 1], points[i]);
                        if (left <= length && f < 1f && length > 0)
                        {
                            t.localPosition = Vector3.LerpUnclamped(points[i - 1], points[i], left / length);
                            return;
                        }
                        left -= length;
                    }
                    t.localPosition = points[points.Length - 1];
                };
            });
        }

        // ---- RectTransform ----

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
        {
            return To(t, duration, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, Lerp);
        }

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
        {
            return To(t, duration, () => t.sizeDelta, v => t.sizeDelta = v, endValue, Lerp);
        }

        // ---- UI ----

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return To(g, duration, () => g.color.a, v =>
            {
                Color c = g.color;
                c.a = v;
                g.color = c;
            }, endValue, Lerp);
        }

        public static Tweener DOFillAmount(this Image image, float endValue, float duration)
        {
            return To(image, duration, () => image.fillAmount, v => image.fillAmount = v, endValue, Lerp);
        }

        /// <summary>Types the text letter by letter over the duration.</summary>
        public static Tweener DOText(this Text text, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            string end = endValue ?? "";
            // richTextEnabled, scrambleMode and scrambleChars are ignored. DOTween fills the part
            // not yet typed with random characters when a scramble mode is set, and keeps
            // rich-text tags whole when rich text is on.
            return new Tweener(text, duration, () => f => text.text = end.Substring(0, (int)Math.Round(end.Length * Mathf.Clamp01(f))));
        }

        public static Tweener DOValue(this Slider slider, float endValue, float duration, bool snapping = false)
        {
            return To(slider, duration, () => slider.value, v => slider.value = v, endValue, Lerp);
        }

        public static Tweener DOVerticalNormalizedPos(this ScrollRect scroll, float endValue, float duration, bool snapping = false)
        {
            return To(scroll, duration, () => scroll.verticalNormalizedPosition, v => scroll.verticalNormalizedPosition = v, endValue, Lerp);
        }

        public static Tweener DOHorizontalNormalizedPos(this ScrollRect scroll, float endValue, float duration, bool snapping = false)
        {
            return To(scroll, duration, () => scroll.horizontalNormalizedPosition, v => scroll.horizontalNormalizedPosition = v, endValue, Lerp);
        }

        // ---- Material and Tween ----

        public static Tweener DOFloat(this Material material, float endValue, string property, float duration)
        {
            return To(material, duration, () => material.GetFloat(property), v => material.SetFloat(property, v), endValue, Lerp);
        }

        public static Tweener DOTimeScale(this Tween tween, float endValue, float duration)
        {
            return To(tween, duration, () => tween.timeScale, v => tween.timeScale = v, endValue, Lerp);
        }

        // ---- by target ----

        /// <summary>Kills every tween whose target is this object (completing them first if asked).</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            Tween[] found = DOTween.ByTarget(target);
            foreach (Tween t in found) t.DoKill(complete);
            return found.Length;
        }

        /// <summary>Sends every tween whose target is this object to its end.</summary>
        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            Tween[] found = DOTween.ByTarget(target);
            foreach (Tween t in found) t.DoComplete(withCallbacks);
            return found.Length;
        }
    }
}
