// Part of the Unity engine stand-in: blank placeholders in place of the missing scenes and prefabs. When the
// stand-in creates a component, its null serialized reference fields are bound to blank objects.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Placeholders
    {
        private const int MaxDepth = 16;
        private const BindingFlags Flags =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Types under construction along the current chain (a type is not built again inside itself).
        [ThreadStatic] private static List<Type> _building;

        private static readonly ConcurrentDictionary<Type, FieldInfo[]> SerializedCache =
            new ConcurrentDictionary<Type, FieldInfo[]>();

        private static List<Type> Building => _building ??= new List<Type>();

        /// <summary>True when Unity would serialize the field: public or [SerializeField], not static,
        /// not readonly, not [NonSerialized].</summary>
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        /// <summary>The serialized fields of a type and its bases (below the engine's base classes).</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            return SerializedCache.GetOrAdd(type, t =>
            {
                var list = new List<FieldInfo>();
                for (Type k = t; k != null && !IsEngineBase(k); k = k.BaseType)
                    foreach (FieldInfo f in k.GetFields(Flags))
                        if (IsSerialized(f)) list.Add(f);
                return list.ToArray();
            });
        }

        internal static bool IsEngineBase(Type k)
            => k == typeof(object) || k == typeof(Object) || k == typeof(Component) || k == typeof(Behaviour)
               || k == typeof(MonoBehaviour) || k == typeof(ScriptableObject) || k == typeof(Transform)
               || k == typeof(RectTransform);

        /// <summary>Binds the null serialized fields of a new component (or asset, owner null) to blank objects.</summary>
        internal static void Fill(object target, GameObject owner)
        {
            List<Type> building = Building;
            if (building.Count >= MaxDepth) return;
            building.Add(target.GetType());
            try
            {
                foreach (FieldInfo f in SerializedFields(target.GetType()))
                {
                    object value;
                    try
                    {
                        value = f.GetValue(target);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    if (value != null) continue;
                    object blank = MakeBlank(f.FieldType, f.Name, owner);
                    if (blank != null) f.SetValue(target, blank);
                    if ((blank as GameObject ?? (blank as Component)?.gameObject) is GameObject go) go.IsPrefab = PrefabFields.Holds(f);
                }
            }
            finally
            {
                building.RemoveAt(building.Count - 1);
            }
        }

        private static object MakeBlank(Type ft, string fieldName, GameObject owner)
        {
            if (ft.ContainsGenericParameters) return null;
            if (ft == typeof(GameObject))
                return owner == null ? null : NewBlankObject(fieldName, owner);
            if (typeof(Component).IsAssignableFrom(ft))
            {
                if (owner == null || ft.IsAbstract || Building.Contains(ft)) return null;
                GameObject go = NewBlankObject(fieldName, owner);
                if (typeof(Transform).IsAssignableFrom(ft)) return go.transform;
                return Lifecycle.AddComponent(go, ft, true);
            }
            if (ft == typeof(Sprite)) return Sprite.Blank(fieldName);
            if (ft == typeof(Texture2D) || ft == typeof(Texture)) return new Texture2D(2, 2) { name = fieldName };
            if (ft == typeof(TextAsset)) return new TextAsset(string.Empty) { name = fieldName };
            if (ft == typeof(string)) return string.Empty;
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            if (typeof(ScriptableObject).IsAssignableFrom(ft))
            {
                if (ft.IsAbstract || Building.Contains(ft)) return null;
                return ScriptableObject.CreateInstance(ft);
            }
            if (typeof(Object).IsAssignableFrom(ft) || typeof(Delegate).IsAssignableFrom(ft)) return null;
            if (ft.IsClass && !ft.IsAbstract && ft.IsDefined(typeof(SerializableAttribute), false) && !Building.Contains(ft))
            {
                // A plain [Serializable] class: Unity's deserializer makes an instance.
                object plain;
                try
                {
                    plain = Activator.CreateInstance(ft, true);
                }
                catch (Exception)
                {
                    return null;
                }
                Fill(plain, owner);
                return plain;
            }
            return null;
        }

        internal static GameObject NewBlankObject(string name, GameObject owner)
        {
            var go = new GameObject(name, true);
            if (owner != null) go.transform.AttachRaw(owner.transform);
            return go;
        }

        // Components that AddBlank added: the placeholder's guess at what the prefab held.
        private static readonly ConditionalWeakTable<Component, object> AddedBlank = new ConditionalWeakTable<Component, object>();

        /// <summary>A placeholder object asked for a component it lacks: add a blank one (concrete types only).
        /// When a blank it added earlier is of a base class of the type asked for, the prefab held one component
        /// of the derived type: the blank is replaced by it, keeping the values set on the blank's fields. As the prefab's
        /// own would have, the component has woken and started (when its object is active) by the time the caller gets it.</summary>
        internal static Component AddBlank(GameObject go, Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface
                || type.ContainsGenericParameters || Building.Contains(type))
                return null;
            if (typeof(Transform).IsAssignableFrom(type)) return type.IsInstanceOfType(go.transform) ? go.transform : null;
            Component guessed = null;
            foreach (Component c in go.ComponentList)
                if (!c._destroyed && type.IsSubclassOf(c.GetType()) && AddedBlank.TryGetValue(c, out _)) guessed = c;
            Component added = Lifecycle.AddComponent(go, type, true);
            if (added == null) return null;
            AddedBlank.AddOrUpdate(added, null);
            if (guessed != null)
            {
                for (Type k = guessed.GetType(); k != null && !IsEngineBase(k); k = k.BaseType)
                    foreach (FieldInfo f in k.GetFields(Flags))
                        if (!f.IsStatic && !f.IsLiteral) f.SetValue(added, f.GetValue(guessed));
                Lifecycle.DestroyNow(guessed);
            }
            if (added is MonoBehaviour mb) Lifecycle.StartNow(mb);
            return added;
        }
    }
}
