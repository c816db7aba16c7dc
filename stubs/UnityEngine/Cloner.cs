// Stand-in for Unity's Instantiate: clones a GameObject tree with its components and serialized fields,
// pointing references inside the tree at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly object Skip = new object();
        static readonly Assembly s_stubs = typeof(Object).Assembly;

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // Anything other than a GameObject or component is copied shallowly with
                // MemberwiseClone, so its lists, arrays and other reference fields stay shared
                // with the original, whereas Unity copies a ScriptableObject's serialized data
                // into new containers.
                var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            Engine.BeginBuild();
            try
            {
                GameObject root = CloneTree(src, map);
                foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
                    if (pair.Key is Component c && !(c is Transform))
                        CopyFields(c, pair.Value, c.GetType(), map, 0);
                root.name = src.name + "(Clone)";
                Transform t = root.transform;
                if (position.HasValue)
                {
                    t.m_localPosition = position.Value;
                    t.m_localRotation = rotation.Value;
                }
                else if (parent == null || worldSpace)
                {
                    t.m_localPosition = src.transform.position;
                    t.m_localRotation = src.transform.rotation;
                }
                if (parent != null)
                    t.SetParent(parent, position.HasValue || worldSpace);
                foreach (Object o in map.Values)
                    if (o is Component c)
                        Engine.ComponentAdded(c);
            }
            finally
            {
                Engine.EndBuild();
            }
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name, SceneData.active);
            if (src.transform is RectTransform)
                dst.AddComponent(typeof(RectTransform));
            dst.m_activeSelf = src.m_activeSelf;
            dst.tag = src.tag;
            dst.layer = src.layer;
            Transform st = src.transform, dt = dst.transform;
            dt.m_localPosition = st.m_localPosition;
            dt.m_localRotation = st.m_localRotation;
            dt.m_localScale = st.m_localScale;
            map[src] = dst;
            map[st] = dt;
            foreach (Component c in src.m_components)
            {
                if (c is Transform || c.m_destroyed)
                    continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_gameObject = dst;
                if (c is Behaviour b)
                    ((Behaviour)copy).m_enabled = b.m_enabled;
                dst.m_components.Add(copy);
                Engine.s_components.Add(copy);
                Engine.s_sorted = false;
                map[c] = copy;
            }
            foreach (Transform child in st.m_children)
            {
                if (child.gameObject.m_destroyed)
                    continue;
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.m_parent = dt;
                dt.m_children.Add(cc.transform);
            }
            return dst;
        }

        /// <summary>Copies the serialized fields of src into dst, for the type and its bases below the engine types.</summary>
        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                bool stub = t.Assembly == s_stubs;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsLiteral || f.IsInitOnly)
                        continue;
                    if (!stub && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                        continue;
                    object v = CloneValue(f.GetValue(src), f.FieldType, map, stub, depth);
                    if (v != Skip)
                        f.SetValue(dst, v);
                }
            }
        }

        static object CloneValue(object v, Type type, Dictionary<Object, Object> map, bool stub, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
                return v is Object o && map.TryGetValue(o, out Object mapped) ? mapped : v;
            if (type.IsPrimitive || type.IsEnum || type == typeof(string))
                return v;
            if (typeof(Delegate).IsAssignableFrom(type))
                return stub ? Remap(v as Delegate, map) : Skip;
            if (depth > 10)
                return Skip;
            if (type.IsArray)
            {
                if (v == null)
                    return null;
                var a = (Array)v;
                Type et = type.GetElementType();
                var copy = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e = CloneValue(a.GetValue(i), et, map, stub, depth + 1);
                    if (e == Skip)
                        return Skip;
                    copy.SetValue(e, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (v == null)
                    return null;
                Type et = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)v)
                {
                    object e = CloneValue(item, et, map, stub, depth + 1);
                    if (e == Skip)
                        return Skip;
                    copy.Add(e);
                }
                return copy;
            }
            if (type.IsValueType && type.Assembly == s_stubs)
                return v;
            if (!type.IsDefined(typeof(SerializableAttribute), false) || type.IsAbstract || type.IsInterface)
                return Skip;
            if (v == null)
                return null;
            Type actual = v.GetType();
            object result = actual.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(actual, true)
                : RuntimeHelpers.GetUninitializedObject(actual);
            CopyFields(v, result, actual, map, depth + 1);
            return result;
        }

        static Delegate Remap(Delegate d, Dictionary<Object, Object> map)
        {
            if (d == null)
                return null;
            Delegate result = null;
            foreach (Delegate part in d.GetInvocationList())
            {
                Delegate p = part;
                if (part.Target is Object o && map.TryGetValue(o, out Object mapped))
                    p = Delegate.CreateDelegate(part.GetType(), mapped, part.Method);
                result = Delegate.Combine(result, p);
            }
            return result;
        }
    }
}
