// Stand-in for Unity's player loop: object registry, lifecycle messages, the frame loop (stand-in only API).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>A list of actions that also takes += and -=.</summary>
    public sealed class ActionList : List<Action>
    {
        public static ActionList operator +(ActionList list, Action action)
        {
            list.Add(action);
            return list;
        }

        public static ActionList operator -(ActionList list, Action action)
        {
            list.Remove(action);
            return list;
        }

        internal void Run()
        {
            foreach (Action a in ToArray())
                a();
        }
    }

    /// <summary>Stand-in only: drives the engine (the host and the tests call it).</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> s_gameObjects = new List<GameObject>();
        internal static readonly List<Component> s_components = new List<Component>();

        static int s_buildDepth;
        static readonly List<Component> s_pendingAwake = new List<Component>();
        static readonly List<(Object obj, float time)> s_pendingDestroy = new List<(Object, float)>();

        /// <summary>Static resets of other stand-ins, run by Reset.</summary>
        public static ActionList onReset = new ActionList();

        /// <summary>Run each frame after the coroutines, before LateUpdate (Animator advances here).</summary>
        public static ActionList onAfterUpdate = new ActionList();

        /// <summary>Set by Application.Quit().</summary>
        public static bool quitRequested;

        /// <summary>Destroys everything and clears scenes, time, input, prefs cache and coroutines.</summary>
        public static void Reset()
        {
            // Silent: no game code runs while the engine is cleared.
            foreach (GameObject go in s_gameObjects)
            {
                go.m_destroyed = true;
                foreach (Component c in go.m_components)
                {
                    c.m_destroyed = true;
                    if (c is MonoBehaviour mb)
                        mb.m_coroutines.Clear();
                }
            }
            s_gameObjects.Clear();
            s_components.Clear();
            s_pendingAwake.Clear();
            s_pendingDestroy.Clear();
            s_buildDepth = 0;
            quitRequested = false;
            SceneData.ResetAll();
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Event.current = null;
            onReset.Run();
        }

        /// <summary>Runs every static [RuntimeInitializeOnLoadMethod] of the game, stand-in and host assemblies.</summary>
        public static void Start()
        {
            foreach (Assembly asm in OurAssemblies())
            {
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type t in types)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() != null && m.GetParameters().Length == 0)
                        {
                            try
                            {
                                m.Invoke(null, null);
                            }
                            catch (TargetInvocationException e)
                            {
                                Debug.LogException(e.InnerException);
                            }
                        }
            }
        }

        static bool IsOurs(AssemblyName n, Func<AssemblyName[]> references)
        {
            return n.Name == "Game" || n.Name == "Stubs" || n.Name == "Host" || references().Any(r => r.Name == "Stubs");
        }

        /// <summary>Game, Stubs, Host and every assembly referring to Stubs, loading referenced ones not loaded yet.</summary>
        static List<Assembly> OurAssemblies()
        {
            var found = new Dictionary<string, Assembly>();
            var todo = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies().Where(a => IsOurs(a.GetName(), a.GetReferencedAssemblies)));
            while (todo.Count > 0)
            {
                Assembly asm = todo.Dequeue();
                if (found.ContainsKey(asm.GetName().Name))
                    continue;
                found[asm.GetName().Name] = asm;
                foreach (AssemblyName r in asm.GetReferencedAssemblies())
                {
                    if (found.ContainsKey(r.Name) || r.Name.StartsWith("System") || r.Name.StartsWith("Microsoft") || r.Name.StartsWith("xunit"))
                        continue;
                    try
                    {
                        Assembly loaded = Assembly.Load(r);
                        if (IsOurs(loaded.GetName(), loaded.GetReferencedAssemblies))
                            todo.Enqueue(loaded);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return found.Values.OrderBy(a => a.GetName().Name == "Stubs" ? 0 : a.GetName().Name == "Game" ? 1 : 2).ToList();
        }

        /// <summary>Builds a registered scene at once (Awake/OnEnable after the builder returns).</summary>
        public static void LoadScene(string name)
        {
            SceneManager.Build(name);
        }

        /// <summary>Defers Awake/OnEnable of added components until the matching EndBuild.</summary>
        public static void BeginBuild()
        {
            s_buildDepth++;
        }

        public static void EndBuild()
        {
            if (s_buildDepth == 0 || --s_buildDepth > 0)
                return;
            List<Component> pending = s_pendingAwake.ToList();
            s_pendingAwake.Clear();
            foreach (Component c in pending)
                Awaken(c);
        }

        // ---- the frame ----

        /// <summary>One frame of dt seconds of real time.</summary>
        public static void Step(float dt)
        {
            Time.Advance(dt);
            SceneManager.AdvanceOperations();

            foreach (Component c in Live())
                if (!c.m_started && c.m_enabledCalled && c.m_enabledFrame < Time.frameCount && Ready(c))
                {
                    c.m_started = true;
                    Messages.Send(c, "Start", null);
                }

            // Unity runs FixedUpdate on a fixed timestep, zero or more times a frame; here it runs
            // once per Step whenever deltaTime is positive, and not at all when it is zero.
            if (Time.deltaTime > 0f)
                Pass("FixedUpdate");
            // Unity steps physics after each fixed update; here Simulate is called once per Step,
            // whether or not FixedUpdate ran.
            Physics.Simulate();
            Pass("Update");
            RunCoroutines(false);
            onAfterUpdate.Run();
            Pass("LateUpdate");

            foreach (Event e in Input.TakeEvents())
            {
                Event.current = e;
                Pass("OnGUI");
            }
            Event.current = null;

            RunCoroutines(true);
            RunDestroys();
            Input.EndFrame();
        }

        static bool Ready(Component c)
        {
            return !c.m_destroyed && c.isEnabled && c.m_gameObject.live;
        }

        /// <summary>Cleared when a component is added: s_components is kept in execution order (stable), sorted again on the next pass.</summary>
        internal static bool s_sorted;

        static IEnumerable<Component> Live()
        {
            if (!s_sorted)
            {
                List<Component> sorted = s_components.OrderBy(c => ExecutionOrder(c.GetType())).ToList();
                s_components.Clear();
                s_components.AddRange(sorted);
                s_sorted = true;
            }
            var list = new List<Component>();
            foreach (Component c in s_components)
                if (!c.m_destroyed && c.m_gameObject.live)
                    list.Add(c);
            return list;
        }

        static readonly Dictionary<Type, int> s_order = new Dictionary<Type, int>();

        static int ExecutionOrder(Type t)
        {
            if (!s_order.TryGetValue(t, out int o))
                s_order[t] = o = t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
            return o;
        }

        static void Pass(string message)
        {
            foreach (Component c in Live())
                if (c.m_started && Ready(c) && Messages.Has(c, message))
                    Messages.Send(c, message, null);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Component c in Live())
                if (c is MonoBehaviour mb && mb.m_coroutines.Count > 0)
                    foreach (Coroutine co in mb.m_coroutines.ToArray())
                        if (!c.m_destroyed && c.m_gameObject.live)
                            co.Tick(endOfFrame);
        }

        // ---- lifecycle ----

        internal static void ComponentAdded(Component c)
        {
            if (!c.m_gameObject.live)
                return;
            if (s_buildDepth > 0)
                s_pendingAwake.Add(c);
            else
                Awaken(c);
        }

        /// <summary>Awake (once) and OnEnable for a component whose object is live.</summary>
        static void Awaken(Component c)
        {
            if (c.m_destroyed || !c.m_gameObject.live)
                return;
            if (!c.m_awoken)
            {
                c.m_awoken = true;
                Messages.Send(c, "Awake", null);
            }
            if (!c.m_destroyed && c.m_gameObject.live && c.isEnabled && !c.m_enabledCalled)
                Enable(c);
        }

        static void Enable(Component c)
        {
            c.m_enabledCalled = true;
            c.m_enabledFrame = Time.frameCount;
            Messages.Send(c, "OnEnable", null);
        }

        static void Disable(Component c)
        {
            c.m_enabledCalled = false;
            Messages.Send(c, "OnDisable", null);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_destroyed || !b.m_gameObject.live || !b.m_awoken)
                return;
            if (b.enabled && !b.m_enabledCalled)
                Enable(b);
            else if (!b.enabled && b.m_enabledCalled)
                Disable(b);
        }

        /// <summary>Applies a change to go's active state or parent and sends the messages it causes.</summary>
        internal static void ChangeHierarchy(GameObject go, Action change)
        {
            var tree = new List<GameObject>();
            GameObject.AddTree(go, tree);
            var was = tree.Select(g => g.live).ToArray();
            change();
            for (int i = 0; i < tree.Count; i++)
            {
                GameObject g = tree[i];
                bool now = g.live;
                if (was[i] && !now)
                {
                    foreach (Component c in g.m_components.ToArray())
                    {
                        if (c.m_enabledCalled)
                            Disable(c);
                        if (c is MonoBehaviour mb)
                            mb.StopAllCoroutines();
                    }
                }
                else if (!was[i] && now)
                {
                    foreach (Component c in g.m_components.ToArray())
                    {
                        if (s_buildDepth > 0)
                        {
                            if (!s_pendingAwake.Contains(c))
                                s_pendingAwake.Add(c);
                        }
                        else
                            Awaken(c);
                    }
                }
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float t)
        {
            s_pendingDestroy.Add((obj, Time.time + t));
        }

        static void RunDestroys()
        {
            var due = s_pendingDestroy.Where(p => p.time <= Time.time).ToList();
            s_pendingDestroy.RemoveAll(p => p.time <= Time.time);
            foreach (var p in due)
                if (p.obj)
                    DestroyNow(p.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed)
                return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.m_children.ToArray())
                    DestroyNow(child.gameObject);
                bool live = go.live;
                foreach (Component c in go.m_components.ToArray())
                    DestroyComponent(c, live);
                if (go.transform.m_parent != null)
                    go.transform.m_parent.m_children.Remove(go.transform);
                go.m_destroyed = true;
                s_gameObjects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + c.name + "'.");
                    return;
                }
                DestroyComponent(c, c.m_gameObject.live);
                c.m_gameObject.m_components.Remove(c);
            }
            else
                obj.m_destroyed = true;
        }

        static void DestroyComponent(Component c, bool live)
        {
            if (c.m_destroyed)
                return;
            if (live && c.m_enabledCalled)
                Disable(c);
            if (c is MonoBehaviour mb)
                mb.StopAllCoroutines();
            if (c.m_awoken)
                Messages.Send(c, "OnDestroy", null);
            c.m_destroyed = true;
            s_components.Remove(c);
        }

        // ---- find ----

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return s_gameObjects.Where(g => !g.m_destroyed && g.live).ToList();
        }

        /// <summary>Scene objects of a type (GameObject or component), active ones unless includeInactive.</summary>
        internal static List<Object> FindObjects(Type type, bool includeInactive)
        {
            var list = new List<Object>();
            foreach (GameObject go in s_gameObjects)
            {
                if (go.m_destroyed || (includeInactive ? go.isPrefab : !go.live))
                    continue;
                if (type.IsInstanceOfType(go))
                    list.Add(go);
                foreach (Component c in go.m_components)
                    if (!c.m_destroyed && type.IsInstanceOfType(c))
                        list.Add(c);
            }
            return list;
        }
    }
}
