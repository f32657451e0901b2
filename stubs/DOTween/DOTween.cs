// Stand-in for DOTween (DG.Tweening): our own small tween engine written from the calls in src.
// Tweens and sequences run on the engine's frame loop with their durations, delays, loops and
// callbacks; easing is linear. A hidden "[DOTween]" object updates every playing tween each frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only four of DOTween's ease types exist here, and SetEase ignores whichever is chosen.
    /// </summary>
    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        InCirc
    }

    /// <summary>
    /// DOTween also has LoopType.Incremental, which this stub lacks; Yoyo is handled by reversing
    /// the fraction on odd loops.
    /// </summary>
    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360
    }

    public enum PathType
    {
        Linear
    }

    public enum PathMode
    {
        Full3D
    }

    public enum ScrambleMode
    {
        None
    }

    public static class DOTween
    {
        static List<Tween> tweens;
        static Core.TweenRunner runner;

        static List<Tween> Tweens
        {
            get { return tweens ?? (tweens = new List<Tween>()); }
        }

        internal static void Add(Tween t)
        {
            if (runner == null)
            {
                GameObject go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Core.TweenRunner>();
            }
            Tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            Tweens.Remove(t);
        }

        /// <summary>The live tweens, not nested in a sequence, whose target is the given object.</summary>
        internal static Tween[] ByTarget(object target)
        {
            return Tweens.FindAll(t => ReferenceEquals(t.target, target)).ToArray();
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tween t in Tweens.ToArray())
            {
                if (t.active) t.Update(deltaTime * t.timeScale);
            }
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>
        /// An empty body: DOTween grows its tween pools to these capacities, while this stub keeps
        /// no pools and ignores both numbers.
        /// </summary>
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
        {
        }

        /// <summary>
        /// DOTween's PauseAll and PlayAll return how many tweens they changed; these return
        /// nothing.
        /// </summary>
        public static void PauseAll()
        {
            foreach (Tween t in Tweens.ToArray()) t.DoPause();
        }

        public static void PlayAll()
        {
            foreach (Tween t in Tweens.ToArray()) t.DoPlay();
        }
    }

    public abstract class Tween
    {
        public float timeScale = 1f;

        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool autoKill = true;
        internal TweenCallback onStart, onPlay, onUpdate, onStepComplete, onComplete, onPause;

        internal bool active = true;
        internal bool playing = true;
        internal bool nested;
        internal bool startedUp;
        internal bool playedOnce;
        internal bool complete;
        internal double delayElapsed;
        internal double elapsed;
        // Changes on every Restart, Goto, Complete and Kill, so an update that a callback
        // interrupted in this way stops where it is.
        internal int version;

        internal Tween()
        {
            DOTween.Add(this);
        }

        internal double FullDuration
        {
            get { return loops < 0 ? double.PositiveInfinity : (double)duration * loops; }
        }

        /// <summary>Reads the start values, once, when the tween first runs.</summary>
        internal abstract void Startup();

        /// <summary>Puts the tween at position b of loop k, coming from position a of the same loop.</summary>
        internal abstract void ApplySegment(int k, float a, float b, bool callbacks, bool newLoop);

        /// <summary>Puts the targets back at their start values.</summary>
        internal virtual void Rewind()
        {
            elapsed = 0;
            complete = false;
        }

        internal virtual bool TargetLost()
        {
            Object o = target as Object;
            return !ReferenceEquals(o, null) && o == null;
        }

        internal bool Fire(TweenCallback callback)
        {
            int v = version;
            if (callback != null)
            {
                try
                {
                    callback();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return v == version && active;
        }

        int LoopOf(double t)
        {
            if (duration <= 0) return 0;
            int k = (int)Math.Floor(t / duration + 1e-9);
            return loops > 0 && k >= loops ? loops - 1 : k;
        }

        internal double LoopPosition
        {
            get { return complete ? duration : elapsed - LoopOf(elapsed) * duration; }
        }

        internal void Update(float dt)
        {
            if (!playing || nested) return;
            if (TargetLost())
            {
                DoKill(false);
                return;
            }
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay - 1e-4) return;
                dt = (float)Math.Max(0, delayElapsed - delay);
                delayElapsed = delay;
            }
            if (!playedOnce)
            {
                playedOnce = true;
                Begin();
                if (!Fire(onStart) || !Fire(onPlay)) return;
            }
            MoveTo(Snap(elapsed + dt), true);
        }

        /// <summary>Frame times add up with rounding errors: a loop end, or a time marked inside the
        /// loop, within 1e-4 s counts as reached.</summary>
        double Snap(double to)
        {
            if (duration <= 0) return to;
            double n = Math.Round(to / duration);
            if (Math.Abs(to - n * duration) < 1e-4) return n * duration;
            double loopStart = Math.Floor(to / duration) * duration;
            foreach (float mark in Marks())
            {
                if (Math.Abs(to - loopStart - mark) < 1e-4) return loopStart + mark;
            }
            return to;
        }

        internal virtual IEnumerable<float> Marks()
        {
            yield break;
        }

        void Begin()
        {
            if (startedUp) return;
            startedUp = true;
            Startup();
        }

        /// <summary>Moves to the time 'to' after the delay, loops included. Without callbacks (Goto,
        /// Complete) only OnComplete runs.</summary>
        internal void MoveTo(double to, bool callbacks)
        {
            int v = version;
            Begin();
            double full = FullDuration;
            if (to > full) to = full;
            double from = elapsed;
            elapsed = to;
            int kFrom = LoopOf(from);
            int kTo = LoopOf(to);
            for (int k = callbacks ? kFrom : kTo; k <= kTo; k++)
            {
                bool newLoop = k != kFrom;
                float a = newLoop ? 0 : Mathf.Clamp((float)(from - (double)k * duration), 0, duration);
                float b = Mathf.Clamp((float)(to - (double)k * duration), 0, duration);
                ApplySegment(k, a, b, callbacks, newLoop);
                if (v != version || !active) return;
                if (callbacks && (k < kTo || to >= full) && !Fire(onStepComplete)) return;
            }
            if (callbacks && !Fire(onUpdate)) return;
            if (to >= full && !complete)
            {
                complete = true;
                playing = false;
                if (!Fire(onComplete)) return;
                if (autoKill && !nested) DoKill(false);
            }
        }

        internal void DoPause()
        {
            if (!active || !playing) return;
            playing = false;
            Fire(onPause);
        }

        internal void DoPlay()
        {
            if (!active || playing || complete) return;
            playing = true;
            if (playedOnce) Fire(onPlay);
        }

        internal void DoRestart(bool includeDelay, float changeDelayTo)
        {
            if (!active || nested) return;
            version++;
            if (changeDelayTo >= 0) delay = changeDelayTo;
            if (includeDelay) delayElapsed = 0;
            Rewind();
            playing = true;
        }

        internal void DoKill(bool completeFirst)
        {
            if (!active || nested) return;
            if (completeFirst) DoComplete(false);
            version++;
            active = false;
            playing = false;
            DOTween.Remove(this);
        }

        internal void DoComplete(bool withCallbacks)
        {
            if (!active || nested || complete || loops < 0) return;
            version++;
            delayElapsed = delay;
            MoveTo(FullDuration, withCallbacks);
        }

        internal void DoGoto(float to, bool andPlay)
        {
            if (!active || nested) return;
            version++;
            delayElapsed = delay;
            if (to < elapsed || complete) Rewind();
            MoveTo(Math.Max(0, to), false);
            if (active) playing = andPlay && !complete;
        }
    }

    public sealed class Tweener : Tween
    {
        readonly Func<Action<float>> setup;
        Action<float> setter;

        /// <summary>'setup' reads the start values and returns the setter of the fraction 0..1.</summary>
        internal Tweener(object target, float duration, Func<Action<float>> setup)
        {
            this.target = target;
            this.duration = duration;
            this.setup = setup;
        }

        internal override void Startup()
        {
            setter = setup();
        }

        internal override void ApplySegment(int k, float a, float b, bool callbacks, bool newLoop)
        {
            float f = duration > 0 ? b / duration : 1f;
            if (loopType == LoopType.Yoyo && k % 2 == 1) f = 1f - f;
            setter(f);
        }

        internal override void Rewind()
        {
            base.Rewind();
            if (startedUp) setter(0f);
        }
    }

    public sealed class Sequence : Tween
    {
        class Item
        {
            public float time;
            public Tween tween;
            public TweenCallback callback;
        }

        readonly List<Item> items = new List<Item>();

        internal Sequence()
        {
        }

        internal void Add(float time, Tween tween, TweenCallback callback)
        {
            int i = items.FindIndex(x => x.time > time);
            items.Insert(i < 0 ? items.Count : i, new Item { time = time, tween = tween, callback = callback });
            double end = time + (tween == null ? 0 : tween.delay + tween.FullDuration);
            if (end > duration) duration = (float)end;
            if (tween != null)
            {
                tween.nested = true;
                DOTween.Remove(tween);
            }
        }

        internal override void Startup()
        {
        }

        internal override IEnumerable<float> Marks()
        {
            foreach (Item item in items)
            {
                yield return item.time;
                if (item.tween != null) yield return item.time + item.tween.delay + (float)item.tween.FullDuration;
            }
        }

        internal override void ApplySegment(int k, float a, float b, bool callbacks, bool newLoop)
        {
            int v = version;
            if (newLoop) RewindItems();
            foreach (Item item in items.ToArray())
            {
                if (item.callback != null)
                {
                    // Due when passed in (a, b]; a callback at 0 once the loop has begun to run.
                    bool due = item.time <= b && (item.time > a || (item.time == 0 && a == 0 && (b > 0 || duration <= 0)));
                    if (callbacks && due && !Fire(item.callback)) return;
                }
                else if (b >= item.time + item.tween.delay)
                {
                    double local = Math.Min(b - item.time - item.tween.delay, item.tween.FullDuration);
                    if (!item.tween.startedUp || local != item.tween.elapsed) item.tween.MoveTo(local, callbacks);
                    if (v != version || !active) return;
                }
            }
        }

        void RewindItems()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (items[i].tween != null) items[i].tween.Rewind();
            }
        }

        internal override void Rewind()
        {
            base.Rewind();
            RewindItems();
        }

        internal override bool TargetLost()
        {
            if (base.TargetLost()) return true;
            foreach (Item item in items)
            {
                if (item.tween != null && item.tween.TargetLost()) return true;
            }
            return false;
        }
    }

    /// <summary>Settings and controls. As in DOTween they are extension methods, so a call on a null
    /// tween does nothing.</summary>
    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// The ease is ignored, so every tween moves linearly. In DOTween the chosen ease shapes
        /// the motion and the default ease is OutQuad, so timings match but in-between values
        /// differ.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            return t.SetLoops(loops, LoopType.Restart);
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || t.startedUp) return t;
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && !t.startedUp) t.delay = delay;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            if (t != null) t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onStart = action;
            return t;
        }

        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onPlay = action;
            return t;
        }

        public static T OnPause<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onPause = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onUpdate = action;
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onStepComplete = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null && t != null) s.Add(s.duration, t, null);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (s != null && t != null) s.Add(atPosition, t, null);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s != null) s.duration += interval;
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s != null && callback != null) s.Add(s.duration, null, callback);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            if (s != null && callback != null) s.Add(atPosition, null, callback);
            return s;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null) t.DoPause();
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null) t.DoPlay();
            return t;
        }

        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1)
        {
            if (t != null) t.DoRestart(includeDelay, changeDelayTo);
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null) t.DoKill(complete);
        }

        public static void Complete(this Tween t)
        {
            if (t != null) t.DoComplete(false);
        }

        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (t != null) t.DoGoto(to, andPlay);
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && t.playing;
        }

        /// <summary>Time run since the delay, loops included unless includeLoops is false.</summary>
        public static float Elapsed(this Tween t, bool includeLoops = true)
        {
            if (t == null) return 0;
            return (float)(includeLoops ? t.elapsed : t.LoopPosition);
        }

        /// <summary>Fraction run of all loops, or of the current loop when includeLoops is false or the
        /// loops are infinite.</summary>
        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
        {
            if (t == null) return 0;
            if (includeLoops && t.loops > 0) return t.FullDuration > 0 ? (float)(t.elapsed / t.FullDuration) : 1f;
            return t.duration > 0 ? (float)(t.LoopPosition / t.duration) : 1f;
        }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>The hidden component that advances all tweens each frame.</summary>
    public sealed class TweenRunner : MonoBehaviour
    {
        void Update()
        {
            // Only scaled Time.deltaTime in Update drives the tweens. DOTween also offers a global
            // DOTween.timeScale, unscaled time and late or fixed updates, none of which exist in
            // this stub.
            DOTween.Update(Time.deltaTime);
        }
    }
}
