internal partial class DependencyReference
{
	private readonly int objectId;
	private readonly bool recoverable;
	private readonly bool hasDependencies;
	private readonly string owner;
	private readonly string name;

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
