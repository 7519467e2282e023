/*
 * Models BLOB nodes parsed from page slots and turns them into byte streams. Parse picks a
 * subclass from the header's node type. Leaf nodes copy their payload bytes out of the page, and
 * pointer nodes copy their children's record ids. A pointer node's GetDataStream concatenates
 * child streams lazily: each child page is loaded through the provider only when reading reaches
 * it. Nested pointer nodes are expanded with a path list that rejects circular references.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal abstract class BlobNode
{
    protected BlobHeader header;

    protected RecordId[] childPointers;

    protected BlobNode(BlobHeader header)
    {
        this.header = header;
    }

    /// <summary>
    /// Allocates a fresh 8192-byte buffer on every call, so the returned node shares no page memory
    /// with other calls.
    /// </summary>
    public static BlobNode Load(RecordId rid, IPageProvider provider)
    {
        byte[] array = new byte[8192];
        provider.GetPage(rid.Page, array);
        return new BlobPage(array).GetNode(rid.Slot);
    }

    /// <summary>
    /// Node type 8 returns null, which FragmentReader records as a missing slot; an unknown type
    /// throws BackupReaderException.
    /// </summary>
    public static BlobNode Parse(byte[] bytes, int offset)
    {
        BlobHeader blobHeader = new BlobHeader(bytes, offset);
        switch (blobHeader.NodeType)
        {
            case 0:
                return new InlineDataNode(bytes, offset, blobHeader);
            case 4:
            case 5:
                return new PointerNode(bytes, offset, blobHeader);
            case 2:
                return new WidePointerNode(bytes, offset, blobHeader);
            case 3:
                return new ValueNode(bytes, offset, blobHeader);
            case 8:
                return null;
            default:
                throw new BackupReaderException(string.Format("Unexpected BLOB node type: {0}", blobHeader.NodeType));
        }
    }

    public RecordId[] ChildPointers
    {
        get
        {
            return childPointers;
        }
    }

    private IEnumerable<Stream> EnumerateStreams(IPageProvider pageProvider)
    {
        return EnumerateStreams(pageProvider, new List<RecordId>());
    }

    private static bool ContainsRecord(List<RecordId> path, RecordId rid)
    {
        foreach (RecordId entry in path)
        {
            if (entry.Slot == rid.Slot && entry.Page.Equals(rid.Page))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A node with no child pointers is treated as a leaf. Each branch gets its own copy of the
    /// path with itself appended, so sibling branches never see each other's entries and only a
    /// node found among its own ancestors throws.
    /// </summary>
    private IEnumerable<Stream> EnumerateStreams(IPageProvider pageProvider, List<RecordId> path)
    {
        RecordId[] pointers = childPointers;
        for (int index = 0; index < pointers.Length; index++)
        {
            RecordId currentRid = pointers[index];
            BlobNode currentNode = Load(currentRid, pageProvider);
            if (currentNode.childPointers == null)
            {
                yield return currentNode.GetDataStream(pageProvider);
            }
            else
            {
                if (ContainsRecord(path, currentRid))
                {
                    throw new BackupReaderException("Circular BLOB node reference");
                }
                List<RecordId> childPath = new List<RecordId>(path);
                childPath.Add(currentRid);
                yield return new ConcatenatedStream(currentNode.EnumerateStreams(pageProvider, childPath), 0);
            }
        }
    }

    public virtual Stream GetDataStream(IPageProvider pageProvider)
    {
        return new ConcatenatedStream(EnumerateStreams(pageProvider), 0);
    }
}

internal sealed class InlineDataNode : BlobNode
{
    private readonly int length;

    private readonly byte[] data;

    public InlineDataNode(byte[] bytes, int offset, BlobHeader header) : base(header)
    {
        // The payload length is the two-byte value at +14, and the payload bytes start at +20.
        length = BitConverter.ToUInt16(bytes, offset + 14);
        int start = offset + 20;
        data = new byte[length];
        Buffer.BlockCopy(bytes, start, data, 0, length);
    }

    public uint DataLength
    {
        get
        {
            return (uint)length;
        }
    }

    public override Stream GetDataStream(IPageProvider pageProvider)
    {
        return new MemoryStream(data, writable: false);
    }
}

internal sealed class ValueNode : BlobNode
{
    private readonly byte[] data;

    private readonly uint size;

    public ValueNode(byte[] bytes, int offset, BlobHeader header) : base(header)
    {
        // The header's Size includes the 14-byte header, so a Size of 100 yields 86 payload bytes
        // starting at +14.
        int start = offset + 14;
        size = (uint)(this.header.Size - 14);
        data = new byte[size];
        Buffer.BlockCopy(bytes, start, data, 0, (int)size);
    }

    public uint DataLength
    {
        get
        {
            return size;
        }
    }

    public override Stream GetDataStream(IPageProvider pageProvider)
    {
        return new MemoryStream(data, writable: false);
    }
}

internal sealed class WidePointerNode : BlobNode
{
    private int count;

    public WidePointerNode(byte[] bytes, int offset, BlobHeader header) : base(header)
    {
        // Entries start at +20 and are 16 bytes each, with the record id 8 bytes into each entry;
        // entry 1 is read at offset+44.
        count = BitConverter.ToUInt16(bytes, offset + 16);
        int start = offset + 20;
        childPointers = ReadPointers(bytes, start, count);
    }

    private static RecordId[] ReadPointers(byte[] bytes, int start, int count)
    {
        RecordId[] array = new RecordId[count];
        for (int i = 0; i < count; i++)
        {
            array[i] = new RecordId(bytes, start + 16 * i + 8);
        }
        return array;
    }
}

internal class PointerNode : BlobNode
{
    private readonly int count;

    public PointerNode(byte[] bytes, int offset, BlobHeader header) : base(header)
    {
        // Entries start at +24 and are 12 bytes each, with the record id 4 bytes in; entry 2 is
        // read at offset+52.
        count = BitConverter.ToUInt16(bytes, offset + 16);
        int start = offset + 24;
        childPointers = ReadPointers(bytes, start, count);
    }

    private static RecordId[] ReadPointers(byte[] bytes, int start, int count)
    {
        RecordId[] array = new RecordId[count];
        for (int i = 0; i < count; i++)
        {
            array[i] = new RecordId(bytes, start + 12 * i + 4);
        }
        return array;
    }
}

internal sealed class PointerTable
{
    private readonly RecordId[] entries;

    public PointerTable(byte[] bytes, int offset, int length)
    {
        BitConverter.ToUInt16(bytes, offset);
        // The first 12 bytes are a header, and each 12-byte entry holds a record id 4 bytes in. A
        // length of 48 gives 3 entries; integer division drops any partial entry.
        int count = (length - 12) / 12;
        entries = new RecordId[count];
        for (int i = 0; i < count; i++)
        {
            entries[i] = new RecordId(bytes, offset + 12 + i * 12 + 4);
        }
    }

    public RecordId[] Entries
    {
        get
        {
            return entries;
        }
    }
}

internal sealed class RecordRef
{
    private RecordId target;

    public RecordRef(byte[] bytes, int offset)
    {
        BitConverter.ToUInt16(bytes, offset);
        // The target record id begins 8 bytes past offset.
        target = new RecordId(bytes, offset + 2 + 6);
    }

    public RecordId Target
    {
        get
        {
            return target;
        }
    }
}
