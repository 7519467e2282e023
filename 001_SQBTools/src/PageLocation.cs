/// <summary>
/// Where a page sits in a backup set: the index of the data extent and the offset inside it.
/// </summary>
internal struct PageLocation
{
	internal int ExtentIndex;
	internal long Offset;

	public PageLocation(int extentIndex, long offset)
	{
		ExtentIndex = extentIndex;
		Offset = offset;
	}
}
