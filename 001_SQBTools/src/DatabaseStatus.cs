/// <summary>
/// A database's state as SqlServerSupport reads it from sysdatabases.
/// </summary>
internal enum DatabaseStatus
{
    Normal,
    Offline,
    Restoring,
    Suspect,
    Emergency,
    Standby,
    ReadOnly
}
