// Stand-in for Unity's UnityEngine.Object: base of every engine object (name, Instantiate, Destroy, null-after-destroy).
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Exposes only part of Unity's Object: there is no GetInstanceID, no Destroy with a delay, and
    /// no Instantiate taking a position and rotation.
    /// </summary>
    public class Object
    {
        private string _name;
        internal bool _destroyed;
        internal bool _destroyPending;

        public string name
        {
            get { return this is Component c && c.gameObject is GameObject go && !ReferenceEquals(go, this) ? go.name : _name; }
            set
            {
                if (this is Component c && c.gameObject is GameObject go && !ReferenceEquals(go, this)) go.name = value;
                else _name = value;
            }
        }

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other)
        {
            if (other == null) return IsNull(this);
            return other is Object o && this == o;
        }

        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        internal Object ShallowCopy() => (Object)MemberwiseClone();

        /// <summary>
        /// Uses the short type name, where Unity's ToString gives the full one, such as
        /// UnityEngine.GameObject.
        /// </summary>
        public override string ToString() => (_destroyed ? "null" : name) + " (" + GetType().Name + ")";

        // ---- Instantiate ----
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
            => (T)Cloner.Clone(original, parent, instantiateInWorldSpace);

        // ---- Destroy ----
        /// <summary>Destroys the object at the end of the current frame (as Unity does).</summary>
        public static void Destroy(Object obj)
        {
            if (IsAsset(obj)) Debug.LogError("Destroying assets is not permitted to avoid data loss.");
            else Lifecycle.ScheduleDestroy(obj);
        }

        /// <summary>Destroys the object now.</summary>
        public static void DestroyImmediate(Object obj)
        {
            if (IsAsset(obj)) Debug.LogError("Destroying assets is not permitted to avoid data loss.");
            else Lifecycle.DestroyNow(obj);
        }

        /// <summary>A prefab (a placeholder standing for one) or a part of it: an asset, not a scene object.</summary>
        private static bool IsAsset(Object obj) => (obj as GameObject ?? (obj as Component)?.gameObject) is GameObject go && go.InPrefab;

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            Transform root = go.transform;
            while (root.parent != null) root = root.parent;
            root.gameObject._dontDestroyOnLoad = true;
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Lifecycle.AllGameObjects())
            {
                if (!go.activeInHierarchy || go.InPrefab) continue;
                if (type.IsInstanceOfType(go)) return go;
                foreach (Component c in go.ComponentList)
                    if (type.IsInstanceOfType(c) && !c._destroyed) return c;
            }
            return null;
        }
    }
}
