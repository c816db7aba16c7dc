// Stand-in for UnityEngine.GameObject: components, active state, tags, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal SceneData m_scene; // only meaningful on a root object
        string m_tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, SceneData.active)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, SceneData.active)
        {
            foreach (Type t in components)
                AddComponent(t);
        }

        internal GameObject(string name, SceneData scene)
        {
            m_name = name;
            m_scene = scene;
            m_components.Add(new Transform { m_gameObject = this });
            Engine.s_gameObjects.Add(this);
        }

        /// <summary>Stand-in only: takes this object out of every scene (never updated, never found).</summary>
        public GameObject MakePrefab()
        {
            transform.SetParent(null, true);
            m_scene = SceneData.Prefabs;
            return this;
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return (Transform)m_components[0]; }
        }

        public Scene scene
        {
            get { return new Scene(sceneData); }
        }

        internal SceneData sceneData
        {
            get { return transform.root.gameObject.m_scene; }
        }

        internal bool isPrefab
        {
            get { return sceneData == SceneData.Prefabs; }
        }

        public string tag
        {
            get { return m_tag; }
            // Unity rejects a tag that is not defined in the project's tag list; this stub stores
            // any string.
            set { m_tag = value; }
        }

        /// <summary>
        /// Unity accepts only layers 0 to 31 and logs an error otherwise; this stub stores any int.
        /// </summary>
        public int layer { get; set; }

        public bool CompareTag(string tag)
        {
            return m_tag == tag;
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_activeSelf || m_destroyed)
                    return false;
                Transform p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        /// <summary>Active in a scene (not a prefab): gets messages and is found.</summary>
        internal bool live
        {
            get
            {
                // One walk up to the root, on the fields: the engine asks this of every component several times a frame.
                for (GameObject g = this; ; g = g.transform.m_parent.m_gameObject)
                {
                    if (!g.m_activeSelf || g.m_destroyed)
                        return false;
                    if ((object)g.transform.m_parent == null)
                        return g.m_scene != SceneData.Prefabs;
                }
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
                return;
            Engine.ChangeHierarchy(this, () => m_activeSelf = value);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform))
                return transform;
            if (type == typeof(RectTransform))
            {
                if (transform is RectTransform)
                    return transform;
                var rt = new RectTransform();
                transform.MoveInto(rt);
                m_components[0] = rt;
                return rt;
            }
            // Unlike Unity, no [RequireComponent] dependencies are added and
            // [DisallowMultipleComponent] is not checked, so duplicates and missing requirements
            // pass silently.
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            Engine.s_components.Add(c);
            Engine.s_sorted = false;
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (!c.m_destroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            return Collect<T>(this, false, false).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return Collect<T>(this, true, false).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Collect<T>(this, true, includeInactive).ToArray();
        }

        internal static List<T> Collect<T>(GameObject go, bool children, bool includeInactive)
        {
            var list = new List<T>();
            var objects = new List<GameObject>();
            if (children)
                AddTree(go, objects);
            else
                objects.Add(go);
            foreach (GameObject o in objects)
            {
                if (children && !includeInactive && !o.activeInHierarchy)
                    continue;
                foreach (Component c in o.m_components)
                    if (!c.m_destroyed && c is T t)
                        list.Add(t);
            }
            return list;
        }

        internal static void AddTree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.m_children)
                AddTree(child.gameObject, into);
        }

        // ---- find ----

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                string first = path.Split('/')[0];
                foreach (GameObject go in Engine.LiveObjects())
                {
                    if (go.transform.parent != null || go.name != first || !go.activeInHierarchy)
                        continue;
                    Transform t = first == path ? go.transform : go.transform.Find(path.Substring(first.Length + 1));
                    if (t != null && t.gameObject.activeInHierarchy)
                        return t.gameObject;
                }
                return null;
            }
            return Engine.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        // ---- messages ----

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
                foreach (Component c in m_components.ToArray())
                    if (!c.m_destroyed)
                        received |= Messages.Send(c, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
