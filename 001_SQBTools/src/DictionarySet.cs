using System;
using System.Collections.Generic;

/// <summary>
/// Unordered set over a hash dictionary, optionally filled from a sequence (duplicates are
/// dropped).
/// </summary>
[Serializable]
internal class DictionarySet<T> : SetBase<T>
{
    public DictionarySet() : base(new Dictionary<T, object>())
    {
    }

    public DictionarySet(IEnumerable<T> src) : this()
    {
        foreach (T item in src)
            Add(item);
    }
}
