/*
 * Collection wrappers, two small immutable tuple structs and sequence helpers. EnumerableBase
 * sends ConvertAll and TrueForAll to EnumerableHelper, and every collection wrapper here derives
 * from it. ListBase owns or shares a List<T0> and forwards its IList<T0> members to it, while
 * ReadOnlyCollection, ReadOnlyList, ReadOnlySet and ReadOnlyDictionary hold a reference to another
 * collection, forward reads to it and throw NotSupportedException from their mutating members.
 * Because the read-only wrappers keep that reference rather than a copy, changes made through the
 * original collection show through them. In EnumerableHelper, Where and ConvertEach are lazy
 * iterators and the other helpers run at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

 #region Collection Wrappers



/// <summary>
/// Subclasses supply only the generic enumerator; the non-generic IEnumerable.GetEnumerator
/// forwards to it, so both paths yield the same elements.
/// </summary>
[Serializable]
abstract class EnumerableBase<T> : IEnumerable<T>
{
    #region IEnumerable<T> Members
    public abstract IEnumerator<T> GetEnumerator();
    #endregion

    #region IEnumerable Members
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
    #endregion

    #region Sequence helpers
    /// <summary>
    /// The result is lazy because ConvertEach is an iterator. The converter runs only as the result
    /// is enumerated, runs again on every re-enumeration, and sees the wrapped contents as they are
    /// at that time.
    /// </summary>
    public virtual IEnumerable<TOutput> ConvertAll<TOutput> (Converter<T, TOutput> converter)
    {
        return EnumerableHelper.ConvertEach (this, converter);
    }

    /// <summary>
    /// Stops at the first element that fails the predicate and returns true for an empty sequence.
    /// </summary>
    public virtual bool TrueForAll (Predicate<T> predicate)
    {
        return EnumerableHelper.All (this, predicate);
    }
    #endregion
}

/// <summary>
/// Adapts a Comparison delegate to Comparer&lt;T0&gt;, so it can be passed wherever an
/// IComparer&lt;T0&gt; is expected. Each Compare call goes straight to the delegate.
/// </summary>
class ComparisonComparer<T0> : Comparer<T0>
{
    private readonly Comparison<T0> comp;

    public ComparisonComparer (Comparison<T0> comparison)
    {
        comp = comparison;
    }

    public override int Compare (T0 x, T0 y)
    {
        return comp(x, y);
    }
}


/// <summary>
/// Mutable list base whose members are virtual, so a subclass can intercept reads and changes. By
/// default every member acts on the List held in BackingList.
/// </summary>
[Serializable]
abstract class ListBase<T0> : EnumerableBase<T0>, IList<T0>
{
    List<T0> list;

    protected ListBase ()
    {
        list = new List<T0>();
    }

    /// <summary>
    /// The size only sets the initial capacity; the list still starts with Count 0.
    /// </summary>
    protected ListBase(int size)
    {
        list = new List<T0>(size);
    }

    /// <summary>
    /// List&lt;T0&gt;'s constructor copies the sequence, so later changes to enumerable are not
    /// seen here.
    /// </summary>
    protected ListBase(IEnumerable<T0> enumerable)
    {
        list = new List<T0> (enumerable);
    }

    /// <summary>
    /// Keeps the given list itself rather than a copy, so the caller and this object see each
    /// other's changes.
    /// </summary>
    protected ListBase(List<T0> backingList)
    {
        list = backingList;
    }

    /// <summary>
    /// The setter lets a subclass swap the storage. Members read the field on every call, so the
    /// new list takes effect immediately.
    /// </summary>
    protected List<T0> BackingList
    {
        get { return list; }
        set { list = value; }
    }

    #region IList<T> and ICollection<T> Members
    virtual public T0 this[int index]
    {
        get { return list[index]; }
        set 
        { 
            list[index] = value; 
        }
    }

    virtual public int Count
    {
        get { return list.Count; }
    }

     /// <summary>
     /// For the List&lt;T0&gt; held here, this reports false.
     /// </summary>
     virtual public bool IsReadOnly
    {
        get { return ((ICollection<T0>)list).IsReadOnly; }
    }

    virtual public int IndexOf(T0 item)
    {
        return list.IndexOf(item);
    }

    virtual public void Insert(int index, T0 item)
    {
        list.Insert(index, item);
    }

    virtual public void RemoveAt(int index)
    {
        list.RemoveAt(index);
    }

    virtual public void Add(T0 item)
    {
        list.Add(item);
    }

    virtual public void Clear()
    {
        list.Clear();
    }

    virtual public bool Contains(T0 item)
    {
        return list.Contains(item);
    }

    virtual public void CopyTo(T0[] array, int index)
    {
        list.CopyTo(array, index);
    }

    virtual public bool Remove(T0 item)
    {
        return list.Remove(item);
    }
    #endregion

    #region IEnumerable<T> Members
    public override IEnumerator<T0> GetEnumerator()
    {
        return list.GetEnumerator ();
    }
    #endregion
}

/// <summary>
/// Read-only view over another collection. The mutators are implemented explicitly, so they can be
/// reached only through an ICollection&lt;T0&gt; reference, and there they throw.
/// </summary>
[Serializable]
class ReadOnlyCollection<T0> : EnumerableBase<T0>, ICollection<T0>, ICollection
{
    private readonly ICollection<T0> backingCollection;

    public ReadOnlyCollection (ICollection<T0> collection)
    {
        this.backingCollection = collection;
    }

    #region ICollection<T> Members

    public int Count
    {
        get { return backingCollection.Count; }
    }

    bool ICollection<T0>.IsReadOnly
    {
        get { return true; }
    }

    public bool Contains(T0 item)
    {
        return backingCollection.Contains(item);
    }

    public void CopyTo(T0[] array, int arrayIndex)
    {
        backingCollection.CopyTo (array, arrayIndex);
    }
    #endregion

    #region IEnumerable<T> Members
    public override IEnumerator<T0> GetEnumerator()
    {
        return backingCollection.GetEnumerator ();
    }
    void ICollection<T0>.Add(T0 item)
    {
        throw new NotSupportedException();
    }

    void ICollection<T0>.Clear()
    {
        throw new NotSupportedException();
    }

    bool ICollection<T0>.Remove(T0 item)
    {
        throw new NotSupportedException();
    }
    #endregion

    #region ICollection Members
    /// <summary>
    /// SyncRoot is the wrapper itself, so a lock taken on it is separate from any lock on the
    /// backing collection.
    /// </summary>
    object ICollection.SyncRoot
    {
        get { return this; }
    }

    bool ICollection.IsSynchronized
    {
        get { return false; }
    }

    /// <summary>
    /// Checks run in order: null array, negative index, index not below the array length, then room
    /// for Count items. Length 5, index 3 and Count 3 give 5 - 3 = 2 &lt; 3 and throw. An index
    /// equal to the length is rejected even when Count is zero. Items are then written one by one
    /// with SetValue.
    /// </summary>
    void ICollection.CopyTo(Array array, int index)
    {
        if (array == null)
        {
            throw new ArgumentNullException ("array");
        }

        if (index < 0)
        {
            throw new ArgumentOutOfRangeException ("index");
        }

        if (index >= array.Length)
        {
            throw new ArgumentException ("ArrayIndex is greater than length of array"); 
        }

        if (array.Length - index < Count) 
        {
            throw new ArgumentException ("Not enough space in array");
        }

        foreach (T0 t in this)
        {
            array.SetValue (t, index++);
        }
    }
    #endregion
}

/// <summary>
/// Read-only view over an IList&lt;T0&gt; that also serves non-generic IList callers. The typed
/// indexer setter is public but throws.
/// </summary>
[Serializable]
class ReadOnlyList<T0> : EnumerableBase<T0>, IList<T0>, IList
{
    private readonly IList<T0> backingList;

    public ReadOnlyList (IList<T0> list)
    {
        this.backingList = list;
    }

    #region IList<T0> Members

    public T0 this[int index]
    {
        get { return backingList[index]; }
        set { throw new NotSupportedException(); }
    }

    public int Count
    {
        get { return backingList.Count; }
    }

    bool ICollection<T0>.IsReadOnly
    {
        get { return true; }
    }

    public bool Contains(T0 item)
    {
        return backingList.Contains(item);
    }

    public void CopyTo(T0[] array, int arrayIndex)
    {
        backingList.CopyTo (array, arrayIndex);
    }

    public int IndexOf(T0 item)
    {
        return backingList.IndexOf(item);
    }
    #endregion

    #region IEnumerable<T0> Members
    public override IEnumerator<T0> GetEnumerator()
    {
        return backingList.GetEnumerator();
    }

    void ICollection<T0>.Add(T0 item)
    {
        throw new NotSupportedException();
    }

    void ICollection<T0>.Clear()
    {
        throw new NotSupportedException();
    }

    void IList<T0>.Insert(int index, T0 item)
    {
        throw new NotSupportedException();
    }

    bool ICollection<T0>.Remove(T0 item)
    {
        throw new NotSupportedException();
    }

    void IList<T0>.RemoveAt(int index)
    {
        throw new NotSupportedException();
    }
    #endregion

    #region IList Members
    /// <summary>
    /// IsFixedSize and IsReadOnly both return true, telling IList consumers that neither the size
    /// nor the elements can change through this wrapper.
    /// </summary>
    bool IList.IsFixedSize
    {
        get { return true; }
    }

    bool IList.IsReadOnly
    {
        get { return true; }
    }

    /// <summary>
    /// The non-generic getter goes through the typed indexer, so value-type elements are boxed on
    /// the way out.
    /// </summary>
    object IList.this[int index]
    {
        get 
        { 
            return this[index]; 
        }
        set 
        {
            throw new NotSupportedException();
        }
    }

    int IList.Add(object value)
    {
        throw new NotSupportedException();
    }

    void IList.Clear()
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Values that are not a T0 return false without consulting the list. The same holds for null,
    /// because an is test is false for null, even when T0 is a reference type and the list contains
    /// null.
    /// </summary>
    bool IList.Contains(object value)
    {
        if (!(value is T0))
        {
            return false;
        }

        return Contains ((T0) value);
    }

    /// <summary>
    /// Uses the same type test as IList.Contains, so null or a value of another type gives -1.
    /// </summary>
    int IList.IndexOf(object value)
    {
        if (!(value is T0))
        {
            return -1;
        }

        return IndexOf ((T0) value);
    }

    void IList.Insert(int index, object value)
    {
        throw new NotSupportedException();
    }

    void IList.Remove(object value)
    {
        throw new NotSupportedException();
    }

    void IList.RemoveAt(int index)
    {
        throw new NotSupportedException();
    }
    #endregion

    #region ICollection Members
    object ICollection.SyncRoot
    {
        get { return this; }
    }

    bool ICollection.IsSynchronized
    {
        get { return false; }
    }

    /// <summary>
    /// Performs the same checks as ReadOnlyCollection's copy. Elements come from this wrapper's
    /// enumerator, so they are written in the backing list's order.
    /// </summary>
    void ICollection.CopyTo(Array array, int index)
    {
        if (array == null)
        {
            throw new ArgumentNullException ("array");
        }

        if (index < 0)
        {
            throw new ArgumentOutOfRangeException ("index");
        }

        if (index >= array.Length)
        {
            throw new ArgumentException ("ArrayIndex is greater than length of array"); 
        }

        if (array.Length - index < Count) 
        {
            throw new ArgumentException ("Not enough space in array");
        }

        foreach (T0 t in this)
        {
            array.SetValue (t, index++);
        }
    }
    #endregion
}



/// <summary>
/// Read-only view over an ISet&lt;T0&gt;. Count, Contains and enumeration forward to the set, and
/// Add, Clear and Remove throw.
/// </summary>
[Serializable]
class ReadOnlySet<T0> : EnumerableBase<T0>, ISet<T0>, ICollection<T0>, ICollection
{
    private readonly ISet<T0> backingSet;

    public ReadOnlySet (ISet<T0> set)
    {
        this.backingSet = set;
    }

    #region ICollection<T> Members

    public int Count
    {
        get { return backingSet.Count; }
    }

    bool ICollection<T0>.IsReadOnly
    {
        get { return true; }
    }

    public bool Contains(T0 item)
    {
        return backingSet.Contains(item);
    }

    public void CopyTo(T0[] array, int arrayIndex)
    {
        backingSet.CopyTo (array, arrayIndex);
    }
    #endregion

    #region IEnumerable<T> Members
    public override IEnumerator<T0> GetEnumerator()
    {
        return backingSet.GetEnumerator ();
    }
    void ICollection<T0>.Add(T0 item)
    {
        throw new NotSupportedException();
    }

    void ICollection<T0>.Clear()
    {
        throw new NotSupportedException();
    }

    bool ICollection<T0>.Remove(T0 item)
    {
        throw new NotSupportedException();
    }
    #endregion

    #region ICollection Members
    object ICollection.SyncRoot
    {
        get { return this; }
    }

    bool ICollection.IsSynchronized
    {
        get { return false; }
    }

    void ICollection.CopyTo(Array array, int index)
    {
        if (array == null)
        {
            throw new ArgumentNullException ("array");
        }

        if (index < 0)
        {
            throw new ArgumentOutOfRangeException ("index");
        }

        if (index >= array.Length)
        {
            throw new ArgumentException ("ArrayIndex is greater than length of array"); 
        }

        if (array.Length - index < Count) 
        {
            throw new ArgumentException ("Not enough space in array");
        }

        foreach (T0 t in this)
        {
            array.SetValue (t, index++);
        }
    }
    #endregion

    #region ISet<T0> Members



    /// <summary>
    /// The set operations forward to the backing set with other passed unchanged, so what they
    /// return comes entirely from the backing set.
    /// </summary>
    public IEnumerable<T0> Union (ISet<T0> other)
    {
        return backingSet.Union (other);
    }

    public IEnumerable<T0> Intersection (ISet<T0> other)
    {
        return backingSet.Intersection (other);
    }

    public IEnumerable<T0> Difference (ISet<T0> other)
    {
        return backingSet.Difference (other);
    }
    #endregion
}

/// <summary>
/// Read-only view over a dictionary. Unlike the other wrappers, its mutators are public, so any
/// direct call to them compiles but then throws.
/// </summary>
[Serializable]
class ReadOnlyDictionary<T0, T1> : EnumerableBase<KeyValuePair<T0, T1>>, IDictionary<T0, T1>
{
    private readonly IDictionary<T0, T1> backingDictionary;

    public ReadOnlyDictionary(IDictionary<T0, T1> dictionary)
    {
        backingDictionary = dictionary;
    }

    #region IDictionary<T0,T1> Members

    public T1 this[T0 key]
    {
        get { return backingDictionary[key]; }
        set { throw new NotSupportedException(); }
    }

    /// <summary>
    /// Wraps Keys in a new ReadOnlyCollection on every access, so callers cannot add or remove keys
    /// through the returned collection.
    /// </summary>
    public ICollection<T0> Keys
    {
        get { return new ReadOnlyCollection<T0> (backingDictionary.Keys); }
    }

    public ICollection<T1> Values
    {
        get { return new ReadOnlyCollection<T1>(backingDictionary.Values); }
    }

    #endregion

    #region ICollection<KeyValuePair<T0,T1>> Members

    public int Count
    {
        get { return backingDictionary.Count; }
    }

    public bool IsReadOnly
    {
        get { return true; }
    }

    /// <summary>
    /// Goes through the backing dictionary's ICollection&lt;KeyValuePair&gt; Contains, so both the
    /// key and the value must match.
    /// </summary>
    public bool Contains(KeyValuePair<T0, T1> item)
    {
        return backingDictionary.Contains(item);
    }

    public bool ContainsKey(T0 key)
    {
        return backingDictionary.ContainsKey (key);
    }

    public void CopyTo(KeyValuePair<T0, T1>[] array, int arrayIndex)
    {
        backingDictionary.CopyTo(array, arrayIndex);
    }

    public bool TryGetValue(T0 key, out T1 value)
    {
        return backingDictionary.TryGetValue (key, out value);
    }
    #endregion

    #region IEnumerable<KeyValuePair<T0,T1>> Members


    public override IEnumerator<KeyValuePair<T0, T1>> GetEnumerator()
    {
        return backingDictionary.GetEnumerator ();
    }
    #endregion

    #region Mutation errors

    public void Add(T0 key, T1 value)
    {
        throw new NotSupportedException();
    }

    public void Add(KeyValuePair<T0, T1> item)
    {
        throw new NotSupportedException();
    }

    public void Clear()
    {
        throw new NotSupportedException();
    }


    public bool Remove(T0 key)
    {
        throw new NotSupportedException();
    }

    public bool Remove(KeyValuePair<T0, T1> item)
    {
        throw new NotSupportedException();
    }
    #endregion
}


#endregion

#region Immutable Structs
/// <summary>
/// Immutable two-value struct with component-wise equality and implicit conversions to and from
/// KeyValuePair&lt;T0, T1&gt;.
/// </summary>
[Serializable]
[DebuggerDisplay("({Left},{Right})")]
struct Pair<T0, T1> : IEquatable<Pair<T0, T1>>
{
    private readonly T0 left;
    private readonly T1 right;

    public Pair(T0 left, T1 right)
    {
        this.left = left;
        this.right = right;
    }

    public Pair (KeyValuePair<T0, T1> kvp)
    {
        this.left = kvp.Key;
        this.right = kvp.Value;
    }

    public T0 Left
    {
        get { return left; }
    }

    public T1 Right
    {
        get { return right; }
    }
    #region IEquatable<Pair<T0,T1>> Members

    /// <summary>
    /// EqualityComparer&lt;T&gt;.Default handles null components without throwing and treats two
    /// nulls as equal.
    /// </summary>
    public bool Equals(Pair<T0, T1> other)
    {
        return EqualityComparer<T0>.Default.Equals (this.left, other.Left) &&
               EqualityComparer<T1>.Default.Equals (this.right, other.right);
    }
    #endregion

    public static bool operator == (Pair<T0, T1> leftElem, Pair<T0, T1> rightElem)
    {
        return leftElem.Equals(rightElem);
    }

    public static bool operator != (Pair<T0, T1> leftElem, Pair<T0, T1> rightElem)
    {
        return !leftElem.Equals(rightElem);
    }

    public override bool Equals(object obj)
    {
        if (obj is Pair<T0, T1>)
        {
            return Equals((Pair<T0, T1>)obj);
        }
        return false;
    }

    /// <summary>
    /// Reference-type components that are null hash to 0; all other components call their own
    /// GetHashCode. Multiplication binds tighter than ^, so the result is (-7 * x1) ^ (37 * x2).
    /// For example, x1 = 1 and x2 = 0 give -7, x1 = 0 and x2 = 1 give 37, and both 1 give -36, so
    /// swapping the components usually changes the hash.
    /// </summary>
    public override int GetHashCode()
    {
        int x1 = (!typeof(T0).IsValueType) && (Object.ReferenceEquals(this.left, null)) ? 0 : this.left.GetHashCode();
        int x2 = (!typeof(T1).IsValueType) && (Object.ReferenceEquals(this.right, null)) ? 0 : this.right.GetHashCode(); 
        return -7 * x1 ^ 37 * x2;
    }

    public override string ToString()
    {
        return string.Format("({0},{1})", left, right);
    }

    public KeyValuePair<T0, T1> ToKeyValuePair()
    {
        return new KeyValuePair<T0, T1>(this.Left, this.Right);
    }

    /// <summary>
    /// The two implicit conversions let a Pair be passed where a KeyValuePair is expected, and the
    /// reverse, with no explicit call.
    /// </summary>
    public static implicit operator KeyValuePair<T0, T1>(Pair<T0, T1> self)
    {
        return self.ToKeyValuePair();
    }

    public static implicit operator Pair<T0, T1>(KeyValuePair<T0, T1> kvp)
    {
        return new Pair<T0, T1>(kvp.Key, kvp.Value);
    }
}

/// <summary>
/// Immutable three-value struct that follows the same equality and hashing pattern as Pair, with no
/// KeyValuePair conversion.
/// </summary>
[Serializable]
[DebuggerDisplay("({Left},{Middle},{Right})")]
struct Triple<T0, T1, T2> : IEquatable<Triple<T0, T1, T2>>
{
    private readonly T0 left;
    private readonly T1 middle;
    private readonly T2 right;

    public Triple(T0 left, T1 middle, T2 right)
    {
        this.left = left;
        this.middle = middle;
        this.right = right;
    }


    public T0 Left
    {
        get { return left; }
    }

    public T1 Middle
    {
        get { return middle; }
    }

    public T2 Right
    {
        get { return right; }
    }


    #region IEquatable<Triple<T0,T1,T2>> Members

    public bool Equals(Triple<T0, T1, T2> other)
    {
        return EqualityComparer<T0>.Default.Equals(this.left, other.Left) &&
            EqualityComparer<T1>.Default.Equals(this.middle, other.Middle) &&
               EqualityComparer<T2>.Default.Equals(this.right, other.right);
    }
    #endregion

    public static bool operator ==(Triple<T0, T1, T2> leftElem, Triple<T0, T1, T2> rightElem)
    {
        return leftElem.Equals(rightElem);
    }

    public static bool operator !=(Triple<T0, T1, T2> leftElem, Triple<T0, T1, T2> rightElem)
    {
        return !leftElem.Equals(rightElem);
    }

    public override bool Equals(object obj)
    {
        if (obj is Triple<T0, T1, T2>)
        {
            return Equals((Triple<T0, T1, T2>)obj);
        }
        return false;
    }

    /// <summary>
    /// Null reference-type components hash to 0. The result is 17 * x0 ^ 13 * x1 ^ -23 * x2, so a
    /// single 1 in each position gives 17, 13 or -23 respectively, and all three set to 1 give 17 ^
    /// 13 = 28, then 28 ^ -23 = -11.
    /// </summary>
    public override int GetHashCode()
    {
        int x0 = (!typeof(T0).IsValueType) && (Object.ReferenceEquals(this.left, null)) ? 0 : this.left.GetHashCode();
        int x1 = (!typeof(T1).IsValueType) && (Object.ReferenceEquals(this.middle, null)) ? 0 : this.middle.GetHashCode();
       int x2 = (!typeof(T2).IsValueType) && (Object.ReferenceEquals(this.right, null)) ? 0 : this.right.GetHashCode();
        return 17 * x0 ^ 13 * x1 ^ -23 * x2;
    }

    public override string ToString()
    {
        return string.Format("({0},{1},{2})", left, middle, right);
    }
}
#endregion

/// <summary>
/// Eager helpers (AddRange, Exists, CountWhere, FindFirst, RemoveAll, ToArray, All) walk the input
/// when called; Where and ConvertEach defer all work until their result is enumerated.
/// </summary>
static class EnumerableHelper
{
    #region Iteration
    /// <summary>
    /// The TDerived : TBase constraint lets a sequence of a more derived type be added to a
    /// base-typed collection through Add, one item at a time. Items already added stay if a later
    /// Add throws.
    /// </summary>
    public static void AddRange<TBase,TDerived>(ICollection<TBase> baseCollection,
                                                IEnumerable<TDerived> derivedEnumerable)
        where TDerived : TBase
    {
        foreach (TDerived entry in derivedEnumerable) 
        {
            baseCollection.Add (entry);
        }
    }

    /// <summary>
    /// As an iterator, this does nothing at call time. The converter runs once per element each
    /// time the result is enumerated.
    /// </summary>
    public static IEnumerable<TOutput> ConvertEach<TInput, TOutput>(IEnumerable<TInput> enumerable,
                                                                    Converter<TInput, TOutput> converter)
    {
        foreach (TInput inp in enumerable) 
        {
            yield return converter (inp);    
        }
    }

    /// <summary>
    /// Stops at the first match and returns false for an empty sequence.
    /// </summary>
    public static bool Exists<T>(IEnumerable<T> enumerable, Predicate<T> predicate)
    {
        foreach (T t in enumerable)
        {
            if (predicate (t))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Always walks the whole sequence, unlike Exists.
    /// </summary>
    public static int CountWhere<T>(IEnumerable<T> enumerable, Predicate<T> predicate)
    {
        int count = 0;

        foreach (T t in enumerable)
        {
            if (predicate(t))
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Returns default(T) when nothing matches, so a matching element that equals default(T), such
    /// as 0 or null, cannot be told apart from no match. Exists answers that question.
    /// </summary>
    public static T FindFirst<T>(IEnumerable<T> enumerable, Predicate<T> predicate)
    {
        foreach (T t in enumerable)
        {
            if (predicate (t))
            {
                return t;
            }
        }

        return default(T);
    }

    /// <summary>
    /// Lazy: the predicate runs during enumeration, once per element per pass.
    /// </summary>
    public static IEnumerable<T> Where<T>(IEnumerable<T> enumerable, Predicate<T> predicate)
    {
        foreach (T t in enumerable)
        {
            if (predicate (t))
            {
                yield return t;
            }
        }            
    }

    /// <summary>
    /// Iterates a ToArray snapshot so that Remove does not change the collection being enumerated.
    /// Each matching snapshot entry triggers one Remove, so duplicates are removed one by one:
    /// [1,2,2,3] with x == 2 removes both 2s and returns 2. The count reflects predicate matches,
    /// not Remove's return value.
    /// </summary>
    public static int RemoveAll<T> (ICollection<T> collection, Predicate<T> predicate)
    {
        int count = 0;
        
        foreach (T t in ToArray(collection))
        {
            if (predicate (t))
            {
                count++;
                collection.Remove (t);
            }
        }
        return count;
    }
    /// <summary>
    /// The array is sized from Count and then filled by CopyTo from index 0.
    /// </summary>
    public static T[] ToArray<T>(ICollection<T> c)
    {
        T[] result = new T[c.Count];
        c.CopyTo(result, 0);
        return result;
    }

    /// <summary>
    /// Returns false at the first element the predicate rejects and true for an empty sequence.
    /// </summary>
    public static bool All<T>(IEnumerable<T> enumerable, Predicate<T> predicate)
    {
        foreach (T t in enumerable)
        {
            if (!predicate(t))
            {
                return false;
            }
        }

        return true;
    }
    #endregion
}
