using System.Runtime.InteropServices;

/// <summary>
/// An 8-byte LSN as stored at the start of the MQCI stream.
/// </summary>
[StructLayout(LayoutKind.Explicit, Pack = 0)]
internal struct RawLsn
{
	[FieldOffset(0)]
	internal uint High;
	[FieldOffset(4)]
	internal uint Low;

	public override string ToString()
	{
		return string.Format("{0:x8}:{1:x8}", High, Low);
	}
}
