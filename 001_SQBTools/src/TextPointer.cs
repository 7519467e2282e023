/*
 * Reads a text pointer's record locator, the eight-byte page-and-slot address stored two bytes
 * past its start.
 */
using System;

internal sealed class TextPointer
{
    private readonly RecordId recordLocator;

    public TextPointer(byte[] bytes, int offset)
    {
        BitConverter.ToUInt16(bytes, offset);
        recordLocator = new RecordId(bytes, offset + 2);
    }

    public RecordId RecordLocator
    {
        get
        {
            return recordLocator;
        }
    }
}
