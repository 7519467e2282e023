using System;
using System.Collections.Generic;

/// <summary>
/// Set over the keys of a dictionary supplied by the derived class; the dictionary decides the
/// element order and equality. The values are unused.
/// </summary>
[Serializable]
internal abstract class SetBase<T> : ISet<T>
{
    private readonly IDictionary<T, object> items;

    protected SetBase(IDictionary<T, object> dictionary)
    {
        items = dictionary;
    }

    public int Count
    {
        get { return items.Count; }
    }

    public bool IsReadOnly
    {
        get { return false; }
    }

    /// <summary>
    /// Adding an item already in the set leaves the set unchanged.
    /// </summary>
    public void Add(T item)
    {
        items[item] = null;
    }

    public void Clear()
    {
        items.Clear();
    }

    public bool Contains(T item)
    {
        return items.ContainsKey(item);
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        items.Keys.CopyTo(array, arrayIndex);
    }

    public bool Remove(T item)
    {
        return items.Remove(item);
    }

    public IEnumerator<T> GetEnumerator()
    {
        return items.Keys.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Items of this set, then the items of the other set not in this one.
    /// </summary>
    public virtual IEnumerable<T> Union(ISet<T> other)
    {
        foreach (T item in this)
            yield return item;
        foreach (T item in other)
            if (!Contains(item))
                yield return item;
    }

    public virtual IEnumerable<T> Intersection(ISet<T> other)
    {
        foreach (T item in this)
            if (other.Contains(item))
                yield return item;
    }

    public virtual IEnumerable<T> Difference(ISet<T> other)
    {
        foreach (T item in this)
            if (!other.Contains(item))
                yield return item;
    }
}
