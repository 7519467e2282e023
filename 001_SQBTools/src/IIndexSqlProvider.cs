using System.Data;

/// <summary>
/// The catalog queries the index readers run, whatever the catalog's version.
/// </summary>
internal interface IIndexSqlProvider
{
	IDataReader GetKeysReader(uint objectID, ushort indexID);

	IDataReader GetIndexIDsReader(uint objectID);

	IDataReader GetColumnIDsReader(uint objectID);

	IDataReader GetRowsetIDsReader(uint objectID, ushort indexID);

	bool GetHasClusteredIndex(uint objectID);

	IDataReader GetIndexReader1(uint objectID, ushort indexID);

	IDataReader GetIndexReader2(uint objectID, ushort indexID);

	IDataReader GetFullKeysNonClusteredReader1(uint objectID, ushort indexID);

	IDataReader GetFullKeysNonClusteredReader2(uint objectID);
}
