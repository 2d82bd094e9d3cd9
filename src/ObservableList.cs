using System;
using System.Collections.Generic;

/// <summary>
/// A List that tells its listeners about items added, removed or replaced through its own
/// methods. Changes made through the List base type (e.g. the indexer) raise nothing.
/// </summary>
public class ObservableList<T> : List<T>
{
    public event Action<T> ItemAdded;
    public event Action<T> ItemRemoved;
    public event Action<int, T> ItemUpdated;

    public new void Add(T item)
    {
        base.Add(item);
        OnItemAdded(item);
    }

    public new void AddRange(IEnumerable<T> items)
    {
        // Copied first, in case items is this list.
        foreach (T item in new List<T>(items))
        {
            Add(item);
        }
    }

    public new void Insert(int index, T item)
    {
        base.Insert(index, item);
        OnItemAdded(item);
    }

    public new bool Remove(T item)
    {
        if (!base.Remove(item))
        {
            return false;
        }

        OnItemRemoved(item);
        return true;
    }

    public new void RemoveAt(int index)
    {
        T item = this[index];
        base.RemoveAt(index);
        OnItemRemoved(item);
    }

    /// <summary>
    /// Each item removed is reported.
    /// </summary>
    public new void Clear()
    {
        T[] items = ToArray();
        base.Clear();

        foreach (T item in items)
        {
            OnItemRemoved(item);
        }
    }

    /// <summary>
    /// Replaces the item at index.
    /// </summary>
    public void Update(int index, T item)
    {
        this[index] = item;

        if (ItemUpdated != null)
        {
            ItemUpdated(index, item);
        }
    }

    private void OnItemAdded(T item)
    {
        if (ItemAdded != null)
        {
            ItemAdded(item);
        }
    }

    private void OnItemRemoved(T item)
    {
        if (ItemRemoved != null)
        {
            ItemRemoved(item);
        }
    }
}
