/// <summary>
/// The licence state the backup product's utility procedure reports on a server.
/// </summary>
internal enum LicenseType
{
	Unknown,
	Unlicensed,
	Trial,
	TrialExpired,
	Standard,
	Professional,
	Lite
}
