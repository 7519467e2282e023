/// <summary>
/// On-disk format of the database in a backup; the values are the major version numbers.
/// </summary>
internal enum DatabaseVersion
{
	Unknown = 0,
	Sql7 = 7,
	SQL2000 = 8,
	Sql2005 = 9,
	Sql2008 = 10,
}
