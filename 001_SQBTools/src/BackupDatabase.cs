using System.Collections.Generic;

/// <summary>
/// The database of a loaded backup set: its catalog (through the version's schema provider) and
/// the rows of its tables (through the allocation pages).
/// </summary>
internal sealed class BackupDatabase : ISchemaProvider
{
	private readonly ISchemaProvider schemaProvider;
	private readonly IamRowReader rowReader;

	public BackupDatabase(ISchemaProvider schemaProvider, IamRowReader rowReader)
	{
		this.schemaProvider = schemaProvider;
		this.rowReader = rowReader;
	}

	public uint GetObjectID(string schema, string name)
	{
		return schemaProvider.GetObjectID(schema, name);
	}

	public TableSchema GetTableSchema(uint objectID)
	{
		return schemaProvider.GetTableSchema(objectID);
	}

	public RowsetSchemaBase GetHobtSchema(AllocationUnitId auID)
	{
		return schemaProvider.GetHobtSchema(auID);
	}

	public AllocationUnitId GetAllocUnitID(uint objectID)
	{
		return schemaProvider.GetAllocUnitID(objectID);
	}

	public IndexFinder IndexProvider
	{
		get { return schemaProvider.IndexProvider; }
	}

	public IEnumerable<TableRow> GetTableRowsFromIAM(AllocationUnitId auID, TableDefinitionBase schema, IEnumerable<IColumn> columns)
	{
		return rowReader.GetTableRowsFromIAM(auID, (TableSchema)schema, columns);
	}
}
