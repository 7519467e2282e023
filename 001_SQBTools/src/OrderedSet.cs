using System;
using System.Collections.Generic;

    /// <summary>
    /// Sorted set over a SortedDictionary; the merge-based Union, Intersection and Difference rely
    /// on both sets enumerating in ascending order under the same comparer.
    /// </summary>
    [Serializable]
    internal class OrderedSet<T> : SetBase<T>
    {
		/// <summary>
		/// Must match the comparer the dictionary sorts by, or the merge loops compare in a
		/// different order than the elements are stored and produce wrong results.
		/// </summary>
		readonly IComparer<T> m_comparer = Comparer<T>.Default;

		public OrderedSet() : base(new SortedDictionary<T, object>())
        {
        }
        
        public OrderedSet(IComparer<T> comparer) : base(
        	new SortedDictionary<T, object>(comparer)
        )
        {
        	// Kept in step with the dictionary's comparer so the merges walk the same ordering.
        	m_comparer = comparer;
        }
        
        public OrderedSet(IEnumerable<T> src) : base (new SortedDictionary<T, object>())
        {
            foreach(T item in src)
                Add(item);
        }
        
        public OrderedSet(IEnumerable<T> src, IComparer<T> comparer) : base(
        	new SortedDictionary<T, object>(comparer)
        )
        {
        	m_comparer = comparer;
            foreach(T item in src)
                Add(item);
        }
    
        /// <summary>
        /// Returns the union of two sets. Faster because it takes advantage of the known element order.
        /// </summary>
        public override IEnumerable<T> Union(ISet<T> other)
        {
	        // The fast path is taken only when the other set is also an OrderedSet; any other ISet
	        // falls back to the base implementation.
	        OrderedSet<T> s = other as OrderedSet<T>;
	        return (s != null) ? Union(s) : base.Union(other);
        }
        IEnumerable<T> Union(OrderedSet<T> other)
        {
        	// Both enumerators advance in lockstep like a merge sort, so the cost is linear in the
        	// combined size. For example, {1,3} and {2,3} yield 1, 2, 3.
        	using (var i1 = GetEnumerator())
        	using (var i2 = other.GetEnumerator())
			{
				bool v1 = i1.MoveNext(), v2 = i2.MoveNext();
				while (v1 && v2)
				{
					int comparison = m_comparer.Compare(i1.Current, i2.Current);
					if (comparison < 0)					// item1 comes first, output it and advance i1
					{
						yield return i1.Current;
						v1 = i1.MoveNext();
					}
					else if (comparison > 0)			// item2 comes first, output it and advance i2
					{
						yield return i2.Current;
						v2 = i2.MoveNext();
					}
					else								// item1 == item2
					{
						// Equal items are emitted once and both sides advance, so the result holds
						// no duplicates.
						yield return i1.Current;
						v1 = i1.MoveNext();
						v2 = i2.MoveNext();
					}
				}
				// Once one side runs out, the rest of the other is emitted as is. The do-while is
				// used because Current is already valid.
				if (v1)	do yield return i1.Current; while (i1.MoveNext());
				else if (v2) do yield return i2.Current; while (i2.MoveNext());
			}
        }
        
        /// <summary>
        /// Returns the intersection of two sets. Faster because it takes advantage of the known element order.
        /// </summary>
        public override IEnumerable<T> Intersection(ISet<T> other)
        {
	        OrderedSet<T> s = other as OrderedSet<T>;
	        return (s != null) ? Intersection(s) : base.Intersection(other);
        }
        IEnumerable<T> Intersection(OrderedSet<T> other)
        {
        	using (var i1 = GetEnumerator())
        	using (var i2 = other.GetEnumerator())
			{
				bool v1 = i1.MoveNext(), v2 = i2.MoveNext();
				// Stops as soon as either side is exhausted, since no later element can match. An
				// empty set gives an empty result.
				while (v1 && v2)
				{
					int comparison = m_comparer.Compare(i1.Current, i2.Current);
					if (comparison < 0)					// item1 comes first, skip it
						v1 = i1.MoveNext();
					else if (comparison > 0)			// item2 comes first, skip it
						v2 = i2.MoveNext();
					else								// item1 == item2
					{
						yield return i1.Current;
						v1 = i1.MoveNext();
						v2 = i2.MoveNext();
					}
				}
			}
        }
        
        /// <summary>
        /// Returns the difference of two sets (items in the first set not in the second). Faster because it takes advantage of the known element order.
        /// </summary>
        public override IEnumerable<T> Difference(ISet<T> other)
        {
	        OrderedSet<T> s = other as OrderedSet<T>;
	        return (s != null) ? Difference(s) : base.Difference(other);
        }
        IEnumerable<T> Difference(OrderedSet<T> other)
        {
        	using (var i1 = GetEnumerator())
        	using (var i2 = other.GetEnumerator())
			{
				bool v1 = i1.MoveNext(), v2 = i2.MoveNext();
				// For example, {1,2,4} minus {2,3} yields 1 and then 4, which is emitted by the
				// tail loop below.
				while (v1 && v2)
				{
					int comparison = m_comparer.Compare(i1.Current, i2.Current);
					if (comparison < 0)					// item1 comes first, output it and advance i1
					{
						yield return i1.Current;
						v1 = i1.MoveNext();
					}
					else if (comparison > 0)			// item2 comes first, skip it
						v2 = i2.MoveNext();
					else								// item1 == item2, skip it
					{
						v1 = i1.MoveNext();
						v2 = i2.MoveNext();
					}
				}
				// Leftovers from the second set are ignored, because only items of this set can
				// appear in the difference.
				if (v1)	do yield return i1.Current; while (i1.MoveNext());
			}
        }
        
        /// <summary>
        /// Returns a list containing all the values in this set.
        /// </summary>
        /// <returns>List containing all values in this set</returns>
        public List<T> ToList()
        {
        	// Preallocated to Count, so the list never grows, and it keeps the set's sorted order.
        	List<T> list = new List<T>(Count);
        	foreach (T item in this)
        		list.Add(item);
        	return list;
        }
    }
