/// <summary>
/// Value kind of a ColumnDefinition2: 0 integer, 1 text, 2 boolean, 5 binary. Callers pass the
/// plain numbers as well as the named values.
/// </summary>
internal struct DataType
{
	public static readonly DataType Integer = 0;
	public static readonly DataType Text = 1;
	public static readonly DataType Boolean = 2;
	public static readonly DataType Binary = 5;

	private readonly int value;

	private DataType(int value)
	{
		this.value = value;
	}

	public static implicit operator DataType(int value)
	{
		return new DataType(value);
	}

	public static implicit operator int(DataType type)
	{
		return type.value;
	}

	public override string ToString()
	{
		return value.ToString();
	}
}
