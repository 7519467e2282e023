using System;
using System.Runtime.InteropServices;
using System.Data.SqlTypes;
using System.Globalization;


// struct is "packed" for zero-copy access of file data


// The LSN struct wraps a SQL log sequence number: a file sequence number,
// a block offset and a slot ID.  CompareTo compares them in that order.
/// <summary>
/// Summary description for LSNNumber
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal struct Lsn : IComparable
{
    #region constructors

    [FieldOffset(0)]
    private uint m_fileSequence;
    [FieldOffset(4)]
    private uint m_blockOffset;
    [FieldOffset(8)]
    private ushort m_slotId;

    /// <summary>
    /// Reads the LSN from a buffer at the provided offset
    /// </summary>
    public unsafe Lsn(ref byte[] rawLSN, ushort offset)
    {
        // 10 bytes are needed: 4 for the sequence, 4 for the block offset and 2 for the slot.
        if (rawLSN.Length - offset < 10)
        {
            throw new ArgumentException("LSN - Incorrect LSN record size!");
        }

        fixed (byte* ba = rawLSN)
        {
            m_fileSequence = *((uint*)(ba + offset));
            m_blockOffset = *((uint*)(ba + offset + 4));
            m_slotId = *((ushort*)(ba + offset + 8));
        }
    }
    #endregion

    /// <summary>
    /// Full explicit
    /// </summary>
    public Lsn(uint fileSequenceNumber, uint blockOffset, ushort slotID)
    {
        this.m_fileSequence = fileSequenceNumber;
        this.m_blockOffset = blockOffset;
        this.m_slotId = slotID;
    }

    /// <summary>
    /// From a string of three hexadecimal parts separated by ':'
    /// </summary>
    /// <param name="lsnString"></param>
    public Lsn(string lsnString)
    {
        // Needs exactly three parts; fewer throw IndexOutOfRangeException.
        string[] strvalue = lsnString.Split(new char[] { ':' },
            3 /* maximum number of strings the string context will be split into */);
        this.m_fileSequence = uint.Parse(strvalue[0], NumberStyles.HexNumber);
        this.m_blockOffset = uint.Parse(strvalue[1], NumberStyles.HexNumber);
        this.m_slotId = ushort.Parse(strvalue[2], NumberStyles.HexNumber);
    }

    #region public methods

    /// <summary>
    /// FileSequenceNumber
    /// </summary>
    public uint FileSequence
    {
        get { return m_fileSequence; }
        set { this.m_fileSequence = value; }
    }

    /// <summary>
    /// BlockOffset
    /// </summary>
    public uint BlockOffset
    {
        get { return m_blockOffset; }
        set { this.m_blockOffset = value; }
    }

    /// <summary>
    /// Slot ID
    /// </summary>
    public ushort SlotId
    {
        get { return m_slotId; }
        set { this.m_slotId = value; }
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        // Any non-Lsn object throws InvalidCastException rather than giving false.
        Lsn other = (Lsn)obj;
        return (other.m_fileSequence == m_fileSequence) && (other.m_blockOffset == m_blockOffset) && (other.m_slotId == m_slotId);

    }

    /// <summary>
    /// CompareTo compares file sequence, block offset and slot ID in turn
    /// </summary>
    public int CompareTo(object obj)
    {
        Lsn cmp = (Lsn)obj;
        // Subtracting two uints wraps before it widens to long, so when this is the smaller value
        // the result comes out positive. For example, 1 - 2 gives 4294967295.
        long tmp = m_fileSequence - cmp.FileSequence;
        if (tmp == 0)
        {
            tmp = m_blockOffset - cmp.m_blockOffset;
            if (tmp == 0)
            {
                tmp = m_slotId - cmp.m_slotId;
            }
        }
        return (int)tmp;
    }

    /// <summary>
    /// Compares with another LSN
    /// </summary>
    public int Compare(Lsn other)
    {
        long result = m_fileSequence - other.FileSequence;
        if (result == 0)
        {
            result = m_blockOffset - other.m_blockOffset;
            if (result == 0)
            {
                result = m_slotId - other.m_slotId;
            }
        }
        return (int)result;
    }

    /// <summary>
    ///  Equal
    /// </summary>
    public static bool IsEqual(Lsn left, Lsn right)
    {
        return left.Compare(right) == 0;
    }

    /// <summary>
    ///  Greater than
    /// </summary>
    public static bool IsGreater(Lsn left, Lsn right)
    {
        int result = (int)(left.m_fileSequence - right.FileSequence);
        if (result == 0)
        {
            result = (int)(left.m_blockOffset - right.m_blockOffset);
            if (result == 0)
            {
                result = left.m_slotId - right.m_slotId;
            }
        }
        return result > 0;
    }

    /// <summary>
    /// Less than
    /// </summary>
    public static bool IsLess(Lsn left, Lsn right)
    {
        return left.Compare(right) < 0;
    }

    /// <summary>
    /// Not equal
    /// </summary>
    public static bool IsNotEqual(Lsn left, Lsn right)
    {
        return (left.Compare(right) != 0);
    }

    public override int GetHashCode()
    {
        // Math.Pow(3, n) goes past int range for n > 19, and the cast then gives an undefined
        // value.
        return (int)((int)System.Math.Pow(3, m_fileSequence) ^ m_blockOffset ^ (m_slotId * 3));
    }

    public override string ToString()
    {
        // Fields are printed in decimal, not hex, so the string constructor does not read this
        // output back.
        return string.Format("{0:d8}:{1:d8}:{2:d4}", m_fileSequence, m_blockOffset, m_slotId);
    }


    /// <summary>
    /// Expects decimal digits: the sequence, then 10 digits of block offset, then 5 digits of slot.
    /// Fewer than 15 characters gives Zero.
    /// </summary>
    public static Lsn Parse(string value)
    {
        if (value.Length < 15)
        {
            return Zero;
        }
        // With exactly 15 characters the sequence part is empty and uint.Parse throws.
        uint fileSequence = uint.Parse(value.Substring(0, value.Length - 15));
        uint blockOffset = uint.Parse(value.Substring((value.Length - 15), 10));
        ushort slotId = ushort.Parse(value.Substring(value.Length - 5, 5));
        return new Lsn(fileSequence, blockOffset, slotId);
    }

    #endregion

    internal static readonly Lsn Zero = new Lsn(0, 0, 0);
}
