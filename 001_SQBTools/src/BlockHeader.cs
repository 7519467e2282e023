/*
 * Gives explicit byte layouts for MTF descriptor blocks, so a raw block buffer can be viewed as a
 * struct whose fields sit at fixed offsets. BlockHeader holds the shared fields, and each block
 * struct places it at offset 0 and adds its own fields after it; DataSetHeader.Flags is the one
 * field that reads bytes inside the header's span. Each struct has a DumpHeader marked
 * Conditional("DEBUG"), so calls to it are dropped from builds without that symbol, and the dumps
 * reach the log only when LogWriter finds its logs folder.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Runtime.InteropServices;

/// <summary>
/// Summary description for mtfBlock.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal partial struct BlockHeader
{
    //Block ID contains the DBLK characters in ASCII
    [FieldOffset(0)]
    public uint BlockId;
    //First Event Number
    [FieldOffset(8)]
    public ushort FirstEvent;
    //Displacement size indicates the size (in bytes) of all parent data.
    [FieldOffset(12)]
    public ulong DisplacementSize;
    //File Location Address
    [FieldOffset(20)]
    public ulong FirstLogAddress;
    //OS specific data
    [FieldOffset(32 + 12)]
    public TapeAddress2 OsSpec;

    #region Debug code
    /// <summary>
    /// 
    /// </summary>
    [Conditional("DEBUG")]
    public void DumpHeader()
    {
        StringBuilder tmp = new StringBuilder();
        tmp.Append("DBLK Header[\n");
        // Casting BlockId to the BlockType enum prints the member name when the value matches a
        // defined member, and the plain number otherwise.
        tmp.AppendFormat("  Block ID     = {0}\n", (BlockHeader.BlockType)BlockId);
        tmp.AppendFormat("  First Event  = {0}\n", FirstEvent);
        tmp.AppendFormat("  Displ. size  = {0}\n", DisplacementSize);
        // The x16 format pads the address to 16 lowercase hex digits, so 0x2000 prints as
        // 0000000000002000.
        tmp.AppendFormat("  FLA          = {0:x16}\n", FirstLogAddress);
        tmp.AppendFormat("  OSSpec at    = {0}\n", OsSpec);
        tmp.Append("]\n");
        Tracer.Trace(tmp.ToString());
    }
    #endregion
}


#region Blocks

/// <summary>
/// Summary description for mtfSSET.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal struct DataSetHeader
{
    /* Summary Description:
     *  SSET - Start of Set
     */
    [FieldOffset(0)]
    internal BlockHeader Header;

    /// <summary>
    /// Offset 4 falls inside the embedded BlockHeader, on the four bytes between BlockId and
    /// FirstEvent that BlockHeader does not name.
    /// </summary>
    [FieldOffset(4)]
    internal uint Flags;

    [FieldOffset(56)]
    internal uint CorruptFile;

    /// <summary>
    /// FirstOffset spans bytes 60 to 67 and LastOffset bytes 68 to 75, so Count at 76 starts right
    /// after them.
    /// </summary>
    [FieldOffset(60)]
    internal long FirstOffset;

    [FieldOffset(68)]
    internal long LastOffset;

    [FieldOffset(76)]
    internal ushort Count;

    [FieldOffset(80)]
    private uint FormatVersion;           // MTF Format Version
    // Attributes
    [FieldOffset(84)]
    private byte Attributes;

    [FieldOffset(94)]
    internal ushort DataSetNumber;

    #region Debug code
    /// <summary>
    /// 
    /// </summary>
    [Conditional("DEBUG")]
    internal void DumpHeader()
    {
        // Only the corrupt-file value and the data set number are written; the other fields are
        // left out of the dump.
        StringBuilder tmp = new StringBuilder();
        tmp.Append("DBLK SSET[\n");

        tmp.AppendFormat("  Corrupt File = {0}\n", CorruptFile);

        tmp.AppendFormat("  DataSetNr    = {0}\n", DataSetNumber);
        tmp.Append("]\n");
        Tracer.Trace(tmp.ToString());
    }
    #endregion
}

/// <summary>
/// Summary description for mtfMSCI. 
/// </summary> 
[StructLayout(LayoutKind.Explicit)]
internal struct CatalogInfoHeader
{
    /* Summary Description
     *  MSCI - Media Set Continuation Info Block
     */
    [FieldOffset(0)]
    internal BlockHeader Header;
    [FieldOffset(52)]
    internal uint Length;

    #region Debug code
    /// <summary>
    /// 
    /// </summary>
    [Conditional("DEBUG")]
    internal static void DumpHeader()
    {
        // Static, so it needs no instance; it prints only the block tag and no field values.
        StringBuilder tmp = new StringBuilder();
        tmp.Append("DBLK MSCI[\n");
        tmp.Append("]\n");
        Tracer.Trace(tmp.ToString());
    }
    #endregion
}

/// <summary>
/// Summary description for mtfMSDA
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal struct DataAreaHeader
{
    /* Summary Description:
     *  MSDA - Media Descriptor
     */
    [FieldOffset(0)]
    internal BlockHeader Header;
    [FieldOffset(52)]
    internal uint Flags;
    [FieldOffset(56)]
    internal uint IoSize;

    #region Debug code
    /// <summary>
    /// 
    /// </summary>
    [Conditional("DEBUG")]
    internal void DumpHeader()
    {
        // Writes through LogWriter.WriteEntry directly, where the other dumps go through
        // Tracer.Trace; both pass the built text to string.Format as the format, which leaves it
        // unchanged because it holds no braces.
        StringBuilder tmp = new StringBuilder();
        tmp.Append("DBLK MSDA[\n");

        tmp.AppendFormat("  IO Size      = {0}\n", IoSize);

        tmp.Append("]\n");
        LogWriter.WriteEntry(tmp.ToString());
    }
    #endregion
}

