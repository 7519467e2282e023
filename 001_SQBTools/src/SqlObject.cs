/// <summary>
/// Base for scriptable database objects: it holds name, owner and object id, caches the two-part
/// qualified name and gives each object its own SessionOptions, while subclasses supply the script
/// text through Sql.
/// </summary>
internal abstract class SqlObject
{
	private string qualifiedName;
	private string name;
	private string owner;
	private int objectId;
	private readonly SessionOptions options = new SessionOptions();
	internal SqlObject()
	{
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
			qualifiedName = null;
		}
	}

	public string Owner
	{
		get
		{
			return owner;
		}
		internal set
		{
			// Interning lets objects with equal owner names share one string instance.
			owner = value != null ? string.Intern(value) : null;
			qualifiedName = null;
		}
	}

	/// <summary>
	/// Built on first read and cached; the Name and Owner setters clear the cache so it is rebuilt
	/// from the new parts.
	/// </summary>
	public string QualifiedName
	{
		get
		{
			if (qualifiedName == null)
			{
				qualifiedName = IdentifierCodec.JoinTwoPartName(owner, name);
			}
			return qualifiedName;
		}
	}

	internal int ObjectId
	{
		get
		{
			return objectId;
		}
		set
		{
			objectId = value;
		}
	}

	internal SessionOptions Options
	{
		get
		{
			return options;
		}
	}

	public abstract string Sql(DbVersion version);

	public override string ToString()
	{
		return string.Format("{0} {1}", GetType().Name, IdentifierCodec.JoinTwoPartName(owner, name));
	}
}
