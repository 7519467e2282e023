/// <summary>
/// The function code passed as the first parameter of the backup product's utility procedure
/// (ServerInspector.RunUtility). No caller names a function yet, so no codes are listed.
/// </summary>
internal enum UtilityFunction
{
}
