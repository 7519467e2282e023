/// <summary>
/// SQL Server version a script is written for; the values are the major version numbers.
/// </summary>
internal enum DbVersion
{
	Unknown = 0,
	Sql2000 = 8,
	Sql2005 = 9,
	Sql2008 = 10,
}
