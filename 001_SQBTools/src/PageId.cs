/*
 * Identifies a page by a 32-bit page number and a 16-bit file id, laid out with the page number
 * first. Values come from raw bytes or from the two parts. Equality, hashing and the text form all
 * use both parts, and the extra helper names return the same page number.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit, Pack = 0)]
internal struct PageId
{
    [FieldOffset(0)]
    uint pageNumber;
    [FieldOffset(4)]
    ushort fileId;

    /// <summary>
    /// A null array gives page 0 in file 0, the same as Empty. Otherwise six bytes from offset are
    /// read in machine byte order, so offset plus 6 must fit in the array.
    /// </summary>
    public PageId(byte[] bytes, int offset)
    {
        if (bytes == null)
        {
            this.pageNumber = 0;
            this.fileId = 0;
        }
        else
        {
            this.pageNumber = BitConverter.ToUInt32(bytes, offset);
            this.fileId = BitConverter.ToUInt16(bytes, offset + 4);
        }
    }
    public static readonly PageId Empty = new PageId(0, 0);

    public PageId(uint pageID, ushort fileID)
    {
        this.pageNumber = pageID;
        this.fileId = fileID;
    }

    public uint GetPageNumber()
    {
        return this.pageNumber;
    }

    public ushort GetFileId()
    {
        return this.fileId;
    }

    public override string ToString()
    {
        // Prints the file id first: page 100 in file 1 becomes "1:100".
        return String.Format("{0}:{1}", fileId, pageNumber);
    }

    public override bool Equals(object obj)
    {
        PageId test = (PageId)obj;
        return (test.fileId == this.fileId && test.pageNumber == this.pageNumber);
    }

    public override int GetHashCode()
    {
        // For file 1, page 3: 13 XOR ((3 - 1) * 3) = 13 XOR 6 = 11.
        return (int)Math.Pow(13, this.fileId) ^ ((int)this.pageNumber - 1) * (int)this.pageNumber;
    }

    // the other names the page readers use for the page number and for comparing page ids
    public uint GetPageNo()
    {
        return this.pageNumber;
    }

    /// <summary>
    /// Returns the page number itself, not scaled by any page size.
    /// </summary>
    public uint FileOffset
    {
        get { return this.pageNumber; }
    }

    /// <summary>
    /// Both helpers go through the operators, which compare the file id and the page number via
    /// Equals.
    /// </summary>
    public static bool IsEqual(PageId left, PageId right)
    {
        return left == right;
    }

    public static bool NotEqual(PageId left, PageId right)
    {
        return left != right;
    }

    public static bool operator ==(PageId left, PageId right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(PageId left, PageId right)
    {
        return !left.Equals(right);
    }
}
