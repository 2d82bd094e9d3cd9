// Part of the Unity engine stand-in: the registry of live objects and the object lifecycle (AddComponent, Awake,
// OnEnable/OnDisable on activation, Start, Update/LateUpdate, deferred Destroy, OnDestroy).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Holds the shared lists of live objects and behaviours, of behaviours awaiting Start and of
    /// objects awaiting destruction, and sends each behaviour's messages from them. AddComponent
    /// and other batches queue behaviours, and the outermost EndBatch sends Awake and then
    /// OnEnable. Flags on each behaviour let Awake, OnEnable and OnDisable go out at most once per
    /// change of state. DestroyNow sends OnDisable, stops coroutines and invokes, and sends
    /// OnDestroy to behaviours that woke before marking them destroyed. Clear resets all of this
    /// state, including the batch depth.
    /// </summary>
    internal static class Lifecycle
    {
        private static readonly List<GameObject> GameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> PendingStart = new List<MonoBehaviour>();
        private static readonly List<Object> PendingDestroy = new List<Object>();
        private static List<MonoBehaviour> _awakeQueue = new List<MonoBehaviour>();
        private static int _batchDepth;

        internal static void Register(GameObject go) => GameObjects.Add(go);

        internal static GameObject[] AllGameObjects() => GameObjects.ToArray();

        // ---- creation ----

        /// <summary>Creates a component on the object without calling any message.</summary>
        internal static Component CreateRaw(GameObject go, Type type)
        {
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                c = (Component)RuntimeHelpers.GetUninitializedObject(type);
            }
            c._gameObject = go;
            go.ComponentList.Add(c);
            if (c is MonoBehaviour mb) Behaviours.Add(mb);
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type, bool placeholders)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (!typeof(Component).IsAssignableFrom(type))
                throw new ArgumentException("AddComponent: " + type + " is not a Component");
            if (ReferenceEquals(go, null) || go._destroyed) return null;
            if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
            if (type.IsAbstract || type.ContainsGenericParameters)
            {
                Debug.LogError("AddComponent: cannot add abstract or open generic type " + type.Name);
                return null;
            }
            BeginBatch();
            try
            {
                foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
                    foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                        if (t != null && FindRaw(go, t) == null && !t.IsAbstract && !t.IsInterface)
                            AddComponent(go, t, placeholders);
                Component c;
                try
                {
                    c = CreateRaw(go, type);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                    return null;
                }
                if (c is MonoBehaviour mb) _awakeQueue.Add(mb);
                if (placeholders) Placeholders.Fill(c, go);
                return c;
            }
            finally
            {
                EndBatch();
            }
        }

        internal static Component FindRaw(GameObject go, Type type)
        {
            foreach (Component c in go.ComponentList)
                if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        /// <summary>While a batch is open (a component being built with its placeholders, an Instantiate), Awake
        /// waits; at the end of the outermost batch the queued behaviours wake (Awake, OnEnable) in order.</summary>
        internal static void BeginBatch() => _batchDepth++;

        internal static void EndBatch()
        {
            if (--_batchDepth > 0) return;
            while (_awakeQueue.Count > 0)
            {
                List<MonoBehaviour> queue = _awakeQueue;
                _awakeQueue = new List<MonoBehaviour>();
                foreach (MonoBehaviour mb in queue)
                {
                    if (mb._destroyed || mb._gameObject == null || !mb._gameObject.activeInHierarchy || mb._gameObject.InPrefab) continue;
                    CallAwake(mb);
                    if (mb._enabled && !mb._destroyed && mb._gameObject.activeInHierarchy) CallOnEnable(mb);
                }
            }
        }

        internal static void QueueAwake(MonoBehaviour mb) => _awakeQueue.Add(mb);

        // ---- messages ----

        private static void CallAwake(MonoBehaviour mb)
        {
            if (mb._awoken) return;
            mb._awoken = true;
            PendingStart.Add(mb);
            Messages.Send(mb, "Awake");
        }

        private static void CallOnEnable(MonoBehaviour mb)
        {
            if (mb._onEnableCalled) return;
            mb._onEnableCalled = true;
            Messages.Send(mb, "OnEnable");
        }

        private static void CallOnDisable(MonoBehaviour mb)
        {
            if (!mb._onEnableCalled) return;
            mb._onEnableCalled = false;
            Messages.Send(mb, "OnDisable");
        }

        /// <summary>The object's activeInHierarchy changed: wake/enable or disable its subtree.</summary>
        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            if (_batchDepth > 0 && active)
            {
                // Inside a batch: queue the wake-up, it happens at the end of the batch.
                foreach (Component c in go.ComponentList.ToArray())
                    if (c is MonoBehaviour mb && !mb._destroyed) _awakeQueue.Add(mb);
            }
            else
            {
                foreach (Component c in go.ComponentList.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb._destroyed) continue;
                    if (active)
                    {
                        if (!go.activeInHierarchy || go.InPrefab) return;
                        CallAwake(mb);
                        if (mb._enabled && !mb._destroyed && go.activeInHierarchy) CallOnEnable(mb);
                    }
                    else
                    {
                        CallOnDisable(mb);
                        Coroutines.StopAll(mb);
                    }
                }
            }
            foreach (Transform child in go.transform.ChildList.ToArray())
                if (child.gameObject._activeSelf && !child.gameObject._destroyed)
                    HierarchyActiveChanged(child.gameObject, active);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb._destroyed || mb._gameObject == null || !mb._gameObject.activeInHierarchy
                || mb._gameObject.InPrefab) return;
            if (mb._enabled)
            {
                if (!mb._awoken) CallAwake(mb);
                CallOnEnable(mb);
            }
            else
            {
                CallOnDisable(mb);
            }
        }

        internal static void RunStarts()
        {
            if (PendingStart.Count == 0) return;
            foreach (MonoBehaviour mb in PendingStart.ToArray())
            {
                if (mb._destroyed || mb._started)
                {
                    PendingStart.Remove(mb);
                    continue;
                }
                if (!mb.isActiveAndEnabled) continue;
                StartNow(mb);
            }
        }

        /// <summary>Calls Start now on a behaviour that has woken, is active and enabled and has not started.</summary>
        internal static void StartNow(MonoBehaviour mb)
        {
            if (!mb._awoken || mb._started || mb._destroyed || !mb.isActiveAndEnabled) return;
            PendingStart.Remove(mb);
            mb._started = true;
            Messages.Send(mb, "Start");
        }

        /// <summary>Calls Update (or LateUpdate) on every started, active and enabled behaviour.</summary>
        internal static void RunMessage(bool lateUpdate)
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (!mb._started || mb._destroyed || !mb.isActiveAndEnabled) continue;
                if (!mb._methodsResolved)
                {
                    mb._updateMethod = Messages.Find(mb.GetType(), "Update");
                    mb._lateUpdateMethod = Messages.Find(mb.GetType(), "LateUpdate");
                    mb._methodsResolved = true;
                }
                MethodInfo m = lateUpdate ? mb._lateUpdateMethod : mb._updateMethod;
                if (m != null) Messages.Call(mb, m, null);
            }
        }

        /// <summary>Sends a message with a bool (OnApplicationPause) or none to every live behaviour.</summary>
        internal static void Broadcast(string name, bool? arg)
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (mb._destroyed || !mb._awoken) continue;
                if (arg.HasValue) Messages.Send(mb, name, arg.Value);
                else Messages.Send(mb, name);
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed || obj._destroyPending) return;
            obj._destroyPending = true;
            PendingDestroy.Add(obj);
        }

        internal static void ProcessPendingDestroys()
        {
            while (PendingDestroy.Count > 0)
            {
                Object[] list = PendingDestroy.ToArray();
                PendingDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) HierarchyActiveChanged(go, false);
                DestroyTree(go);
                go.transform.DetachFromParent();
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the Transform of a GameObject is not allowed; destroy the GameObject.");
                obj._destroyPending = false;
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c._gameObject?.ComponentList.Remove(c);
            }
            else
            {
                obj._destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            if (go._destroyed) return;
            foreach (Component c in go.ComponentList.ToArray())
                if (!(c is Transform)) DestroyComponent(c);
            foreach (Transform child in go.transform.ChildList.ToArray()) DestroyTree(child.gameObject);
            go._destroyed = true;
            go.transform._destroyed = true;
            GameObjects.Remove(go);
        }

        private static void DestroyComponent(Component c)
        {
            if (c._destroyed) return;
            if (c is MonoBehaviour mb)
            {
                CallOnDisable(mb);
                Coroutines.StopAll(mb);
                Invokes.Cancel(mb);
                if (mb._awoken) Messages.Send(mb, "OnDestroy");
                Behaviours.Remove(mb);
                PendingStart.Remove(mb);
            }
            c._destroyed = true;
        }

        /// <summary>Destroys every root object now (keeping DontDestroyOnLoad ones unless includePersistent).</summary>
        internal static void DestroyAll(bool includePersistent)
        {
            // An OnDestroy may create objects (a singleton asked for again): repeat until none is left.
            bool destroyedAny = true;
            for (int pass = 0; destroyedAny && pass < 8; pass++)
            {
                destroyedAny = false;
                foreach (GameObject go in GameObjects.ToArray())
                {
                    if (go._destroyed || go.transform.parent != null) continue;
                    if (!includePersistent && go._dontDestroyOnLoad) continue;
                    DestroyNow(go);
                    destroyedAny = true;
                }
            }
        }

        internal static void Clear()
        {
            GameObjects.Clear();
            Behaviours.Clear();
            PendingStart.Clear();
            PendingDestroy.Clear();
            _awakeQueue.Clear();
            _batchDepth = 0;
        }
    }
}
