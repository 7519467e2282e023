using System.Runtime.InteropServices;

/// <summary>
/// Media family of a striped backup, read from the TAPE block's first stream.
/// </summary>
[StructLayout(LayoutKind.Explicit, Pack = 0)]
internal struct MediaFamily
{
	[FieldOffset(0)]
	internal uint Signature;
	[FieldOffset(4)]
	internal uint ImageSize;
	[FieldOffset(8)]
	internal uint SequenceNumber;
	[FieldOffset(12)]
	internal uint FamilyCount;
	[FieldOffset(16)]
	internal System.Guid FamilyId;
}
