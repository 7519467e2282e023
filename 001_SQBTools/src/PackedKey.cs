using System.Runtime.InteropServices;

/// <summary>
/// The database's default collation id as stored at offset 216 of the MQCI stream.
/// </summary>
[StructLayout(LayoutKind.Explicit, Pack = 0)]
internal struct PackedKey
{
	[FieldOffset(0)]
	internal int Value;
}
