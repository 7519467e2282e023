using System.Runtime.InteropServices;

/// <summary>
/// A 5-byte extension of an LSN as stored in the MQCI stream (offsets 72, 77 and 82).
/// </summary>
[StructLayout(LayoutKind.Explicit, Pack = 0, Size = 5)]
internal struct CompactLsn
{
	[FieldOffset(0)]
	internal uint Value;
	[FieldOffset(4)]
	internal byte HighByte;

	public override string ToString()
	{
		return string.Format("{0:x2}{1:x8}", HighByte, Value);
	}
}
