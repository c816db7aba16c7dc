// Stand-in for UnityEngine.SceneManagement: scenes built by registered builders (stand-in only Register).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>One loaded (or loading) scene, the prefab pseudo-scene, or DontDestroyOnLoad.</summary>
    internal sealed class SceneData
    {
        internal static readonly SceneData Prefabs = new SceneData("(prefabs)");
        internal static readonly SceneData DontDestroy = new SceneData("DontDestroyOnLoad") { isLoaded = true };
        internal static readonly List<SceneData> s_loaded = new List<SceneData>();
        internal static SceneData active;

        internal readonly string name;
        internal bool isLoaded;

        internal SceneData(string name)
        {
            this.name = name;
        }

        internal static void ResetAll()
        {
            s_loaded.Clear();
            active = new SceneData("Untitled") { isLoaded = true };
            s_loaded.Add(active);
        }

        static SceneData()
        {
            ResetAll();
        }

        internal List<GameObject> Roots()
        {
            return Engine.s_gameObjects.Where(g => !g.m_destroyed && g.transform.parent == null && g.m_scene == this).ToList();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        readonly SceneData m_data;

        internal Scene(SceneData data)
        {
            m_data = data;
        }

        internal SceneData data
        {
            get { return m_data; }
        }

        public string name
        {
            get { return m_data?.name; }
        }

        public bool isLoaded
        {
            get { return m_data != null && m_data.isLoaded; }
        }

        public bool IsValid()
        {
            return m_data != null && m_data != SceneData.Prefabs;
        }

        public GameObject[] GetRootGameObjects()
        {
            return m_data == null ? new GameObject[0] : m_data.Roots().ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.m_data == b.m_data; }
        public static bool operator !=(Scene a, Scene b) { return a.m_data != b.m_data; }
        public override bool Equals(object other) { return other is Scene s && s.m_data == m_data; }
        public override int GetHashCode() { return m_data == null ? 0 : m_data.GetHashCode(); }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
        static readonly List<(AsyncOperation op, Action work)> s_queue = new List<(AsyncOperation, Action)>();

        /// <summary>Stand-in only: registers the code that lays out a scene's objects (kept across Engine.Reset).</summary>
        public static void Register(string name, Action build)
        {
            s_builders[name] = build;
        }

        public static Scene GetActiveScene()
        {
            return new Scene(SceneData.active);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !scene.data.isLoaded || scene.data == SceneData.DontDestroy)
                return false;
            SceneData.active = scene.data;
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(SceneData.s_loaded.FirstOrDefault(s => s.name == name));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!s_builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            s_queue.Add((op, () =>
            {
                if (mode == LoadSceneMode.Single)
                    foreach (SceneData s in SceneData.s_loaded.ToArray())
                        Unload(s);
                SceneData data = Build(sceneName);
                if (mode == LoadSceneMode.Single)
                    SceneData.active = data;
            }));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (scene.data == null || !scene.data.isLoaded)
                return null;
            var op = new AsyncOperation();
            s_queue.Add((op, () => Unload(scene.data)));
            return op;
        }

        /// <summary>Builds a registered scene at once and returns it; the first one built becomes active.</summary>
        internal static SceneData Build(string name)
        {
            Action build;
            if (!s_builders.TryGetValue(name, out build))
                throw new ArgumentException("No scene registered as '" + name + "'");
            var data = new SceneData(name);
            SceneData.s_loaded.Add(data);
            SceneData previous = SceneData.active;
            bool first = previous.name == "Untitled" && previous.Roots().Count == 0;
            SceneData.active = data;
            Engine.BeginBuild();
            try
            {
                build();
            }
            finally
            {
                data.isLoaded = true;
                Engine.EndBuild();
                if (!first && previous.isLoaded)
                    SceneData.active = previous;
                if (first)
                    SceneData.s_loaded.Remove(previous);
            }
            return data;
        }

        static void Unload(SceneData data)
        {
            if (data == SceneData.DontDestroy || !data.isLoaded)
                return;
            foreach (GameObject go in data.Roots())
                Engine.DestroyNow(go);
            data.isLoaded = false;
            SceneData.s_loaded.Remove(data);
            // Through UnloadSceneAsync this also takes the last loaded scene, leaving a new empty
            // Untitled scene active that is not in s_loaded; Unity does not unload the last loaded
            // scene.
            if (SceneData.active == data)
                SceneData.active = SceneData.s_loaded.FirstOrDefault(s => s != SceneData.DontDestroy) ?? new SceneData("Untitled") { isLoaded = true };
        }

        /// <summary>Moves the queued loads and unloads on, one at a time, a few frames each.</summary>
        internal static void AdvanceOperations()
        {
            if (s_queue.Count == 0)
                return;
            var (op, work) = s_queue[0];
            op.m_frames++;
            // Progress climbs 0.3, 0.6, 0.9 over the first three frames, and the work runs on the
            // fourth frame, or on the first frame after that once allowSceneActivation is true;
            // Unity's progress follows the actual loading instead.
            if (op.m_frames < 4 || !op.allowSceneActivation)
            {
                op.m_progress = Mathf.Min(0.9f, op.m_frames * 0.3f);
                return;
            }
            s_queue.RemoveAt(0);
            work();
            op.Complete();
        }

        internal static void Reset()
        {
            s_queue.Clear();
        }
    }
}
