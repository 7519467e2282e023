/*
 * Gives a page header a fixed byte layout: each field is pinned to an explicit byte offset so the
 * struct mirrors raw header bytes. The three page ids sit at offsets 8, 16 and 32.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit, Pack = 0)]
internal partial struct DataPageHeader
{
	[FieldOffset(0)]
	public byte HeaderVersion;
	[FieldOffset(1)]
	public byte PageTypeValue;
	[FieldOffset(2)]
	public byte TypeFlagBits;
	[FieldOffset(3)]
	public byte Level;
	[FieldOffset(4)]
	public ushort FlagBits;
	[FieldOffset(6)]
	public ushort IndexId;
	[FieldOffset(8)]
	public PageId PageIdA;
	[FieldOffset(14)]
	public ushort MinLength;
	[FieldOffset(16)]
	public PageId PageIdB;
	[FieldOffset(22)]
	public ushort SlotCount;
	[FieldOffset(24)]
	public uint ObjectId;
	[FieldOffset(30)]
	public ushort FreeData;
	[FieldOffset(32)]
	public PageId PageIdC;
	[FieldOffset(60)]
	public uint PageChecksum;

	/// <summary>
	/// Casts the raw byte straight to the enum, so a value with no named member gives an unnamed
	/// PageType, not an error.
	/// </summary>
	public PageType GetPageType()
	{
		return (PageType)this.PageTypeValue;
	}
}
