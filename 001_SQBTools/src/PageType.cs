/// <summary>
/// Page type byte of a page header.
/// </summary>
internal enum PageType
{
	Data = 1,
	Index = 2,
	TextMix = 3,
	TextTree = 4,
	Sort = 7,
	Gam = 8,
	Sgam = 9,
	Iam = 10,
	Pfs = 11,
	Boot = 13,
	FileHeader = 15,
	DiffMap = 16,
	MlMap = 17,
}
