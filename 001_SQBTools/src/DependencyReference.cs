internal partial class DependencyReference
{
	private readonly int objectId;
	private readonly bool recoverable;
	private readonly bool hasDependencies;
	private readonly string owner;
	private readonly string name;
	private readonly ObjectGroupKey groupKey;

	public DependencyReference(int objectId, string owner, string name, ObjectGroupKey groupKey, bool recoverable, bool hasDependencies)
	{
		this.objectId = objectId;
		this.owner = owner;
		this.name = name;
		this.groupKey = groupKey;
		this.recoverable = recoverable;
		this.hasDependencies = hasDependencies;
	}

	/// <summary>
	/// The object's kind; objects are grouped into folders and ordered by it.
	/// </summary>
	public ObjectGroupKey TypeInDatabase
	{
		get
		{
			return groupKey;
		}
	}

	/// <summary>
	/// A recoverable object is one the restorer can script, so its schema can be previewed.
	/// </summary>
	public bool IsSchemaAvailable
	{
		get
		{
			return recoverable;
		}
	}

	public ObjectGroupKey GroupKey
	{
		get
		{
			return groupKey;
		}
	}

	public bool Recoverable
	{
		get
		{
			return recoverable;
		}
	}

	public bool HasDependencies
	{
		get
		{
			return hasDependencies;
		}
	}

	public string Owner
	{
		get
		{
			return owner;
		}
	}

	public string Name
	{
		get
		{
			return name;
		}
	}

	/// <summary>
	/// Built again on every read. Unlike SqlObject, nothing is cached.
	/// </summary>
	public string QualifiedName
	{
		get
		{
			return IdentifierCodec.JoinTwoPartName(owner, name);
		}
	}

	internal int ObjectId
	{
		get
		{
			return objectId;
		}
	}
}
