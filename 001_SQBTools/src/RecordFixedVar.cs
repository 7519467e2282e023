using System;
using System.Collections.Generic;

/// <summary>
/// Reading a record in the FixedVar format: status bytes A and B, the offset of the column count
/// (end of the fixed data), the fixed-length columns, the column count, the null bitmap, then the
/// variable-length column count, their end offsets and their data.
/// </summary>
internal partial class Record
{
	private static readonly Dictionary<ColumnType, ColumnDecoder> decoders;

	/// <summary>
	/// Values by column number (ColNum 1 is index 0). A column flagged in the null bitmap, or one
	/// beyond the columns the record holds (added after the record was written), is null. A
	/// variable column whose end offset has bit 15 set is stored off the row: its bytes are the
	/// reference read through the page provider.
	/// </summary>
	protected ColumnValue[] ReadUncompressedColumnValues(bool hasVariableColumns, byte[] bytes, int offset, IPageProvider pageProvider)
	{
		return ReadFixedVarValues(bytes, offset, BitConverter.ToUInt16(bytes, offset + 2), (bytes[offset] & 0x10) > 0, hasVariableColumns, pageProvider);
	}

	/// <summary>
	/// The values of a FixedVar record whose fixed data ends at fixedEnd (relative to the record):
	/// there the column count and null bitmap follow if the record has a bitmap, then the variable
	/// columns if it has any.
	/// </summary>
	protected ColumnValue[] ReadFixedVarValues(byte[] bytes, int offset, int fixedEnd, bool hasNullBitmap, bool hasVariableColumns, IPageProvider pageProvider)
	{
		int columnCountOffset = fixedEnd;
		int columnCount = hasNullBitmap ? BitConverter.ToUInt16(bytes, offset + columnCountOffset) : 0;
		int nullBitmapOffset = columnCountOffset + 2;
		int position = hasNullBitmap ? nullBitmapOffset + (columnCount + 7) / 8 : fixedEnd;
		int size = Math.Max(schema.MaxColumn, schema.MaxBaseColumn);
		ColumnValue[] values = new ColumnValue[size];

		if (hasNullBitmap)
		{
			ReadFixedColumns(bytes, offset, nullBitmapOffset, columnCount, values);
		}
		else
		{
			ReadFixedColumns(bytes, offset, 0, 0, values);
		}

		if (hasVariableColumns)
		{
			int variableCount = BitConverter.ToUInt16(bytes, offset + position);
			int endOffsetsStart = position + 2;
			int dataStart = endOffsetsStart + 2 * variableCount;
			foreach (KeyValuePair<int, int> slot in schema.VariableColumnOffsets)
			{
				int index = slot.Key;
				IColumn column = schema.VariableColumns[slot.Value];
				if (column.ColNum <= 0 || column.ColNum > values.Length)
				{
					continue;
				}
				if (index < 0 || index >= variableCount || IsNull(bytes, offset, hasNullBitmap, nullBitmapOffset, columnCount, column))
				{
					values[column.ColNum - 1] = null;
					continue;
				}
				int start = index == 0 ? dataStart : BitConverter.ToUInt16(bytes, offset + endOffsetsStart + 2 * (index - 1)) & 0x7FFF;
				int endEntry = BitConverter.ToUInt16(bytes, offset + endOffsetsStart + 2 * index);
				int end = endEntry & 0x7FFF;
				byte[] data = new byte[Math.Max(0, end - start)];
				Buffer.BlockCopy(bytes, offset + start, data, 0, data.Length);
				if ((endEntry & 0x8000) > 0)
				{
					values[column.ColNum - 1] = ReadOffRowValue(data, column, pageProvider);
				}
				else if ((column.Xtype == ColumnType.Text || column.Xtype == ColumnType.NText || column.Xtype == ColumnType.Image) && data.Length == 16)
				{
					// text, ntext and image keep a 16-byte text pointer in the row
					values[column.ColNum - 1] = new LobValue(new RecordRef(data, 0), pageProvider, column.Xtype, column.Precision, column.Scale, column.CollationID);
				}
				else
				{
					values[column.ColNum - 1] = new ColumnValue(data, column, false);
				}
			}
			recordSize = RecordEnd(bytes, offset, endOffsetsStart, variableCount, dataStart);
		}
		else
		{
			recordSize = position;
		}
		return values;
	}

	private static int RecordEnd(byte[] bytes, int offset, int endOffsetsStart, int variableCount, int dataStart)
	{
		return variableCount == 0 ? dataStart : BitConverter.ToUInt16(bytes, offset + endOffsetsStart + 2 * (variableCount - 1)) & 0x7FFF;
	}

	private static bool IsNull(byte[] bytes, int offset, bool hasNullBitmap, int nullBitmapOffset, int columnCount, IColumn column)
	{
		int nullBit = column.NullBitPosition;
		if (!hasNullBitmap || nullBit <= 0)
		{
			return false;
		}
		if (nullBit > columnCount)
		{
			return true;
		}
		return (bytes[offset + nullBitmapOffset + (nullBit - 1) / 8] & (1 << ((nullBit - 1) % 8))) > 0;
	}

	/// <summary>
	/// A value stored off the row: an in-row root of a large value, or a row-overflow pointer.
	/// </summary>
	private static ColumnValue ReadOffRowValue(byte[] data, IColumn column, IPageProvider pageProvider)
	{
		int complexType = data.Length >= 2 ? BitConverter.ToUInt16(data, 0) : -1;
		switch (complexType)
		{
			case 0:
				return new LobValue(new RecordRef(data, 0), pageProvider, column.Xtype, column.Precision, column.Scale, column.CollationID);
			case 1:
			case 2:
			case 4:
				return new LobValue(new PointerTable(data, 0, data.Length), pageProvider, column.Xtype, column.Precision, column.Scale, column.CollationID);
			case 3:
				return new FileStreamValue(pageProvider, data, 0);
			default:
				Logger2.GetInstance().Log("Unknown complex column type: {0}", complexType);
				return null;
		}
	}
}
