using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// One backup set opened for reading: its files' MTF streams, the map of its pages, and the
/// system catalog loaded into a SQLite store. Shared by a connection and its clones (AddReference);
/// the last Dispose frees it.
/// </summary>
internal sealed class BackupSession : IDisposable
{
	private readonly BackupConnection2 connection;
	private readonly OperationBase operation;
	private readonly List<IDisposable> sources = new List<IDisposable>();
	private BackupPageReader pageReader;
	private DataStoreBase dataStore;
	private BackupDatabase database;
	private ISchemaProvider schemaProvider;
	private int references = 1;
	private bool cancelled;
	private int buildNumber;
	private global::DatabaseVersion formatVersion;
	private Guid databaseGuid;

	/// <summary>
	/// The backup sets of every file, in file order. Each is read from the start of its file, so
	/// nothing is kept open.
	/// </summary>
	public static IList<BackupSet> ReadBackupSetsFromFiles(BackupConnection2 connection, string[] files, List<string> passwords, OperationBase operation)
	{
		List<BackupSet> result = new List<BackupSet>();
		foreach (string file in files)
		{
			List<IDisposable> opened = new List<IDisposable>();
			try
			{
				int index = 0;
				foreach (MtfReader reader in OpenReaders(file, passwords, opened, null))
				{
					foreach (BackupSet3 set in reader.BackupSets)
					{
						result.Add(new BackupSet(file, index++, set));
					}
				}
			}
			finally
			{
				foreach (IDisposable source in opened)
				{
					source.Dispose();
				}
			}
		}
		return result;
	}

