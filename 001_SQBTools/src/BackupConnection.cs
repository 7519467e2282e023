using System;
using System.Collections.Generic;
using System.Data;

/// <summary>
/// A connection to the database in a backup: the backup sets of its files, the set to read, and
/// the catalog store once open. BackupConnection2 is the implementation.
/// </summary>
internal interface BackupConnection : IDisposable
{
	string ConnectionString { get; set; }

	ConnectionState State { get; }

	Guid DatabaseGuid { get; }

	int SQLServerInternalVersionNumber { get; }

	int Version { get; }

	IList<BackupSet> GetBackupSets();

	void UseBackupSet(BackupSet backupSet);

	void Open();

	void OpenForMetaInformation();

	void Close();

	IDbCommand CreateSysTableCommand();

	void PopulateAdditionalSystemTables(params TableName[] tables);
}
