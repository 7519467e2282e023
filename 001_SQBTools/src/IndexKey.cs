/*
 * Captures the key column values of one record and orders keys against other keys or against table
 * rows, flipping the sign for descending columns. Values are stored by base column number, and
 * comparison stops at the first column that differs.
 */
using System;
using System.Collections.Generic;

internal sealed class IndexKey : IComparable<IndexKey>, IComparable<TableRow> {
    /// <summary>
    /// Keyed by BaseColNum; in CompareTo(TableRow), base column 0 is matched to the last value of
    /// the row.
    /// </summary>
    private readonly Dictionary<int, ColumnValue> keyValues;

    private readonly int[] columnMapping;

    private readonly bool[] descendingColumns;

    private readonly int uniquifierPosition;

    private readonly int[] keyOrder;

    private readonly List<ColumnBase> keyColumns;

    public IndexKey(bool[] descendingColumns, int[] columnMapping, List<ColumnBase> keysToUse, DataRecord row) {
        keyValues = new Dictionary<int, ColumnValue>(keysToUse.Count);
        this.columnMapping = columnMapping;
        foreach (ColumnBase item in keysToUse) {
            keyValues.Add(item.BaseColNum, row.Values[item.ColNum - 1]);
        }
        this.descendingColumns = descendingColumns;
        if (keyValues.ContainsKey(0)) {
            // Scans columnMapping from the end for the last entry equal to 0, ending at -1 if
            // there is none.
            for (uniquifierPosition = this.columnMapping.Length - 1; uniquifierPosition >= 0 && this.columnMapping[uniquifierPosition] != 0; --uniquifierPosition) {
            }
        }
        else {
            uniquifierPosition = -1;
        }
        keyColumns = keysToUse;
        keyOrder = BuildKeyOrder();
    }

    /// <summary>
    /// Maps key position to base column. BaseOrdKey is one-based, so the key columns must carry
    /// BaseOrdKey values 1 through the key count with no repeats, or the index goes out of range.
    /// </summary>
    private int[] BuildKeyOrder() {
        int count = keyValues.Count;
        int[] order = new int[count];
        foreach (ColumnBase item in keyColumns) {
            order[item.BaseOrdKey - 1] = item.BaseColNum;
        }
        return order;
    }

    public int CompareTo(IndexKey other) {
        int count = keyOrder.Length;
        int result = 0;
        for (int i = 0; result == 0 && i < count; i++) {
            int column = keyOrder[i];
            ColumnValue value = keyValues[column];
            ColumnValue otherValue = other.keyValues[column];
            // A null value sorts before a non-null one; two nulls compare equal.
            if (value != null) {
                result = value.CompareTo(otherValue);
            }
            else if (otherValue != null) {
                result = -1;
            }
            // descendingColumns is indexed by base column number, not by key position.
            if (descendingColumns[column]) {
                result *= -1;
            }
        }
        return result;
    }

    /// <summary>
    /// Unlike the overload above, columns are compared in the order of the key column list rather
    /// than in BaseOrdKey order.
    /// </summary>
    public int CompareTo(TableRow other) {
        int result = 0;
        foreach (ColumnBase item in keyColumns) {
            int column = item.BaseColNum;
            int valueIndex = column == 0 ? (other.Values.Count - 1) : (column - 1);
            ColumnValue value = keyValues[column];
            ColumnValue otherValue = other.Values[valueIndex];
            if (value != null) {
                result = value.CompareTo(otherValue);
            }
            else if (otherValue != null) {
                result = -1;
            }
            if (descendingColumns[column]) {
                result *= -1;
            }
            if (result != 0) {
                return result;
            }
        }
        return 0;
    }
}
