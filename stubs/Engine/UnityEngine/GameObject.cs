// Stand-in for Unity's UnityEngine.GameObject: a named holder of components with an active flag and a transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> ComponentList = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _dontDestroyOnLoad;
        /// <summary>True for the blank stand-in objects made in place of missing prefab/scene content.</summary>
        internal bool IsPlaceholder;
        /// <summary>True for a placeholder that stands for a prefab (an asset): it and its children never wake, start,
        /// update or get destroyed; only its instances live.</summary>
        internal bool IsPrefab;
        private Transform _transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            if (components != null)
                foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool placeholder)
        {
            this.name = name;
            IsPlaceholder = placeholder;
            // Every object gets a RectTransform here. In Unity a new GameObject gets a plain
            // Transform, so here code that looks for a RectTransform finds one on any object.
            var rt = new RectTransform();
            rt._gameObject = this;
            _transform = rt;
            ComponentList.Add(rt);
            Lifecycle.Register(this);
        }

        public Transform transform => _transform;

        public GameObject gameObject => this;

        internal bool InPrefab => IsPrefab || (_transform.parent != null && _transform.parent.gameObject.InPrefab);

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (_destroyed || !_activeSelf) return false;
                Transform p = _transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value || _destroyed) return;
            bool before = activeInHierarchy;
            _activeSelf = value;
            bool after = activeInHierarchy;
            if (before != after) Lifecycle.HierarchyActiveChanged(this, after);
        }

        // ---- AddComponent ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType) => Lifecycle.AddComponent(this, componentType, true);

        // ---- GetComponent ----
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in ComponentList)
                if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            if (IsPlaceholder && !_destroyed) return Placeholders.AddBlank(this, type);
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in ComponentList)
                if (!c._destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            var list = new List<Component>();
            foreach (Component c in ComponentList)
                if (!c._destroyed && type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            Component found = FindInChildren(type, includeInactive);
            if (found == null && IsPlaceholder && !_destroyed && (includeInactive || activeInHierarchy))
                found = Placeholders.AddBlank(this, type);
            return found;
        }

        private Component FindInChildren(Type type, bool includeInactive)
        {
            if (_destroyed || (!includeInactive && !activeInHierarchy)) return null;
            foreach (Component c in ComponentList)
                if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            foreach (Transform child in _transform.ChildList.ToArray())
            {
                Component f = child.gameObject.FindInChildren(type, includeInactive);
                if (f != null) return f;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        private void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (_destroyed || (!includeInactive && !activeInHierarchy)) return;
            foreach (Component c in ComponentList)
                if (!c._destroyed && c is T t) list.Add(t);
            foreach (Transform child in _transform.ChildList.ToArray())
                child.gameObject.CollectInChildren(list, includeInactive);
        }

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));

        /// <summary>
        /// Every ancestor is walked whatever its active state. Unity's GetComponentInParent skips
        /// components on inactive GameObjects unless includeInactive is passed.
        /// </summary>
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = _transform; t != null; t = t.parent)
            {
                GameObject go = t.gameObject;
                foreach (Component c in go.ComponentList)
                    if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }
    }
}
