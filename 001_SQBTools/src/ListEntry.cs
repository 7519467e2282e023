/// <summary>
/// One item of a backup set's item list: its name and where it starts in the backup.
/// </summary>
internal sealed class ListEntry
{
	public readonly string Name;
	public readonly long Position;

	public ListEntry(string name, long position)
	{
		Name = name;
		Position = position;
	}
}
