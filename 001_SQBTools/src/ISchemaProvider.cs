/// <summary>
/// Finds objects and their storage layout in the system catalog of a database.
/// </summary>
internal interface ISchemaProvider
{
	uint GetObjectID(string schema, string name);

	TableSchema GetTableSchema(uint objectID);

	RowsetSchemaBase GetHobtSchema(AllocationUnitId auID);

	AllocationUnitId GetAllocUnitID(uint objectID);

	IndexFinder IndexProvider { get; }
}
