/// <summary>
/// A catalog view created in the store: its name and its number in the metadata provider.
/// </summary>
internal sealed class ViewInfo
{
	private readonly string name;
	private readonly int number;

	public ViewInfo(string name, int number)
	{
		this.name = name;
		this.number = number;
	}

	public string TableName
	{
		get { return name; }
	}

	public int Number
	{
		get { return number; }
	}

	public string GetName()
	{
		return name;
	}

	public string FullName()
	{
		return "[" + name + "]";
	}
}
