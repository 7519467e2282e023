internal sealed partial class Column
{
	private string name;
	private int scale;
	private int length;
	private int precision;
	private string defaultValue;
	/// <summary>
	/// Held as long, wide enough for bigint identity seeds; the increment below uses the same
	/// width.
	/// </summary>
	private long identitySeed;
	private long identityIncrement;
	private string collation;
	private string formula;
	/// <summary>
	/// Reference to an XmlSchemaCollection object; stays null until the XmlSchema setter assigns
	/// one.
	/// </summary>
	private XmlSchemaCollection xmlSchema;
	/// <summary>
	/// Only the name is set here; every other attribute keeps its default, zero or null, until the
	/// loading code fills it in through the internal setters.
	/// </summary>
	internal Column(string name)
	{
		this.name = name;
	}

	public int Length
	{
		get
		{
			return length;
		}
		internal set
		{
			length = value;
		}
	}

	public long IdentitySeed
	{
		get
		{
			return identitySeed;
		}
		internal set
		{
			identitySeed = value;
		}
	}

	public long IdentityIncrement
	{
		get
		{
			return identityIncrement;
		}
		internal set
		{
			identityIncrement = value;
		}
	}

	public string Collation
	{
		get
		{
			return collation;
		}
		internal set
		{
			collation = value;
		}
	}

	public string Formula
	{
		get
		{
			return formula;
		}
		internal set
		{
			formula = value;
		}
	}

	public int Precision
	{
		get
		{
			return precision;
		}
		internal set
		{
			precision = value;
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

	public int Scale
	{
		get
		{
			return scale;
		}
		internal set
		{
			scale = value;
		}
	}

	public string Name
	{
		get
		{
			return name;
		}
		internal set
		{
			name = value;
		}
	}

	public string DefaultValue
	{
		get
		{
			return defaultValue;
		}
		internal set
		{
			defaultValue = value;
		}
	}

	public XmlSchemaCollection XmlSchema
	{
		get
		{
			return xmlSchema;
		}
		internal set
		{
			xmlSchema = value;
		}
	}

	/// <summary>
	/// Returns the bare column name, without owner or quoting, so it always equals Name.
	/// </summary>
	public string DisplayName
	{
		get
		{
			return Name;
		}
	}
}
