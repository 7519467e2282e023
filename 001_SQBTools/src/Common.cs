/*
 * Provides record addressing plus collection and stream helpers. RecordId is an eight-byte
 * page-plus-slot address. ReorderedView presents a list through an integer position map.
 * MergeEnumerator merges several sorted enumerators into one ascending sequence, holding one
 * pending value per source in two parallel linked lists that must always change together.
 * ConcatenatedStream reads a sequence of streams back to back as one forward-only stream; it
 * disposes each inner stream once it is exhausted and emulates forward seeks by reading and
 * discarding bytes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;

internal struct RecordId
{
    public static readonly RecordId Empty = new RecordId(PageId.Empty, 0);

    public PageId Page;

    public ushort Slot;

    public RecordId(PageId pfid, ushort slotID)
    {
        Page = pfid;
        Slot = slotID;
    }

    /// <summary>
    /// The page id is read starting at offset and the slot from the two bytes at offset+6, so one
    /// RecordId occupies eight bytes of the source.
    /// </summary>
    public RecordId(byte[] bytes, int offset)
    {
        Page = new PageId(bytes, offset);
        Slot = BitConverter.ToUInt16(bytes, offset + 6);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    /// obj must be a boxed RecordId; null or any other type fails at the cast. Ids are equal only
    /// when the file ids match and then the full page id and slot match.
    /// List&lt;RecordId&gt;.Contains depends on this method.
    /// </summary>
    public override bool Equals(object obj)
    {
        RecordId rID = (RecordId)obj;
        if (Page.GetFileId() == rID.Page.GetFileId())
        {
            return Page.Equals(rID.Page) && Slot == rID.Slot;
        }
        return false;
    }
}

/// <summary>
/// A read-only list whose indexer translates a view position through the map into the underlying
/// list; every mutating member throws.
/// </summary>
internal sealed class ReorderedView<T0> : IList<T0>, ICollection<T0>, IEnumerable<T0>, IEnumerable
{
    private BiDictionary<int, int> map;

    private IDictionary<int, int> reverseMap;

    private IList<T0> collection;

    private int[] sortedKeys;

    private bool useValues;

    public ReorderedView(BiDictionary<int, int> columnMap, bool reversedMap, IList<T0> collection)
    {
        // Setting useValues to true makes BuildSortedKeys collect the map's values rather than its
        // keys.
        map = columnMap;
        this.collection = collection;
        useValues = true;
    }

    /// <summary>
    /// Built lazily on the first IndexOf call and reused afterwards.
    /// </summary>
    private void BuildReverseMap()
    {
        reverseMap = map.Reverse();
    }

    /// <summary>
    /// Collects the map's values (or its keys when useValues is false) and sorts them ascending.
    /// Built once on first enumeration and cached.
    /// </summary>
    private void BuildSortedKeys()
    {
        sortedKeys = new int[map.Count];
        int index = 0;
        foreach (int item in useValues ? ((IEnumerable<int>)map.Values) : ((IEnumerable<int>)map.Keys))
        {
            sortedKeys[index++] = item;
        }
        Array.Sort(sortedKeys);
    }

    /// <summary>
    /// Finds the item's index in the underlying list and translates it back to a view position
    /// through the reversed map.
    /// </summary>
    public int IndexOf(T0 item)
    {
        if (reverseMap == null)
        {
            BuildReverseMap();
        }
        return reverseMap[collection.IndexOf(item)];
    }

    public void Insert(int index, T0 item)
    {
        throw new NotImplementedException("The method or operation is not implemented.");
    }

    public void RemoveAt(int index)
    {
        throw new NotImplementedException("The method or operation is not implemented.");
    }

    public T0 this[int index]
    {
        get
        {
            // the map takes a position of this view to the position in the underlying list
            if (!map.ContainsKey(index) || map[index] < 0 || map[index] >= collection.Count)
            {
                // An unmapped position, or one mapped outside the underlying list, yields
                // default(T0) instead of throwing; with a three-element list, a position mapped to
                // 5 gives default.
                return default(T0);
            }
            return collection[map[index]];
        }
        set
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }
    }

    public void Add(T0 item)
    {
        throw new NotImplementedException("The method or operation is not implemented.");
    }

    public void Clear()
    {
        throw new NotImplementedException("The method or operation is not implemented.");
    }

    public bool Contains(T0 item)
    {
        return collection.Contains(item);
    }

    public void CopyTo(T0[] array, int arrayIndex)
    {
        throw new NotImplementedException("The method or operation is not implemented.");
    }

    public int Count
    {
        get
        {
            // Reports the underlying list's size, not the number of mapped positions.
            return collection.Count;
        }
    }

    public bool IsReadOnly
    {
        get
        {
            return true;
        }
    }

    public bool Remove(T0 item)
    {
        throw new NotImplementedException("The method or operation is not implemented.");
    }

    /// <summary>
    /// Yields elements in ascending order of the sorted ints, looking each one up in the map and
    /// then in the underlying list.
    /// </summary>
    public IEnumerator<T0> GetEnumerator()
    {
        int key;
        if (sortedKeys == null)
        {
            BuildSortedKeys();
        }
        int[] keys = sortedKeys;
        for (int position = 0; position < keys.Length; position++)
        {
            key = keys[position];
            yield return collection[map[key]];
        }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        throw new NotImplementedException("The method or operation is not implemented.");
    }
}

/// <summary>
/// Each source must yield ascending values under CompareTo for the merged output to be ascending;
/// Reset throws.
/// </summary>
internal sealed class MergeEnumerator<T0> : IEnumerator<T0>, IDisposable, System.Collections.IEnumerator where T0 : System.IComparable<T0>
{
    /// <summary>
    /// True until the first MoveNext, which only reports whether the constructor primed any value.
    /// </summary>
    private bool first;

    private LinkedList<T0> values;

    /// <summary>
    /// Parallel to values: the n-th entry is the index of the enumerator that produced the n-th
    /// pending value.
    /// </summary>
    private LinkedList<int> sources;

    private List<IEnumerator<T0>> enumerators;

    /// <summary>
    /// Smallest pending value; valid only after MoveNext has returned true.
    /// </summary>
    public T0 Current
    {
        get
        {
            return values.First.Value;
        }
    }

    public MergeEnumerator(IEnumerable<IEnumerator<T0>> enumerators)
    {
        sources = new LinkedList<int>();
        values = new LinkedList<T0>();
        this.enumerators = new List<IEnumerator<T0>>();
        int index = 0;
        foreach (IEnumerator<T0> enumerator in enumerators)
        {
            this.enumerators.Add(enumerator);
            if (enumerator.MoveNext())
            {
                Insert(enumerator.Current, index);
            }
            index++;
        }
        first = true;
    }

    public void Dispose()
    {
    }

    object System.Collections.IEnumerator.Current
    {
        get
        {
            return Current;
        }
    }

    /// <summary>
    /// After the first call, drops the value just returned, pulls the next value from that same
    /// source and inserts it in order. Sources [1,4] and [2,3] therefore give 1, then 2, then 3
    /// (after 4 from source 0 is queued), then 4.
    /// </summary>
    public bool MoveNext()
    {
        if (first)
        {
            first = false;
            return values.Count > 0;
        }
        if (values.Count == 0)
        {
            return false;
        }
        values.RemoveFirst();
        int source = sources.First.Value;
        sources.RemoveFirst();
        if (enumerators[source].MoveNext())
        {
            T0 current = enumerators[source].Current;
            Insert(current, source);
        }
        return values.Count > 0;
    }

    /// <summary>
    /// Keeps both lists ascending by value. A value not greater than the head goes first; a value
    /// equal to one met during the search goes directly after it; otherwise it lands before or
    /// after the last node compared. Inserting 4 into 1,3,5 compares with 3, then with 5, and goes
    /// before 5.
    /// </summary>
    private void Insert(T0 value, int source)
    {
        if (values.Count == 0)
        {
            values.AddLast(value);
            sources.AddLast(source);
            return;
        }
        // Each probe walks from the head through GetNode, so an insert still costs linear time
        // despite the halving search.
        int middle = values.Count / 2;
        int low = 0;
        int high = values.Count;
        int comparison = value.CompareTo(GetNode<T0>(values, 0).Value);
        if (comparison <= 0)
        {
            values.AddFirst(value);
            sources.AddFirst(source);
            return;
        }
        LinkedListNode<T0> valueNode = null;
        LinkedListNode<int> sourceNode = null;
        while (comparison != 0 && middle < high)
        {
            valueNode = GetNode<T0>(values, middle);
            sourceNode = GetNode<int>(sources, middle);
            comparison = value.CompareTo(valueNode.Value);
            if (comparison == 0)
            {
                sources.AddAfter(sourceNode, source);
                values.AddAfter(valueNode, value);
            }
            else
            {
                if (comparison < 0)
                {
                    high = middle;
                }
                else
                {
                    low = middle;
                }
                middle = low + (high - low + 1) / 2;
            }
        }
        if (comparison != 0)
        {
            if (valueNode == null)
            {
                sources.AddLast(source);
                values.AddLast(value);
            }
            else if (comparison < 0)
            {
                sources.AddBefore(sourceNode, source);
                values.AddBefore(valueNode, value);
            }
            else
            {
                sources.AddAfter(sourceNode, source);
                values.AddAfter(valueNode, value);
            }
        }
    }

    /// <summary>
    /// Follows index links from the head and throws IndexOutOfRangeException if the list is
    /// shorter.
    /// </summary>
    private static LinkedListNode<TItem> GetNode<TItem>(LinkedList<TItem> list, int index)
    {
        LinkedListNode<TItem> linkedListNode = list.First;
        for (int position = 0; position < index; position++)
        {
            if (linkedListNode.Next == null)
            {
                throw new IndexOutOfRangeException();
            }
            linkedListNode = linkedListNode.Next;
        }
        return linkedListNode;
    }

    public void Reset()
    {
        throw new NotImplementedException("The method or operation is not implemented.");
    }
}

/// <summary>
/// Read-only and forward-only; Length, SetLength, Write, Flush and setting Position all throw.
/// </summary>
internal sealed class ConcatenatedStream : Stream
{
    private long position;

    private IEnumerable<Stream> streams;

    private IEnumerator<Stream> enumerator;

    private bool finished;

    /// <summary>
    /// initialPosition only seeds the reported Position; no bytes are skipped. An empty sequence
    /// makes the stream finished at once.
    /// </summary>
    public ConcatenatedStream(IEnumerable<Stream> streams, int initialPosition)
    {
        this.streams = streams;
        enumerator = streams.GetEnumerator();
        finished = !enumerator.MoveNext();
        position = initialPosition;
    }

    /// <summary>
    /// Fills the request across stream boundaries. A zero read disposes the current stream and
    /// moves to the next, so a call returns fewer than count bytes only once every stream is
    /// exhausted.
    /// </summary>
    public override int Read(byte[] buffer, int offset, int count)
    {
        int total = 0;
        while (total < count && !finished)
        {
            int read = enumerator.Current.Read(buffer, offset + total, count - total);
            if (read <= 0)
            {
                enumerator.Current.Dispose();
                if (!enumerator.MoveNext())
                {
                    finished = true;
                }
            }
            else
            {
                total += read;
            }
        }
        position += total;
        return total;
    }

    public override long Position
    {
        get
        {
            return position;
        }
        set
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }
    }

    public override bool CanRead
    {
        get
        {
            return true;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            enumerator.Dispose();
            enumerator = null;
            streams = null;
            // Position reads -1 after disposal.
            position = -1L;
        }
    }

    public override bool CanSeek
    {
        get
        {
            return false;
        }
    }

    public override bool CanWrite
    {
        get
        {
            return false;
        }
    }

    public override void Flush()
    {
        throw new NotImplementedException("The method or operation is not implemented.");
    }

    public override long Length
    {
        get
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }
    }

    /// <summary>
    /// Moves forward by reading into a scratch buffer the size of the distance: at position 10,
    /// Seek(25, Begin) reads and discards 15 bytes. Backward targets and SeekOrigin.End throw. The
    /// returned position can fall short of the target if the streams end first.
    /// </summary>
    public override long Seek(long offset, SeekOrigin origin)
    {
        long target = 0L;
        SeekOrigin seekOrigin = origin;
        switch (seekOrigin)
        {
            case SeekOrigin.Begin:
                target = offset;
                break;
            case SeekOrigin.Current:
                target = position + offset;
                break;
            case SeekOrigin.End:
                throw new NotImplementedException("Stream does not support seeking from end");
        }
        if (target < position)
        {
            throw new NotImplementedException("Stream does not support seeking backwards");
        }
        int remaining = (int)(target - position);
        byte[] buffer = new byte[remaining];
        while (remaining > 0 && remaining != -1)
        {
            int read = Read(buffer, 0, remaining);
            if (read <= 0)
            {
                break;
            }
            remaining -= read;
        }
        return position;
    }

    public override void SetLength(long value)
    {
        throw new NotImplementedException("The method or operation is not implemented.");
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        throw new NotImplementedException("The method or operation is not implemented.");
    }
}
