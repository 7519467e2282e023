/// <summary>
/// A collection of row binders reached by index.
/// </summary>
internal interface ObjectCollectionBase
{
	int Count { get; }

	IRowBinder this[int i] { get; }
}
