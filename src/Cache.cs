using System.Collections.Generic;

/// <summary>
/// Keyed store of values; a key never set gives the default value.
/// </summary>
public class Cache<TKey, TValue>
{
    private readonly Dictionary<TKey, TValue> _values = new Dictionary<TKey, TValue>();

    public TValue GetValue(TKey key)
    {
        TValue value;
        return _values.TryGetValue(key, out value) ? value : default(TValue);
    }

    public void SetValue(TKey key, TValue value)
    {
        _values[key] = value;
    }
}
