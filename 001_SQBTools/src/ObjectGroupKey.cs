/// <summary>
/// The kind of a restorable object; the values are the type codes the backup's object query
/// returns (Table_Enumerator.cs), and objects are grouped and ordered by them.
/// </summary>
internal enum ObjectGroupKey
{
	StoredProcedure = 1,
	View = 2,
	UserDefinedType = 3,
	Rule = 5,
	Function = 6,
	Default = 7,
	Table = 8,
	XmlSchemaCollection = 10,
	Schema = 11
}
