/*
 * Acts as an IDbConnection over one or more backup files. The connection string names the files,
 * passwords and flags, and LoadBackupSession turns it into a BackupSession that commands,
 * system-table queries and the version properties then read from. A BackupConnectionState value
 * gates each step: the connection string must be set before backup sets or password checks are
 * requested, and the connection must be open before commands are created. Cancelling sets a flag
 * that LoadBackupSession checks and also cancels any existing session. Close and Dispose release
 * the session, and Clone shares the session by adding a reference.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalriLio.BackupReader;
using System.Reflection;
using System.Runtime.CompilerServices;

/// <summary>
/// Provides a pseudo-connection to SQL Server
/// </summary>
internal sealed partial class BackupConnection2 : BackupConnection, IDbConnection, OperationBase, ICloneable
{
    /// <summary>
    /// Built by LoadBackupSession and disposed by Close, Dispose or a new connection string. Clone
    /// shares this same instance after AddReference instead of building another.
    /// </summary>
    private BackupSession backupSession;
    /// <summary>
    /// Read here only by CurrentBackupSet and Clone. Clone gives the copy its own cloned BackupSet,
    /// so the two connections do not share it.
    /// </summary>
    private BackupSet currentBackupSet;
    /// <summary>
    /// Compared with &lt; and &gt; as well as ==, so the numeric order of the enum values matters.
    /// SettingConnectionString ranks below Open, and the connection string setter refuses any state
    /// above SettingConnectionString.
    /// </summary>
    private BackupConnectionState connectionState;
    /// <summary>
    /// While true, State reports Connecting and Close cancels before it releases the session.
    /// </summary>
    private bool isOpening;
    /// <summary>
    /// Set by CancelOperation and tested both before and after the session is constructed in
    /// LoadBackupSession.
    /// </summary>
    private bool isCancelled;
    /// <summary>
    /// The assembly whose key is verified in the constructor, in CreateBackupCommand and
    /// CreateSysTableCommand, and by each BackupCommand built on this connection.
    /// </summary>
    System.Reflection.Assembly callingAssembly;
    /// <summary>
    /// Both start false. ParseConnectionString sets them to true when the matching key is present,
    /// and the key's values are not read.
    /// </summary>
    private bool allowNoIndex, ignoreWrongPasswords;

    /// <summary>
    /// Constructs a new SQL Backup connection class
    /// </summary>
    public BackupConnection2()
        : this(Assembly.GetCallingAssembly())
    { }

    /// <summary>
    /// The parameterless constructor runs its key check against the assembly making this call, and
    /// callingAssembly is then overwritten with the original's. Every other field is copied, except
    /// that the session is shared after AddReference and the current backup set is cloned.
    /// </summary>
    public Object Clone()
    {
        BackupConnection2 cloneConnection = new BackupConnection2();
        cloneConnection.connectionString = connectionString;

        if (backupSession == null)
        {
            cloneConnection.backupSession = null;
        }
        else
        {
            backupSession.AddReference();
            cloneConnection.backupSession = backupSession;
        }
        if (currentBackupSet == null)
        {
            cloneConnection.currentBackupSet = null;
        }
        else
        {
            cloneConnection.currentBackupSet = (BackupSet)((ICloneable)currentBackupSet).Clone();
        }
        cloneConnection.connectionState = connectionState;
        cloneConnection.isOpening = isOpening;
        cloneConnection.isCancelled = isCancelled;
        cloneConnection.callingAssembly = callingAssembly;
        cloneConnection.allowNoIndex = allowNoIndex;
        cloneConnection.ignoreWrongPasswords = ignoreWrongPasswords;
        return cloneConnection;

    }

    /// <summary>
    /// Starts empty, and the setter refuses null or empty values, so an empty string here means no
    /// connection string has been set yet.
    /// </summary>
    private string connectionString = "";

    /// <summary>
    /// Constructs a new SQL Backup connection class
    /// </summary>
    public BackupConnection2(Assembly asm)
    {
        // Stored before the key check, but if VerifyAssemblyKey throws, the constructor fails and
        // no instance is returned.
        this.callingAssembly = asm;
        SqlCollationCatalog.VerifyAssemblyKey(asm);
        allowNoIndex = false;
        ignoreWrongPasswords = false;
    }

    #region Internal properties and methods

    /// <summary>
    /// Access the calling assembly object
    /// </summary>
    internal Assembly GetAssembly()
    {
        return callingAssembly;
    }

    /// <summary>
    /// Whether to allow non-indexed table names in queries
    /// </summary>
    internal bool IsAllowingNoIndex()
    {
        return allowNoIndex;
    }

    /// <summary>
    /// Whether to ignore wrong passwords
    /// </summary>
    internal bool IsIgnoringWrongPasswords()
    {
        return ignoreWrongPasswords;
    }

    #endregion

    #region Public Properties and Methods

    /// <summary>
    /// The connection string for the connection, passed to load the specified files in and
    ///  specify whether to allow reading from system tables with no index.
    /// Example connection strings:
    /// "AttachFilename=\"c:\BackupSet.sqb\";AllowNoIndex=True;Password=\"secret\""
    /// "AttachFilename=\"c:\Backup.sqb\";AttachFilename=\"c:\Backup.001.sqbcopy\""
    /// </summary>
    public string ConnectionString
    {
        get
        {
            return this.connectionString;
        }
        set
        {
            // The string cannot change once the state has moved past SettingConnectionString, for
            // example to Open.
            if (this.connectionState > BackupConnectionState.SettingConnectionString)
            {
                throw new InvalidOperationException("Cannot change connection string after opening connection");
            }

            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException("Cannot use null or empty connection string");
            }

            this.connectionString = value;
            this.connectionState = BackupConnectionState.SettingConnectionString;

            // A session built from an earlier string is disposed and cleared, so no session
            // remains from files the new string may not name.
            if (this.backupSession != null)
            {
                this.backupSession.Dispose();
                this.backupSession = null;
            }
        }
    }

    public void PopulateAdditionalSystemTables(List<TableName> tables)
    {
        // Needs exactly Open, unlike State, which reports Open for any state from Open upward.
        if (this.connectionState != BackupConnectionState.Open)
        {
            throw new InvalidOperationException("BackupConnection must be open before populating additional system tables");
        }
        this.backupSession.CreateTables(tables);
    }

    /// <summary>
    /// Convenience overload that copies the array into a list and defers to the list version.
    /// </summary>
    public void PopulateAdditionalSystemTables(params TableName[] tables)
    {
        PopulateAdditionalSystemTables(new List<TableName>(tables));
    }


    /// <summary>
    /// Does the current connection string indicate that a password is required?
    /// You cannot determine whether a user has permissions to open a database before you
    /// have opened the connection. This is the best we can currently do.
    /// </summary>
    public bool IsPasswordRequired()
    {
        if (this.connectionState < BackupConnectionState.SettingConnectionString)
        {
            throw new InvalidOperationException("Cannot determine if password is required before setting connection string");
        }

        // Parsing also sets allowNoIndex and ignoreWrongPasswords, and it throws if any named file
        // does not exist.
        List<string> passwords;
        List<string> files = this.ParseConnectionString(this.connectionString, out passwords);

        foreach (string file in files)
        {
            // Only files ending in .sqb, in any letter case, are tested. Files with other endings
            // never make a password required.
            if (file.EndsWith(".sqb", StringComparison.InvariantCultureIgnoreCase))
            {
                // The empty password is tried first, then each supplied password until one fits.
                // Example: with two .sqb files, where the first opens with no password and the
                // second opens with none of the supplied ones, the loop returns true at the second
                // file.
                bool emptyPasswordOk = SqbDatabaseReader.HasValidPassword(file, string.Empty);

                if (!emptyPasswordOk)
                {
                    foreach (string password in passwords)
                    {
                        if (SqbDatabaseReader.HasValidPassword(file, password))
                        {
                            emptyPasswordOk = true;
                            break;
                        }
                    }
                }

                if (!emptyPasswordOk)
                {
                    // One .sqb file that no candidate password opens is enough to return true
                    // without checking the files after it.
                    return true;
                }
            }
        }

        return false;
    }

    public System.Collections.Generic.IList<BackupSet> GetBackupSets()
    {
        try
        {
            //send some progress binds
            if (statusHandler != null)
            {
                // Progress at 0 percent is reported before the state check, so a handler may see
                // it even when the call then throws.
                statusHandler.Invoke(this, new ProgressEventArgs(ZalriLio.BackupReader.Strings.ProgressGettingBackupSets(), 0));
            }

            if (this.connectionState < BackupConnectionState.SettingConnectionString)
            {
                throw new InvalidOperationException("Connection string must be set before backup sets can be retrieved");
            }

            List<string> passwords;
            List<string> files = this.ParseConnectionString(this.connectionString, out passwords);

            // Reads the sets straight from the parsed files and passwords, without needing an open
            // session.
            return BackupSession.ReadBackupSetsFromFiles(this, files.ToArray(), passwords, this);
        }
        catch (Exception ex)
        {
            Logger2.Instance.LogError(ex);
            throw;
        }
    }

    public BackupSet CurrentBackupSet
    {
        get { return currentBackupSet; }
    }

    /// <summary>
    /// Create and return a SQL Backup Command that can be used to query SQL Backup files
    /// One file can be open per connection at a time. New SQL commands are built using the
    /// CreateCommand method - typically: IDBDataReader dr = (BackupCommand)this.CreateCommand();
    /// </summary>
    public BackupCommand CreateBackupCommand()
    {
        SqlCollationCatalog.VerifyAssemblyKey(this.GetAssembly());

        // The explicit CreateCommand throws unless the state is at least Open, so this method also
        // requires an opened connection.
        return (BackupCommand)((IDbConnection)this).CreateCommand();
    }

    /// <summary>
    /// Crease a command that can be used to query the SQL Server system tables
    /// </summary>
    public IDbCommand CreateSysTableCommand()
    {
        SqlCollationCatalog.VerifyAssemblyKey(this.GetAssembly());
        // The data store must exist and report Initialised, not just the state being Open.
        if (this.connectionState != BackupConnectionState.Open || backupSession.GetDataStore() == null || !backupSession.GetDataStore().Initialised)
        {
            throw new System.ApplicationException("Connection not yet open or invalid");
        }
        return backupSession.GetDataStore().CreateCommand();
    }

    public string BackupTemporaryDirectory
    {
        get
        {
            if (this.connectionState != BackupConnectionState.Open || backupSession.GetDataStore() == null || !backupSession.GetDataStore().Initialised)
            {
                throw new System.ApplicationException("Connection not yet open or invalid");
            }

            return backupSession.GetDataStore().DataStoreDirectory;
        }
    }

    public int SQLServerInternalVersionNumber
    {
        get
        {
            if (this.connectionState == BackupConnectionState.Open)
            {
                // Valid only in state Open; any other state throws instead of returning a default.
                return backupSession.BuildNumber();
            }
            throw new System.ApplicationException("Backup connection not yet opened - cannot determine version");
        }
    }

    public int Version
    {
        get
        {
            if (this.connectionState == BackupConnectionState.Open)
            {
                // Maps the session's database version to a major number, for example Sql2005 gives
                // 9. Any enum value not listed throws.
                switch (backupSession.DatabaseVersion())
                {
                    case DatabaseVersion.Sql7:
                        return 7;
                    case DatabaseVersion.SQL2000:
                        return 8;
                    case DatabaseVersion.Sql2005:
                        return 9;
                    case DatabaseVersion.Sql2008:
                        return 10;
                    default:
                        throw new ApplicationException("Unknown database version");
                }
            }
            throw new ApplicationException("Backup connection not yet opened - cannot determine version");
        }
    }


    public int CompatibilityVersion
    {
        get
        {
            if (this.connectionState == BackupConnectionState.Open)
            {
                // Same mapping as Version, but taken from the session's format version, so the two
                // properties can return different numbers.
                switch (backupSession.FormatVersion())
                {
                    case DatabaseVersion.Sql7:
                        return 7;
                    case DatabaseVersion.SQL2000:
                        return 8;
                    case DatabaseVersion.Sql2005:
                        return 9;
                    case DatabaseVersion.Sql2008:
                        return 10;
                    default:
                        throw new ApplicationException("Unknown database compatibility version");
                }
            }
            throw new ApplicationException("Backup connection not yet opened - cannot determine compatibility version");
        }
    }


    #endregion

    #region IDBConnection Methods

    IDbCommand IDbConnection.CreateCommand()
    {
        try
        {
            // Any state from Open upward is accepted here, while CreateSysTableCommand needs
            // exactly Open.
            if (this.connectionState < BackupConnectionState.Open)
            {
                throw new InvalidOperationException("Cannot create command until connection is opened");
            }

            // Create a basic backup command
            BackupCommand command = new BackupCommand(this);

            return command;
        }
        catch (Exception ex)
        {
            Logger2.Instance.LogError(ex);
            throw;
        }
    }

    public Guid DatabaseGuid
    {
        get
        {
            // Returns Guid.Empty rather than throwing when there is no session, whatever the
            // state.
            if (this.backupSession == null)
            {
                return Guid.Empty;
            }
            return this.backupSession.GetDatabaseGuid();
        }
    }

    /// <summary>
    /// Open the connection, but only obtain meta-information, not the actual data. This is therefore
    /// considerably quicker and also allows functionality that would fail before opening the full data
    /// because of problems with invalid file paths and indexes
    /// </summary>
    public void OpenForMetaInformation()
    {
        // Both open entry points go through OpenConnection and differ only in this flag.
        this.OpenConnection(true);
    }

    public void Open()
    {
        this.OpenConnection(false);
    }

    /// <summary>
    /// Takes a state object it never uses. Errors from clearing the static PageCache are logged and
    /// swallowed, so they never reach the caller.
    /// </summary>
    private static void ClearPageCache(object state)
    {
        try
        {
            PageCache.Clear();
        }
        catch (Exception ex)
        {
            Logger2.Instance.LogError(ex);
        }
    }

    private void LoadBackupSession()
    {
        List<string> passwords;
        List<string> files = this.ParseConnectionString(this.connectionString, out passwords);
        // An empty file list is rejected here. ParseConnectionString itself accepts a string with
        // no AttachFilename key.
        if (files.Count < 1)
        {
            throw new BackupReaderException("No filenames specified");
        }

        // Cancellation is checked before and after the session constructor. A cancel that arrives
        // during construction disposes the new session and clears the field before throwing.
        if (this.isCancelled)
        {
            throw new OperationCancelledException();
        }

        this.backupSession = new BackupSession(this, files.ToArray(), passwords, this);

        if (this.isCancelled)
        {
            this.backupSession.Dispose();
            this.backupSession = null;
            throw new OperationCancelledException();
        }
    }

    private List<string> ParseConnectionString(string conString, out List<string> passwords)
    {
        ConnectionStringParser parsedString = new ConnectionStringParser(conString);

        List<string> files = new List<string>();
        passwords = new List<string>();

        // Keys are matched by an exact, case-sensitive switch, and unknown keys are ignored. One
        // key may carry several values or appear more than once, as in the two-AttachFilename
        // example in the summary.
        foreach (ConnectionStringPair token in parsedString.GetPairs())
        {
            switch (token.Key())
            {
                case "AttachFilename":
                    foreach (string file in token.Values())
                    {
                        // Each file is checked for existence as it is parsed, so the first missing
                        // file aborts the whole parse and later keys are never seen.
                        if (!System.IO.File.Exists(file))
                        {
                            throw new BackupReaderException(string.Format(ZalriLio.BackupReader.Strings.ErrorFileNotFound(), file));
                        }
                        files.Add(file);
                    }
                    break;
                case "Password":
                    foreach (string password in token.Values())
                    {
                        passwords.Add(password);
                    }
                    break;
                case "AllowNoIndex":
                    this.allowNoIndex = true;
                    break;
                case "IgnoreWrongPasswords":
                    this.ignoreWrongPasswords = true;
                    break;
            }
        }
        return files;
    }

    /// <summary>
    /// Frees the resources in this connection class
    /// </summary>
    public void Close()
    {
        // An open still in progress is cancelled first, which sets isCancelled and cancels the
        // session.
        if (this.isOpening)
        {
            CancelOperation();
        }

        if (this.backupSession != null)
        {
            this.backupSession.Dispose();
        }

        this.backupSession = null;
        // Leaves connectionState at Changing, whatever state the connection was in before.
        this.connectionState = BackupConnectionState.Changing;
    }

    ///<summary>
    /// IDisposable method called by Dispose()
    ///</summary>
    public void Dispose()
    {
        // Unlike Close, Dispose neither cancels an open in progress nor changes connectionState.
        if (this.backupSession != null)
        {
            this.backupSession.Dispose();
        }

        this.backupSession = null;
    }

    public ConnectionState State
    {
        get
        {
            // Opening takes priority over the stored state. After that, any state from Open upward
            // counts as Open.
            if (this.isOpening)
            {
                return ConnectionState.Connecting;
            }
            if (this.connectionState >= BackupConnectionState.Open)
            {
                return ConnectionState.Open;
            }
            return ConnectionState.Closed;
        }
    }

    #endregion

    #region Internals

    internal BackupSession GetBackupSession()
    {
        return backupSession;
    }

    #endregion

    #region Cancellation

    public void CancelOperation()
    {
        // The flag is set before the session check, so LoadBackupSession sees the cancel even when
        // no session exists yet.
        this.isCancelled = true;

        if (this.backupSession != null)
        {
            this.backupSession.Cancel();
        }
    }
    #endregion

    /// <summary>
    /// Null until Status is first read or set. GetBackupSets only reports progress when a handler
    /// is present.
    /// </summary>
    private StatusHandler statusHandler;
    private string lastStatusMessage;
    private int lastPercentComplete;

    public StatusHandler Status
    {
        get
        {
            // On first read, falls back to OnStatusChanged, which only logs.
            if (statusHandler == null)
            {
                statusHandler = new StatusHandler(this.OnStatusChanged);
            }
            return statusHandler;
        }
        set { statusHandler = value; }
    }

    //send arbitrary progress and status update binds to the calling process
    //don't send an update if we have already sent an equivalent update previously
    private void OnStatusChanged(object sender, ProgressEventArgs e)
    {
        // Repeats are suppressed: a non-empty message is logged only when it differs from the last
        // one logged, and a percentage only when it differs from the last percentage.
        // lastPercentComplete starts at 0, so the sequence 0, 0, 10 logs only 10.
        if (e.Message != this.lastStatusMessage && !string.IsNullOrEmpty(e.Message))
        {
            Logger2.Instance.Log("Status message: {0}", e.Message);
            this.lastStatusMessage = e.Message;
        }

        if (e.Percentage != this.lastPercentComplete)
        {
            Logger2.Instance.Log("Status: {0}% complete", e.Percentage);
            this.lastPercentComplete = e.Percentage;
        }
    }

    #region IDBConnection Members not (necessarily) supported for SQL Backup

    /// <summary>
    /// Not supported
    /// </summary>
    public int ConnectionTimeout
    {
        // Returns 0 rather than throwing, unlike the other unsupported members.
        get { return 0; }
    }

    /// <summary>
    /// Not supported
    /// </summary>
    public string Database
    {
        get { throw new Exception("The method or operation is not implemented."); }
    }

    public IDbTransaction BeginTransaction(IsolationLevel il)
    {
        throw new Exception("The method or operation is not implemented.");
    }

    public IDbTransaction BeginTransaction()
    {
        throw new Exception("The method or operation is not implemented.");
    }

    public void ChangeDatabase(string databaseName)
    {
        throw new Exception("The method or operation is not implemented.");
    }
    #endregion
}
