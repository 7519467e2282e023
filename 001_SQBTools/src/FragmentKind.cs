/// <summary>
/// What a fragment of a large value holds.
/// </summary>
internal enum FragmentKind
{
	Missing,
	DataFragment,
	RawDataFragment,
	RootDataFragment,
}
