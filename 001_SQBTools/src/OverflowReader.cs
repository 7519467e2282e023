/*
 * Parses an optional block at a given position in a page, where a flag byte says whether a header
 * record and a table of byte segments follow. The header record's column values and the numbered
 * segments are then returned on request, with null for anything absent or out of range.
 */
using System;
using System.Collections.Generic;

internal sealed class OverflowReader {
    private readonly Dictionary<int, byte[]> segments;

    private readonly Record headerRecord;

    internal OverflowReader(RowsetSchemaBase schema, byte[] bytes, int offset, IPageProvider pageProvider) {
        segments = null;
        headerRecord = null;
        bool hasRecord = false;
        bool hasSegments = false;
        // Flag bit 2 signals a header record and bit 4 a segment table.
        if ((bytes[offset] & 2) > 0) {
            hasRecord = true;
        }
        if ((bytes[offset] & 4) > 0) {
            hasSegments = true;
        }
        // The fixed prefix before the record is 7 bytes when both parts are present and 5
        // otherwise.
        if (hasRecord && hasSegments != false) {
            offset += 7;
        }
        else {
            offset += 5;
        }
        if (hasRecord) {
            headerRecord = new Record(default(RecordId), null, schema, bytes, offset, pageProvider, true);
            offset += headerRecord.RecordSize;
        }
        int segmentStart = offset;
        if (!hasSegments || offset < 0 || offset + 2 > bytes.Length) {
            return;
        }
        // The segment table starts with a two-byte count, followed by one two-byte end offset per
        // segment, all relative to segmentStart.
        ushort segmentCount = BitConverter.ToUInt16(bytes, offset);
        if (segmentCount <= 0) {
            return;
        }
        if (offset + 2 + segmentCount * 2 > bytes.Length) {
            return;
        }
        segments = new Dictionary<int, byte[]>(segmentCount);
        offset += 2;
        ushort[] offsets = new ushort[segmentCount + 1];
        for (int i = 1; i < segmentCount; i++) {
            offsets[i] = BitConverter.ToUInt16(bytes, offset);
            offset += 2;
        }
        offsets[offsets.Length - 1] = BitConverter.ToUInt16(bytes, offset);
        offset += 2;
        // Segment 0 starts right after the table. For a count of 2 the table takes 2+2*2=6 bytes,
        // so segment 0 spans 6 to offsets[1] and segment 1 spans offsets[1] to offsets[2].
        offsets[0] = (ushort)(offset - segmentStart);
        short col = 0;
        for (int j = 0; j < segmentCount; j++) {
            // A segment whose end is not past its start, or lies beyond the buffer, is stored as
            // null so the keys stay 0 through count-1.
            if (offsets[j + 1] > offsets[j] && segmentStart + offsets[j + 1] <= bytes.Length) {
                byte[] segment = new byte[offsets[j + 1] - offsets[j]];
                Buffer.BlockCopy(bytes, segmentStart + offsets[j], segment, 0, offsets[j + 1] - offsets[j]);
                segments.Add(col++, segment);
            }
            else {
                segments.Add(col++, null);
            }
        }
    }

    internal byte[] GetSegment(int i) {
        if (segments == null || !segments.TryGetValue(i, out byte[] value)) {
            return null;
        }
        return value;
    }

    internal byte[] GetColumnBytes(int i) {
        if (headerRecord == null || headerRecord.Values.Count <= i || headerRecord.Values[i] == null) {
            return null;
        }
        return headerRecord.Values[i].GetBytes();
    }

    internal byte[] GetColumnSlice(int i, int offset, int length) {
        if (headerRecord == null || headerRecord.Values.Count <= i || headerRecord.Values[i] == null) {
            return null;
        }
        byte[] source = headerRecord.Values[i].GetBytes();
        // Written as offset > Length - length so that offset+length cannot overflow; for a 10-byte
        // value, offset 8 with length 4 gives 8 > 6 and returns null.
        if (source == null || offset < 0 || length < 0 || offset > source.Length - length) {
            return null;
        }
        byte[] slice = new byte[length];
        Buffer.BlockCopy(source, offset, slice, 0, length);
        return slice;
    }
}
