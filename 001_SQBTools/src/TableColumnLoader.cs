using System.Data.SqlClient;

/// <summary>
/// The columns of a rowset read from a live server's catalog views.
/// </summary>
abstract partial class TableColumnLoader
{
	protected readonly DbVersion dbVersion;

	protected TableColumnLoader(DbVersion version, SqlConnection conn)
	{
		this.dbVersion = version;
		this.connection = conn;
	}

	/// <summary>
	/// Columns with no place in the record (offset 0): the sparse columns.
	/// </summary>
	public override IColumn[] SparseColumns
	{
		get { return this.nullColumns; }
	}
}
