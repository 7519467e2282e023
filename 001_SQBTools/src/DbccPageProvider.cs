using System.Collections.Generic;
using System.Data.SqlClient;

/// <summary>
/// Reads the pages of a live database through DBCC PAGE on an open connection.
/// </summary>
partial class DbccPageProvider
{
	private readonly DbVersion dbVersion;

	public DbccPageProvider(SqlConnection connection, DbVersion version)
	{
		this.connection = connection;
		this.dbVersion = version;
		this.pageCache = new Dictionary<PageId, byte[]>(513);
		this.pageOrder = new LinkedList<PageId>();
	}
}
