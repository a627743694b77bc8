// Stand-in for Unity's player loop: the lifecycle (Awake/OnEnable/Start/Update.../OnDisable/OnDestroy called by
// reflection), the frame loop stepped by the host (EngineHost.Step), coroutines and yield instructions, Invoke,
// Time, end-of-frame destruction and Instantiate's cloning of GameObject trees.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The host's handle on the engine: frame steps, scenes, input, prefabs, tween hook.</summary>
    public static class EngineHost
    {
        /// <summary>Raised each frame after LateUpdate, before end-of-frame and destroys: (scaled dt, unscaled dt).</summary>
        public static event Action<float, float> TweenUpdate;
        /// <summary>Set when the game calls Application.Quit().</summary>
        public static bool QuitRequested { get; internal set; }
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>Runs one frame of dt seconds (unscaled; Time.deltaTime = dt * timeScale, not clamped).</summary>
        public static void Step(float dt) => Engine.Step(dt);
        public static void RegisterScene(int index, string name, Action build) => SceneManager.Register(index, name, build);
        /// <summary>Loads a registered scene at once (e.g. the first scene at start-up).</summary>
        public static void LoadSceneNow(int index) => SceneManager.LoadNow(index);
        public static void LogException(Exception e) => Debug.LogException(e);

        /// <summary>A prefab asset: outside every scene, gets no lifecycle, is not found by Find*; Instantiate clones it.</summary>
        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            GameObject g = null;
            Engine.Deferred(() => { g = new GameObject(name, components); g.isAsset = true; });
            return g;
        }
        public static void MakePrefab(GameObject g) { g.Root.isAsset = true; Engine.RefreshTree(g.Root); }

        /// <summary>Gives an animator its states, rules and animation events (shared by its clones).</summary>
        public static void SetAnimatorClips(Animator animator, AnimatorClipTable table) => animator.SetTable(table);
        public static void SetKey(KeyCode key, bool down) => Input.Set(key, down);
        public static void SetMouseButton(int button, bool down) => Input.Set(KeyCode.Mouse0 + button, down);
        public static void SetMousePosition(Vector3 position) => Input.mousePos = position;
        public static string PersistentDataPath { get => Application.persistentDataPath; set => Application.dataPathOverride = value; }
        /// <summary>Ends play: OnApplicationQuit to every script, then every object is destroyed.</summary>
        public static void Shutdown() { Engine.Broadcast("OnApplicationQuit", null); Engine.Clear(); }
        /// <summary>Destroys everything and resets time, input, scenes and PlayerPrefs' cache (scene list stays).</summary>
        public static void Reset() { Engine.Clear(); }

        internal static void RaiseTween(float dt, float udt) => TweenUpdate?.Invoke(dt, udt);
        internal static void RaiseQuit() => QuitRequested = true;
    }

    public static class Time
    {
        internal static float dt, udt, t, ut, fixedT;
        internal static bool inFixed;
        public static float deltaTime => inFixed ? fixedDeltaTime : dt;
        public static float unscaledDeltaTime => udt;
        public static float time => inFixed ? fixedT : t;
        public static float unscaledTime => ut;
        /// <summary>
        /// This is the same as unscaledTime, so it only moves when a frame is stepped. In Unity it
        /// follows the real clock even within a frame.
        /// </summary>
        public static float realtimeSinceStartup => ut;
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        internal static void Reset() { dt = udt = t = ut = fixedT = 0; frameCount = 0; timeScale = 1; fixedDeltaTime = 0.02f; inFixed = false; }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float end = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (end < 0) end = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < end) return true;
                end = -1;
                return false;
            }
        }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal Wait kind;
        internal float until;
        internal int frame;
        internal object waitObj;
        internal enum Wait { Frame, Time, EndOfFrame, Fixed, Custom, Coroutine, Async }
    }

    /// <summary>The engine's state and loop (internal; the host uses EngineHost).</summary>
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Component> tickers = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<(Object obj, float time)> delayedDestroy = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int deferDepth;
        static float fixedAccumulator;
        static readonly HashSet<(GameObject, Type)> adding = new HashSet<(GameObject, Type)>();

        class InvokeEntry { public MonoBehaviour mb; public string name; public float time, rate; public bool dead; }

        internal static void Register(GameObject g) => objects.Add(g);
        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(g => !g.m_Destroyed && !g.IsAsset);

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            bool wantGo = type.IsAssignableFrom(typeof(GameObject));
            for (int i = 0; i < objects.Count; i++)
            {
                var g = objects[i];
                if (g.m_Destroyed || (includeInactive ? g.IsAsset : !g.activeInHierarchy)) continue;
                if (wantGo) yield return g;
                for (int k = 0; k < g.components.Count; k++)
                {
                    var c = g.components[k];
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
                }
            }
        }

        // ---------------- lifecycle ----------------
        internal static void Deferred(Action build)
        {
            deferDepth++;
            try { build(); }
            finally { deferDepth--; }
            if (deferDepth == 0) RefreshAll();
        }
        internal static void RefreshAll()
        {
            foreach (var g in objects.ToArray())
                if (!g.m_Destroyed) foreach (var c in g.components.ToArray()) UpdateState(c);
        }
        internal static void RefreshTree(GameObject g)
        {
            if (deferDepth > 0) return;
            foreach (var x in g.Subtree(true).ToArray())
                foreach (var c in x.components.ToArray()) UpdateState(c);
        }

        internal static Component AddComponent(GameObject g, Type type)
        {
            if (g == null || g.m_Destroyed) return null;
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError($"AddComponent: '{type?.Name}' is not a component type that can be added.");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type)) return type == typeof(RectTransform) ? MakeRectTransform(g) : g.transform;
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && g.GetComponent(type) != null)
            {
                Debug.LogWarning($"Can't add component '{type.Name}' to {g.name} because such a component is already added.");
                return null;
            }
            adding.Add((g, type)); // components that require each other (A needs B, B needs A) are added once
            try
            {
                foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                    if (rc.m_Type0 is Type req && !req.IsAbstract && g.GetComponent(req) == null && !adding.Contains((g, req))) AddComponent(g, req);
            }
            finally { adding.Remove((g, type)); }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = g;
            g.components.Add(c);
            if (c is MonoBehaviour mb) { InitSerializedFields(mb); behaviours.Add(mb); }
            UpdateState(c);
            return c;
        }

        static RectTransform MakeRectTransform(GameObject g)
        {
            var old = g.transform;
            if (old is RectTransform r) return r;
            var rt = new RectTransform { go = g, parentTr = old.parentTr, localPos = old.localPos, localRot = old.localRot, localScl = old.localScl };
            rt.children.AddRange(old.children);
            foreach (var ch in rt.children) ch.parentTr = rt;
            if (old.parentTr != null) old.parentTr.children[old.parentTr.children.IndexOf(old)] = rt;
            g.components[0] = rt;
            old.m_Destroyed = true;
            return rt;
        }

        /// <summary>Brings a component's Awake/OnEnable/OnDisable state in line with its object's activity.</summary>
        internal static void UpdateState(Component c)
        {
            if (deferDepth > 0 || c.m_Destroyed || c.go == null) return;
            var g = c.go;
            if (!c.awoken && g.activeInHierarchy)
            {
                c.awoken = true;
                try { c.EngineAwake(); } catch (Exception e) { Debug.LogException(e); }
                if (c is MonoBehaviour) Send(c, "Awake", null, false);
            }
            if (c.m_Destroyed) return;
            bool want = c.awoken && g.activeInHierarchy && c.EnabledFlag;
            if (want && !c.enabledState)
            {
                c.enabledState = true;
                try { c.EngineEnable(); } catch (Exception e) { Debug.LogException(e); }
                if (c is MonoBehaviour) Send(c, "OnEnable", null, false);
            }
            else if (!want && c.enabledState)
            {
                c.enabledState = false;
                if (c is MonoBehaviour) Send(c, "OnDisable", null, false);
                try { c.EngineDisable(); } catch (Exception e) { Debug.LogException(e); }
            }
            if (!g.activeInHierarchy && c is MonoBehaviour m) StopCoroutines(m, co => true);
        }

        /// <summary>The message method of that name (private ones too, up the class chain); prefers the given parameter count (0 or 1).</summary>
        internal static MethodInfo FindMethod(Type type, string name, int preferParams = 0)
        {
            if (methods.TryGetValue((type, name + preferParams), out var m)) return m;
            MethodInfo other = null;
            for (var t = type; t != null && m == null && t != typeof(Object); t = t.BaseType)
                foreach (var x in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (x.Name != name || x.IsGenericMethodDefinition) continue;
                    int n = x.GetParameters().Length;
                    if (n == preferParams) { m = x; break; }
                    if (n <= 1 && other == null) other = x;
                }
            return methods[(type, name + preferParams)] = m ?? other;
        }

        /// <summary>Calls a message method if the object has it; exceptions are logged. Returns whether it exists.</summary>
        internal static bool Send(Object target, string name, object arg, bool withArg)
        {
            var m = FindMethod(target.GetType(), name, withArg ? 1 : 0);
            if (m == null) return false;
            try
            {
                var ps = m.GetParameters();
                var r = m.Invoke(target, ps.Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        internal static void Broadcast(string message, object arg)
        {
            foreach (var mb in behaviours.ToArray())
                if (!mb.m_Destroyed && mb.go.activeInHierarchy) Send(mb, message, arg, arg != null);
        }

        static void CallAll(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.enabledState && mb.m_Started && !mb.m_Destroyed) Send(mb, message, null, false);
        }

        static void RunStarts()
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.enabledState && !mb.m_Started && !mb.m_Destroyed)
                {
                    mb.m_Started = true;
                    Send(mb, "Start", null, false);
                }
        }

        // ---------------- frame loop ----------------
        internal static void Step(float dt)
        {
            if (dt < 0) dt = 0;
            Time.udt = dt;
            Time.ut += dt;
            Time.dt = dt * Time.timeScale;
            Time.t += Time.dt;
            Time.frameCount++;
            Input.BeginFrame();
            SceneManager.ProcessLoads();
            RunStarts();
            if (Time.fixedDeltaTime > 0)
            {
                fixedAccumulator += Time.dt;
                // There is no cap on catch-up steps: a 1 s step at fixedDeltaTime 0.02 runs
                // FixedUpdate 50 times. Unity limits catch-up by Time.maximumDeltaTime. The 1e-6
                // tolerance keeps float drift from skipping a step.
                while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
                {
                    fixedAccumulator -= Time.fixedDeltaTime;
                    Time.fixedT += Time.fixedDeltaTime;
                    Time.inFixed = true;
                    try
                    {
                        CallAll("FixedUpdate");
                        Physics2D.StepPhysics(Time.fixedDeltaTime);
                        RunCoroutines(Coroutine.Wait.Fixed);
                    }
                    finally { Time.inFixed = false; }
                }
            }
            RunStarts();
            CallAll("Update");
            RunInvokes();
            RunCoroutines(Coroutine.Wait.Frame);
            foreach (var c in tickers.ToArray())
                if (c.enabledState && !c.m_Destroyed)
                    try { c.EngineTick(); } catch (Exception e) { Debug.LogException(e); }
            RunStarts();
            CallAll("LateUpdate");
            try { EngineHost.RaiseTween(Time.dt, Time.udt); } catch (Exception e) { Debug.LogException(e); }
            Camera.UpdateVisibility();
            RunCoroutines(Coroutine.Wait.EndOfFrame);
            ProcessDestroys();
        }

        // ---------------- coroutines ----------------
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (mb.m_Destroyed || !mb.go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{mb.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines)
                if (co.owner == (object)mb && !co.done && which(co)) co.done = true;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; break; }
                if (co.done) break;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                co.waitObj = top.Current;
                switch (top.Current)
                {
                    case WaitForSeconds w: co.kind = Coroutine.Wait.Time; co.until = Time.time + w.seconds; return;
                    case WaitForEndOfFrame _: co.kind = Coroutine.Wait.EndOfFrame; return;
                    case WaitForFixedUpdate _: co.kind = Coroutine.Wait.Fixed; return;
                    case CustomYieldInstruction cy:
                        try { _ = cy.keepWaiting; } catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                        co.kind = Coroutine.Wait.Custom;
                        return;
                    case Coroutine c: if (c.done) continue; co.kind = Coroutine.Wait.Coroutine; return;
                    case AsyncOperation _: co.kind = Coroutine.Wait.Async; return;
                    case IEnumerator e: co.stack.Push(e); continue;
                    default: co.kind = Coroutine.Wait.Frame; co.frame = Time.frameCount; return;
                }
            }
        }

        static void RunCoroutines(Coroutine.Wait phase)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.m_Destroyed || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                bool ready;
                if (phase != Coroutine.Wait.Frame) ready = co.kind == phase;
                else
                {
                    try
                    {
                        ready = co.kind switch
                        {
                            Coroutine.Wait.Frame => Time.frameCount > co.frame,
                            Coroutine.Wait.Time => Time.time >= co.until,
                            Coroutine.Wait.Custom => !((CustomYieldInstruction)co.waitObj).keepWaiting,
                            Coroutine.Wait.Coroutine => ((Coroutine)co.waitObj).done,
                            Coroutine.Wait.Async => ((AsyncOperation)co.waitObj).isDone,
                            _ => false
                        };
                    }
                    catch (Exception e) { Debug.LogException(e); co.done = true; continue; }
                }
                if (ready) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---------------- Invoke ----------------
        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate)
        {
            if (FindMethod(mb.GetType(), name) == null) { Debug.LogError($"Trying to Invoke method: {mb.GetType().Name}.{name} couldn't be called."); return; }
            invokes.Add(new InvokeEntry { mb = mb, name = name, time = Time.time + Math.Max(0, time), rate = rate });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string name)
        {
            foreach (var e in invokes) if (e.mb == (object)mb && (name == null || e.name == name)) e.dead = true;
        }
        static void RunInvokes()
        {
            foreach (var e in invokes.ToArray())
            {
                if (e.dead) continue;
                if (e.mb.m_Destroyed) { e.dead = true; continue; }
                if (Time.time < e.time) continue;
                if (e.rate > 0) e.time += e.rate; else e.dead = true;
                Send(e.mb, e.name, null, false);
            }
            invokes.RemoveAll(e => e.dead);
        }

        // ---------------- destroy ----------------
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj is null || obj.m_Destroyed) return;
            if (t > 0) delayedDestroy.Add((obj, Time.time + t));
            else if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        static void ProcessDestroys()
        {
            for (int i = delayedDestroy.Count - 1; i >= 0; i--)
                if (delayedDestroy[i].time <= Time.time) { pendingDestroy.Add(delayedDestroy[i].obj); delayedDestroy.RemoveAt(i); }
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            objects.RemoveAll(g => g.m_Destroyed);
            behaviours.RemoveAll(b => b.m_Destroyed);
            tickers.RemoveAll(b => b.m_Destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_Destroyed) return;
            switch (obj)
            {
                case GameObject g:
                    var tree = g.Subtree(true).ToArray();
                    var comps = tree.SelectMany(x => x.components.ToArray()).ToArray();
                    foreach (var c in comps) Disable(c);
                    foreach (var c in comps) if (c.awoken && c is MonoBehaviour) Send(c, "OnDestroy", null, false);
                    foreach (var c in comps) Kill(c);
                    foreach (var x in tree) x.m_Destroyed = true;
                    g.transform.parentTr?.children.Remove(g.transform);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not allowed.");
                    break;
                case Component c:
                    Disable(c);
                    if (c.awoken && c is MonoBehaviour) Send(c, "OnDestroy", null, false);
                    Kill(c);
                    c.go?.components.Remove(c);
                    break;
                case ScriptableObject so:
                    Send(so, "OnDisable", null, false);
                    Send(so, "OnDestroy", null, false);
                    so.m_Destroyed = true;
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }
        static void Disable(Component c)
        {
            if (!c.enabledState) return;
            c.enabledState = false;
            if (c is MonoBehaviour) Send(c, "OnDisable", null, false);
            try { c.EngineDisable(); } catch (Exception e) { Debug.LogException(e); }
        }
        static void Kill(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour mb) { StopCoroutines(mb, co => true); CancelInvoke(mb, null); }
        }

        /// <summary>Destroys every object and resets time, input and scenes.</summary>
        internal static void Clear()
        {
            for (int pass = 0; pass < 3; pass++) // objects made while tearing down (a service found missing) go too
                foreach (var g in objects.ToArray())
                    if (!g.m_Destroyed && g.transform.parentTr == null)
                        try { DestroyNow(g); } catch (Exception e) { Debug.LogException(e); }
            objects.Clear(); behaviours.Clear(); tickers.Clear(); coroutines.Clear(); invokes.Clear();
            pendingDestroy.Clear(); delayedDestroy.Clear();
            deferDepth = 0; fixedAccumulator = 0;
            Time.Reset();
            Input.Reset();
            SceneManager.Reset();
            PlayerPrefs.Unload();
            Physics2D.Reset();
            Camera.cameras.Clear();
            Camera.renderers.Clear();
            EngineHost.OpenedUrls.Clear();
            EngineHost.QuitRequested = false;
        }

        // ---------------- serialization helpers and Instantiate ----------------
        static readonly Assembly stubs = typeof(Engine).Assembly;
        static readonly HashSet<string> engineFields = new HashSet<string> { "go", "parentTr", "children", "awoken", "enabledState", "m_Started", "wasVisible" };

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
            && IsSerializableType(f.FieldType);

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            // Nested collections such as List<List<int>> or arrays of lists count as serializable
            // here, while Unity's serializer does not serialize nested collections.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return t == typeof(decimal);
            // Any struct counts as serializable here, even without [Serializable], whereas Unity
            // requires that attribute on custom structs.
            return t.IsValueType || t.IsSerializable;
        }

        internal static object CreateRaw(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        /// <summary>As Unity's serializer leaves a script: serialized lists/arrays empty, strings "", [Serializable] classes made.</summary>
        internal static void InitSerializedFields(object o, int depth = 0)
        {
            // Nesting stops after seven levels (depths 0 to 6), while Unity's serializer goes down
            // to a depth limit of ten.
            if (depth > 6) return;
            for (var t = o.GetType(); t != null && t.Assembly != stubs; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!IsSerialized(f) || f.GetValue(o) != null) continue;
                    var ft = f.FieldType;
                    object v = null;
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
                    else if (ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && ft != o.GetType())
                    {
                        try { v = CreateRaw(ft); InitSerializedFields(v, depth + 1); } catch { v = null; }
                    }
                    if (v != null) f.SetValue(o, v);
                }
        }

        internal static Object Clone(Object original, Transform parent, bool worldStays)
        {
            if (original is null || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)CreateRaw(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var src = original as GameObject ?? ((Component)original).go;
            GameObject root = null;
            deferDepth++;
            try
            {
                root = CloneTree(src, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map, 0);
                root.name = src.name + "(Clone)";
                var t = root.transform;
                if (parent != null)
                {
                    if (worldStays) { t.localPos = src.transform.position; t.localRot = src.transform.rotation; t.localScl = src.transform.lossyScale; }
                    t.SetParent(parent, worldStays);
                }
                else { t.localPos = src.transform.position; t.localRot = src.transform.rotation; t.localScl = src.transform.lossyScale; }
            }
            finally { deferDepth--; }
            if (deferDepth == 0) RefreshTree(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var g = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            g.activeSelfFlag = src.activeSelfFlag;
            g.tag = src.tag; g.layer = src.layer; g.isStatic = src.isStatic;
            map[src] = g;
            map[src.transform] = g.transform;
            CopyFields(src.transform, g.transform, map, 0);
            foreach (var c in src.components.Skip(1))
            {
                if (c.m_Destroyed) continue;
                var n = (Component)CreateRaw(c.GetType());
                n.go = g;
                g.components.Add(n);
                if (n is MonoBehaviour mb) behaviours.Add(mb);
                map[c] = n;
            }
            foreach (var ch in src.transform.children)
            {
                var cg = CloneTree(ch.go, map);
                cg.transform.parentTr = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (var t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool stub = t.Assembly == stubs;
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsStatic || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (stub ? engineFields.Contains(f.Name) && (t == typeof(Component) || t == typeof(Transform) || t == typeof(Renderer)) : !IsSerialized(f)) continue;
                    f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
                }
            }
        }

        static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Delegate d:
                    Delegate r = null;
                    foreach (var x in d.GetInvocationList())
                        r = Delegate.Combine(r, x.Target is Object to && map.TryGetValue(to, out var nt)
                            ? Delegate.CreateDelegate(x.GetType(), nt, x.Method) : x);
                    return r;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map, depth), i);
                    return na;
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || depth > 8) return v;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) l.Add(CloneValue(x, map, depth));
                return l;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return Activator.CreateInstance(t, v);
            if (t.IsValueType || !t.IsSerializable || (t.Namespace?.StartsWith("System") ?? false)) return v;
            var n = CreateRaw(t);
            CopyFields(v, n, map, depth + 1);
            return n;
        }
    }
}
