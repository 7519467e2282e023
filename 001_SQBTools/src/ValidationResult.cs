/// <summary>
/// Whether a server and database choice can be used (SelectDatabaseControlBase.Validate).
/// </summary>
internal enum ValidationResult
{
	Valid,
	MissingServerOrDatabase,
	MissingUserName
}
