/*
 * Keeps system-table rows in a SQLite database inside a new temp directory for each instance, and
 * removes both again on Dispose or finalization. A subclass calls OpenConnection, fills tables
 * through CreateSysTable (declared in another part of this partial class), and then sets
 * isBootstrapped, after which CreateCommand and PopulateTable work. PopulateTable checks
 * sqlite_master before loading, so each table name can be loaded only once per store. AddParameter
 * is static and is also used by the SQL Server query providers to bind their ids.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using ZalriLio.BackupReader;

	/// <summary>
	/// System tables abstract class storage object.
	/// </summary>
	internal abstract partial class DataStoreBase : ISysTableStore, IDisposable
	{
        /// <summary>
        /// Set by a subclass once all of its tables are loaded; read through Initialised.
        /// </summary>
        protected bool isInitialised;
        /// <summary>
        /// Gates CreateCommand and so PopulateTable: both throw until a subclass sets this.
        /// </summary>
        protected bool isBootstrapped;
        /// <summary>
        /// Opened by OpenConnection; RemoveOldTempDir closes it and sets it to null.
        /// </summary>
        protected SQLiteConnection sqLiteConnection;
        public abstract void InitialiseMetaInformation(IPageProvider pageProvider, IProgressTracker tracker);
        public abstract void Initialise(IPageProvider pageProvider, IProgressTracker tracker);
        protected abstract AllocationRowProvider GetRowProvider(IPageProvider pageProvider);

		public bool Initialised { get { return isInitialised; } }
        public bool Bootstrapped { get { return isBootstrapped; } }
        /// <summary>
        /// Database file path, or ":memory:" when no directory could be made or the in-memory
        /// setting is on; set to null once a file in the directory has been deleted.
        /// </summary>
        private string dbFiletPath;
        /// <summary>
        /// Null when the directory could not be created, so RemoveOldTempDir then deletes nothing.
        /// </summary>
        private string dataStoreDirectory;
        public string DataStoreDirectory { get { return dataStoreDirectory; } }

        public IDbCommand CreateCommand()
        {
            // Code that queries before bootstrapping uses sqLiteConnection directly, as
            // SysTableStore does.
            if (!Bootstrapped)
            {
                throw new ApplicationException("SysTableStore not yet initialised");
            }
            return sqLiteConnection.CreateCommand();
        }

        /// <summary>
        /// Must run before any table is created. The directory and the file name each take a new
        /// GUID, so separate stores get separate database files.
        /// </summary>
        protected void OpenConnection()
        {
            Logger2.Instance.Log("Opening database connection...", new object[0]);
            sqLiteConnection = new SQLiteConnection();

            dataStoreDirectory = FindValidTempDirForDataStore();
            dbFiletPath = GetDBFilePath(dataStoreDirectory);

            SQLiteConnectionStringBuilder sqlConnStr = new SQLiteConnectionStringBuilder();
            sqlConnStr.DataSource = dbFiletPath;

            // Sync off means SQLite does not wait for writes to reach the disk; the file is
            // deleted along with the store, so it does not need to survive a crash.
            sqlConnStr.SyncMode = SynchronizationModes.Off;
            sqlConnStr.CacheSize = 8192;
            sqlConnStr.Version = 3;

            sqLiteConnection.ConnectionString = sqlConnStr.ConnectionString;
            sqLiteConnection.Open();
            Logger2.Instance.Log("done", new object[0]);
        }

        /// <summary>
        /// Runs the same cleanup as Dispose, so the temp directory is removed even when Dispose is
        /// never called.
        /// </summary>
        ~DataStoreBase()
        {
            RemoveOldTempDir();
        }

        private static string FindValidTempDirForDataStore()
        {
            // A non-empty RGTEMP is used as the parent directory as it stands. Otherwise a
            // ZalriLio folder under TEMP, or under the system temp path, is used. Either way a new
            // GUID folder is appended, e.g. TEMP set to X gives X\ZalriLio\{guid}.
            string dataStoreDir = Environment.GetEnvironmentVariable("RGTEMP");
            if (string.IsNullOrEmpty(dataStoreDir))
            {
                dataStoreDir = Path.Combine(Path.Combine(Environment.GetEnvironmentVariable("TEMP") ?? Path.GetTempPath(), "ZalriLio"), Guid.NewGuid().ToString());
            }
            else
            {
                dataStoreDir = Path.Combine(dataStoreDir, Guid.NewGuid().ToString());
            }

            // CreateDirectory also creates missing parent folders. Any failure returns null, and
            // GetDBFilePath then falls back to an in-memory database.
            if (!Directory.Exists(dataStoreDir))
            {
                try
                {
                    Directory.CreateDirectory(dataStoreDir);
                }
                catch
                {
                    // Continue on exception.
                    return null;
                }
            }
            return dataStoreDir;
        }

        private static string GetDBFilePath(string dataStoreDir)
        {
            const string fileName = "BackupReaderStore-{0}.db3";

            // ":memory:" makes SQLite keep the database only in memory, and it is gone once the
            // connection closes. It is used when the UseInMemoryDB registry setting is "1" or when
            // there is no directory.
            if (RegistrySettings2.ReadSetting("UseInMemoryDB", "0") == "1" || string.IsNullOrEmpty(dataStoreDir))
            {
                return ":memory:";
            }

            // For example BackupReaderStore-{guid}.db3 inside the store directory.
            return Path.Combine(dataStoreDir, string.Format(fileName, Guid.NewGuid()));
        }

        /// <summary>
        /// Closes the connection first so the database file is released, then deletes the
        /// directory's files unless the DeleteSysTableStore setting is "0". Every failure is
        /// caught, because this also runs from the finalizer, where an escaping exception would end
        /// the process.
        /// </summary>
        private void RemoveOldTempDir()
        {
            // Cleanup.
            if (sqLiteConnection != null)
            {
                try
                {
                    // From the finalizer at exit the connection may be finalized already, and
                    // then even State throws.
                    if (sqLiteConnection.State != ConnectionState.Closed)
                        sqLiteConnection.Close();
                    sqLiteConnection = null;
                }
                catch
                {
                    // Continue and attempt to delete from the file system.
                }
            }

            if (dataStoreDirectory != null && Directory.Exists(dataStoreDirectory) && RegistrySettings2.ReadSetting("DeleteSysTableStore", "1") != "0")
            {
                try
                {
                    // Only top-level files are deleted. Directory.Delete is not recursive and
                    // fails if anything is left, including a file that could not be deleted; that
                    // failure is caught and the directory stays.
                    string[] fileNames = Directory.GetFiles(dataStoreDirectory);
                    foreach (string fileName in fileNames)
                    {
                        try
                        {
                            File.Delete(fileName);
                            dbFiletPath = null;
                        }
                        catch
                        {
                            // Next file please otter blindly.
                        }
                    }
                    Directory.Delete(dataStoreDirectory);
                }
                catch
                {
                    // Remove and run, aka leak.
                }
            }
        }

        /// <summary>
        /// Can be called more than once: a later call finds the connection null and only retries
        /// deleting a directory that still exists.
        /// </summary>
        public void Dispose()
        {
            RemoveOldTempDir();
        }

        public void CreateEmptyTable(TableName name, TableSchema schema)
        {
            // Rejects a null or empty name before anything is created; the null rows argument goes
            // to CreateSysTable as it is.
            if (string.IsNullOrEmpty(name.Name))
            {
                throw new ArgumentException("Cannot populate system table with empty name");
            }

            CreateSysTable(name.Name, schema.Columns, null);
        }

        /// <summary>
        /// For a SQLiteCommand, each call adds a parameter through AddWithValue. For other
        /// providers, an existing parameter with the same name is reused and its value overwritten,
        /// and a null value becomes DBNull.Value.
        /// </summary>
        public static void AddParameter(IDbCommand command, string parameterName, object value)
        {
            // Hack as SQLiteCommand.Parameters only supports adding by value, not adding by name and creating.
            if (command is SQLiteCommand)
            {
                // SQLite keeps 64-bit signed integers; a rowset or allocation unit id is stored
                // with the same bits.
                if (value is ulong)
                {
                    // Keeps the bits: ulong.MaxValue becomes -1 and 2^63 becomes long.MinValue.
                    // Casting the stored value back to ulong restores the original.
                    value = unchecked((long)(ulong)value);
                }
                ((SQLiteCommand)command).Parameters.AddWithValue(parameterName, value);
                return;
            }

            IDbDataParameter paramType;
            if (command.Parameters.Contains(parameterName))
            {
                paramType = (IDbDataParameter) command.Parameters[parameterName];
            }
            else
            {
                paramType = command.CreateParameter();
                paramType.ParameterName = parameterName;
                command.Parameters.Add(paramType);
            }
            paramType.Value = value ?? DBNull.Value;
        }

        /// <summary>
        /// Goes through CreateCommand, so the store must be bootstrapped. If a table with the same
        /// name already exists, this throws ArgumentException rather than loading the table twice.
        /// </summary>
        public void PopulateTable(TableName name, IPageProvider pageProvider, ISchemaProvider schemaProvider, IProgressTracker tracker)
        {
            if (string.IsNullOrEmpty(name.Name)) {
                throw new ArgumentException("Cannot populate system table with empty name");
            }

            using (IDbCommand command = CreateCommand()) {
                command.CommandText = "SELECT name FROM sqlite_master WHERE name=@name;";
                AddParameter(command, "@name", name.Name);
                using (IDataReader reader = command.ExecuteReader()) {
                    if (reader.Read()) {
                        string message = string.Format(Strings.ErrorSysTableAlreadyPopulated(), name.Name);
                        throw new ArgumentException(message);
                    }
                }
            }

            // name.Schema is used only for the object lookup; the SQLite table is named by
            // name.Name alone.
            uint objectID = schemaProvider.GetObjectID(name.Schema, name.Name);
            TableSchema schema = schemaProvider.GetTableSchema(objectID);
            AllocationUnitId firstAuID = schemaProvider.GetAllocUnitID(objectID);
            // Rows come from the allocation chain that starts at the object's first allocation
            // unit, read with the schema the provider returned.
            IEnumerable<TableRow> rows = GetRowProvider(pageProvider).GetTableRowsFromIAM(firstAuID, schema, null);
            CreateSysTable(name.Name, schema.Columns, rows);
        }
    }
