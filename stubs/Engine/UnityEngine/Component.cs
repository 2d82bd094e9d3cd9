// Stand-in for Unity's UnityEngine.Component: a part of a GameObject, with shortcuts to its owner's lookups.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Each lookup goes to the owner GameObject; in this stub, a component without one gets null,
    /// default or an empty array, while in Unity a component always has its GameObject and using a
    /// destroyed one throws.
    /// </summary>
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject?.transform;

        public T GetComponent<T>() => _gameObject != null ? _gameObject.GetComponent<T>() : default;

        public Component GetComponent(Type type) => _gameObject?.GetComponent(type);

        public T[] GetComponents<T>() => _gameObject != null ? _gameObject.GetComponents<T>() : new T[0];

        public T GetComponentInChildren<T>() => _gameObject != null ? _gameObject.GetComponentInChildren<T>() : default;

        public T GetComponentInChildren<T>(bool includeInactive)
            => _gameObject != null ? _gameObject.GetComponentInChildren<T>(includeInactive) : default;

        public T[] GetComponentsInChildren<T>() => _gameObject != null ? _gameObject.GetComponentsInChildren<T>() : new T[0];

        public T[] GetComponentsInChildren<T>(bool includeInactive)
            => _gameObject != null ? _gameObject.GetComponentsInChildren<T>(includeInactive) : new T[0];

        public T GetComponentInParent<T>() => _gameObject != null ? _gameObject.GetComponentInParent<T>() : default;
    }
}
