// Part of the Unity engine stand-in: MonoBehaviour.InvokeRepeating (a method called by name on a timer).
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each timed call in one shared list that Tick scans over a copy; a repeat rate of zero
    /// or below calls the method once and then drops the entry.
    /// </summary>
    internal static class Invokes
    {
        private sealed class Entry
        {
            internal MonoBehaviour Target;
            internal MethodInfo Method;
            internal double Next;
            internal float Rate;
        }

        private static readonly List<Entry> All = new List<Entry>();

        internal static void Add(MonoBehaviour target, string methodName, float time, float repeatRate)
        {
            MethodInfo m = Messages.Find(target.GetType(), methodName);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            All.Add(new Entry { Target = target, Method = m, Next = Time.Now + time, Rate = repeatRate });
        }

        internal static void Tick()
        {
            double now = Time.Now;
            foreach (Entry e in All.ToArray())
            {
                if (e.Target._destroyed)
                {
                    All.Remove(e);
                    continue;
                }
                if (now < e.Next) continue;
                if (e.Rate > 0f)
                {
                    e.Next += e.Rate;
                    if (e.Next <= now) e.Next = now + e.Rate;
                }
                else
                {
                    All.Remove(e);
                }
                Messages.Call(e.Target, e.Method, null);
            }
        }

        internal static void Cancel(MonoBehaviour target) => All.RemoveAll(e => ReferenceEquals(e.Target, target));

        internal static void Clear() => All.Clear();
    }
}
