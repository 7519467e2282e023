/// <summary>
/// A stored piece of a large value, with the size of its data.
/// </summary>
internal interface Fragment2
{
	uint DataSize { get; }
}