/// <summary>
/// Summary description for mtfMSCI. 
/// </summary> 
[StructLayout(LayoutKind.Explicit)]
internal struct CatalogInfoCopy
{
    /* Summary Description
     *  MSCI - Media Set Closed Info Block
     */
    [FieldOffset(0)]
    internal BlockHeader Header;
    [FieldOffset(52)]
    internal uint Count;

    #region Debug code
    /// <summary>
    /// 
    /// </summary>
    [Conditional("DEBUG")]
    internal static void DumpHeader()
    {
        // Like CatalogInfoHeader's dump, this prints only the block tag and reads no field.
        StringBuilder tmp = new StringBuilder();
        tmp.Append("DBLK MSCI[\n");
        tmp.Append("]\n");
        Tracer.Trace(tmp.ToString());
    }
    #endregion
}

/// <summary>
/// Summary description for mtfMSTL. 
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal struct TapeLayoutHeader
{
    /* Summary Description
     *  MSTL - Stream Media Type Set Header
     */

    [FieldOffset(0)]
    internal BlockHeader Header;

    [FieldOffset(48 + 4)]
    internal uint Flags;

    [FieldOffset(56)]
    internal uint IoSize;

    /// <summary>
    /// StartOffset and EndOffset are 8-byte values at 60 and 68, so FileNumber at 76 is the next
    /// free offset.
    /// </summary>
    [FieldOffset(60)]
    internal ulong StartOffset;

    [FieldOffset(68)]
    internal ulong EndOffset;

    [FieldOffset(76)]
    internal uint FileNumber;

    [FieldOffset(80)]
    internal TapeAddress2 LogHeader;

    [FieldOffset(84)]
    private uint LogCorrelationId;

    [FieldOffset(88)]
    private byte StreamAlertLogId;


    #region Debug code
    /// <summary>
    /// 
    /// </summary>
    [Conditional("DEBUG")]
    internal void DumpHeader()
    {
        // Writes the I/O size, both offsets, the file number and the log header; Flags and the
        // private fields are not shown.
        StringBuilder tmp = new StringBuilder();
        tmp.Append("DBLK MSTL[\n");

        tmp.Append("  IO Size      = " + IoSize + "\n");
        tmp.Append("  Start Offset = " + StartOffset + "\n");
        tmp.Append("  End Offset   = " + EndOffset + "\n");
        tmp.Append("  File Number  = " + FileNumber + "\n");

        tmp.AppendFormat("  Log Header   = {0}\n", LogHeader);

        tmp.Append("]\n");
        Tracer.Trace(tmp.ToString());
    }
    #endregion
}


/// <summary>
/// Summary description for MtfSFMB.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal struct DataSetDescriptor
{
    #region definition
    /* Summary Description:
     *  SFMB - Stream Filemark Block
     */
    [FieldOffset(0)]
    internal BlockHeader Header;

    [FieldOffset(48 + 4)]
    internal uint Flags;

    /// <summary>
    /// Size, Version, Reserved and DataSetNumber are four 2-byte fields packed into bytes 56 to 63,
    /// ahead of the four log header addresses placed 4 bytes apart from 64.
    /// </summary>
    [FieldOffset(56)]
    internal ushort Size;
    [FieldOffset(56 + 2)]
    internal ushort Version;
    [FieldOffset(56 + 4)]
    internal ushort Reserved;
    [FieldOffset(56 + 6)]
    internal ushort DataSetNumber;

    [FieldOffset(64)]
    internal TapeAddress2 FirstLogHeader;

    [FieldOffset(68)]
    internal TapeAddress2 SecondLogHeader;
    [FieldOffset(72)]
    internal TapeAddress2 ThirdLogHeader;

    [FieldOffset(76)]
    internal TapeAddress2 FourthLogHeader;

    /// <summary>
    /// Sequence covers bytes 80 to 87; the five single-byte flags start at 93, and DataSetGuid
    /// takes the 16 bytes from 100 to 115.
    /// </summary>
    [FieldOffset(80)]
    internal ulong Sequence;

    [FieldOffset(93)]
    internal byte Flags1;
    [FieldOffset(94)]
    internal byte Flags2;
    [FieldOffset(95)]
    internal byte Flags3;
    [FieldOffset(96)]
    internal byte Flags4;
    [FieldOffset(97)]
    internal byte Flags5;

    [FieldOffset(100)]
    internal System.Guid DataSetGuid;
    #endregion

    #region Debug code
    /// <summary>
    /// 
    /// </summary>
    [Conditional("DEBUG")]
    internal void DumpHeader()
    {
        // Writes only the data set number, under the same SSET heading that
        // DataSetHeader.DumpHeader uses.
        StringBuilder tmp = new StringBuilder();
        tmp.Append("DBLK SSET[\n");

        tmp.AppendFormat("  DataSetNr    = {0}\n", DataSetNumber);
        tmp.Append("]\n");
        Tracer.Trace(tmp.ToString());
    }
    #endregion
}

#endregion
