internal sealed partial class TableConstraint : SqlObject
{
	private bool isClustered;
	private int indexId;
	private int fillFactor;
	private int parentColumnId;
	/// <summary>
	/// Kept as plain text; nothing here parses or checks it.
	/// </summary>
	private string expression;
	private bool isUnique;
	/// <summary>
	/// Null until the internal Table setter assigns a Table object.
	/// </summary>
	private Table table;
	/// <summary>
	/// Sets only name and owner; table, index id, clustering and the other attributes keep their
	/// defaults until the internal setters assign them.
	/// </summary>
	internal TableConstraint(string owner, string name)
	{
		Name = name;
		Owner = owner;
	}

	public string Expression
	{
		get
		{
			return expression;
		}
		internal set
		{
			expression = value;
		}
	}

	public bool IsClustered
	{
		get
		{
			return isClustered;
		}
		internal set
		{
			isClustered = value;
		}
	}

	public bool IsUnique
	{
		get
		{
			return isUnique;
		}
		internal set
		{
			isUnique = value;
		}
	}

	public Table Table
	{
		get
		{
			return table;
		}
		internal set
		{
			table = value;
		}
	}

	public int IndexId
	{
		get
		{
			return indexId;
		}
		internal set
		{
			indexId = value;
		}
	}

	public int FillFactor
	{
		get
		{
			return fillFactor;
		}
		internal set
		{
			fillFactor = value;
		}
	}

	public int ParentColumnId
	{
		get
		{
			return parentColumnId;
		}
		internal set
		{
			parentColumnId = value;
		}
	}

	public SqlDataType DataType
	{
		get
		{
			return dataType;
		}
		internal set
		{
			dataType = value;
		}
	}

	/// <summary>
	/// The constraint's own statement text comes from WriteScript, which writes into this same
	/// writer using the requested version.
	/// </summary>
	public override string Sql(DbVersion version)
	{
		BatchScriptWriter writer = new BatchScriptWriter();
		Options.SetOption(writer, "QUOTED_IDENTIFIER", true);
		Options.SetOption(writer, "ANSI_NULLS", true);
		WriteScript(writer, version);
		return writer.ToString();
	}
}
