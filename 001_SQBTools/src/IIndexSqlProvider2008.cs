using System.Data;

/// <summary>
/// The index catalog queries of a SQL Server 2008 database.
/// </summary>
internal interface IIndexSqlProvider2008
{
	IDataReader GetFullKeysForClusteredReader1(uint objectID);

	IDataReader GetBaseMaxOrdKeyReader(ulong rowsetID);

	IDataReader GetRowsetColumnsReader(ulong rowsetID);

	IDataReader DefaultTypeInformationReader();

	IDataReader GetColumnsForIndexReader(ulong rowsetID);

	IndexRecord GetHobtColumn(IDataReader reader, DefaultTypeInfo[] defaultTypeInformation);
}
