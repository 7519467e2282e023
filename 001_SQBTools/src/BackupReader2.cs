/*
 * Reads a backup through a BackupConnection2 built from connection text that may carry a bracketed
 * backup-set id. ParseConnectionString splits that id off. TryGetBackupSet and OpenConnection both
 * pick the set whose FirstLsn, "+" and LastLsn match the id, and fall back to the last set the
 * connection lists. EnsureOpen opens the connection on demand, either for meta information or
 * fully, as the constructor flag chooses, and CloseConnection closes and disposes it. Each Query
 * method builds a query object over the shared context and hands it to RunQuery with a numeric
 * code.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Data.SQLite;

internal sealed partial class BackupReader2
{
	/// <summary>
	/// Created once by the constructor, and CloseConnection disposes it, so it belongs to this
	/// reader alone.
	/// </summary>
	private readonly BackupConnection connection;

	/// <summary>
	/// Passed to every query object that the Query methods build.
	/// </summary>
	private DatabaseContext context;

	/// <summary>
	/// The text found between the brackets of the connection text, or null when there was none;
	/// OpenConnection compares it against each set's FirstLsn+"+"+LastLsn.
	/// </summary>
	private readonly string backupSetId;

	/// <summary>
	/// Makes OpenConnection call OpenForMetaInformation instead of Open.
	/// </summary>
	private readonly bool populateMetaInformation;

	internal BackupConnection Connection
	{
		get
		{
			return this.connection;
		}
	}

	/// <summary>
	/// Reports the server and database names of the set the connection text selects, using a
	/// separate connection that is never opened. It returns false, with both outputs null, when the
	/// text is empty once the bracket is removed, when no sets are listed, or when GetBackupSets
	/// throws InvalidOperationException.
	/// </summary>
	internal static bool TryGetBackupSet(TextHolder connProp, out string serverName, out string databaseName)
	{
		serverName = null;
		databaseName = null;
		string connectionString;
		string setId;
		BackupReader2.ParseConnectionString(connProp.Text, out connectionString, out setId);
		if (connectionString == "")
		{
			return false;
		}
		BackupConnection backupConnection = new BackupConnection2();
		backupConnection.ConnectionString = connectionString;
		try
		{
			IList<BackupSet> backupSets = backupConnection.GetBackupSets();
			if (backupSets != null && backupSets.Count >= 1)
			{
				BackupSet selected = null;
				// An id that matches no set falls back to the last set instead of failing, the
				// same rule OpenConnection follows.
				if (!string.IsNullOrEmpty(setId))
				{
					for (int i = 0; i < backupSets.Count; i++)
					{
						if (BackupReader2.MatchesBackupSet(setId, backupSets[i]))
						{
							selected = backupSets[i];
							break;
						}
					}
					if (selected == null)
					{
						selected = backupSets[backupSets.Count - 1];
					}
				}
				else
				{
					selected = backupSets[backupSets.Count - 1];
				}
				serverName = selected.ServerName;
				databaseName = selected.DatabaseName;
				return true;
			}
		}
		catch (InvalidOperationException)
		{
			return false;
		}
		return false;
	}

	/// <summary>
	/// Only the first '[' and the first ']' are looked at, and a '[' at position 0 is ignored.
	/// Example: "file.sqb[100+200]" gives openIndex 8 and closeIndex 16, so Substring(8, 9) is
	/// "[100+200]", trimmed to setId "100+200", and connectionString becomes "file.sqb". Without a
	/// usable pair the text comes back whole and setId stays null.
	/// </summary>
	private static void ParseConnectionString(string text, out string connectionString, out string setId)
	{
		setId = null;
		connectionString = text;
		int openIndex = connectionString.IndexOf("[");
		if (openIndex > 0)
		{
			int closeIndex = connectionString.IndexOf("]");
			if (closeIndex > 0 && closeIndex > openIndex)
			{
				setId = connectionString.Substring(openIndex, closeIndex - openIndex + 1);
				setId = setId.Substring(1, setId.Length - 2);
				connectionString = connectionString.Remove(openIndex, closeIndex - openIndex + 1);
			}
		}
	}

	/// <summary>
	/// A string comparison of the two LSNs joined by '+', so "100+200" matches a set whose FirstLsn
	/// and LastLsn render as 100 and 200.
	/// </summary>
	private static bool MatchesBackupSet(string setId, BackupSet backupSet)
	{
		return setId == backupSet.FirstLsn + "+" + backupSet.LastLsn;
	}

	/// <summary>
	/// Binds the chosen set with UseBackupSet before opening; when no sets are listed, no set is
	/// bound and opening still goes ahead.
	/// </summary>
	private void OpenConnection(BackupConnection backupConnection)
	{
		IList<BackupSet> backupSets = backupConnection.GetBackupSets();
		if (backupSets != null && backupSets.Count >= 1)
		{
			BackupSet backupSet = null;
			if (!string.IsNullOrEmpty(this.backupSetId))
			{
				for (int i = 0; i < backupSets.Count; i++)
				{
					if (BackupReader2.MatchesBackupSet(this.backupSetId, backupSets[i]))
					{
						backupSet = backupSets[i];
						break;
					}
				}
				if (backupSet == null)
				{
					backupSet = backupSets[backupSets.Count - 1];
				}
			}
			else
			{
				backupSet = backupSets[backupSets.Count - 1];
			}
			backupConnection.UseBackupSet(backupSet);
		}
		// An empty connection string leaves the connection unopened and raises no error.
		if (backupConnection.ConnectionString != "")
		{
			if (this.populateMetaInformation)
			{
				backupConnection.OpenForMetaInformation();
				return;
			}
			backupConnection.Open();
		}
	}

	/// <summary>
	/// Opens lazily; calling it again while the connection is open does nothing.
	/// </summary>
	private void EnsureOpen()
	{
		if (this.connection.State != ConnectionState.Open)
		{
			this.OpenConnection(this.connection);
		}
	}

	/// <summary>
	/// Dispose runs whether or not the connection was open.
	/// </summary>
	public void CloseConnection()
	{
		if (this.connection.State == ConnectionState.Open)
		{
			this.connection.Close();
		}
		this.connection.Dispose();
	}

	public bool HasDatabase
	{
		get
		{
			// Guid.Empty counts as having no database, even when a connection exists.
			return this.Connection != null && this.Connection.DatabaseGuid != Guid.Empty;
		}
	}

	public DbVersion Version
	{
		get
		{
			return this.version;
		}
	}

	public DbVersion SourceVersion
	{
		get
		{
			return this.sourceVersion;
		}
	}

	internal BackupReader2(TextHolder connProp) : this(connProp, false)
	{
	}

	/// <summary>
	/// TryGetBackupSet returns false on empty connection text, but here empty text throws
	/// ApplicationException. The connection is created but not opened; EnsureOpen does that.
	/// </summary>
	internal BackupReader2(TextHolder connProp, bool populateMetaInformation)
	{
		this.populateMetaInformation = populateMetaInformation;
		string connectionString;
		// The set id is written straight into the readonly field through the out parameter, which
		// C# allows inside a constructor.
		BackupReader2.ParseConnectionString(connProp.Text, out connectionString, out this.backupSetId);
		if (connectionString == "")
		{
			throw new ApplicationException("No Backup to read");
		}
		this.connection = new BackupConnection2();
		this.connection.ConnectionString = connectionString;
		this.sourceVersion = default(DbVersion);
		this.version = default(DbVersion);
	}

	public AbstractDataReader QueryByName(string name, string schema)
	{
		// The name, object, column, key, index and range queries are each wrapped in a
		// SqlQueryEnumerable before they go to RunQuery.
		return this.RunQuery(8, new SqlQueryEnumerable(this.context, new TypeQuery(this.context, name, schema)));
	}

	public AbstractDataReader QueryById(int id)
	{
		// The only query here whose object goes to RunQuery directly, with no SqlQueryEnumerable
		// wrapper.
		return this.RunQuery(9, new MetadataQueryer(this.context, id));
	}

	public AbstractDataReader QueryBySchemaId(int schemaId)
	{
		return this.RunQuery(8, new SqlQueryEnumerable(this.context, new ObjectQuery(this.context, schemaId)));
	}

	public AbstractDataReader QueryAll()
	{
		return this.RunQuery(8, new SqlQueryEnumerable(this.context, new ObjectsTableDefinition(this.context)));
	}

	public AbstractDataReader QueryColumns(int objectId)
	{
		return this.RunQuery(8, new SqlQueryEnumerable(this.context, new ColumnQuery(this.context, objectId)));
	}

	public AbstractDataReader QueryKeyColumns(int objectId)
	{
		return this.RunQuery(8, new SqlQueryEnumerable(this.context, new KeyColumnQuery(this.context, objectId)));
	}

	public AbstractDataReader QueryIndexes(int objectId)
	{
		return this.RunQuery(8, new SqlQueryEnumerable(this.context, new DefinitionTableDefinition(this.context, objectId)));
	}

	public AbstractDataReader QueryByNameAndSchema(string name, string schema)
	{
		return this.RunQuery(10, new SqlQueryEnumerable(this.context, new TableTypeIdQuery(this.context, name, schema)));
	}

	public AbstractDataReader QueryRange(int first, int last)
	{
		// first and last pass unchanged to ComputedDefinitionQuery, with no check on their order
		// here.
		return this.RunQuery(9, new SqlQueryEnumerable(this.context, new ComputedDefinitionQuery(this.context, first, last)));
	}

	private delegate void ConnectionHandler(BackupConnection connection);
}
