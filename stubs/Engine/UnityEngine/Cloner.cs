// Part of the Unity engine stand-in: Object.Instantiate, a deep copy of a GameObject hierarchy with its components;
// references to objects inside the copied hierarchy are remapped to their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags Flags =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneHierarchy(go, parent, worldPositionStays, null);
            if (original is Component c)
            {
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                CloneHierarchy(c.gameObject, parent, worldPositionStays, map);
                return map.TryGetValue(c, out object copy) ? (Object)copy : null;
            }
            Object clone = original.ShallowCopy();
            clone._destroyed = false;
            clone._destroyPending = false;
            clone.name = original.name + "(Clone)";
            return clone;
        }

        private static GameObject CloneHierarchy(GameObject source, Transform parent, bool worldPositionStays,
            Dictionary<object, object> map)
        {
            map ??= new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Lifecycle.BeginBatch();
            try
            {
                var pairs = new List<(Component, Component)>();
                GameObject root = CopyTree(source, map, pairs, true);
                root.transform.AttachRaw(parent);
                // Under a new parent, only the world position is restored, and rotation and scale
                // keep the source's local values. With worldPositionStays, Unity keeps the world
                // rotation and scale as well.
                if (parent != null && worldPositionStays) root.transform.position = source.transform.position;
                foreach ((Component from, Component to) in pairs) CopyFields(from, to, map);
                foreach ((Component from, Component to) in pairs)
                    if (to is MonoBehaviour mb) Lifecycle.QueueAwake(mb);
                return root;
            }
            finally
            {
                Lifecycle.EndBatch();
            }
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map,
            List<(Component, Component)> pairs, bool isRoot)
        {
            var copy = new GameObject(isRoot ? source.name + "(Clone)" : source.name, source.IsPlaceholder);
            copy._activeSelf = source._activeSelf;
            copy.IsPrefab = source.IsPrefab && !isRoot;
            map[source] = copy;
            map[source.transform] = copy.transform;
            CopyTransform(source.transform, copy.transform);
            foreach (Component c in source.ComponentList.ToArray())
            {
                if (c is Transform || c._destroyed) continue;
                Component d = Lifecycle.CreateRaw(copy, c.GetType());
                if (c is Behaviour b) ((Behaviour)d)._enabled = b._enabled;
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (Transform child in source.transform.ChildList.ToArray())
            {
                if (child.gameObject._destroyed) continue;
                GameObject childCopy = CopyTree(child.gameObject, map, pairs, false);
                childCopy.transform.AttachRaw(copy.transform);
            }
            return copy;
        }

        private static void CopyTransform(Transform from, Transform to)
        {
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            if (from is RectTransform a && to is RectTransform b)
            {
                b.anchorMin = a.anchorMin;
                b.anchorMax = a.anchorMax;
                b.pivot = a.pivot;
                b.sizeDelta = a.sizeDelta;
            }
        }

        /// <summary>Copies a component's state. Game code: its serialized fields (deep for arrays, lists and
        /// [Serializable] classes). Engine stand-in types: every field holding a value, string or engine object.</summary>
        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type k = from.GetType(); k != null && !Placeholders.IsEngineBase(k); k = k.BaseType)
            {
                bool engineType = k.Assembly == EngineAssembly;
                foreach (FieldInfo f in k.GetFields(Flags))
                {
                    if (f.IsStatic || f.IsLiteral) continue;
                    object value = f.GetValue(from);
                    if (engineType)
                    {
                        if (!IsPlainEngineValue(f.FieldType, value)) continue;
                        f.SetValue(to, value is Object o ? Remap(o, map) : CopyValue(value, map, 0, out _));
                    }
                    else if (Placeholders.IsSerialized(f))
                    {
                        object copied = CopyValue(value, map, 0, out bool keep);
                        if (!keep) f.SetValue(to, copied);
                    }
                }
            }
        }

        private static bool IsPlainEngineValue(Type fieldType, object value)
        {
            if (value == null) return !fieldType.IsValueType;
            if (value is string || value is Object || fieldType.IsValueType) return true;
            if (value is Array arr) return IsPlainElement(arr.GetType().GetElementType());
            Type t = value.GetType();
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)
                   && IsPlainElement(t.GetGenericArguments()[0]);
        }

        private static bool IsPlainElement(Type t) => t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);

        private static Object Remap(Object o, Dictionary<object, object> map)
            => !ReferenceEquals(o, null) && map.TryGetValue(o, out object copy) ? (Object)copy : o;

        /// <summary>A copy of a serialized value; keepTarget when the target's own value should stay.</summary>
        private static object CopyValue(object value, Dictionary<object, object> map, int depth, out bool keepTarget)
        {
            keepTarget = false;
            // Null is copied as null. Unity's serializer instead gives a null array, list or
            // [Serializable] class field an empty or new instance.
            if (value == null) return null;
            if (value is Object o) return Remap(o, map);
            Type t = value.GetType();
            if (value is string || t.IsPrimitive || t.IsEnum) return value;
            if (value is Delegate || depth > 10)
            {
                keepTarget = true;
                return null;
            }
            if (t.IsValueType) return value;
            if (value is Array arr)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1, out _), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) list.Add(CopyValue(item, map, depth + 1, out _));
                return list;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.IsClass)
            {
                object copy;
                try
                {
                    copy = Activator.CreateInstance(t, true);
                }
                catch (Exception)
                {
                    // If the type has no parameterless constructor or its constructor throws, the
                    // original instance is returned, so the original and the clone share it.
                    // Unity's by-value serialization gives the clone its own instance.
                    return value;
                }
                CopyPlain(value, copy, map, depth);
                return copy;
            }
            keepTarget = true;
            return null;
        }

        private static void CopyPlain(object from, object to, Dictionary<object, object> map, int depth)
        {
            for (Type k = from.GetType(); k != null && k != typeof(object) && k != typeof(ValueType); k = k.BaseType)
                foreach (FieldInfo f in k.GetFields(Flags))
                {
                    if (!Placeholders.IsSerialized(f)) continue;
                    object copied = CopyValue(f.GetValue(from), map, depth + 1, out bool keep);
                    if (!keep) f.SetValue(to, copied);
                }
        }
    }
}
