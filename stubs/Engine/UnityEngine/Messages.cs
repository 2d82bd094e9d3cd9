// Part of the Unity engine stand-in: finds and calls MonoBehaviour messages (Awake, Start, Update...) by
// reflection, whatever their access modifier, as Unity does.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags Flags =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly ConcurrentDictionary<(Type, string, Type), MethodInfo> Cache =
            new ConcurrentDictionary<(Type, string, Type), MethodInfo>();

        /// <summary>The most derived method of that name (no parameter, or one parameter of paramType).</summary>
        internal static MethodInfo Find(Type type, string name, Type paramType = null)
        {
            return Cache.GetOrAdd((type, name, paramType), key =>
            {
                Type[] args = key.Item3 == null ? Type.EmptyTypes : new[] { key.Item3 };
                for (Type t = key.Item1; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                     && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    MethodInfo m = t.GetMethod(key.Item2, Flags, null, args, null);
                    if (m != null && !m.IsGenericMethodDefinition) return m;
                }
                return null;
            });
        }

        internal static bool Has(MonoBehaviour target, string name) => Find(target.GetType(), name) != null;

        /// <summary>Calls the message if the target has it; exceptions are logged, not thrown.</summary>
        internal static void Send(object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m != null) Call(target, m, null);
        }

        internal static void Send(object target, string name, bool arg)
        {
            MethodInfo m = Find(target.GetType(), name, typeof(bool));
            if (m != null) Call(target, m, new object[] { arg });
        }

        internal static void Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                object result = m.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb && mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
