/*
 * Holds the per-backup state that metadata queries run against: the BackupConnection, one flag per
 * system table recording whether it has been copied into the SQLite store, a cache of view
 * descriptions and a running counter for index names. Name and id lookups are forwarded to the
 * MetadataProvider for the context's version. Tables load lazily: EnsureTableLoaded calls
 * PopulateAdditionalSystemTables the first time a table is needed, and CreateIndex and view
 * creation both call it before running their SQL.
 */
using System;
using System.Data;
using System.Text;
using System.Data.SQLite;
using System.Collections;
using System.Collections.Generic;

internal sealed partial class DatabaseContext
{
	/// <summary>
	/// Shared with MetadataProvider.BeginTransaction and CommitTransaction, so all providers of
	/// this context see one open transaction.
	/// </summary>
	internal bool InTransaction
	{
		get
		{
			return this.inTransaction;
		}
		set
		{
			this.inTransaction = value;
		}
	}

	internal BackupConnection Connection
	{
		get
		{
			return this.connection;
		}
	}

	internal string GetUserName(int uid)
	{
		return MetadataProvider.GetProvider(this, this.version).USER_NAME(uid);
	}

	internal string GetSchemaName(int schemaId)
	{
		return MetadataProvider.GetProvider(this, this.version).SCHEMA_NAME(schemaId);
	}

	internal string GetDatabaseName()
	{
		return MetadataProvider.GetProvider(this, this.version).DB_NAME();
	}

	internal int GetSchemaId(string schema)
	{
		return MetadataProvider.GetProvider(this, this.version).SCHEMA_ID(schema);
	}

	internal object GetObjectId(string objectName, int schemaId)
	{
		return MetadataProvider.GetProvider(this, this.version).OBJECT_ID(objectName, schemaId);
	}

	internal ConnectionState State
	{
		get
		{
			return this.connection.State;
		}
	}

	internal DbVersion Version
	{
		get
		{
			return this.version;
		}
	}

	internal DbVersion SourceVersion
	{
		get
		{
			return this.sourceVersion;
		}
	}

	internal string GetViewDefinition(int view)
	{
		return MetadataProvider.GetProvider(this, this.version).GetViewDefinition(view);
	}

	internal IDbCommand CreateCommand()
	{
		return this.connection.CreateSysTableCommand();
	}

	/// <summary>
	/// Sets the flag without touching the store; setting it to false makes the next
	/// EnsureTableLoaded populate the table again.
	/// </summary>
	internal void SetTableLoaded(int table, bool loaded)
	{
		this.loadedTables[table] = loaded;
	}

	/// <summary>
	/// Builds the index name from the table name and indexCounter: table "t" with columns {"a","b"}
	/// and counter 3 gives "CREATE INDEX t_3 ON t (a,b);". The counter advances before the
	/// statement runs, so a failed statement still uses up a number, and any SQLiteException is
	/// swallowed. columns must not be empty: with none, ToString(0, -1) throws
	/// ArgumentOutOfRangeException, which the catch does not take.
	/// </summary>
	internal void CreateIndex(int table, string[] columns)
	{
		try
		{
			TableName tableName = MetadataProvider.GetProvider(this, this.version).GetTableName(table);
			// The table has to be in the store before an index can be created on it.
			this.EnsureTableLoaded(table);
			StringBuilder stringBuilder = new StringBuilder();
			foreach (string value in columns)
			{
				stringBuilder.Append(value);
				stringBuilder.Append(",");
			}
			string text = "CREATE INDEX {1}_{0} ON {1} ({2});";
			int indexNumber = this.indexCounter;
			this.indexCounter = indexNumber + 1;
			string commandText = string.Format(text, indexNumber, tableName.Name, stringBuilder.ToString(0, stringBuilder.Length - 1));
			using (IDbCommand sysTableCommand = this.CreateCommand())
			{
				sysTableCommand.CommandText = commandText;
				sysTableCommand.ExecuteNonQuery();
			}
		}
		catch (SQLiteException)
		{
		}
	}

	/// <summary>
	/// An ArgumentException whose message starts with "Couldn't locate object" is rethrown and
	/// leaves the flag false. Any other ArgumentException is ignored and the table is still marked
	/// loaded, so the load is not tried again. Other exception types propagate without setting the
	/// flag.
	/// </summary>
	internal void EnsureTableLoaded(int table)
	{
		if (!this.loadedTables[table])
		{
			try
			{
				this.connection.PopulateAdditionalSystemTables(new TableName[]
				{
					MetadataProvider.GetProvider(this, this.version).GetTableName(table)
				});
			}
			catch (ArgumentException ex)
			{
				if (ex.Message.StartsWith("Couldn't locate object"))
				{
					throw;
				}
			}
			this.loadedTables[table] = true;
		}
	}

	/// <summary>
	/// Loads every table the provider says the SQL depends on, then runs the SQL.
	/// </summary>
	private void ExecuteWithDependencies(string sql)
	{
		IList<int> dependentTables = MetadataProvider.GetProvider(this, this.version).GetDependentTables(sql);
		foreach (int table in dependentTables)
		{
			this.EnsureTableLoaded(table);
		}
		IDbCommand sysTableCommand = this.connection.CreateSysTableCommand();
		sysTableCommand.CommandText = sql;
		sysTableCommand.CommandTimeout = DatabaseContext.CommandTimeoutMs;
		sysTableCommand.ExecuteNonQuery();
	}

	/// <summary>
	/// Creates each view only once, running its SQL while the cache slot is still null; if that SQL
	/// throws, the slot stays null and the next call tries again.
	/// </summary>
	internal ViewInfo GetView(int view)
	{
		if (this.views[view] == null)
		{
			this.ExecuteWithDependencies(MetadataProvider.GetProvider(this, this.version).GetSqlCmd(view));
			this.views[view] = new ViewInfo(MetadataProvider.GetProvider(this, this.version).GetViewName(view), view);
		}
		return this.views[view];
	}

	internal TableName GetTable(int table)
	{
		return MetadataProvider.GetProvider(this, this.version).GetTableName(table);
	}

	internal Guid DatabaseGuid
	{
		get
		{
			return this.connection.DatabaseGuid;
		}
	}

	internal bool IsPreSql2008
	{
		get
		{
			// Compares the connection's SQLServerInternalVersionNumber with 654; a number of 654
			// or more counts as not pre-2008.
			return this.connection.SQLServerInternalVersionNumber < 654;
		}
	}

	/// <summary>
	/// Indexed by view number; a null slot means the view has not been created yet.
	/// </summary>
	private readonly ViewInfo[] views;

	/// <summary>
	/// Indexed by table number; true once the table has been populated, or once its load failed
	/// with an ArgumentException that was ignored.
	/// </summary>
	private readonly bool[] loadedTables;

	private readonly BackupConnection connection;

	private bool inTransaction;

	/// <summary>
	/// Only ever grows, so each index name this context makes is unique.
	/// </summary>
	private int indexCounter;

	internal static readonly int CommandTimeoutMs = 60000;
}
