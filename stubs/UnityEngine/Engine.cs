// Stand-in for the part of Unity's player that runs scripts: the scene's root objects, the
// lifecycle messages called by name through reflection (Awake, OnEnable, Start, Update, LateUpdate,
// OnDisable, OnDestroy), coroutines, Invoke, Destroy at the end of the frame, scene loading, and the
// frame loop that advances Time.deltaTime by 1/60 s a frame. The host program and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        static readonly List<Transform> roots = new List<Transform>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static string pendingScene;
        static AsyncOperation pendingOperation;

        /// <summary>Every exception that a script threw into the engine, as Unity's console logs them.</summary>
        public static readonly List<string> Exceptions = new List<string>();

        /// <summary>The folder that Application.persistentDataPath gives; the host and tests may set it.</summary>
        public static string PersistentDataPath;

        public static string ActiveScene { get; private set; }

        class InvokeCall
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
        }

        public static void RegisterScene(string name, Action build)
        {
            sceneBuilders[name] = build;
        }

        public static IEnumerable<Transform> Roots
        {
            get { return roots.ToArray(); }
        }

        internal static void AddRoot(Transform t)
        {
            if (!roots.Contains(t)) roots.Add(t);
        }

        internal static void RemoveRoot(Transform t)
        {
            roots.Remove(t);
        }

        internal static void ReplaceRoot(Transform old, Transform now)
        {
            int i = roots.IndexOf(old);
            if (i >= 0) roots[i] = now;
        }

        // ---- reflection calls ----

        static MethodInfo Method(Type type, string name, int args)
        {
            string key = type.FullName + ":" + name + ":" + args;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == args)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            methods[key] = found;
            return found;
        }

        internal static bool Has(MonoBehaviour mb, string name)
        {
            return Method(mb.GetType(), name, 0) != null;
        }

        /// <summary>Calls a message by name, as Unity does; an exception is logged and the frame goes on.</summary>
        public static object Call(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = Method(mb.GetType(), name, arg == null ? 0 : 1) ?? (arg == null ? Method(mb.GetType(), name, 1) : null);
            if (m == null) return null;
            try
            {
                object[] args = m.GetParameters().Length == 0 ? null : new object[] { arg };
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return null;
        }

        static void Message(MonoBehaviour mb, string name)
        {
            object result = Call(mb, name, null);
            if (result is IEnumerator && mb.isActiveAndEnabled) StartCoroutine(mb, (IEnumerator)result, null);
        }

        // ---- lifecycle ----

        static List<GameObject> ActiveSubtree(GameObject go)
        {
            List<GameObject> list = new List<GameObject>();
            Stack<Transform> stack = new Stack<Transform>();
            stack.Push(go.transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                if (!t.gameObject.activeSelf || t.destroyed) continue;
                list.Add(t.gameObject);
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
            return list;
        }

        internal static void Activate(GameObject go)
        {
            foreach (GameObject o in ActiveSubtree(go))
            {
                foreach (Component c in o.components.ToArray())
                {
                    if (c is MonoBehaviour && o.activeInHierarchy) Enable((MonoBehaviour)c);
                }
            }
        }

        static void Enable(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                behaviours.Add(mb);
                Call(mb, "Awake", null);
            }
            if (mb.enabledState && mb.gameObject.activeInHierarchy && !mb.destroyed)
            {
                Call(mb, "OnEnable", null);
                if (!mb.started && !pendingStart.Contains(mb)) pendingStart.Add(mb);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (GameObject o in ActiveSubtree(go))
            {
                foreach (Component c in o.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || !mb.awoken) continue;
                    StopCoroutines(mb, x => true);
                    if (mb.enabledState) Call(mb, "OnDisable", null);
                }
            }
        }

        internal static void ComponentAdded(Component c)
        {
            // A MonoBehaviour added to an inactive object gets Awake here at once, while Unity
            // waits until its object becomes active.
            if (c is MonoBehaviour) Enable((MonoBehaviour)c);
        }

        internal static void EnabledChanged(Behaviour b, bool wasLive)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null) return;
            bool live = mb.isActiveAndEnabled;
            if (!wasLive && live) Enable(mb);
            else if (wasLive && !live && mb.awoken) Call(mb, "OnDisable", null);
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine, methodName);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner == (object)owner && match(co)) co.Stop();
            }
        }

        static void Step(Coroutine co)
        {
            if (co.done) return;
            co.Clear();
            object current;
            try
            {
                if (!co.Routine.MoveNext())
                {
                    co.done = true;
                    return;
                }
                current = co.Routine.Current;
            }
            catch (Exception e)
            {
                co.done = true;
                Debug.LogException(e);
                return;
            }
            if (current is WaitForSeconds) co.resumeTime = Time.time + ((WaitForSeconds)current).seconds;
            else if (current is WaitForEndOfFrame) co.endOfFrame = true;
            else if (current is Coroutine) co.waitFor = (Coroutine)current;
            else if (current is IEnumerator) co.waitFor = StartCoroutine(co.owner, (IEnumerator)current, null);
            else if (current is AsyncOperation) co.operation = (AsyncOperation)current;
            else if (current is CustomYieldInstruction) co.custom = (CustomYieldInstruction)current;
            co.resumeFrame = Time.frameCount + 1;
        }

        static bool Ready(Coroutine co)
        {
            if (co.done || co.endOfFrame || Time.frameCount < co.resumeFrame) return false;
            if (co.waitFor != null && !co.waitFor.done) return false;
            if (co.operation != null && !co.operation.isDone) return false;
            if (co.custom != null && co.custom.keepWaiting) return false;
            return Time.time + 1e-5f >= co.resumeTime;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (Ready(co)) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void RunEndOfFrame()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && co.endOfFrame) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time)
        {
            invokes.Add(new InvokeCall { owner = owner, method = method, due = Time.time + time });
        }

        static void RunInvokes()
        {
            foreach (InvokeCall call in invokes.ToArray())
            {
                if (call.owner.destroyed)
                {
                    invokes.Remove(call);
                    continue;
                }
                if (Time.time + 1e-5f < call.due) continue;
                invokes.Remove(call);
                Call(call.owner, call.method, null);
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go.transform);
                Transform t = go.transform;
                if (t.parentTransform != null) t.parentTransform.children.Remove(t);
                else roots.Remove(t);
                return;
            }
            Component c = obj as Component;
            // Destroying a Transform, or an object that is neither a component nor a game object,
            // only sets its destroyed flag with no message or error, whereas Unity refuses to
            // destroy a Transform and logs an error.
            if (c == null || c is Transform)
            {
                obj.destroyed = true;
                return;
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && mb.awoken)
            {
                StopCoroutines(mb, x => true);
                if (mb.isActiveAndEnabled) Call(mb, "OnDisable", null);
                Call(mb, "OnDestroy", null);
            }
            c.gameObject.components.Remove(c);
            Forget(c);
        }

        static void DestroyTree(Transform t)
        {
            foreach (Transform child in t.children.ToArray()) DestroyTree(child);
            foreach (Component c in t.gameObject.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.awoken) Call(mb, "OnDestroy", null);
                Forget(c);
            }
            t.gameObject.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            StopCoroutines(mb, x => true);
            invokes.RemoveAll(i => i.owner == (object)mb);
            behaviours.Remove(mb);
            pendingStart.Remove(mb);
        }

        static void RunDestroyQueue()
        {
            foreach (KeyValuePair<Object, float> item in destroyQueue.ToArray())
            {
                if (Time.time + 1e-5f < item.Value) continue;
                destroyQueue.Remove(item);
                DestroyNow(item.Key);
            }
        }

        // ---- scenes ----

        internal static void LoadScene(string name, AsyncOperation operation)
        {
            if (!sceneBuilders.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            pendingScene = name;
            pendingOperation = operation;
        }

        /// <summary>Unloads the scene's objects but those kept across loads, then builds the named scene.</summary>
        public static void BuildScene(string name)
        {
            foreach (Transform root in roots.ToArray())
            {
                if (!root.gameObject.dontDestroy) DestroyNow(root.gameObject);
            }
            destroyQueue.RemoveAll(item => item.Key.destroyed);
            ActiveScene = name;
            sceneBuilders[name]();
        }

        static void RunSceneLoad()
        {
            if (pendingScene == null) return;
            if (pendingOperation != null && !pendingOperation.allowSceneActivation) return;
            string name = pendingScene;
            AsyncOperation op = pendingOperation;
            pendingScene = null;
            pendingOperation = null;
            BuildScene(name);
            if (op != null) op.Finish();
        }

        // ---- the frame loop ----

        static void RunStarts()
        {
            while (true)
            {
                MonoBehaviour next = pendingStart.Find(mb => mb.isActiveAndEnabled && !mb.destroyed);
                if (next == null) break;
                pendingStart.Remove(next);
                next.started = true;
                Message(next, "Start");
            }
        }

        static void RunMessage(string name)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled && Has(mb, name)) Call(mb, name, null);
            }
        }

        /// <summary>Runs one frame of 1/60 s.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.deltaTime = FrameTime;
            Time.elapsed += 1.0 / 60;
            RunStarts();
            RunInvokes();
            RunMessage("Update");
            RunCoroutines();
            RunMessage("LateUpdate");
            RunEndOfFrame();
            RunDestroyQueue();
            RunSceneLoad();
        }

        /// <summary>Runs frames for the given game time.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>Sends a message with one argument to every component of every active object.</summary>
        public static void Broadcast(string name, object arg)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, name, arg);
            }
        }

        internal static GameObject FindActive(string name)
        {
            foreach (Transform root in roots.ToArray())
            {
                Transform found = FindIn(root, name);
                if (found != null) return found.gameObject;
            }
            return null;
        }

        /// <summary>
        /// The whole name is compared, so a name containing '/' is not followed as a hierarchy path
        /// the way Unity's GameObject.Find follows it.
        /// </summary>
        static Transform FindIn(Transform t, string name)
        {
            if (!t.gameObject.activeSelf || t.destroyed) return null;
            if (t.name == name) return t;
            foreach (Transform child in t.children)
            {
                Transform found = FindIn(child, name);
                if (found != null) return found;
            }
            return null;
        }
    }

    public class YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator Routine;
        internal readonly string MethodName;
        internal bool done;
        internal int resumeFrame;
        internal float resumeTime;
        internal bool endOfFrame;
        internal Coroutine waitFor;
        internal AsyncOperation operation;
        internal CustomYieldInstruction custom;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            Routine = routine;
            MethodName = methodName;
        }

        internal void Clear()
        {
            resumeTime = 0;
            endOfFrame = false;
            waitFor = null;
            operation = null;
            custom = null;
        }

        internal void Stop()
        {
            done = true;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        bool done;

        public bool allowSceneActivation { get; set; }

        public bool isDone
        {
            get { return done; }
        }

        /// <summary>
        /// Progress jumps straight to 0.9 while the load waits and to 1 when it finishes, with none
        /// of the intermediate values Unity reports.
        /// </summary>
        public float progress
        {
            get { return done ? 1f : 0.9f; }
        }

        internal void Finish()
        {
            done = true;
        }

        public AsyncOperation()
        {
            allowSceneActivation = true;
        }
    }
}
