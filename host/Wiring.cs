// Fills the inspector references a scene file would hold, the way Unity's serializer leaves a
// scene: a reference to a game class the scene was built with once points at that object, any other unset
// reference gets a new object of its own, named after its field, under the component that refers to it
// (a guest is one character: each reference of that name points at it); an unset string gets its field name,
// arrays get one element, serializable classes and UnityEvents are created.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace Host
{
    public static class Wiring
    {
        // Made objects are filled two levels down: a made trigger's interactive still gets its outline.
        const int MaxDepth = 3;
        const int MaxNest = 7;
        static readonly Assembly s_game = typeof(AM.DaySystem.Day).Assembly;

        /// <summary>Fills the objects of a scene or a prefab; a new object goes under the component that refers to it.</summary>
        public static void Fill(IEnumerable<GameObject> roots)
        {
            new Filler(roots.ToList()).Run();
        }

        class Filler
        {
            readonly List<GameObject> m_roots;
            readonly Dictionary<string, GameObject> m_made = new Dictionary<string, GameObject>();
            readonly Queue<(Component, int)> m_work = new Queue<(Component, int)>();
            List<Component> m_all;
            int m_nest;
            Component m_owner;

            public Filler(List<GameObject> roots)
            {
                m_roots = roots;
            }

            public void Run()
            {
                m_all = m_roots.SelectMany(r => r.GetComponentsInChildren<Component>(true)).ToList();
                foreach (Component c in m_all.ToList())
                    m_work.Enqueue((c, 0));
                while (m_work.Count > 0)
                {
                    (Component c, int depth) = m_work.Dequeue();
                    m_owner = c;
                    if (c.GetType().Assembly == s_game)
                        FillFields(c, c.GetType(), depth);
                }
            }

            void FillFields(object target, Type type, int depth)
            {
                foreach (FieldInfo f in SerializedFields(type))
                {
                    object value = f.GetValue(target);
                    object filled = Fill(f.FieldType, value, f.Name, depth);
                    if (!ReferenceEquals(filled, value))
                        f.SetValue(target, filled);
                }
            }

            object Fill(Type t, object value, string name, int depth)
            {
                if (t == typeof(string))
                    return string.IsNullOrEmpty((string)value) ? name : value;
                if (typeof(Object).IsAssignableFrom(t))
                    return (value as Object) != null ? value : Resolve(t, name, depth);
                if (t.IsArray)
                {
                    Array a = (Array)value;
                    Type e = t.GetElementType();
                    if (a == null || a.Length == 0)
                    {
                        // No element when none can be made (past the depth limit): a scene holds no empty slot.
                        object element = Fill(e, null, name, depth);
                        a = Array.CreateInstance(e, element == null ? 0 : 1);
                        if (element != null)
                            a.SetValue(element, 0);
                        return a;
                    }
                    for (int i = 0; i < a.Length; i++)
                        if (Fillable(e) && !typeof(Object).IsAssignableFrom(e) && e != typeof(string))
                            a.SetValue(Fill(e, a.GetValue(i), name, depth), i);
                    return a;
                }
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    IList l = (IList)value ?? (IList)Activator.CreateInstance(t);
                    Type e = t.GetGenericArguments()[0];
                    if (l.Count == 0 && Fillable(e))
                        l.Add(Fill(e, null, name, depth));
                    return l;
                }
                if (typeof(UnityEventBase).IsAssignableFrom(t) || t == typeof(AnimationCurve))
                    return value ?? Activator.CreateInstance(t);
                if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t))
                {
                    if (value == null)
                    {
                        if (t.GetConstructor(Type.EmptyTypes) == null)
                            return null;
                        value = Activator.CreateInstance(t);
                    }
                    if (t.Assembly == s_game && m_nest < MaxNest)
                    {
                        m_nest++;
                        FillFields(value, t, depth);
                        m_nest--;
                    }
                    return value;
                }
                return value;
            }

            static bool Fillable(Type e)
            {
                return e == typeof(string) || typeof(Object).IsAssignableFrom(e)
                    || (e.IsClass && e.IsDefined(typeof(SerializableAttribute), false) && e.GetConstructor(Type.EmptyTypes) != null);
            }

            object Resolve(Type t, string name, int depth)
            {
                if (t.Assembly == s_game && typeof(Component).IsAssignableFrom(t))
                {
                    // Only what the scene was built with counts, of that very class: not the objects this fill
                    // makes, nor a subclass (a ConciergeLights is not "the" DayItem).
                    List<Component> held = m_all.Where(c => c.GetType() == t).ToList();
                    if (held.Count == 1)
                        return held[0];
                }
                if (depth >= MaxDepth)
                    return null;

                // A made object belongs to the component that refers to it; a guest is one character, whoever names it.
                string owner = typeof(AM.DaySystem.DayItemNPC).IsAssignableFrom(t) ? "" : m_owner.GetInstanceID() + ":";
                string key = owner + name + ":" + t.FullName;
                if (!m_made.TryGetValue(key, out GameObject go))
                {
                    if (typeof(Component).IsAssignableFrom(t) && t.IsAbstract)
                        return null;
                    if (!typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject) && t != typeof(Object))
                        return MakeAsset(t, name);
                    go = new GameObject(name);
                    go.transform.SetParent(m_owner.transform, false);
                    m_made[key] = go;
                    if (typeof(Component).IsAssignableFrom(t) && t != typeof(Transform))
                    {
                        // An interactive is looked at through its collider, which the object holds before it wakes.
                        if (typeof(AM.Interactives.Interactive_OneState).IsAssignableFrom(t) || typeof(InteractiveDialogueTrigger).IsAssignableFrom(t))
                            go.AddComponent<BoxCollider>().isTrigger = true;
                        Component c = go.AddComponent(t);
                        if (c is AM.Interactives.Interactive_OneState interactive)
                            interactive._collider = go.GetComponent<Collider>();
                        if (c is Renderer r && r.sharedMaterials.Length == 0)
                            r.sharedMaterials = new[] { (Material)MakeAsset(typeof(Material), name) };
                        m_work.Enqueue((c, depth + 1));
                    }
                }
                if (t == typeof(GameObject) || t == typeof(Object))
                    return go;
                return go.GetComponent(t);
            }

            static object MakeAsset(Type t, string name)
            {
                if (t.IsAbstract)
                    return null;
                object asset;
                if (t == typeof(Material))
                    asset = new Material(Shader.Find("Standard"));
                else if (t.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null) != null)
                    asset = Activator.CreateInstance(t, true);
                else
                    return null;
                ((Object)asset).name = name;
                return asset;
            }
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t.Assembly == s_game; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
                        continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        yield return f;
                }
            }
        }
    }
}
