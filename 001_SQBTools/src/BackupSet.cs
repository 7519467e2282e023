using System;

/// <summary>
/// A backup set as the user picks it: where it is (file and position among the file's sets) and
/// what it holds (database, server, LSN range). BackupSet3 is the set as read from the file.
/// </summary>
internal sealed class BackupSet : ICloneable
{
	private readonly string fileName;
	private readonly int index;
	private readonly Guid setGuid;
	private readonly string name;
	private readonly string databaseName;
	private readonly string serverName;
	private readonly Lsn firstLsn;
	private readonly Lsn lastLsn;
	private readonly int backupType;
	private readonly int serverVersion;

	internal BackupSet(string fileName, int index, BackupSet3 set)
	{
		this.fileName = fileName;
		this.index = index;
		this.setGuid = set.BackupFileId;
		this.name = set.Path;
		this.databaseName = set.DatabaseName ?? "";
		this.serverName = set.ServerName ?? "";
		this.firstLsn = set.DataSource.FirstLsnRecord;
		this.lastLsn = set.DataSource.LastLsnRecord;
		this.backupType = set.DataSource.BackupType;
		this.serverVersion = (int)set.DataSource.ServerVersion;
	}

	private BackupSet(BackupSet other)
	{
		fileName = other.fileName;
		index = other.index;
		setGuid = other.setGuid;
		name = other.name;
		databaseName = other.databaseName;
		serverName = other.serverName;
		firstLsn = other.firstLsn;
		lastLsn = other.lastLsn;
		backupType = other.backupType;
		serverVersion = other.serverVersion;
	}

	/// <summary>
	/// The file the set is in.
	/// </summary>
	public string FileName
	{
		get { return fileName; }
	}

	/// <summary>
	/// The set's position among the sets of its file, from 0.
	/// </summary>
	public int Index
	{
		get { return index; }
	}

	public Guid BackupSetGuid
	{
		get { return setGuid; }
	}

	public string Name
	{
		get { return name; }
	}

	public string DatabaseName
	{
		get { return databaseName; }
	}

	public string ServerName
	{
		get { return serverName; }
	}

	public Lsn FirstLsn
	{
		get { return firstLsn; }
	}

	public Lsn LastLsn
	{
		get { return lastLsn; }
	}

	/// <summary>
	/// 0 for a full database backup.
	/// </summary>
	public int BackupType
	{
		get { return backupType; }
	}

	/// <summary>
	/// Major version of the server that made the backup.
	/// </summary>
	public int ServerVersion
	{
		get { return serverVersion; }
	}

	/// <summary>
	/// Whether this descriptor names the given set of the given file.
	/// </summary>
	internal bool Matches(string file, int setIndex)
	{
		return string.Equals(fileName, file, StringComparison.OrdinalIgnoreCase) && index == setIndex;
	}

	public object Clone()
	{
		return new BackupSet(this);
	}

	public override string ToString()
	{
		return string.Format("{0} ({1}, {2})", databaseName, serverName, name);
	}
}
