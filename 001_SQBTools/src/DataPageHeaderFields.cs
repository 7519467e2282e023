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
	[FieldOffset(1)]
	public byte b;
	[FieldOffset(2)]
	public byte c;
	[FieldOffset(22)]
	public ushort dwd;
	[FieldOffset(30)]
	public ushort e;
	[FieldOffset(32)]
	public PageId CurrentPage;
	[FieldOffset(32)]
	public PageId dwf;
}
