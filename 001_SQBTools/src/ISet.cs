using System;
using System.Collections.Generic;

/// <summary>
/// A collection of distinct items with the set operations. Union, Intersection and Difference
/// return a lazy sequence; neither set is changed.
/// </summary>
internal interface ISet<T> : ICollection<T>
{
    IEnumerable<T> Union(ISet<T> other);

    IEnumerable<T> Intersection(ISet<T> other);

    IEnumerable<T> Difference(ISet<T> other);
}
