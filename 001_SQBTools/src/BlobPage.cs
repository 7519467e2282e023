/*
 * Wraps one page of BLOB nodes. The constructor reads the page header and the slot offset array;
 * each node is parsed from the page bytes only when GetNode or EnumerateNodes first asks for it.
 * Materialize parses every node still unparsed and drops the page buffer.
 */
using System;
using System.Collections.Generic;

internal sealed class BlobPage : PageReaderBase
{
    private BlobNode[] nodes;

    private int[] slotOffsets;

    private byte[] data;

    public BlobPage(byte[] bytes)
    {
        // Must run before ParseSlots, which takes the slot count from the parsed header.
        ParseHeader(bytes);
        // Keeps the caller's array itself, so its bytes must stay unchanged until the needed nodes
        // are parsed or Materialize has run.
        data = bytes;
        ParseSlots();
    }

    private void ParseSlots()
    {
        byte[] array = data;
        int count = header.SlotCount;
        nodes = new BlobNode[count];
        slotOffsets = new int[count];
        int end = array.Length - 2;
        for (int i = 0; i < count; i++)
        {
            // Slot offsets grow backward from the page end: on an 8192-byte page, slot 0's offset
            // is at byte 8190 and slot 1's at 8188.
            int slotOffset = BitConverter.ToUInt16(array, end - i * 2);
            slotOffsets[i] = slotOffset;
        }
    }

    public BlobNode GetNode(int index)
    {
        if (nodes[index] == null)
        {
            nodes[index] = BlobNode.Parse(data, slotOffsets[index]);
        }
        return nodes[index];
    }

    public IEnumerable<BlobNode> EnumerateNodes()
    {
        for (int index = 0; index < slotOffsets.Length; index++)
        {
            yield return GetNode(index);
        }
    }

    public void Materialize()
    {
        if (data != null)
        {
            for (int i = 0; i < nodes.Length; i++)
            {
                if (nodes[i] == null)
                {
                    nodes[i] = BlobNode.Parse(data, slotOffsets[i]);
                }
            }
            data = null;
        }
    }
}
