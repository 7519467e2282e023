/// <summary>
/// What a file chosen as a backup turned out to be.
/// </summary>
internal enum BackupFileState
{
	Ok,
	NotABackup,
	NoSqlBackupSets,
	ErrorOpening,
}
