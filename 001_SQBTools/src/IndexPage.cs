/*
 * Parses one page image and accepts it only when the header marks it as a data page. For such a
 * page the slot array is read, records are parsed lazily per slot and cached, and an overflow
 * reader is built when a header flag asks for one. The page then acts as a one-page index: rows
 * can be enumerated in slot order, and a key can be found by an interpolating search over the
 * slots, which assumes the slots are sorted by key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class IndexPage : IndexBase {
    /// <summary>
    /// Cache of parsed records by slot; an entry stays null for empty, blob or unreadable slots.
    /// </summary>
    private Record[] rows;

    /// <summary>
    /// Holds one entry per slot plus a final entry for the free data offset, so SlotCount is the
    /// length minus one.
    /// </summary>
    private int[] slotOffsets;

    private readonly bool isValid;

    private readonly RowsetSchemaBase schema;

    private readonly IPageProvider pageProvider;

    private OverflowReader overflow;

    private SlotReference[] slots;

    private readonly byte[] pageData;

    public IndexPage(byte[] bytes, RowsetSchemaBase schema, IPageProvider pageProvider) : this(bytes, schema, null, pageProvider) {
    }

    public IndexPage(byte[] bytes, RowsetSchemaBase schema, IEnumerable<IColumn> columns, IPageProvider pageProvider) {
        base.ParseHeader(bytes);
        this.pageProvider = pageProvider;
        // For any other page type the arrays stay null and IsValid is false, so callers must check
        // IsValid before reading rows.
        if (header.GetPageType() == PageType.Data) {
            pageData = bytes;
            this.schema = schema;
            ReadSlotArray();
            isValid = true;
        }
    }

    public bool IsValid => isValid;

    private void ReadSlotArray() {
        byte[] data = pageData;
        int slotCount = header.RecordCount;
        rows = new Record[slotCount];
        slotOffsets = new int[slotCount + 1];
        int slotArrayEnd = data.Length - 2;
        for (int i = 0; i < slotCount; i++) {
            // Slot offsets are two-byte values stored backwards from the end of the page: slot 0
            // is in the last two bytes and slot 1 just before it.
            int slotOffset = BitConverter.ToUInt16(data, slotArrayEnd - i * 2);
            slotOffsets[i] = slotOffset;
        }
        if (slotCount > 0) {
            slotOffsets[slotCount] = header.FreeDataOffset;
        }
        if ((header.TypeFlagBits & 0x80) > 0) {
            overflow = new OverflowReader(schema, data, 96, pageProvider);
        }
    }

    public IEnumerable<Record> EnumerateRows() {
        for (int i = 0; i < SlotCount; i++) {
            Record row = GetRow(i);
            // Forwarded records are skipped along with null slots.
            if (row != null && !row.IsForwarded) {
                yield return row;
            }
        }
    }

    public Record GetRow(int i) {
        if (rows[i] == null) {
            // An offset of 0 marks an empty slot.
            if (slotOffsets[i] == 0) {
                return null;
            }
            try {
                Record row = new Record(new RecordId(header.CurrentPage, (ushort)i), overflow, schema, pageData, slotOffsets[i], pageProvider);
                // Blob records are not cached, so their slot returns null.
                if (!row.IsBlob) {
                    rows[i] = row;
                }
            }
            catch (BackupReaderException) {
                // A record that fails to parse is treated as missing rather than ending the
                // enumeration.
                rows[i] = null;
            }
        }
        return rows[i];
    }

    public int SlotCount => slotOffsets.Length - 1;

    /// <summary>
    /// A lone data page is its own only leaf page.
    /// </summary>
    public override IEnumerable<PageId> GetClusteredLeafPages() {
        yield return header.CurrentPage;
    }

    private SlotReference[] GetValidSlots() {
        // Built once per page; slots holding blob fragments are left out, so the search sees only
        // key rows.
        if (slots == null) {
            List<SlotReference> list = new List<SlotReference>(SlotCount);
            for (int i = 0; i < SlotCount; i++) {
                if (!Record.IsBlobFragment(pageData, slotOffsets[i])) {
                    list.Add(new SlotReference(this, i));
                }
            }
            slots = list.ToArray();
        }
        return slots;
    }

    public override Record FindIndexKey(IndexKey key, RowsetSchemaBase hobtSchema, TableSchema tableSchema, PageCache cache) {
        SlotReference[] candidates = GetValidSlots();
        int low = 0;
        int lowComparison = key.CompareTo(new TableRow2(tableSchema, candidates[low].GetRow()));
        int high = candidates.Length - 1;
        int highComparison = key.CompareTo(new TableRow2(tableSchema, candidates[high].GetRow()));
        // A key below the first row or above the last is not on this page.
        if (lowComparison < 0 || highComparison > 0) {
            return null;
        }
        if (highComparison == 0) {
            return candidates[high].GetRow();
        }
        Record result = null;
        int iterations = 0;
        while (result == null && low < high) {
            // Guards against a range that never narrows; the assertion fails after 1000 probes.
            Trace.Assert(iterations++ < 1000,
                "Seem to have hit infinite loop in key comparison?");
            // Interpolates on the comparison results. With low=0, high=10, lowComparison=1 and
            // highComparison=-1, the ratio is 1 and the probe is floor((10+0)/2)=5. If
            // lowComparison is 0, the ratio is 0 and the probe lands on low itself, which then
            // matches.
            float ratio = (0f - (float)lowComparison) / (float)highComparison;
            float estimate = (ratio * (float)high + (float)low) / (1f + ratio);
            int probe = (int)Math.Floor(estimate);
            Record probeRow = candidates[probe].GetRow();
            int comparison = key.CompareTo(new TableRow2(tableSchema, probeRow));
            if (comparison == 0) {
                result = probeRow;
            }
            else if (comparison > 0) {
                low = probe + 1;
                lowComparison = comparison;
            }
            else {
                high = probe;
                highComparison = comparison;
            }
        }
        return result;
    }

    internal class SlotReference {
        private readonly IndexPage page;

        private readonly int slotId;

        internal SlotReference(IndexPage page, int slotID) {
            this.page = page;
            slotId = slotID;
        }

        internal Record GetRow() => page.GetRow(slotId);
    }
}
