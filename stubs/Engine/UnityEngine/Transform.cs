// Stand-in for Unity's UnityEngine.Transform: parent/children hierarchy with sibling order, positions as plain values.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> ChildList = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 position
        {
            // Adds only the parent's position and ignores its rotation and scale, unlike Unity,
            // which transforms localPosition through them.
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        public Quaternion rotation
        {
            // Ignores the parents' rotations, unlike Unity, where rotation is the world rotation.
            get { return localRotation; }
            set { localRotation = value; }
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value); }
        }

        public int childCount => ChildList.Count;

        public Transform GetChild(int index) => ChildList[index];

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, _parent)) return;
            for (Transform a = p; a != null; a = a._parent)
                if (ReferenceEquals(a, this)) return; // would make a cycle
            GameObject go = gameObject;
            bool before = go != null && go.activeInHierarchy;
            Vector3 world = position;
            _parent?.ChildList.Remove(this);
            _parent = p;
            p?.ChildList.Add(this);
            if (worldPositionStays) position = world;
            bool after = go != null && go.activeInHierarchy;
            if (go != null && before != after) Lifecycle.HierarchyActiveChanged(go, after);
        }

        /// <summary>
        /// A root gives 0, unlike Unity, which gives its index among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => _parent == null ? 0 : _parent.ChildList.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (_parent == null) return;
            List<Transform> list = _parent.ChildList;
            list.Remove(this);
            if (index < 0) index = 0;
            if (index > list.Count) index = list.Count;
            list.Insert(index, this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>Enumerates the children (over a copy, so children may be destroyed or moved meanwhile).</summary>
        public IEnumerator GetEnumerator() => ChildList.ToArray().GetEnumerator();

        /// <summary>Sets the parent without any message (for objects being built).</summary>
        internal void AttachRaw(Transform p)
        {
            _parent?.ChildList.Remove(this);
            _parent = p;
            p?.ChildList.Add(this);
        }

        internal void DetachFromParent()
        {
            _parent?.ChildList.Remove(this);
            _parent = null;
        }
    }
}
