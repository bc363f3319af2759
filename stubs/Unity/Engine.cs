// Stand-in for the Unity engine: the player loop. Runs the life cycle as Unity orders it (Awake, OnEnable,
// Start before the first Update, Update, coroutines, LateUpdate, end of frame), Invoke/InvokeRepeating and
// scene loads. Time advances by a fixed step per frame, so runs and tests repeat exactly. The start (player/)
// and the tests drive it with Frame(), Frames(n) and RunUntil(condition).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<CoroutineState> coroutines = new List<CoroutineState>();
        static readonly List<InvokeState> invokes = new List<InvokeState>();
        static readonly List<Action> endOfFrame = new List<Action>();
        static readonly List<(float time, Action action)> timers = new List<(float, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Set when the program called Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Runs at the start of each frame: finished web requests and asset loads complete here.</summary>
        internal static event Action BeforeFrame;

        /// <summary>Runs continuations of async methods on the frame loop, as Unity's main-thread context does.</summary>
        sealed class FrameContext : System.Threading.SynchronizationContext
        {
            internal readonly List<(System.Threading.SendOrPostCallback, object)> posted = new List<(System.Threading.SendOrPostCallback, object)>();
            public override void Post(System.Threading.SendOrPostCallback d, object state) { lock (posted) posted.Add((d, state)); }
            public override void Send(System.Threading.SendOrPostCallback d, object state) => d(state);
            internal void Run()
            {
                (System.Threading.SendOrPostCallback, object)[] work;
                lock (posted) { work = posted.ToArray(); posted.Clear(); }
                foreach (var (d, state) in work)
                    try { d(state); } catch (Exception e) { Debug.LogException(e); }
            }
        }
        static readonly FrameContext context = new FrameContext();

        /// <summary>Runs one frame.</summary>
        public static void Frame()
        {
            System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            context.Run();
            Time.Advance(FrameTime);
            BeforeFrame?.Invoke();
            foreach (var t in timers.Where(t => t.time <= Time.time).ToList()) { timers.Remove(t); t.action(); }
            foreach (var b in Live()) if (!b.started && b.isActiveAndEnabled) { b.started = true; Call(b, "Start"); }
            foreach (var b in Live()) if (b.started && b.isActiveAndEnabled) Call(b, "Update");
            RunInvokes();
            StepCoroutines(false);
            foreach (var b in Live()) if (b.started && b.isActiveAndEnabled) Call(b, "LateUpdate");
            StepCoroutines(true);
            var actions = endOfFrame.ToArray();
            endOfFrame.Clear();
            foreach (var a in actions) a();
            SceneManagement.SceneManager.ProcessPendingLoad();
        }

        public static void Frames(int count) { for (int i = 0; i < count && !QuitRequested; i++) Frame(); }

        /// <summary>Runs frames until the condition holds; false if it did not within maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                if (QuitRequested) return false;
                Frame();
            }
            return condition();
        }

        /// <summary>Runs frames for the given number of seconds of game time.</summary>
        public static void Seconds(float seconds) => Frames(Mathf.CeilToInt(seconds / FrameTime));

        /// <summary>Clears every object, coroutine, timer and the clock: a new start of the program.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.Roots.ToArray()) go.DestroyNow();
            behaviours.Clear(); coroutines.Clear(); invokes.Clear(); endOfFrame.Clear(); timers.Clear();
            lock (context.posted) context.posted.Clear();
            Time.Reset();
            QuitRequested = false;
            SceneManagement.SceneManager.Reset();
            Input.Reset();
            InputSystem.InputSystem.Reset();
            XR.InputDevices.Reset();
        }

        /// <summary>A prefab: an object outside every scene whose components wake only in its clones.</summary>
        public static GameObject NewPrefab(string name, params Type[] components) => NewPrefab(name, null, components);
        public static GameObject NewPrefab(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(System.IO.Path.GetFileName(name), true, components);
            GameObject.SetRoot(go, false);
            if (parent != null) go.transform.SetParent(parent, false);
            GameObject.SetRoot(go, false);
            return go;
        }

        static List<MonoBehaviour> Live() => behaviours.Where(b => !b.destroyed).ToList();

        internal static void After(float seconds, Action a) => timers.Add((Time.time + seconds, a));
        internal static void EndOfFrame(Action a) => endOfFrame.Add(a);

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methodCache[(type, name)] = m;
        }

        internal static void Call(object b, string name, object arg = null)
        {
            var m = FindMethod(b.GetType(), name);
            if (m == null) return;
            var ps = m.GetParameters();
            object result;
            // As in Unity, an exception in a message is logged and the frame goes on.
            try { result = m.Invoke(b, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) }); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); return; }
            if (result is IEnumerator e && b is MonoBehaviour owner && (name == "Start" || name == "Awake" || name == "OnEnable")) StartCoroutine(owner, e);
        }

        internal static void CallMessage(object b, string name, object arg = null)
        {
            if (FindMethod(b.GetType(), name) != null) Call(b, name, arg);
        }

        /// <summary>Sends a message (OnApplicationFocus, OnApplicationPause, OnApplicationQuit ...) to every live behaviour.</summary>
        public static void Broadcast(string message, object arg = null)
        {
            foreach (var b in Live()) if (b.isActiveAndEnabled) CallMessage(b, message, arg);
        }

        internal static void Awaken(Component c)
        {
            if (!(c is MonoBehaviour b) || b.awoken) return;
            b.awoken = true;
            if (!behaviours.Contains(b)) behaviours.Add(b);
            Call(b, "Awake");
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        internal static void Activate(GameObject go)
        {
            foreach (var g in go.SelfAndDescendants().ToArray())
            {
                if (!g.activeInHierarchy || g.lifecycleHeld) continue;
                foreach (var c in g.components.ToArray())
                {
                    if (!(c is MonoBehaviour b) || b.destroyed) continue;
                    if (!b.awoken) Awaken(b);
                    else if (b.enabled) Call(b, "OnEnable");
                }
            }
        }

        internal static void Deactivate(GameObject go, bool alreadyInactive = false)
        {
            foreach (var g in go.SelfAndDescendants().ToArray())
            {
                if (!alreadyInactive && !g.activeInHierarchy) continue;
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour b && b.awoken && b.enabled && !b.destroyed)
                    {
                        Call(b, "OnDisable");
                        StopAllCoroutines(b);
                    }
            }
        }

        internal static void Forget(Component c)
        {
            if (c is MonoBehaviour b) { StopAllCoroutines(b); CancelInvoke(b, null); }
        }

        // Coroutines

        internal sealed class CoroutineState
        {
            public MonoBehaviour owner;
            public IEnumerator root;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object waitFor;
            public bool done;
            public Coroutine handle;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var state = new CoroutineState { owner = owner, root = routine };
            state.handle = new Coroutine(state);
            state.stack.Push(routine);
            coroutines.Add(state);
            Advance(state);
            return state.handle;
        }

        internal static void StopCoroutine(Coroutine c) { if (c != null) c.state.done = true; }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var s in coroutines) if (s.owner == (object)owner && s.root == routine) s.done = true;
        }
        internal static void StopCoroutine(MonoBehaviour owner, string name)
        {
            foreach (var s in coroutines) if (s.owner == (object)owner && s.root.GetType().Name.Contains("<" + name + ">")) s.done = true;
        }
        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var s in coroutines) if (ReferenceEquals(s.owner, owner)) s.done = true;
        }

        static bool Ready(object w)
        {
            switch (w)
            {
                case null: return true;
                case WaitForSeconds s: return Time.time >= s.until;
                case WaitForSecondsRealtime r: return Time.realtimeSinceStartup >= r.until;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine c: return c.state.done;
                case AsyncOperation a: return a.isDone;
                default: return true;
            }
        }

        static void StepCoroutines(bool endOfFrameStep)
        {
            foreach (var s in coroutines.ToArray())
            {
                if (s.done) continue;
                if (s.owner == null || !s.owner.gameObject.activeInHierarchy) { s.done = true; continue; }
                bool isEnd = s.waitFor is WaitForEndOfFrame;
                if (isEnd != endOfFrameStep) continue;
                if (s.waitFor is WaitForFixedUpdate || Ready(s.waitFor)) Advance(s);
            }
            coroutines.RemoveAll(s => s.done);
        }

        static void Advance(CoroutineState s)
        {
            while (s.stack.Count > 0 && !s.done)
            {
                var top = s.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); s.done = true; return; }
                if (!moved) { s.stack.Pop(); s.waitFor = null; continue; }
                var y = top.Current;
                if (y is WaitForSeconds ws) ws.until = Time.time + ws.seconds;
                if (y is WaitForSecondsRealtime wr) wr.until = Time.realtimeSinceStartup + wr.seconds;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { s.stack.Push(nested); continue; }
                s.waitFor = y;
                if (y is CustomYieldInstruction c && !c.keepWaiting) continue;
                return;
            }
            s.done = true;
        }

        // Invoke / InvokeRepeating

        sealed class InvokeState { public MonoBehaviour owner; public string method; public float due, repeat; public bool cancelled; }

        internal static void Invoke(MonoBehaviour owner, string method, float delay, float repeat) =>
            invokes.Add(new InvokeState { owner = owner, method = method, due = Time.time + delay, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (var i in invokes) if (ReferenceEquals(i.owner, owner) && (method == null || i.method == method)) i.cancelled = true;
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            invokes.Any(i => !i.cancelled && ReferenceEquals(i.owner, owner) && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.cancelled || i.owner == null) { i.cancelled = true; continue; }
                if (Time.time < i.due) continue;
                if (i.owner.isActiveAndEnabled || i.repeat < 0f) Call(i.owner, i.method);
                if (i.repeat >= 0f) i.due += Mathf.Max(i.repeat, FrameTime); else i.cancelled = true;
            }
            invokes.RemoveAll(i => i.cancelled);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Engine.CoroutineState state;
        internal Coroutine(Engine.CoroutineState s) { state = s; }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Frame never calls FixedUpdate, and a coroutine that yields this resumes in the coroutine
    /// pass after Update like a plain yield, unlike Unity, which resumes it after the physics
    /// step's FixedUpdate calls.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds; internal float until;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        internal readonly float seconds; internal float until;
        public WaitForSecondsRealtime(float time) { seconds = time; until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public bool allowSceneActivation = true;
        public int priority;
        public virtual bool isDone => done;
        /// <summary>
        /// Progress here jumps from 0 to 1 on completion, unlike Unity, which reports values in
        /// between while an operation is loading.
        /// </summary>
        public virtual float progress => done ? 1f : 0f;
        public event Action<AsyncOperation> completed;
        internal void Complete() { done = true; completed?.Invoke(this); }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// Here unscaledTime and unscaledDeltaTime follow timeScale just as time does, unlike
        /// Unity, where they ignore it; with timeScale 0 they stop advancing.
        /// </summary>
        public static float unscaledTime => time;
        public static float unscaledDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = Engine.FrameTime;
        public static float fixedTime => time;
        public static float timeSinceLevelLoad => time - levelLoadTime;
        /// <summary>
        /// realtimeSinceStartup is the scaled game clock in this stub, unlike Unity's real clock,
        /// which ignores timeScale, so WaitForSecondsRealtime also slows or pauses with timeScale.
        /// </summary>
        public static float realtimeSinceStartup => time;
        public static double timeAsDouble => time;
        public static float smoothDeltaTime => deltaTime;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        static float levelLoadTime;
        /// <summary>
        /// The clock always moves by the fixed step times timeScale, so time, deltaTime and
        /// frameCount depend only on how many frames ran, unlike Unity, where deltaTime follows the
        /// real length of each frame; at timeScale 1, fifty frames make one second.
        /// </summary>
        internal static void Advance(float dt) { deltaTime = dt * timeScale; time += deltaTime; frameCount++; }
        internal static void SceneLoaded() { levelLoadTime = time; }
        internal static void Reset() { time = 0f; deltaTime = 0f; frameCount = 0; levelLoadTime = 0f; timeScale = 1f; }
    }
}
