/// <summary>
/// A context over an open backup connection: the catalog version it reads, the views created so
/// far and the system tables loaded so far.
/// </summary>
internal sealed partial class DatabaseContext
{
	private readonly DbVersion version;

	private readonly DbVersion sourceVersion;

	internal DatabaseContext(BackupConnection connection, DbVersion version, DbVersion sourceVersion)
	{
		this.connection = connection;
		this.version = version;
		this.sourceVersion = sourceVersion;
		this.views = new ViewInfo[100];
		this.loadedTables = new bool[100];
	}

	/// <summary>
	/// The script version of a major server version number (7 and 8 read as SQL Server 2000).
	/// </summary>
	internal static DbVersion ToDbVersion(int majorVersion)
	{
		if (majorVersion >= 10)
		{
			return DbVersion.Sql2008;
		}
		if (majorVersion == 9)
		{
			return DbVersion.Sql2005;
		}
		return DbVersion.Sql2000;
	}
}
