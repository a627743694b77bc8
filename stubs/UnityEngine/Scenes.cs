// Stand-in for UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode, SceneUtility) and AsyncOperation.
// The host registers scenes as (index, name, builder). A load runs at the start of the next frame: the old scene's
// objects are destroyed (not DontDestroyOnLoad ones), the builder runs, Awake/OnEnable follow, then sceneLoaded.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> m_Completed;
        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        internal void Finish()
        {
            progress = 1f;
            isDone = true;
            try { m_Completed?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handle;
        internal Scene(int handle) { this.handle = handle; }
        SceneManager.SceneData Data => SceneManager.Data(handle);
        public string name => Data?.name;
        public int buildIndex => Data?.index ?? -1;
        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return Engine.LiveObjects().Where(g => g.transform.parent == null && g.sceneHandle == h).ToArray();
        }
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal class SceneData { public int handle, index; public string name; }
        class Request { public int index; public LoadSceneMode mode; public AsyncOperation op; }

        static readonly SortedDictionary<int, (string name, Action build)> registry = new SortedDictionary<int, (string, Action)>();
        static readonly List<SceneData> scenes = new List<SceneData>();
        static readonly List<Request> syncLoads = new List<Request>();
        static readonly List<Request> asyncLoads = new List<Request>();
        static readonly SceneData dontDestroy = new SceneData { handle = 1, index = -1, name = "DontDestroyOnLoad" };
        static SceneData active, building;
        static int nextHandle = 2;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        static SceneManager() => Reset();

        internal static void Register(int index, string name, Action build) => registry[index] = (name, build);
        internal static SceneData Data(int handle) => handle == 1 ? dontDestroy : scenes.FirstOrDefault(s => s.handle == handle);
        internal static string GetSceneNameOf(int index) => registry.TryGetValue(index, out var r) ? r.name : null;
        internal static int HandleForNewObject() => (building ?? active).handle;

        internal static void Reset()
        {
            scenes.Clear(); syncLoads.Clear(); asyncLoads.Clear();
            active = new SceneData { handle = nextHandle++, index = -1, name = "" };
            scenes.Add(active);
            building = null;
        }

        /// <summary>
        /// Counts up to the highest registered index plus one, so registering only indices 0 and 3
        /// gives 4, whereas Unity returns the number of scenes listed in the build settings.
        /// </summary>
        public static int sceneCountInBuildSettings => registry.Count == 0 ? 0 : registry.Keys.Max() + 1;
        public static Scene GetActiveScene() => new Scene(active.handle);

        static bool Check(int index)
        {
            if (registry.ContainsKey(index)) return true;
            Debug.LogError($"Scene with build index {index} couldn't be loaded because it has not been added to the build settings.");
            return false;
        }

        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (Check(sceneBuildIndex)) syncLoads.Add(new Request { index = sceneBuildIndex, mode = mode });
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (!Check(sceneBuildIndex)) return null;
            var op = new AsyncOperation();
            asyncLoads.Add(new Request { index = sceneBuildIndex, mode = mode, op = op });
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName) => Unload(scenes.FirstOrDefault(s => s.name == sceneName));

        /// <summary>
        /// Destroys the scene's objects and finishes the operation before returning, whereas
        /// Unity's UnloadSceneAsync unloads over later frames.
        /// </summary>
        static AsyncOperation Unload(SceneData d)
        {
            if (d == null || d == dontDestroy || scenes.Count < 2) { Debug.LogError("Unloading the scene is not possible."); return null; }
            var op = new AsyncOperation();
            DestroyScene(d);
            if (active == d) active = scenes[0];
            op.Finish();
            return op;
        }

        static void DestroyScene(SceneData d)
        {
            foreach (var g in new Scene(d.handle).GetRootGameObjects()) Engine.DestroyNow(g);
            scenes.Remove(d);
            Raise(() => sceneUnloaded?.Invoke(new Scene(d.handle)));
        }

        internal static void MoveToDontDestroy(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            if (g == null) return;
            SetSceneOfTree(g.Root, dontDestroy.handle);
        }
        internal static void SetSceneOfTree(GameObject g, int handle)
        {
            foreach (var x in g.Subtree(true)) x.sceneHandle = handle;
        }

        /// <summary>Called at the start of each frame: runs queued loads, moves async loads on.</summary>
        internal static void ProcessLoads()
        {
            var queued = syncLoads.ToArray();
            syncLoads.Clear();
            foreach (var r in queued) DoLoad(r.index, r.mode);
            if (asyncLoads.Count == 0) return;
            var a = asyncLoads[0];
            // Progress rises by a fixed 0.3 per frame for the first queued async load only (0.3,
            // 0.6, 0.9, so it loads on the third frame), while Unity reports the actual loading
            // progress.
            a.op.progress = Math.Min(0.9f, a.op.progress + 0.3f);
            if (a.op.progress >= 0.9f && a.op.allowSceneActivation)
            {
                asyncLoads.RemoveAt(0);
                DoLoad(a.index, a.mode);
                a.op.Finish();
            }
        }

        internal static void LoadNow(int index) { if (Check(index)) DoLoad(index, LoadSceneMode.Single); }

        static void DoLoad(int index, LoadSceneMode mode)
        {
            var (name, build) = registry[index];
            var old = active;
            if (mode == LoadSceneMode.Single)
                foreach (var s in scenes.ToArray()) DestroyScene(s);
            var d = new SceneData { handle = nextHandle++, index = index, name = name };
            scenes.Add(d);
            if (mode == LoadSceneMode.Single) active = d;
            building = d;
            try { Engine.Deferred(() => { try { build?.Invoke(); } catch (Exception e) { Debug.LogException(e); } }); }
            finally { building = null; }
            var scene = new Scene(d.handle);
            foreach (var h in sceneLoaded?.GetInvocationList() ?? Array.Empty<Delegate>())
                Raise(() => ((UnityAction<Scene, LoadSceneMode>)h)(scene, mode));
            if (mode == LoadSceneMode.Single) Raise(() => activeSceneChanged?.Invoke(new Scene(old.handle), scene));
        }

        static void Raise(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public static class SceneUtility
    {
        /// <summary>
        /// Builds the path from the registered name under a fixed Assets/Scenes folder, while Unity
        /// returns the scene's actual asset path from the build settings.
        /// </summary>
        public static string GetScenePathByBuildIndex(int buildIndex) =>
            SceneManager.sceneCountInBuildSettings > buildIndex && buildIndex >= 0 && SceneManager.GetSceneNameOf(buildIndex) is string n ? $"Assets/Scenes/{n}.unity" : "";
    }
}
