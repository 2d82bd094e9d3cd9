using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

/// <summary>
/// A value that tells its listeners when it changes.
/// </summary>
public class ObservableField<T>
{
    public delegate void ChangedEventHandler(T value);

    private T _value;
    private readonly List<ChangedEventHandler> _listeners = new List<ChangedEventHandler>();

    public ObservableField()
    {
    }

    public ObservableField(T initialValue)
    {
        _value = initialValue;
    }

    /// <summary>
    /// Setting a value equal to the current one notifies nobody.
    /// </summary>
    public T Value
    {
        get { return _value; }
        set
        {
            if (EqualityComparer<T>.Default.Equals(_value, value))
            {
                return;
            }

            _value = value;
            Notify();
        }
    }

    /// <summary>
    /// Sets the value and notifies the listeners even when it is unchanged.
    /// </summary>
    public T ForceValue
    {
        set
        {
            _value = value;
            Notify();
        }
    }

    /// <summary>
    /// With t (fire now) set, the handler is also called at once with the current value.
    /// </summary>
    public void AddListener(ChangedEventHandler handler, bool t = false)
    {
        if (handler == null)
        {
            return;
        }

        _listeners.Add(handler);

        if (t)
        {
            handler(_value);
        }
    }

    public void RemoveListener(ChangedEventHandler handler)
    {
        _listeners.Remove(handler);
    }

    /// <summary>
    /// Removes the handlers that are methods of owner, or lambdas that use owner.
    /// </summary>
    public void RemoveAllListeners(object owner)
    {
        _listeners.RemoveAll(handler => BelongsTo(handler.Target, owner, 0));
    }

    private void Notify()
    {
        // A copy, as handlers may add or remove listeners while being notified.
        ChangedEventHandler[] listeners = _listeners.ToArray();
        T value = _value;

        foreach (ChangedEventHandler listener in listeners)
        {
            listener(value);
        }
    }

    /// <summary>
    /// A lambda that captures local variables has a compiler-made closure as its target; that
    /// closure holds the owner (and outer closures) in its fields.
    /// </summary>
    private static bool BelongsTo(object target, object owner, int depth)
    {
        if (target == null)
        {
            return false;
        }

        if (ReferenceEquals(target, owner))
        {
            return true;
        }

        Type type = target.GetType();
        if (depth > 3 || !type.IsDefined(typeof(CompilerGeneratedAttribute), false))
        {
            return false;
        }

        foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (field.FieldType.IsValueType)
            {
                continue;
            }

            object fieldValue = field.GetValue(target);
            if (ReferenceEquals(fieldValue, owner))
            {
                return true;
            }

            if (fieldValue != null && fieldValue.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false) && BelongsTo(fieldValue, owner, depth + 1))
            {
                return true;
            }
        }

        return false;
    }
}
