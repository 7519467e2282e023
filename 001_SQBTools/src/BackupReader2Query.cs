using System;

/// <summary>
/// Opening the backup for the metadata queries, and running them.
/// </summary>
internal sealed partial class BackupReader2
{
	private DbVersion version;

	private DbVersion sourceVersion;

	/// <summary>
	/// Opens the connection on the chosen backup set and the catalog context the queries use.
	/// </summary>
	internal void Open()
	{
		this.EnsureOpen();
		if (this.context == null)
		{
			this.sourceVersion = DatabaseContext.ToDbVersion(this.connection.Version);
			this.version = this.sourceVersion;
			this.context = new DatabaseContext(this.connection, this.version, this.sourceVersion);
		}
	}

	private AbstractDataReader RunQuery(int queryKind, ObjectSource source)
	{
		if (this.context == null)
		{
			throw new InvalidOperationException("The backup must be opened before it is queried");
		}
		Logger2.a().a("Running metadata query (kind {0})", queryKind);
		return source.GetSpecialReader(BindingDataReader.Create(source));
	}
}
