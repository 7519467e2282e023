/// <summary>
/// State of a BackupConnection; the order matters, later states compare greater.
/// </summary>
internal enum BackupConnectionState
{
	Changing,
	SettingConnectionString,
	Open,
}
