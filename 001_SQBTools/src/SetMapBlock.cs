using System.Runtime.InteropServices;

/// <summary>
/// A set map descriptor block; only its common block header is read.
/// </summary>
[StructLayout(LayoutKind.Explicit, Pack = 0)]
internal struct SetMapBlock
{
	[FieldOffset(0)]
	internal BlockHeader Header;
	[FieldOffset(52)]
	internal uint Attributes;
}
