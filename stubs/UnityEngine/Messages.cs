// Stand-in for Unity's message dispatch: finds message methods by reflection (private ones too).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo[]> s_cache = new Dictionary<(Type, string), MethodInfo[]>();

        /// <summary>The methods of that name, most derived type first.</summary>
        static MethodInfo[] Find(Type type, string name)
        {
            if (s_cache.TryGetValue((type, name), out MethodInfo[] found))
                return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Flags))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                        list.Add(m);
            found = list.ToArray();
            s_cache[(type, name)] = found;
            return found;
        }

        internal static bool Has(Component c, string name)
        {
            return Find(c.GetType(), name).Length > 0;
        }

        /// <summary>
        /// Calls the message on c: the most derived method of that name taking the argument's type or
        /// no argument. Exceptions are logged, as Unity does. True if a method was found.
        /// </summary>
        internal static bool Send(Component c, string name, object arg)
        {
            MethodInfo[] methods = Find(c.GetType(), name);
            if (methods.Length == 0)
                return false;
            MethodInfo pick = null;
            Type declaring = null;
            foreach (MethodInfo m in methods)
            {
                if (declaring != null && m.DeclaringType != declaring)
                    break;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))
                {
                    pick = m;
                    break;
                }
                if (ps.Length == 0 && pick == null)
                {
                    pick = m;
                    declaring = m.DeclaringType;
                }
            }
            if (pick == null)
                return false;
            try
            {
                object result = pick.Invoke(c, pick.GetParameters().Length == 1 ? new[] { arg } : null);
                if (result is System.Collections.IEnumerator routine && c is MonoBehaviour mb)
                    mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }
    }
}
