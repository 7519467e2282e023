/*
 * Holds the small fixed-layout identifiers used when reading stored data: a stream header, a
 * six-byte transaction id and a 64-bit allocation unit id that packs an index id and an object id.
 * IamRowReader builds on these with IPageProvider. Subclasses list the rows of an allocation unit.
 * The base class fetches one record by its RecordId, loading its page into a fresh buffer and
 * following forwarded records.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

#region StreamHeader
[StructLayout( LayoutKind.Explicit, Pack = 0 ) ]
internal partial struct StreamHeader
{
	[ FieldOffset( 0 ) ]
	internal int StreamId;
	[ FieldOffset( 4 ) ]
	internal ushort Reserved1;
	[ FieldOffset( 6 ) ]
	internal ushort Reserved2;
	[ FieldOffset( 8 ) ]
	internal ulong StreamLength;
	[ FieldOffset( 16 ) ]
	internal ushort Reserved3;
	[ FieldOffset( 18 ) ]
	internal ushort Reserved4;
	[ FieldOffset( 20 ) ]
	internal ushort Checksum;

    /// <summary>
    /// Calls to this method are left out of any calling code compiled without DEBUG, so the trace
    /// only appears in debug builds.
    /// </summary>
    [Conditional("DEBUG")]
    internal void DebugDumpStream()
    {
        StringBuilder ps = new StringBuilder();
        ps.Append("Stream Header[\n");
        ps.AppendFormat("  Stream ID    = {0}\n", (StreamType)StreamId);
		ps.AppendFormat("  Length       = {0}\n", StreamLength);
        ps.Append("]\n");
        Tracer.Trace(ps.ToString());
    }
}
#endregion

#region TID
[ StructLayout( LayoutKind.Explicit, Pack = 0 ) ]
internal struct TransactionId : IComparable
{
	/// <summary>
	/// The constructor takes the slot first, then the sequence, so this is slot 0 and sequence 0.
	/// </summary>
	internal static readonly TransactionId Empty = new TransactionId(0, 0);

	[ FieldOffset( 0 ) ]
	uint sequenceNumber;
	[ FieldOffset( 4 ) ]
	ushort slotNumber;

	/// <summary>
	/// Reads six bytes at offset: the sequence number from the first four and the slot from the
	/// next two, in machine byte order. With a 10-byte array, offset 4 is accepted and offset 5
	/// throws.
	/// </summary>
	public unsafe TransactionId(byte[] rawTID, ushort offset)
	{
		if (rawTID == null || offset < 0 || offset > rawTID.Length - 6)
		{
			throw new ArgumentException("Invalid Transaction initilaization parameter.");
		}
		if (rawTID.Length - offset < 6)
		{
			throw new ArgumentException("Invalid Transaction ID size.");
		}
		fixed(byte* buffer = rawTID)
		{
			this.slotNumber = *(ushort*)(buffer + offset + 4);	
			this.sequenceNumber = *(uint*)(buffer + offset);	
		}
	}

	public TransactionId(ushort part1, uint part2)
	{
		this.slotNumber = part1;
		this.sequenceNumber = part2;
	}

	public ushort GetSlotNumber()
	{
		return this.slotNumber;
	}

	public void SetSlotNumber(ushort value)
	{
		slotNumber = value;
	}

	public uint GetSequenceNumber()
	{
		return sequenceNumber;
	}

	public void SetSequenceNumber(uint value)
	{
		sequenceNumber = value;
	}

	public override bool Equals(object obj)
	{
		if(obj == null)
		{
			return false;
		}
		TransactionId other = (TransactionId)obj;
		return(other.slotNumber == slotNumber && other.sequenceNumber == sequenceNumber);
	}

	public int CompareTo(object obj)
	{
		TransactionId other = (TransactionId)obj;
		// Orders by slot first, then by sequence. The sequence difference is taken in uint and
		// then read as int, so 1 minus 2 gives 0xFFFFFFFF, which becomes -1.
		int result = slotNumber - other.GetSlotNumber();
		if(result == 0)
		{
			result = (int)(sequenceNumber - other.GetSequenceNumber());
		}
		return result;
	}

	public static bool operator ==(TransactionId left, TransactionId right)
	{
		return left.Equals(right);
	}

	public static bool operator !=(TransactionId left, TransactionId right)
	{
		return !left.Equals(right);
	}

	public override int GetHashCode()
	{
		return (int)((long)(ulong)(sequenceNumber * 7) ^ slotNumber*3);
	}

	public override string ToString()
	{
		// Slot 1 with sequence 255 prints as "0001:000000FF".
		return string.Format("{0:X4}:{1:X8}", slotNumber, sequenceNumber);
	}
}
#endregion

/// <summary>
/// The index id is held in bits 48 to 63 and the object id in bits 16 to 47. The low 16 bits
/// survive only in RawValue.
/// </summary>
internal struct AllocationUnitId
{
	public ushort IndexId;
	public uint ObjectId;
	public ulong RawValue;

	public AllocationUnitId(ulong auID)
	{
		RawValue = auID;
		IndexId = (ushort)(auID >> 48 & 0xFFFF);
		ObjectId = (uint)(auID >> 16 & 0xFFFFFFFF);
	}

	public AllocationUnitId(ushort indexID, uint objectID)
	{
		this.IndexId = indexID;
		this.ObjectId = objectID;
		// Index 1 with object 2 gives 0x0001000000020000, with the low 16 bits zero.
		RawValue = ((ulong)indexID) << 48 | ((ulong)objectID) << 16;
	}

	public static bool IsEqual(AllocationUnitId left, AllocationUnitId right)
	{
		return left == right;
	}

	/// <summary>
	/// Compares only RawValue, so two ids with the same index and object ids but different low 16
	/// bits are unequal.
	/// </summary>
	public static bool operator ==(AllocationUnitId left, AllocationUnitId right)
	{
		return left.RawValue == right.RawValue;
	}

	public static bool operator !=(AllocationUnitId left, AllocationUnitId right)
	{
		return left.RawValue != right.RawValue;
	}

	public override bool Equals(object obj)
	{
		return obj is AllocationUnitId && this == (AllocationUnitId)obj;
	}

	public override int GetHashCode()
	{
		// Keeps the low 32 bits: the object id's low half plus the low 16 raw bits. The index id
		// does not affect the hash.
		return (int)RawValue;
	}

	public override string ToString()
	{
        // Prints the object id before the index id, for example "{2, 1}".
        return String.Format("{{{0}, {1}}}", ObjectId, IndexId);
	}
}

internal abstract class IamRowReader
{
	protected IPageProvider pageProvider;

	protected IamRowReader( IPageProvider pageProvider )
	{
		this.pageProvider = pageProvider;
	}

	public abstract System.Collections.Generic.IEnumerable<Record> GetHobtRowsFromIAM( AllocationUnitId auID, RowsetSchemaBase schema, System.Collections.Generic.IEnumerable<IColumn> columns );
	public abstract System.Collections.Generic.IEnumerable<TableRow> GetTableRowsFromIAM( AllocationUnitId auID, TableSchema schema, System.Collections.Generic.IEnumerable<IColumn> columns );

	public Record ReadRecord( RecordId recordId, RowsetSchemaBase schema, System.Collections.Generic.IEnumerable<IColumn> columns )
	{		
		// Each call uses a new 8192-byte buffer that the page provider fills for the record's
		// page.
		byte[] page = new byte[8192];
		pageProvider.GetPage( recordId.Page, page );
		IndexPage indexPage = new IndexPage( page, schema, columns, pageProvider );
		Record record = indexPage.GetRow( (int)recordId.Slot );
		// Blob records give null. A forwarded record restarts the lookup at its forwarded address,
		// so a chain of forwards is followed one page read per hop.
		if( record.IsBlob )
			return null;
		if( record.IsForwarded )
			return this.ReadRecord( record.ForwardedAddress, schema, columns );
		return record;
	}

}