	/// <summary>
	/// The MTF reader of each stream of a file: a .bak is one stream, a .sqb one per backup device.
	/// </summary>
	private static List<MtfReader> OpenReaders(string file, List<string> passwords, List<IDisposable> opened, IProgressTracker tracker)
	{
		List<Stream> streams = new List<Stream>();
		if (file.EndsWith(".sqb", StringComparison.InvariantCultureIgnoreCase))
		{
			SqbDatabaseReader sqbReader = new SqbDatabaseReader(file, passwords);
			opened.Add(sqbReader);
			streams.AddRange(sqbReader.DeviceStreams);
		}
		else
		{
			streams.Add(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read));
		}
		List<MtfReader> readers = new List<MtfReader>();
		foreach (Stream stream in streams)
		{
			opened.Add(stream);
			ulong total;
			readers.Add(new MtfReader(stream, tracker, out total, false));
		}
		return readers;
	}

	public BackupSession(BackupConnection2 connection, string[] files, List<string> passwords, OperationBase operation)
	{
		this.connection = connection;
		this.operation = operation;
		BackupSet wanted = connection.CurrentBackupSet;
		BackupSet3 selected = null;
		BackupSet3 last = null;
		List<BackupSet3> all = new List<BackupSet3>();
		foreach (string file in files)
		{
			int index = 0;
			foreach (MtfReader reader in OpenReaders(file, passwords, sources, null))
			{
				foreach (BackupSet3 set in reader.BackupSets)
				{
					if (wanted != null && wanted.Matches(file, index))
					{
						selected = set;
					}
					last = set;
					all.Add(set);
					index++;
				}
			}
		}
		if (selected == null)
		{
			selected = last;
		}
		if (selected == null)
		{
			Dispose();
			throw new BackupReaderException("The files hold no SQL Server backup set");
		}
		// A striped set is read from its first stripe, the other stripes (of every file and device)
		// joined to it as its members.
		BackupSet3[] stripes = new BackupSet3[] { selected };
		if (selected.HasMediaFamily)
		{
			stripes = all.FindAll(delegate(BackupSet3 set) { return set.HasMediaFamily && set.BackupFileId == selected.BackupFileId; }).ToArray();
			selected = Array.Find(stripes, delegate(BackupSet3 set) { return set.MediaInfo.SequenceNumber == 1; }) ?? selected;
			foreach (BackupSet3 set in stripes)
			{
				if (set != selected)
				{
					selected.AddRaidMember(set);
				}
			}
		}
		databaseGuid = selected.DataSource.BindingGuid;
		formatVersion = ToVersion(selected.DataSource.CompatLevel / 10);

		pageReader = new BackupPageReader(selected);
		ulong total = 0;
		foreach (BackupSet3 stripe in stripes)
		{
			foreach (TapeExtent extent in stripe.Extents)
			{
				total += (ulong)extent.Length;
			}
		}
		// the page map counts 80 for each 64 KB extent it reads
		ProgressTracker3 progress = new ProgressTracker3(total / 65536 * 80, null);
		pageReader.LoadIncremental(progress, operation, ref cancelled);

		byte[] bootPage = new byte[8192];
		if (!pageReader.GetPage(new PageId(9, 1), bootPage))
		{
			Dispose();
			throw new BackupReaderException(ZalriLio.BackupReader.Strings.ErrorGenericInitFatalError());
		}
		// the boot page's record starts after the 96-byte page header: dbi_version at 100
		buildNumber = BitConverter.ToUInt16(bootPage, 100);
	}

	private static global::DatabaseVersion ToVersion(int major)
	{
		switch (major)
		{
			case 7:
				return global::DatabaseVersion.Sql7;
			case 8:
				return global::DatabaseVersion.SQL2000;
			case 9:
				return global::DatabaseVersion.Sql2005;
			case 10:
				return global::DatabaseVersion.Sql2008;
			default:
				return global::DatabaseVersion.Unknown;
		}
	}

	/// <summary>
	/// The on-disk version of the database, from the boot page's version number.
	/// </summary>
	public global::DatabaseVersion DatabaseVersion()
	{
		if (buildNumber < 539)
		{
			return global::DatabaseVersion.Sql7;
		}
		if (buildNumber < 611)
		{
			return global::DatabaseVersion.SQL2000;
		}
		if (buildNumber < 655)
		{
			return global::DatabaseVersion.Sql2005;
		}
		return global::DatabaseVersion.Sql2008;
	}

	/// <summary>
	/// The version the database behaves as (its compatibility level).
	/// </summary>
	public global::DatabaseVersion FormatVersion()
	{
		return formatVersion == global::DatabaseVersion.Unknown ? DatabaseVersion() : formatVersion;
	}

	public int BuildNumber()
	{
		return buildNumber;
	}

	public Guid GetDatabaseGuid()
	{
		return databaseGuid;
	}

	/// <summary>
	/// Loads the catalog into a new store: only the database properties, or every system table the
	/// metadata queries start from.
	/// </summary>
	public void LoadCatalog(bool metaInformationOnly, IProgressTracker tracker)
	{
		switch (DatabaseVersion())
		{
			case global::DatabaseVersion.Sql2008:
				dataStore = new SysTableStore();
				break;
			case global::DatabaseVersion.Sql2005:
				dataStore = new SystemCatalogLoader2();
				break;
			default:
				dataStore = new SystemCatalogLoader();
				break;
		}
		if (metaInformationOnly)
		{
			dataStore.InitialiseMetaInformation(pageReader, tracker);
			return;
		}
		dataStore.Initialise(pageReader, tracker);
		switch (DatabaseVersion())
		{
			case global::DatabaseVersion.Sql2008:
				schemaProvider = new SysSchemaProvider(pageReader, dataStore);
				break;
			case global::DatabaseVersion.Sql2005:
				schemaProvider = new SchemaProvider(pageReader, dataStore);
				break;
			default:
				schemaProvider = new LegacySchemaProvider(pageReader, dataStore);
				break;
		}
		database = new BackupDatabase(schemaProvider, GetReadSettings());
	}

	public DataStoreBase GetDataStore()
	{
		return dataStore;
	}

	public BackupDatabase GetDatabase()
	{
		if (database == null)
		{
			throw new InvalidOperationException("The backup's catalog is not loaded");
		}
		return database;
	}

	public IPageProvider GetReadContext()
	{
		return pageReader;
	}

	public IamRowReader GetReadSettings()
	{
		return new AllocationRowProvider(pageReader, true);
	}

	/// <summary>
	/// Loads more system tables into the store, each once.
	/// </summary>
	public void CreateTables(List<TableName> tables)
	{
		foreach (TableName table in tables)
		{
			dataStore.PopulateTable(table, pageReader, schemaProvider, new ProgressReporter());
		}
	}

	public void AddReference()
	{
		lock (this)
		{
			references++;
		}
	}

	public void Cancel()
	{
		cancelled = true;
	}

	public void Dispose()
	{
		lock (this)
		{
			if (--references > 0)
			{
				return;
			}
		}
		if (dataStore != null)
		{
			dataStore.Dispose();
			dataStore = null;
		}
		if (pageReader != null)
		{
			pageReader.Dispose();
			pageReader = null;
		}
		foreach (IDisposable source in sources)
		{
			source.Dispose();
		}
		sources.Clear();
	}
}
