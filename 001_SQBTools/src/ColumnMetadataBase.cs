/// <summary>
/// The value of a sql_variant together with its base type.
/// </summary>
internal sealed class ColumnMetadataBase
{
	private readonly ColumnType baseType;
	private readonly object value;

	public ColumnMetadataBase(ColumnType baseType, object value)
	{
		this.baseType = baseType;
		this.value = value;
	}

	public ColumnType BaseType
	{
		get { return baseType; }
	}

	public object Value
	{
		get { return value; }
	}

	public override string ToString()
	{
		return value == null ? "NULL" : value.ToString();
	}
}
