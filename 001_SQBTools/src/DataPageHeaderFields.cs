using System.Runtime.InteropServices;

/// <summary>
/// The other names the page readers use for the page header's fields.
/// </summary>
internal partial struct DataPageHeader
{
	[FieldOffset(1)]
	public byte Type;
	[FieldOffset(1)]
	public byte PageType;
	[FieldOffset(32)]
	public PageId CurrentPage;
	[FieldOffset(3)]
	public byte Depth;
	[FieldOffset(22)]
	public ushort RecordCount;
	[FieldOffset(30)]
	public ushort FreeDataOffset;
	[FieldOffset(3)]
	public byte SlotContentOffset;
}
