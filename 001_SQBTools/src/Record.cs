using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// A single row or row fragment read from a page.
/// </summary>
internal partial class Record
	: TableRow {

	/// <summary>
	/// Schema that describes the columns of this record.
	/// </summary>
	protected RowsetSchemaBase schema;
	/// <summary>
	/// List of column values in this record.
	/// </summary>
	protected ColumnValue[] columnValues;
	/// <summary>
	/// The record type taken from the status bits of the record header.
	/// </summary>
	protected RecordType recordType;
	/// <summary>
	/// Indicates whether this record is a ghost record that holds no column values.
	/// </summary>
	protected bool isBlobFragment;
	/// <summary>
	/// Indicates whether this record is a forwarding stub pointing to a record on another page.
	/// </summary>
	protected bool isForwarded;
	/// <summary>
	/// Where a forwarding stub points to.
	/// </summary>
	protected RecordId forwardRid;
	/// <summary>
	/// Indicates whether the record was stored in the compressed format.
	/// </summary>
	protected bool compressed;
	/// <summary>
	/// The length (in bytes) of this record, -1 if unknown.
	/// </summary>
	protected int recordSize;
	/// <summary>
	/// Page and slot this record was read from.
	/// </summary>
	private readonly RecordId rid;

	/// <summary>
	/// Creates a record from the bytes starting at offset in the supplied byte array.
	/// </summary>
	/// <param name="rid">RID for indexing</param>
	/// <param name="pageCompressionInfo">Page compression data of the page, if there is any</param>
	/// <param name="schema">Schema that describes all columns in this instance</param>
	/// <param name="bytes">Byte array containing the record data</param>
	/// <param name="offset">Offset of the record in the supplied byte array</param>
	/// <param name="pageProvider">Passed in for use with off-page columns</param>
	public Record(RecordId rid, OverflowReader pageCompressionInfo, RowsetSchemaBase schema, byte[] bytes, int offset, IPageProvider pageProvider)
		: this(rid, pageCompressionInfo, schema, bytes, offset, pageProvider, false) {
	}

	/// <summary>
	/// Creates a record from the bytes starting at offset in the supplied byte array.
	/// </summary>
	/// <param name="rid">RID for indexing</param>
	/// <param name="pageCompressionInfo">Page compression data of the page, if there is any</param>
	/// <param name="schema">Schema that describes all columns in this instance</param>
	/// <param name="bytes">Byte array containing the record data</param>
	/// <param name="offset">Offset of the record in the supplied byte array</param>
	/// <param name="pageProvider">Passed in for use with off-page columns</param>
	/// <param name="anchorRecord">Whether compressed values are read as raw binary</param>
	internal Record(RecordId rid, OverflowReader pageCompressionInfo, RowsetSchemaBase schema, byte[] bytes, int offset, IPageProvider pageProvider, bool anchorRecord) {
		this.schema = schema;
		// Stores a new RecordId built from the page and slot of the one passed in.
		this.rid = new RecordId(rid.Page, rid.Slot);
		byte status = bytes[offset];
		// Bits 1 to 3 of the status byte hold the record type, as in IsBlobFragment.
		recordType = (RecordType)((status >> 1) & 7);
		compressed = false;
		// Ghost records and forwarding stubs return before recordSize is assigned, so for them it
		// stays 0 rather than -1.
		switch (recordType) {
			case RecordType.GhostIndex:
			case RecordType.GhostData:
				isBlobFragment = true;
				return;
			case RecordType.BlobFragment:
				throw new ApplicationException("Unexpected BLOB fragment on data or index page");
			case RecordType.Index:
				throw new ApplicationException("Unexpected index record on primary data page");
			case RecordType.ForwardingStub:
				isForwarded = true;
				// The target address of the stub is read from the bytes right after the status
				// byte.
				forwardRid = new RecordId(bytes, offset + 1);
				return;
			default:
				recordSize = -1;
				// A nonzero second byte is read as the compressed-format column count. Zero
				// selects the uncompressed reader, so a compressed record with no columns cannot
				// take this path.
				if (bytes[offset + 1] != 0) {
					columnValues = ReadColumnValues(pageCompressionInfo, bytes, offset, pageProvider, anchorRecord);
					return;
				}
				// Passes whether status bit 0x20 is set.
				columnValues = ReadUncompressedColumnValues((status & 32) > 0, bytes, offset, pageProvider);
				return;
		}
	}

	/// <summary>
	/// Creates an empty record for derived classes.
	/// </summary>
	protected Record() {
	}

	#region static helper methods

	internal static bool IsBlobFragment(byte[] bytes, int offset)
	{
		// Uses the same type bits and ghost types as the constructor, so both agree on which
		// records carry no values.
		RecordType status = (RecordType)((bytes[offset] >> 1) & 7);
		return (status == RecordType.GhostData) || (status == RecordType.GhostIndex);
	}

	/// <summary>
	/// Create a datetime field from the supplied bytes of data
	/// </summary>
	/// <param name="inputBytes">Data to create field from</param>
	/// <param name="col">Associated schema info</param>
	/// <param name="pageCompressed">Whether the page of data has been compressed</param>
	/// <returns>A field containing the supplied data</returns>
	private static ColumnValue GetDateTimeField(byte[] inputBytes, IColumn col, bool pageCompressed) {
		if (inputBytes == null) {
			// Null input gives zeroed bytes and false as the third argument. Every data path below
			// passes true.
			return new ColumnValue(new byte[8], col, false);
		}
		byte[] data = new byte[col.Length];
		// FlipSign changes inputBytes in place and may pre-fill data with 0xFF. The two loops then
		// copy inputBytes in reverse into data, up to 8 bytes, and the untouched high bytes keep
		// the sign fill.
		FlipSign(inputBytes, data, 0);
		int source = inputBytes.Length - 1;
		int target = 0;
		for (; target < 4 && source >= 0; target++, source--) {
			data[target] = inputBytes[source];
		}
		for (target = 4; target < 8 && source >= 0; target++, source--) {
			data[target] = inputBytes[source];
		}
		return new ColumnValue(data, col, true);
	}

	/// <summary>
	/// Create a variable length character field from the supplied bytes of data
	/// </summary>
	/// <param name="inputBytes">Data to create field from</param>
	/// <param name="col">Associated schema info</param>
	/// <param name="pageCompressed">Whether the page of data has been compressed</param>
	/// <returns>A field containing the supplied data</returns>
	private static ColumnValue GetBinaryField(byte[] inputBytes, IColumn col, bool pageCompressed) {
		// Left-aligns the bytes and zero-pads them to col.Length. A col.Length of 0 or less keeps
		// the stored length. Input longer than a positive col.Length makes the copy throw.
		return inputBytes == null ? new ColumnValue(new byte[0], col, false) : new ColumnValue(CopyBytes2(inputBytes, 0, col.Length > 0 ? col.Length : inputBytes.Length), col, true);
	}

	/// <summary>
	/// Create a compressed binary field from the supplied bytes of data
	/// </summary>
	/// <param name="inputBytes">Data to create field from</param>
	/// <param name="col">Associated schema info</param>
	/// <param name="pageCompressed">Whether the page of data has been compressed</param>
	/// <returns>A field containing the supplied data</returns>
	private static ColumnValue GetCompressedBinaryField(byte[] inputBytes, IColumn col, bool pageCompressed) {
		if (inputBytes == null) {
			return new ColumnValue(new byte[0], col, false);
		}
		// Returns the input array itself, unpadded.
		return new ColumnValue(inputBytes, col, true);
	}

	/// <summary>
	/// Create a Bit, TinyInt, binary or LOB field from the supplied bytes of data
	/// </summary>
	/// <param name="inputBytes">Data to create field from</param>
	/// <param name="col">Associated schema info</param>
	/// <param name="pageCompressed">Whether the page of data has been compressed</param>
	/// <returns>A field containing the supplied data</returns>
	private static ColumnValue GetBitField(byte[] inputBytes, IColumn col, bool pageCompressed) {
		if (inputBytes == null) {
			return new ColumnValue(new byte[1], col, false);
		}
		return new ColumnValue(CopyBytes2(inputBytes, 0, col.Length > 0 ? col.Length : inputBytes.Length), col, true);
	}

	/// <summary>
	/// Create a sql_variant field from the supplied bytes of data
	/// </summary>
	/// <param name="inputBytes">Data to create field from</param>
	/// <param name="col">Associated schema info</param>
	/// <param name="pageCompressed">Whether the page of data has been compressed</param>
	/// <returns>A field containing the supplied data</returns>
	private static ColumnValue GetCompressedBitField(byte[] inputBytes, IColumn col, bool pageCompressed) {
		if (inputBytes == null) {
			return new ColumnValue(new byte[1], col, false);
		}
		return new ColumnValue(inputBytes, col, true);
	}

	/// <summary>
	/// Create a SmallInt field from the supplied bytes of data
	/// </summary>
	/// <param name="inputBytes">Data to create field from</param>
	/// <param name="col">Associated schema info</param>
	/// <param name="pageCompressed">Whether the page of data has been compressed</param>
	/// <returns>A field containing the supplied data</returns>
	private static ColumnValue GetSmallIntField(byte[] inputBytes, IColumn col, bool pageCompressed) {
		if (inputBytes == null) {
			return new ColumnValue(new byte[2], col, false);
		}
		byte[] data = new byte[col.Length];
		FlipSign(inputBytes, data, 0);
		// Same decoding as GetIntField, padded to col.Length.
		inputBytes = InvertBytes(inputBytes);
		return new ColumnValue(InsertBytes(inputBytes, data), col, true);
	}

	/// <summary>
	/// Create a Date or Time field from the supplied bytes of data
	/// </summary>
	/// <param name="inputBytes">Data to create field from</param>
	/// <param name="col">Associated schema info</param>
	/// <param name="pageCompressed">Whether the page of data has been compressed</param>
	/// <returns>A field containing the supplied data</returns>
	private static ColumnValue GetDateField(byte[] inputBytes, IColumn col, bool pageCompressed) {
		if (inputBytes == null) {
			return new ColumnValue(new byte[4], col, false);
		}
		return new ColumnValue(CopyBytes2(inputBytes, 0, col.Length > 0 ? col.Length : inputBytes.Length), col, true);
	}

	/// <summary>
	/// Create an Int or SmallMoney field from the supplied bytes of data
	/// </summary>
	/// <param name="inputBytes">Data to create field from</param>
	/// <param name="col">Associated schema info</param>
	/// <param name="pageCompressed">Whether the page of data has been compressed</param>
	/// <returns>A field containing the supplied data</returns>
	private static ColumnValue GetIntField(byte[] inputBytes, IColumn col, bool pageCompressed) {
		if (inputBytes == null) {
			return new ColumnValue(new byte[4], col, false);
		}
		// Example: stored {0x80, 0x00, 0x01} has its top bit cleared to give {0x00, 0x00, 0x01}.
		// Reversed this is {0x01, 0x00, 0x00}, written over a zeroed 4-byte array as {0x01, 0, 0,
		// 0}, which is 1 little-endian. Stored {0x7F, 0xFF} becomes all 0xFF, which is -1.
		byte[] data = new byte[col.Length];
		FlipSign(inputBytes, data, 0);
		inputBytes = InvertBytes(inputBytes);
		return new ColumnValue(InsertBytes(inputBytes, data), col, true);
	}

	/// <summary>
	/// Create a DateTime2 field from the supplied bytes of data
	/// </summary>
	/// <param name="inputBytes">Data to create field from</param>
	/// <param name="col">Associated schema info</param>
	/// <param name="pageCompressed">Whether the page of data has been compressed</param>
	/// <returns>A field containing the supplied data</returns>
	private static ColumnValue GetDateTimeNField(byte[] inputBytes, IColumn col, bool pageCompressed) {
		if (inputBytes == null) {
			return new ColumnValue(new byte[7], col, false);
		}
		return new ColumnValue(CopyBytes2(inputBytes, 0, col.Length > 0 ? col.Length : inputBytes.Length), col, true);
	}

	/// <summary>
	/// Create a DateTimeOffset field from the supplied bytes of data
	/// </summary>
	/// <param name="inputBytes">Data to create field from</param>
	/// <param name="col">Associated schema info</param>
	/// <param name="pageCompressed">Whether the page of data has been compressed</param>
	/// <returns>A field containing the supplied data</returns>
	private static ColumnValue GetDateTimeOffsetField(byte[] inputBytes, IColumn col, bool pageCompressed) {
		if (inputBytes == null) {
			return new ColumnValue(new byte[8], col, false);
		}
		return new ColumnValue(CopyBytes2(inputBytes, 0, col.Length), col, true);
	}

	/// <summary>
	/// Create a Timestamp field from the supplied bytes of data
	/// </summary>
	/// <param name="inputBytes">Data to create field from</param>
	/// <param name="col">Associated schema info</param>
	/// <param name="pageCompressed">Whether the page of data has been compressed</param>
	/// <returns>A field containing the supplied data</returns>
	private static ColumnValue GetTimestampField(byte[] inputBytes, IColumn col, bool pageCompressed) {
		if (inputBytes == null) {
			return new ColumnValue(new byte[8], col, false);
		}
		byte[] result = new byte[8];
		// Right-aligns the input in 8 bytes, with leading zeros. For example, {a, b, c} becomes
		// {0, 0, 0, 0, 0, a, b, c}. Input longer than 8 bytes makes shift negative and the index
		// throw.
		int shift = result.Length - inputBytes.Length;
		int j = 0;
		while (shift < result.Length) {
			result[shift] = inputBytes[j];
			shift++;
			j++;
		}
		return new ColumnValue(result, col, true);
	}

	/// <summary>
	/// Create a BigInt or Money field from the supplied bytes of data
	/// </summary>
	/// <param name="inputBytes">Data to create field from</param>
	/// <param name="col">Associated schema info</param>
	/// <param name="pageCompressed">Whether the page of data has been compressed</param>
	/// <returns>A field containing the supplied data</returns>
	private static ColumnValue GetBigIntField(byte[] inputBytes, IColumn col, bool pageCompressed) {
		if (inputBytes == null) {
			return new ColumnValue(new byte[8], col, false);
		}
		byte[] data = new byte[col.Length];
		FlipSign(inputBytes, data, 0);
		inputBytes = InvertBytes(inputBytes);
		return new ColumnValue(InsertBytes(inputBytes, data), col, true);
	}

	/// <summary>
	/// Create a Decimal or Numeric field from the supplied bytes of data
	/// </summary>
	/// <param name="inputBytes">Data to create field from</param>
	/// <param name="col">Associated schema info</param>
	/// <param name="pageCompressed">Whether the page of data has been compressed</param>
	/// <returns>A field containing the supplied data</returns>
	private static ColumnValue GetDecimalField(byte[] inputBytes, IColumn col, bool pageCompressed) {
		if (inputBytes == null) {
			return new ColumnValue(new byte[13], col, false);
		}
		// Returned as stored, with no padding to col.Length. Only a null value gets the fixed 13
		// zero bytes.
		return new ColumnValue(inputBytes, col, true);
	}

	/// <summary>
	/// Create a uniqueidentifier field from the supplied bytes of data
	/// </summary>
	/// <param name="inputBytes">Data to create field from</param>
	/// <param name="col">Associated schema info</param>
	/// <param name="pageCompressed">Whether the page of data has been compressed</param>
	/// <returns>A field containing the supplied data</returns>
	private static ColumnValue ExtractGuidField(byte[] inputBytes, IColumn col, bool pageCompressed) {
		if (inputBytes == null) {
			return new ColumnValue(new byte[16], col, false);
		}
		// Always pads to col.Length, unlike the decoders that fall back to the input length.
		return new ColumnValue(CopyBytes2(inputBytes, 0, col.Length), col, true);
	}

	/// <summary>
	/// Create a Char or Text field from the supplied bytes of data, space padded when empty
	/// </summary>
	/// <param name="inputBytes">Data to create field from</param>
	/// <param name="col">Associated schema info</param>
	/// <param name="pageCompressed">Whether the page of data has been compressed</param>
	/// <returns>A field containing the supplied data</returns>
	private static ColumnValue GetCharField(byte[] inputBytes, IColumn col, bool pageCompressed) {
		if (inputBytes == null) {
			// A missing Char value becomes col.Length spaces, one byte each.
			byte[] spaces = new byte[col.Length];
			for (int i = 0; i < col.Length; i++) {
				spaces[i] = 32;
			}
			return new ColumnValue(spaces, col, false);
		}
		return new ColumnValue(CopyBytes2(inputBytes, 0, col.Length > 0 ? col.Length : inputBytes.Length), col, true);
	}

	/// <summary>
	/// Create an NChar or NText field from the supplied bytes of data, space padded when empty
	/// </summary>
	/// <param name="inputBytes">Data to create field from</param>
	/// <param name="col">Associated schema info</param>
	/// <param name="pageCompressed">Whether the page of data has been compressed</param>
	/// <returns>A field containing the supplied data</returns>
	private static ColumnValue GetNCharField(byte[] inputBytes, IColumn col, bool pageCompressed) {
		if (inputBytes == null) {
			// Two bytes per character: a space in the even bytes, zero in the odd ones. A
			// col.Length of 4 gives {32, 0, 32, 0}.
			byte[] spaces = new byte[col.Length];
			for (int i = 0; i < spaces.Length; i += 2) {
				spaces[i] = 32;
			}
			return new ColumnValue(spaces, col, false);
		}
		return new ColumnValue(CopyBytes2(inputBytes, 0, col.Length > 0 ? col.Length : inputBytes.Length), col, true);
	}

	/// <summary>
	/// Create a Real or SmallDateTime field from the supplied bytes of data
	/// </summary>
	/// <param name="inputBytes">Data to create field from</param>
	/// <param name="col">Associated schema info</param>
	/// <param name="pageCompressed">Whether the page of data has been compressed</param>
	/// <returns>A field containing the supplied data</returns>
	private static ColumnValue GetRealField(byte[] inputBytes, IColumn col, bool pageCompressed) {
		if (inputBytes == null) {
			return new ColumnValue(new byte[4], col, false);
		}
		// Right-aligns with leading zeros, unlike the CopyBytes2 decoders. Two stored bytes for a
		// 4-byte column give {0, 0, x, y}.
		return new ColumnValue(CopyBytes(inputBytes, 0, col.Length), col, true);
	}

	/// <summary>
	/// Create a Float field from the supplied bytes of data
	/// </summary>
	/// <param name="inputBytes">Data to create field from</param>
	/// <param name="col">Associated schema info</param>
	/// <param name="pageCompressed">Whether the page of data has been compressed</param>
	/// <returns>A field containing the supplied data</returns>
	private static ColumnValue GetFloatField(byte[] inputBytes, IColumn col, bool pageCompressed) {
		if (inputBytes == null) {
			return new ColumnValue(new byte[8], col, false);
		}
		return new ColumnValue(CopyBytes(inputBytes, 0, col.Length), col, true);
	}

	/// <summary>
	/// Returns the supplied bytes in reverse order
	/// </summary>
	/// <param name="inputBytes">Bytes to reverse</param>
	/// <returns>The reversed bytes, or the input itself if it is a single byte</returns>
	private static byte[] InvertBytes(byte[] inputBytes) {
		// A single byte is returned as the same array, not a copy.
		if (inputBytes.Length == 1) {
			return inputBytes;
		}
		byte[] result = new byte[inputBytes.Length];
		for (int i = inputBytes.Length - 1, j = 0; i >= 0; i--, j++) {
			result[j] = inputBytes[i];
		}
		return result;
	}

	/// <summary>
	/// Copies the supplied bytes to the end of an array of the given length
	/// </summary>
	/// <param name="inputBytes">Bytes to copy</param>
	/// <param name="startPos">The position in inputBytes to start reading from</param>
	/// <param name="totalLength">The length of the resulting array</param>
	/// <returns>The padded bytes, or the input itself if it already has the length</returns>
	private static byte[] CopyBytes(byte[] inputBytes, int startPos, int totalLength) {
		// When the length already matches, the caller gets the input array itself. Otherwise
		// inputBytes must not be longer than totalLength.
		if (totalLength == inputBytes.Length) {
			return inputBytes;
		}
		byte[] result = new byte[totalLength];
		// The bytes land at the end of the result, with zeros in front.
		System.Buffer.BlockCopy(inputBytes, startPos, result, totalLength - inputBytes.Length, inputBytes.Length);
		return result;
	}

	/// <summary>
	/// Copies the supplied bytes to the start of an array of the given length
	/// </summary>
	/// <param name="inputBytes">Bytes to copy</param>
	/// <param name="startPos">The position in inputBytes to start reading from</param>
	/// <param name="totalLength">The length of the resulting array</param>
	/// <returns>The padded bytes, or the input itself if it already has the length</returns>
	private static byte[] CopyBytes2(byte[] inputBytes, int startPos, int totalLength) {
		if (totalLength == inputBytes.Length) {
			return inputBytes;
		}
		byte[] result = new byte[totalLength];
		// The bytes land at the start of the result, with zeros after them.
		System.Buffer.BlockCopy(inputBytes, startPos, result, 0, inputBytes.Length);
		return result;
	}

	/// <summary>
	/// Writes inputBytes over the start of trailingBytes
	/// </summary>
	/// <param name="inputBytes">Leading bytes</param>
	/// <param name="trailingBytes">Array to write into</param>
	/// <returns>trailingBytes with the leading bytes written over its start</returns>
	private static byte[] InsertBytes(byte[] inputBytes, byte[] trailingBytes) {
		// Stops at the shorter of the two arrays, so excess input bytes are dropped.
		for (int i = 0, j = 0; j < trailingBytes.Length && i < inputBytes.Length; j++, i++) {
			trailingBytes[j] = inputBytes[i];
		}
		return trailingBytes;
	}

	/// <summary>
	/// Flips the stored sign bit of the first input byte; for negative values the output array is filled with 0xFF
	/// </summary>
	/// <param name="inputBytes">Input array of int bytes</param>
	/// <param name="outputArray">Output array of int bytes</param>
	/// <param name="startPos">The position in outputArray to start writing from</param>
	private static void FlipSign(byte[] inputBytes, byte[] outputArray, int startPos) {
		// inputBytes must hold at least one byte, and its first byte is changed in the caller's
		// array. A set top bit marks a non-negative value and is cleared. A clear top bit marks a
		// negative value: the bit is set, and outputArray is filled with 0xFF from startPos so the
		// unwritten high bytes sign-extend.
		if ((inputBytes[0] & (byte) 0x80) > 0) {
			inputBytes[0] = (byte)(inputBytes[0] & 0x7F);
		}
		else {
			inputBytes[0] = (byte)(inputBytes[0] | (byte) 0x80);
			for (int i = startPos; i < outputArray.Length; i++) {
				outputArray[i] = 0xFF;
			}
		}
	}

	static Record() {
		// Each ColumnType may be added only once, because Add throws on a duplicate key. Types
		// left out make ExtractField return null.
		decoders = new Dictionary<ColumnType, ColumnDecoder>(10);
		decoders.Add(ColumnType.DateTime, GetDateTimeField);
		decoders.Add(ColumnType.Udt, GetCompressedBinaryField);
		decoders.Add(ColumnType.NVarChar, GetBinaryField);
		decoders.Add(ColumnType.VarChar, GetBinaryField);
		decoders.Add(ColumnType.VarBinary, GetCompressedBinaryField);
		decoders.Add(ColumnType.Binary, GetBitField);
		decoders.Add(ColumnType.TinyInt, GetBitField);
		decoders.Add(ColumnType.Bit, GetBitField);
		decoders.Add(ColumnType.SqlVariant, GetCompressedBitField);
		decoders.Add(ColumnType.Image, GetBitField);
		decoders.Add(ColumnType.Xml, GetBitField);
		decoders.Add(ColumnType.SmallInt, GetSmallIntField);
		decoders.Add(ColumnType.Int, GetIntField);
		decoders.Add(ColumnType.Real, GetRealField);
		decoders.Add(ColumnType.SmallDateTime, GetRealField);
		decoders.Add(ColumnType.Time, GetDateField);
		decoders.Add(ColumnType.Date, GetDateField);
		decoders.Add(ColumnType.SmallMoney, GetIntField);
		decoders.Add(ColumnType.DateTime2, GetDateTimeNField);
		decoders.Add(ColumnType.BigInt, GetBigIntField);
		decoders.Add(ColumnType.Float, GetFloatField);
		decoders.Add(ColumnType.Timestamp, GetTimestampField);
		decoders.Add(ColumnType.Money, GetBigIntField);
		decoders.Add(ColumnType.DateTimeOffset, GetDateTimeOffsetField);
		decoders.Add(ColumnType.Numeric, GetDecimalField);
		decoders.Add(ColumnType.Decimal, GetDecimalField);
		decoders.Add(ColumnType.UniqueIdentifier, ExtractGuidField);
		decoders.Add(ColumnType.Char, GetCharField);
		decoders.Add(ColumnType.Text, GetCharField);
		decoders.Add(ColumnType.NChar, GetNCharField);
		decoders.Add(ColumnType.NText, GetNCharField);
	}

	/// <summary>
	/// Extracts a field of a particular schema type from an array of bytes
	/// </summary>
	/// <param name="inputBytes">Data to create field from</param>
	/// <param name="col">Associated schema info</param>
	/// <param name="pageCompressed">Whether the page the row is contained in has been compressed</param>
	/// <returns>A new field containing the bytes extracted, or null for an unknown column type</returns>
	private static ColumnValue ExtractField(byte[] inputBytes, IColumn col, bool pageCompressed) {
		ColumnType xtype = col.Xtype;
		ColumnDecoder func;
		if (decoders.TryGetValue(xtype, out func)) {
			return func(inputBytes, col, pageCompressed);
		}
		// A null here cannot be told apart from a SQL NULL in the value array.
		return null;
	}

	#endregion

	#region column reading methods

	/// <summary>
	/// Column description at the given index in the compressed column list
	/// </summary>
	protected virtual IColumn GetColumn(int idx) {
		return schema.VariableColumns[idx];
	}

	/// <summary>
	/// Column descriptions of the compressed column list
	/// </summary>
	protected virtual IColumn[] GetColumns() {
		return schema.VariableColumns;
	}

	/// <summary>
	/// Reads the column values of a record stored in the compressed format
	/// </summary>
	/// <param name="pageCompressionInfo">Page compression data of the page, if there is any</param>
	/// <param name="bytes">Byte array containing the record data</param>
	/// <param name="offset">Offset of the record in the supplied byte array</param>
	/// <param name="pageProvider">Passed in for use with off-page columns</param>
	/// <param name="anchorRecord">Whether values are kept as raw binary</param>
	/// <returns>The column values of the record</returns>
	protected ColumnValue[] ReadColumnValues(OverflowReader pageCompressionInfo, byte[] bytes, int offset, IPageProvider pageProvider, bool anchorRecord) {
		compressed = true;
		int countPos = offset + 1;
		bool wideCount = (bytes[countPos] & 0x80) > 0;
		// The column count is one byte, or two when the first byte's top bit is set, giving a
		// 15-bit big-endian count. For example, 0x81 0x02 gives (0x01 << 8) | 0x02 = 258, and 0x05
		// gives 5.
		short columnCount = wideCount ? (short)((bytes[countPos] & 0x7F) << 8 | bytes[countPos + 1]) : bytes[countPos];
		ColumnValue[] values = new ColumnValue[columnCount];
		int descriptorPos = wideCount ? countPos + 2 : countPos + 1;
		// Each column has one 4-bit descriptor, packed two to a byte. So 5 columns take 3
		// descriptor bytes before the data.
		int dataPos = descriptorPos + columnCount / 2 + columnCount % 2;
		int longColumnCount = 0;
		bool hasLongColumns = false;
		if (columnCount > 30) {
			// Beyond 30 columns, one extra byte per 30 columns is skipped before the data. For
			// example, 65 columns skip 2 bytes. The same skip happens again after the long-column
			// offsets.
			dataPos += columnCount / 30;
		}

		for (int col = 0; col < columnCount; col++) {
			IColumn column = GetColumn(col);
			// This flag lives on the schema's shared column object and is rewritten for every
			// record. The long-column pass below reads it back through GetColumns(), so
			// GetColumn(i) and GetColumns()[i] must return the same object.
			column.RowCompressed = true;
			byte descriptor;
			if (col % 2 == 0) {
				// Even columns take the low nibble. Odd columns take the high nibble and then move
				// to the next descriptor byte.
				descriptor = (byte)(bytes[descriptorPos] & 0x0F);
			} else {
				descriptor = (byte)((bytes[descriptorPos++] & 0xF0) >> 4);
			}
			int length = column.Length;
			bool handled = false;
			// Codes 13 to 15 match no case, so handled stays false and the column's full Length is
			// read as raw bytes.
			switch ((ColumnDescriptor)descriptor) {
				case ColumnDescriptor.Null:
					values[col] = null;
					handled = true;
					break;
				case ColumnDescriptor.Empty:
					// An empty value takes the page compression bytes for this column when there
					// are any. Otherwise it takes the type's default from the decoder.
					if (pageCompressionInfo != null && pageCompressionInfo.GetColumnBytes(col) != null) {
						values[col] = ExtractField(pageCompressionInfo.GetColumnBytes(col), column, true);
					} else {
						values[col] = ExtractField(null, column, false);
					}
					handled = true;
					break;
				case ColumnDescriptor.OneByte:
					// Descriptor codes 2 to 9 mean values of 1 to 8 bytes: the code minus one.
					length = 1;
					break;
				case ColumnDescriptor.TwoBytes:
					length = 2;
					break;
				case ColumnDescriptor.ThreeBytes:
					length = 3;
					break;
				case ColumnDescriptor.FourBytes:
					length = 4;
					break;
				case ColumnDescriptor.FiveBytes:
					length = 5;
					break;
				case ColumnDescriptor.SixBytes:
					length = 6;
					break;
				case ColumnDescriptor.SevenBytes:
					length = 7;
					break;
				case ColumnDescriptor.EightBytes:
					length = 8;
					break;
				case ColumnDescriptor.Long:
					// Long values are read in the second pass below. Until then their slot stays
					// null.
					column.RowCompressed = false;
					handled = true;
					hasLongColumns = true;
					longColumnCount++;
					break;
				case ColumnDescriptor.BitTrue:
					values[col] = new ColumnValue(new byte[] { 1 }, schema.VariableColumns[col], false);
					handled = true;
					break;
				case ColumnDescriptor.PageSymbol: {
					// One data byte selects the page segment. The symbol's first byte is a prefix
					// length n: 0 means the rest of the symbol is the value, otherwise the value
					// is the first n bytes of the column slice followed by the rest. For example,
					// the symbol {3, a, b} gives 3 prefix bytes plus {a, b}, and its length is 3 +
					// (3 - 1) = 5. This path requires pageCompressionInfo.
					byte[] symbol = pageCompressionInfo.GetSegment(bytes[dataPos++]);
					handled = true;
					int pos = 0;
					byte[] value = new byte[symbol.Length + (symbol[pos] == 0 ? -1 : symbol[pos] - 1)];
					if (symbol[pos] == 0) {
						pos++;
						Buffer.BlockCopy(symbol, pos, value, 0, symbol.Length - 1);
					} else {
						byte[] prefix = pageCompressionInfo.GetColumnSlice(col, 0, symbol[pos++]);
						Buffer.BlockCopy(prefix, 0, value, 0, prefix.Length);
						Buffer.BlockCopy(symbol, pos, value, prefix.Length, symbol.Length - 1);
					}
					values[col] = ExtractField(value, column, true);
					break;
				}
			}

			if (!handled) {
				byte[] prefix = null;
				if (pageCompressionInfo != null) {
					// With page compression, a leading 0 on a value longer than one byte is
					// dropped, and the remaining length - 1 bytes are the value.
					if (bytes[dataPos] == 0 && length > 1) {
						dataPos++;
						length--;
					} else if (bytes[dataPos] == 0 && length == 1 && pageCompressionInfo.GetColumnBytes(col) != null) {
						prefix = pageCompressionInfo.GetColumnBytes(col);
						dataPos++;
						length = prefix.Length;
					} else if (bytes[dataPos] != 0 && pageCompressionInfo.GetColumnBytes(col) != null) {
						// A nonzero first byte n means: n prefix bytes from the page, then the
						// remaining length - 1 record bytes. For example, length 4 with bytes {2,
						// x, y, z} and a prefix {p, q} gives {p, q, x, y, z}.
						prefix = pageCompressionInfo.GetColumnSlice(col, 0, bytes[dataPos++]);
						length = prefix.Length + (length - 1);
					}
				}
				byte[] data = new byte[length];
				if (prefix != null) {
					Buffer.BlockCopy(prefix, 0, data, 0, prefix.Length);
					// From here on, length counts only the bytes taken from the record, which is
					// what dataPos must advance by.
					length -= prefix.Length;
				}
				Buffer.BlockCopy(bytes, dataPos, data, prefix == null ? 0 : prefix.Length, length);
				if (anchorRecord) {
					// Anchor records keep every value as raw binary, with no type decoding.
					values[col] = new ColumnValue(data, ColumnType.Binary, 0, 0, true, 0, 0, 0);
				} else {
					// A value that was built with a page prefix is decoded as page-compressed.
					values[col] = ExtractField(data, column, prefix != null);
				}
				dataPos += length;
			}
		}

		if (hasLongColumns) {
			// Three bytes are skipped before the long-column offset entries.
			dataPos += 3;
			short[] endOffsets = new short[longColumnCount + 1];
			bool[] isComplex = new bool[longColumnCount];
			endOffsets[0] = 0;
			for (int i = 0; i < longColumnCount; i++) {
				// Each entry is read in the machine's byte order. The low 15 bits are the column's
				// end offset within the long data, and the top bit marks a complex value. Entries
				// 10 and 25 give lengths 10 and 15.
				ushort entry = BitConverter.ToUInt16(bytes, dataPos);
				endOffsets[i + 1] = (short)(entry & 0x7FFF);
				isComplex[i] = (entry & 0x8000) > 0;
				dataPos += 2;
			}
			int longIndex = 0;
			int columnIndex = 0;
			if (columnCount > 30) {
				dataPos += columnCount / 30;
			}
			// columnIndex advances on every iteration, so it always equals col.
			for (int col = 0; col < columnCount; col++) {
				IColumn column = GetColumns()[col];
				if (column.RowCompressed) {
					columnIndex++;
					continue;
				}
				int length = endOffsets[longIndex + 1] - endOffsets[longIndex];
				if (isComplex[longIndex]) {
					int complexType = BitConverter.ToUInt16(bytes, dataPos);
					switch (complexType) {
						case 0:
							// The first two bytes of a complex value pick its kind. Types 1024 and
							// unknown types are only logged, and the slot stays null.
							values[columnIndex] = new LobValue(new RecordRef(bytes, dataPos), pageProvider, column.Xtype, column.Precision, column.Scale, column.CollationID);
							break;
						case 1:
						case 2:
						case 4:
							values[columnIndex] = new LobValue(new PointerTable(bytes, dataPos, length), pageProvider, column.Xtype, column.Precision, column.Scale, column.CollationID);
							break;
						case 3:
							values[columnIndex] = new FileStreamValue(pageProvider, bytes, dataPos);
							break;
						case 1024:
							Logger2.GetInstance().Log("ForwardedRecord not expected outside a SQL2000 DB");
							break;
						default:
							Logger2.GetInstance().Log("Unknown complex column type: {0}", complexType);
							break;
					}
				} else {
					byte[] data = new byte[length];
					Buffer.BlockCopy(bytes, dataPos, data, 0, length);
					if (anchorRecord) {
						values[columnIndex] = new ColumnValue(data, ColumnType.Binary, 0, 0, true, 0, 0, 0);
					} else {
						values[columnIndex] = ExtractField(data, column, false);
					}
				}
				// Long values are consumed in offset-table order, so dataPos ends after the last
				// one.
				dataPos += length;
				longIndex++;
				columnIndex++;
			}
		}

		// Counts every byte consumed, from the status byte through the last long value.
		recordSize = dataPos - offset;
		return values;
	}

	/// <summary>
	/// Reads the fixed length columns of a record, leaving null those flagged in the null bitmap
	/// </summary>
	/// <param name="bytes">Byte array containing the record data</param>
	/// <param name="offset">Offset of the record in the supplied byte array</param>
	/// <param name="nullBitmapOffset">Offset of the null bitmap within the record</param>
	/// <param name="columnCount">Number of columns covered by the null bitmap</param>
	/// <param name="values">Array the values are written to, indexed by column number - 1</param>
	protected void ReadFixedColumns(byte[] bytes, int offset, int nullBitmapOffset, int columnCount, ColumnValue[] values) {
		foreach (IColumn column in schema.FixedColumns) {
			int colNum = column.ColNum;
			int nullBit = column.NullBitPosition;
			// The null bit is 1-based: bit n is bit (n - 1) % 8 of byte (n - 1) / 8, so bit 10 is
			// mask 0x02 of byte 1. Bits past columnCount are not read, and those columns count as
			// not null.
			bool isNull = columnCount >= nullBit && (bytes[offset + nullBitmapOffset + (nullBit - 1) / 8] & (1 << (nullBit - 1) % 8)) > 0;
			// A column starting at or after two bytes before the null bitmap is left null. A
			// nullBitmapOffset of 0 turns this test off.
			bool beyondFixedData = nullBitmapOffset > 0 && column.Xoffset >= nullBitmapOffset - 2;
			if (isNull || beyondFixedData) {
				// ColNum is 1-based, so its value goes in slot ColNum - 1.
				values[colNum - 1] = null;
			} else {
				byte[] data = new byte[column.Length];
				Buffer.BlockCopy(bytes, column.Xoffset + offset, data, 0, column.Length);
				values[colNum - 1] = new ColumnValue(data, column, false);
			}
		}
	}

	#endregion

	#region accessing methods

	/// <summary>
	/// The length of this record in bytes, -1 if unknown
	/// </summary>
	internal int RecordSize {
		get { return recordSize; }
	}

	/// <summary>
	/// Whether the record was stored in the compressed format
	/// </summary>
	internal bool Compressed {
		get { return compressed; }
	}

	/// <summary>
	/// The list of fields within the record
	/// </summary>
	public IList<ColumnValue> Values {
		get { return columnValues; }
	}

	/// <summary>
	/// The schema describing the columns contained in this record
	/// </summary>
	public RowsetSchemaBase Schema {
		get { return schema; }
	}

	/// <summary>
	/// The size of the record header (or first bytes in a column format row)
	/// </summary>
	protected virtual int RowHeaderSize {
		get { return 4; }
	}

	/// <summary>
	/// Whether this record is a ghost record without column values
	/// </summary>
	public bool IsBlob {
		get { return isBlobFragment; }
	}

	/// <summary>
	/// True if this record is a forwarding stub pointing to a record on another page
	/// </summary>
	public bool IsForwarded {
		get { return isForwarded; }
	}

	/// <summary>
	/// The address a forwarding stub points to.
	/// </summary>
	public RecordId ForwardedAddress {
		get { return forwardRid; }
	}

	#endregion

	public override string ToString() {
		StringBuilder result = new StringBuilder();
		// A record with no values prints as an empty string.
		foreach (ColumnValue field in Values ?? new ColumnValue[0]) {
			result.Append(String.Format("{0} | ", field));
		}
		return result.ToString();
	}

	/// <summary>
	/// Compares all or part of two records to determine their relationship
	/// </summary>
	/// <param name="rowToCompare">Record to compare against this one</param>
	/// <param name="columnIndexes">Columns of this record to compare, in order</param>
	/// <returns>Less than zero if this record is "less than" (comes before) the other, zero if equal, greater than zero if this record is "greater than" (comes after) the other</returns>
	public int CompareKeys(Record rowToCompare, IList<int> columnIndexes) {
		if (rowToCompare == null) {
			return 1;
		}
		foreach (int index in columnIndexes) {
			// Both records must have every listed index, and a null value sorts before any
			// non-null value.
			ColumnValue e1Val = Values[index];
			ColumnValue e2Val = rowToCompare.Values[index];
			int result;
			if (e1Val == null) {
				// "less than" if e1Val is null, 0 if both null
				result = (e2Val == null ? 0 : -1);
			} else {
				result = e1Val.CompareTo(e2Val);
			}
			if (result != 0) {
				return result;
			}
		}
		return 0;
	}

	/// <summary>
	/// Column descriptor codes of the compressed record format
	/// </summary>
	private enum ColumnDescriptor : byte {
		/// <summary>
		/// Descriptor codes are 4 bits wide, and only 0 to 12 are defined.
		/// </summary>
		Null = 0,
		Empty = 1,
		OneByte = 2,
		TwoBytes = 3,
		ThreeBytes = 4,
		FourBytes = 5,
		FiveBytes = 6,
		SixBytes = 7,
		SevenBytes = 8,
		EightBytes = 9,
		Long = 10,
		BitTrue = 11,
		PageSymbol = 12
	}

	internal delegate ColumnValue ColumnDecoder(byte[] inputBytes, IColumn col, bool pageCompressed);
}
