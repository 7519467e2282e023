using System.Data;

/// <summary>
/// The system tables of a backup, loaded into a SQLite store.
/// </summary>
internal interface ISysTableStore
{
	IDbCommand CreateCommand();

	bool Bootstrapped { get; }
}
