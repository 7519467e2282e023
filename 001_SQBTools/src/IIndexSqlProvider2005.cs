using System.Data;

/// <summary>
/// The index catalog queries of a SQL Server 2005 database.
/// </summary>
internal interface IIndexSqlProvider2005
{
	IDataReader GetFullKeysForClusteredReader1(uint objectID);

	IDataReader GetFullKeysForClusteredReader2(ulong rowsetID);

	IDataReader GetBaseMaxOrdKeyReader(ulong rowsetID);

	IDataReader GetRowsetColumnsMap(ulong rowsetID);

	IDataReader GetColumnsForIndexReader(ulong rowsetID);
}
