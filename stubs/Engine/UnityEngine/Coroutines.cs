// Part of the Unity engine stand-in: runs MonoBehaviour coroutines step by step on the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Coroutines
    {
        private static readonly List<Coroutine> All = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("StartCoroutine: routine is null");
            if (owner == null || owner._gameObject == null || !owner._gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '"
                               + (ReferenceEquals(owner?._gameObject, null) ? "?" : owner._gameObject.name) + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            owner._coroutines.Add(co);
            All.Add(co);
            Step(co);
            return co;
        }

        /// <summary>
        /// The owner argument is ignored, so any MonoBehaviour can stop the coroutine. In Unity,
        /// StopCoroutine only stops coroutines started on the same MonoBehaviour.
        /// </summary>
        internal static void Stop(MonoBehaviour owner, Coroutine co)
        {
            if (co == null) return;
            Finish(co);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return;
            foreach (Coroutine co in owner._coroutines.ToArray())
                if (ReferenceEquals(co.Routine, routine)) Finish(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in owner._coroutines.ToArray()) Finish(co);
        }

        private static void Finish(Coroutine co)
        {
            co.Done = true;
            co.Owner._coroutines.Remove(co);
            All.Remove(co);
        }

        /// <summary>Resumes the coroutines whose wait is over (endOfFrame: those waiting for WaitForEndOfFrame).</summary>
        internal static void Tick(bool endOfFrame)
        {
            foreach (Coroutine co in All.ToArray())
            {
                if (co.Done) continue;
                if (endOfFrame)
                {
                    if (!co.AtEndOfFrame) continue;
                    co.AtEndOfFrame = false;
                    Step(co);
                }
                else if (!co.AtEndOfFrame && Ready(co))
                {
                    Step(co);
                }
            }
        }

        private static bool Ready(Coroutine co)
        {
            try
            {
                if (co.WaitCoroutine != null) return co.WaitCoroutine.Done;
                if (co.WaitOperation != null) return co.WaitOperation.isDone;
                if (co.WaitCustom != null) return !co.WaitCustom.keepWaiting;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return true;
            }
            if (co.ResumeTime >= 0) return Time.Now >= co.ResumeTime;
            return EngineLoop.FrameCount >= co.ResumeFrame;
        }

        private static void Step(Coroutine co)
        {
            co.WaitCoroutine = null;
            co.WaitOperation = null;
            co.WaitCustom = null;
            co.ResumeTime = -1;
            co.AtEndOfFrame = false;
            while (!co.Done)
            {
                if (co.Owner._destroyed)
                {
                    Finish(co);
                    return;
                }
                IEnumerator top = co.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.Done) return; // stopped from inside
                if (!moved)
                {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue; // the enclosing enumerator goes on at once
                }
                object current = top.Current;
                switch (current)
                {
                    case null:
                        break;
                    case WaitForSeconds w:
                        co.ResumeTime = Time.Now + w.Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        co.AtEndOfFrame = true;
                        return;
                    case Coroutine other:
                        if (other.Done) continue;
                        co.WaitCoroutine = other;
                        return;
                    case AsyncOperation op:
                        if (op.isDone) break;
                        co.WaitOperation = op;
                        return;
                    case CustomYieldInstruction custom:
                        if (!custom.keepWaiting) break;
                        co.WaitCustom = custom;
                        return;
                    case IEnumerator nested:
                        co.Stack.Push(nested);
                        continue;
                }
                // null, a finished operation or any other value: resume next frame.
                co.ResumeFrame = EngineLoop.FrameCount + 1;
                return;
            }
        }

        internal static void Clear() => All.Clear();
    }
}
