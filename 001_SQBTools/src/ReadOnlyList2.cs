using System;
using System.Collections.Generic;

/// <summary>
/// Unordered set over a hash dictionary, optionally filled from a sequence (duplicates are
/// dropped).
/// </summary>
[Serializable]
internal class ReadOnlyList2<T> : SetBase<T>
{
    public ReadOnlyList2() : base(new Dictionary<T, object>())
    {
    }

    public ReadOnlyList2(IEnumerable<T> src) : this()
    {
        foreach (T item in src)
            Add(item);
    }
}
