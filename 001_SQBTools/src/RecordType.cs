/// <summary>
/// Record kind from bits 1-3 of a record's first status byte.
/// </summary>
internal enum RecordType
{
	Primary = 0,
	Forwarded = 1,
	ForwardingStub = 2,
	Index = 3,
	BlobFragment = 4,
	GhostIndex = 5,
	GhostData = 6,
	GhostVersion = 7,
}
