/*
 * Decodes fixed-position headers. BlobHeader reads the start of a BLOB node. PageReaderBase reads
 * a page header at fixed byte offsets and derives an allocation unit id from the index and object
 * ids. Subclasses call ParseHeader before they use header or layout.
 */
using System;

internal struct BlobHeader
{
    public int Level;

    public int Flags;

    public int Size;

    public ulong Sequence;

    public int NodeType;

    /// <summary>
    /// Occupies 14 bytes from offset: a level byte, a flags byte, a two-byte size at +2, an
    /// eight-byte sequence at +4 and a two-byte node type at +12.
    /// </summary>
    public BlobHeader(byte[] bytes, int offset)
    {
        Level = bytes[offset];
        Flags = bytes[offset + 1];
        Size = BitConverter.ToUInt16(bytes, offset + 2);
        Sequence = BitConverter.ToUInt64(bytes, offset + 4);
        NodeType = BitConverter.ToUInt16(bytes, offset + 12);
    }
}
internal abstract class PageReaderBase
{
    protected DataPageHeader header;

    protected AllocationUnitId layout;

    protected PageReaderBase()
    {
    }

    protected virtual void ParseHeader(byte[] bytes)
    {
        header = ReadHeader(bytes, out layout);
    }

    public static DataPageHeader ReadHeader(byte[] bytes)
    {
        AllocationUnitId allocationUnitId;
        return ReadHeader(bytes, out allocationUnitId);
    }

    public static DataPageHeader ReadHeader(byte[] bytes, out AllocationUnitId allocationUnitId)
    {
        DataPageHeader result = default(DataPageHeader);
        result.PageIdC = new PageId(bytes, 32);
        result.PageIdB = new PageId(bytes, 16);
        result.PageIdA = new PageId(bytes, 8);
        result.ObjectId = BitConverter.ToUInt32(bytes, 24);
        result.Type = bytes[1];
        result.Level = bytes[3];
        result.IndexId = BitConverter.ToUInt16(bytes, 6);
        result.TypeFlagBits = bytes[2];
        result.FlagBits = BitConverter.ToUInt16(bytes, 4);
        // A stored index id of 255 is reported as 1, and the allocation unit id built below uses
        // the adjusted value.
        if (result.IndexId == 255)
        {
            result.IndexId = 1;
        }
        result.SlotCount = BitConverter.ToUInt16(bytes, 22);
        result.MinLength = BitConverter.ToUInt16(bytes, 14);
        result.FreeData = BitConverter.ToUInt16(bytes, 30);
        allocationUnitId = new AllocationUnitId(result.IndexId, result.ObjectId);
        return result;
    }
}
