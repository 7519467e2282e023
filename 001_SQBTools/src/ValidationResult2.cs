/// <summary>
/// The state of SelectDatabaseControl's entries.
/// </summary>
internal enum ValidationResult2
{
	INCOMPLETE,
	COMPLETE_NOT_VALID,
	COMPLETE_VALID
}
