/*
 * Reassembles a BLOB value from its root node addresses into a tree of slots and serves
 * random-access reads over it. Load walks every node once through BuildSlots and records, for each
 * slot, its absolute byte offset within the whole value. Pointer nodes become CompositeFragment
 * slots whose children carry offsets counted from the same origin. Read finds the last slot
 * starting at or before the requested position and reads consecutive slots. ReadSlot descends into
 * composite slots and copies bytes from the leaf node's in-memory stream. Load must run before
 * TotalSize, IsNull or Read give results.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// InlineFragment and ExternalFragment wrap leaf nodes and report that node's byte length as their
/// size.
/// </summary>
internal class InlineFragment : Fragment2
{
    internal InlineDataNode node;

    public uint DataSize
    {
        get
        {
            return node.DataLength;
        }
    }
}
internal class CompositeFragment : Fragment2
{
    private uint dataSize;

    private bool dataSizeComputed;

    internal FragmentSlot[] slots;

    /// <summary>
    /// Sums the children's sizes once and caches the total; slots without a payload add nothing.
    /// </summary>
    public uint DataSize
    {
        get
        {
            if (!dataSizeComputed)
            {
                dataSize = 0u;
                FragmentSlot[] fragments = slots;
                foreach (FragmentSlot fragmentData in fragments)
                {
                    if (fragmentData.payload != null)
                    {
                        dataSize = fragmentData.payload.DataSize + dataSize;
                    }
                }
                dataSizeComputed = true;
            }
            return dataSize;
        }
    }
}
internal class ExternalFragment : Fragment2
{
    internal ValueNode node;

    public uint DataSize
    {
        get
        {
            return node.DataLength;
        }
    }
}
internal class FragmentSlot
{
    internal FragmentKind kind;

    internal Fragment2 payload;

    /// <summary>
    /// Absolute position in the whole value where this slot's bytes begin.
    /// </summary>
    internal uint offset;
}

internal class FragmentReader
{
    private FragmentSlot[] slots;

    private readonly IPageProvider provider;

    /// <summary>
    /// Reused for every page fetched during Load. That works because each node is parsed before the
    /// next fetch overwrites the buffer, and nodes keep their own copies of the bytes.
    /// </summary>
    private readonly byte[] pageBuffer = new byte[8192];

    private uint totalSize;

    internal FragmentReader(IPageProvider provider)
    {
        this.provider = provider;
    }

    internal void Load(RecordId[] fragRid)
    {
        totalSize = BuildSlots(true, 0u, fragRid, pageBuffer, provider, ref slots);
    }

    internal uint TotalSize
    {
        get
        {
            return totalSize;
        }
    }

    internal bool IsNull
    {
        get
        {
            // A missing first slot marks the whole value as absent; requires Load to have run.
            return slots[0].kind == FragmentKind.Missing;
        }
    }

    /// <summary>
    /// A null buffer returns the total size without reading. Out-of-range positions or offsets, and
    /// non-positive counts, return 0. Otherwise the count is clamped to the buffer space and to the
    /// bytes left in the value: TotalSize 150, position 120 and bytesToRead 50 give 30. The result
    /// is that clamped count.
    /// </summary>
    internal uint Read(int position, byte[] buffer, int bufferOffset, int bytesToRead)
    {
        if (buffer == null)
        {
            return TotalSize;
        }
        if (position >= (long)TotalSize || position < 0 || bufferOffset >= buffer.Length || bytesToRead <= 0)
        {
            return 0u;
        }
        if (bufferOffset + bytesToRead > buffer.Length)
        {
            bytesToRead = buffer.Length - bufferOffset;
        }
        if (position + bytesToRead > (long)TotalSize)
        {
            bytesToRead = (int)((long)TotalSize - position);
        }
        if (bytesToRead > 0)
        {
            // Scans from the end for the last slot starting at or before position, then reads that
            // slot and the following ones until the request is met.
            for (int slotIndex = slots.Length - 1; slotIndex >= 0; slotIndex--)
            {
                if (slots[slotIndex].offset <= position)
                {
                    int remaining = bytesToRead;
                    for (int i = slotIndex; i < slots.Length && remaining > 0; i++)
                    {
                        ReadSlot(i, slots, ref position, buffer, ref bufferOffset, ref remaining);
                    }
                    break;
                }
            }
        }
        return (uint)bytesToRead;
    }

    private static void ReadSlot(int fragIndex, FragmentSlot[] fragments, ref int filePointer, byte[] buffer, ref int bufferPointer, ref int readSize)
    {
        FragmentSlot fragmentData = fragments[fragIndex];
        // Offset inside this slot. It is used only for leaf slots, since composite children are
        // located by their own absolute offsets.
        uint offsetInSlot = (uint)filePointer;
        offsetInSlot -= fragmentData.offset;
        if (fragmentData.payload is CompositeFragment)
        {
            CompositeFragment compositeFragment = (CompositeFragment)fragmentData.payload;
            // Children carry absolute offsets, so the same backward search as in Read picks the
            // child that contains filePointer.
            for (int i = compositeFragment.slots.Length - 1; i >= 0; i--)
            {
                if (compositeFragment.slots[i].offset <= filePointer)
                {
                    for (int j = i; j < compositeFragment.slots.Length && readSize > 0; j++)
                    {
                        ReadSlot(j, compositeFragment.slots, ref filePointer, buffer, ref bufferPointer, ref readSize);
                    }
                    break;
                }
            }
            return;
        }
        Stream stream = null;
        if (fragmentData.payload is ExternalFragment)
        {
            // Leaf nodes need no page provider; they return a stream over their copied bytes.
            stream = ((ExternalFragment)fragmentData.payload).node.GetDataStream(null);
        }
        else if (fragmentData.payload is InlineFragment)
        {
            stream = ((InlineFragment)fragmentData.payload).node.GetDataStream(null);
        }
        if (stream == null)
        {
            throw new BackupReaderException("Null Stream on Fragment");
        }
        stream.Seek(offsetInSlot, SeekOrigin.Begin);
        // Reads either the whole remaining request or only up to the end of this slot. A slot at
        // offset 100 holding 50 bytes, with filePointer 120 and readSize 40, gives offsetInSlot 20
        // and a read of 30, leaving 10 for the next slot.
        int read = ((long)offsetInSlot + (long)readSize < (long)fragmentData.payload.DataSize) ? stream.Read(buffer, bufferPointer, readSize) : stream.Read(buffer, bufferPointer, (int)(fragmentData.payload.DataSize - offsetInSlot));
        bufferPointer += read;
        filePointer += read;
        readSize -= read;
    }

    private static uint BuildSlots(bool isRootFragment, uint totalSize, RecordId[] fragRids, byte[] pageBuffer, IPageProvider provider, ref FragmentSlot[] fragments)
    {
        return BuildSlots(isRootFragment, totalSize, fragRids, pageBuffer, provider, ref fragments, new List<RecordId>());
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
    /// Builds one slot per record id. Each slot gets the running offset totalSize, which then
    /// advances by the slot's size: inline nodes of 100 and 50 bytes get offsets 0 and 100 and a
    /// result of 150. path holds the pointer nodes now being expanded; each is pushed before
    /// recursion and popped after, so only a node that is its own ancestor counts as circular.
    /// </summary>
    private static uint BuildSlots(bool isRootFragment, uint totalSize, RecordId[] fragRids, byte[] pageBuffer, IPageProvider provider, ref FragmentSlot[] fragments, List<RecordId> path)
    {
        fragments = new FragmentSlot[fragRids.Length];
        for (int i = 0; i < fragRids.Length; i++)
        {
            provider.GetPage(fragRids[i].Page, pageBuffer);
            BlobNode node = new BlobPage(pageBuffer).GetNode(fragRids[i].Slot);
            if (node == null)
            {
                fragments[i] = new FragmentSlot
                {
                    payload = null,
                    offset = totalSize,
                    kind = FragmentKind.Missing
                };
                // A missing node ends the build with size 0, and the later entries of this array
                // stay null.
                return 0u;
            }
            if (node is InlineDataNode)
            {
                fragments[i] = new FragmentSlot
                {
                    payload = new InlineFragment
                    {
                        node = (InlineDataNode)node
                    },
                    offset = totalSize,
                    kind = FragmentKind.DataFragment
                };
            }
            else if (node is PointerNode || node is WidePointerNode)
            {
                CompositeFragment compositeFragment = new CompositeFragment();
                compositeFragment.slots = new FragmentSlot[node.ChildPointers.Length];
                CompositeFragment compositeFragment2 = compositeFragment;
                fragments[i] = new FragmentSlot
                {
                    payload = compositeFragment2,
                    offset = totalSize,
                    kind = FragmentKind.RawDataFragment
                };
                if (ContainsRecord(path, fragRids[i]))
                {
                    throw new BackupReaderException("Circular BLOB node reference");
                }
                path.Add(fragRids[i]);
                // Children start at this slot's offset. The composite's size comes from summing
                // its children through DataSize, not from this call's return value.
                BuildSlots(false, totalSize, node.ChildPointers, pageBuffer, provider, ref compositeFragment2.slots, path);
                path.RemoveAt(path.Count - 1);
            }
            else if (node is ValueNode)
            {
                fragments[i] = new FragmentSlot
                {
                    payload = new ExternalFragment
                    {
                        node = (ValueNode)node
                    },
                    offset = totalSize,
                    kind = FragmentKind.RootDataFragment
                };
            }
            totalSize += (uint)((fragments[i].payload != null) ? ((long)fragments[i].payload.DataSize) : 0L);
        }
        return totalSize;
    }
}
