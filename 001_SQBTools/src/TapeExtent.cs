/// <summary>
/// One data stream of a backup set: where its payload starts in the backup and how long it is.
/// </summary>
internal struct TapeExtent
{
	internal long Offset;
	internal long Length;
}
