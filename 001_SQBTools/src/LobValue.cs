using System.IO;

/// <summary>
/// A large value stored off the row: the row holds a reference to its text/image fragments, read
/// on first use.
/// </summary>
internal sealed class LobValue : ColumnValue
{
	private readonly RecordId[] fragments;
	private readonly IPageProvider pageProvider;

	/// <summary>
	/// A single in-row reference becomes a one-fragment list.
	/// </summary>
	public LobValue(RecordRef reference, IPageProvider pageProvider, ColumnType xtype, int precision, int scale, int collationId)
		: this(new RecordId[] { reference.Target }, pageProvider, xtype, precision, scale, collationId)
	{
	}

	public LobValue(PointerTable pointers, IPageProvider pageProvider, ColumnType xtype, int precision, int scale, int collationId)
		: this(pointers.Entries, pageProvider, xtype, precision, scale, collationId)
	{
	}

	private LobValue(RecordId[] fragments, IPageProvider pageProvider, ColumnType xtype, int precision, int scale, int collationId)
		: base(null, xtype, precision, scale, false, collationId, 0, -1)
	{
		this.fragments = fragments;
		this.pageProvider = pageProvider;
	}

	public override byte[] RawBytes
	{
		get
		{
			// Read once and cached. Later calls return the same array.
			if (data == null)
			{
				FragmentReader reader = new FragmentReader(pageProvider);
				reader.Load(fragments);
				// A NULL value reads as zero bytes, so NULL and empty both give an empty array.
				byte[] bytes = new byte[reader.IsNull ? 0 : reader.TotalSize];
				if (bytes.Length > 0)
				{
					reader.Read(0, bytes, 0, bytes.Length);
				}
				data = bytes;
			}
			return data;
		}
	}

	public override Stream GetDataStream()
	{
		// A read-only stream over the cached bytes.
		return new MemoryStream(RawBytes, false);
	}
}
