using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

/// <summary>
/// The backup the recovery window works on: its files and passwords, the backup set chosen, the
/// objects that set holds and their scripts. Reads go through BackupReader2 on a connection
/// opened on first use; progress is reported through Status.
/// </summary>
internal sealed class BackupRestorer : IDisposable
{
	private readonly List<string> files;
	private readonly List<string> passwords;
	private BackupSet selectedSet;
	private BackupReader2 reader;

	public event StatusHandler Status;

	public BackupRestorer(IEnumerable<string> files, IEnumerable<string> passwords)
	{
		this.files = new List<string>(files);
		this.passwords = new List<string>(passwords ?? new string[0]);
	}

	public IList<string> Files
	{
		get { return files.AsReadOnly(); }
	}

	public IList<string> Passwords
	{
		get { return passwords.AsReadOnly(); }
	}

	public BackupSet SelectedBackupSet
	{
		get { return selectedSet; }
	}

	/// <summary>
	/// AttachFilename="..." for each file and Password="..." for each password.
	/// </summary>
	internal string ConnectionString
	{
		get
		{
			StringBuilder text = new StringBuilder();
			foreach (string file in files)
			{
				text.AppendFormat("AttachFilename=\"{0}\";", file.Replace("\"", "\"\""));
			}
			foreach (string password in passwords)
			{
				text.AppendFormat("Password=\"{0}\";", password.Replace("\"", "\"\""));
			}
			return text.ToString();
		}
	}

	/// <summary>
	/// The backup sets of all the files.
	/// </summary>
	public IList<BackupSet> GetBackupSets()
	{
		BackupConnection2 connection = new BackupConnection2();
		connection.ConnectionString = ConnectionString;
		connection.Status = (StatusHandler)Delegate.Combine(connection.Status, new StatusHandler(OnConnectionStatus));
		try
		{
			return connection.GetBackupSets();
		}
		finally
		{
			connection.Dispose();
		}
	}

	/// <summary>
	/// What one file holds: not a backup (no MTF or .sqb signature), a backup without SQL Server
	/// backup sets, a backup that cannot be read, or SQL Server backup sets (returned in sets).
	/// </summary>
	public static BackupFileState CheckFile(string file, IEnumerable<string> passwords, out IList<BackupSet> sets)
	{
		sets = new List<BackupSet>();
		try
		{
			bool sqb = file.EndsWith(".sqb", StringComparison.InvariantCultureIgnoreCase);
			if (sqb ? !SqbDatabaseReader.IsSqbFile(file) : !MtfReader.IsMtfFile(file))
			{
				return BackupFileState.NotABackup;
			}
			BackupRestorer restorer = new BackupRestorer(new string[] { file }, passwords);
			sets = restorer.GetBackupSets();
		}
		catch (Exception ex)
		{
			Logger2.Instance.LogError(ex);
			return BackupFileState.ErrorOpening;
		}
		return sets.Count == 0 ? BackupFileState.NoSqlBackupSets : BackupFileState.Ok;
	}

	/// <summary>
	/// Chooses the set the objects are read from; a reader on an earlier set is closed.
	/// </summary>
	public void SelectBackupSet(BackupSet backupSet)
	{
		CloseReader();
		selectedSet = backupSet;
	}

	/// <summary>
	/// The objects of the chosen set: tables, views, procedures, functions, rules, defaults, types,
	/// XML schema collections and schemas. Types have no script here.
	/// </summary>
	public IList<DependencyReference> GetRestorableObjects()
	{
		BackupReader2 backup = GetReader();
		List<DependencyReference> objects = new List<DependencyReference>();
		ICollection<int> referencing = backup.QueryReferencingObjectIds();
		AbstractDataReader rows = backup.QueryAll();
		try
		{
			while (rows.Read())
			{
				ObjectGroupKey type = (ObjectGroupKey)Convert.ToInt32(rows.GetValue("type"));
				bool scripted = type != ObjectGroupKey.UserDefinedType;
				int id = Convert.ToInt32(rows.GetValue("object_id"));
				objects.Add(new DependencyReference(id, Convert.ToString(rows.GetValue("schema_name")),
					Convert.ToString(rows.GetValue("name")), type, scripted, referencing.Contains(id)));
			}
		}
		finally
		{
			rows.Close();
		}
		return objects;
	}

	/// <summary>
	/// The CREATE script of an object of the chosen set.
	/// </summary>
	public string GetObjectScript(DependencyReference obj)
	{
		BackupReader2 backup = GetReader();
		switch (obj.TypeInDatabase)
		{
			case ObjectGroupKey.Table:
				Table table = GetTable(backup, obj);
				StringBuilder script = new StringBuilder(table.Sql(backup.Version));
				foreach (TableConstraint key in GetKeyConstraints(backup, table))
				{
					script.Append(key.Sql(backup.Version));
				}
				return script.ToString();
			case ObjectGroupKey.View:
				return new ViewDefinition(obj.ObjectId, GetModuleText(backup, obj.ObjectId)).Sql(backup.Version);
			case ObjectGroupKey.StoredProcedure:
				return new ProcedureDefinition(obj.ObjectId, GetModuleText(backup, obj.ObjectId)).Sql(backup.Version);
			case ObjectGroupKey.Function:
				return new FunctionDefinition(obj.ObjectId, GetModuleText(backup, obj.ObjectId)).Sql(backup.Version);
			case ObjectGroupKey.Rule:
			case ObjectGroupKey.Default:
				return new ModuleDefinition(obj.ObjectId, GetModuleText(backup, obj.ObjectId)).Sql(backup.Version);
			case ObjectGroupKey.Schema:
				return new SchemaDefinition(obj.Name).Sql(backup.Version);
			case ObjectGroupKey.XmlSchemaCollection:
				return new XmlSchemaCollection(obj.Owner, obj.Name, GetSchemaCollectionText(backup, obj.ObjectId)).Sql(backup.Version);
			default:
				throw new BackupReaderException(string.Format("Objects of type {0} cannot be scripted from a backup", obj.TypeInDatabase));
		}
	}

	/// <summary>
	/// Up to maxRows rows of a table of the chosen set, read from its pages in storage order; the
	/// read stops early when cancellation is set.
	/// </summary>
	public DataTable GetTableData(DependencyReference table, int maxRows, CancellationFlag cancellation)
	{
		if (selectedSet == null)
		{
			throw new InvalidOperationException("No backup set has been selected");
		}
		BackupConnection2 connection = new BackupConnection2();
		connection.ConnectionString = ConnectionString + "AllowNoIndex;";
		connection.UseBackupSet(selectedSet);
		connection.Open();
		try
		{
			BackupCommand command = connection.CreateBackupCommand();
			command.CommandText = "SELECT * FROM [" + table.Owner.Replace("]", "]]") + "].[" + table.Name.Replace("]", "]]") + "]";
			DataTable data = new DataTable(table.Name);
			using (BackupDataReader reader = command.ExecuteBackupReader())
			{
				for (int i = 0; i < reader.FieldCount; i++)
				{
					data.Columns.Add(reader.GetName(i), typeof(object));
				}
				while (data.Rows.Count < maxRows && (cancellation == null || !cancellation.Cancelled) && reader.Read())
				{
					object[] values = new object[reader.FieldCount];
					reader.GetValues(values);
					for (int i = 0; i < values.Length; i++)
					{
						if (values[i] == null)
						{
							values[i] = DBNull.Value;
						}
					}
					data.Rows.Add(values);
				}
			}
			return data;
		}
		finally
		{
			connection.Close();
		}
	}

	/// <summary>
	/// The XSD text of an XML schema collection, written by SchemaCollectionInfo from the
	/// collection's components; null when the backup does not hold the collection.
	/// </summary>
	private static string GetSchemaCollectionText(BackupReader2 backup, int collectionId)
	{
		AbstractDataReader rows = backup.QueryById(collectionId);
		try
		{
			return rows.Read() ? Convert.ToString(rows.GetValue("document")) : null;
		}
		finally
		{
			rows.Close();
		}
	}

	private static Table GetTable(BackupReader2 backup, DependencyReference obj)
	{
		Table table = new Table(obj.Owner, obj.Name, obj.ObjectId);
		AbstractDataReader rows = backup.QueryColumns(obj.ObjectId);
		try
		{
			while (rows.Read())
			{
				Column column = new Column(Convert.ToString(rows.GetValue("ColumnName")));
				column.DataType = SqlTypeMap.FindTypeCode(Convert.ToString(rows.GetValue("TypeName")));
				column.Length = ToInt(rows.GetValue("Length"));
				column.Precision = ToInt(rows.GetValue("Precision"));
				column.Scale = ToInt(rows.GetValue("Scale"));
				column.AllowNulls = ToInt(rows.GetValue("AllowNulls")) != 0;
				column.IsRowGuidCol = ToInt(rows.GetValue("IsRowGuidCol")) != 0;
				if (ToInt(rows.GetValue("IsIdentity")) != 0)
				{
					column.IdentitySeed = ToInt(rows.GetValue("IdentitySeed"));
					column.IdentityIncrement = ToInt(rows.GetValue("IdentityIncrement"));
				}
				table.Columns.Add(column);
			}
		}
		finally
		{
			rows.Close();
		}
		return table;
	}

	/// <summary>
	/// The table's PRIMARY KEY and UNIQUE constraints with their key columns.
	/// </summary>
	private static List<TableConstraint> GetKeyConstraints(BackupReader2 backup, Table table)
	{
		List<TableConstraint> keys = new List<TableConstraint>();
		TableConstraint key = null;
		AbstractDataReader rows = backup.QueryKeyColumns(table.ObjectId);
		try
		{
			while (rows.Read())
			{
				if (key == null || key.IndexId != ToInt(rows.GetValue("IndexID")))
				{
					key = new TableConstraint(table.Owner, Convert.ToString(rows.GetValue("ConstraintName")));
					key.Table = table;
					key.IndexId = ToInt(rows.GetValue("IndexID"));
					key.IsUnique = ToInt(rows.GetValue("IsPrimaryKey")) == 0;
					key.IsClustered = ToInt(rows.GetValue("IsClustered")) != 0;
					key.FillFactor = ToInt(rows.GetValue("FillFactor"));
					keys.Add(key);
				}
				string column = "[" + Convert.ToString(rows.GetValue("ColumnName")).Replace("]", "]]") + "]";
				key.KeyColumns.Add(ToInt(rows.GetValue("IsDescending")) != 0 ? column + " DESC" : column);
			}
		}
		finally
		{
			rows.Close();
		}
		return keys;
	}

	private static int ToInt(object value)
	{
		if (value == null || value is DBNull)
		{
			return 0;
		}
		if (value is bool)
		{
			return (bool)value ? 1 : 0;
		}
		return Convert.ToInt32(value);
	}

	/// <summary>
	/// The module's text: the text column where the catalog has one, else the UTF-16 bytes of
	/// imageval; a text split over several rows is joined in order.
	/// </summary>
	private static string GetModuleText(BackupReader2 backup, int objectId)
	{
		StringBuilder text = new StringBuilder();
		bool found = false;
		AbstractDataReader rows = backup.QueryBySchemaId(objectId);
		try
		{
			while (rows.Read())
			{
				object part = rows.GetValue("text");
				byte[] bytes = rows.GetValue("imageval") as byte[];
				if (part is string)
				{
					text.Append((string)part);
					found = true;
				}
				else if (bytes != null)
				{
					text.Append(Encoding.Unicode.GetString(bytes));
					found = true;
				}
			}
		}
		finally
		{
			rows.Close();
		}
		return found ? text.ToString() : null;
	}

	private BackupReader2 GetReader()
	{
		if (selectedSet == null)
		{
			throw new InvalidOperationException("No backup set has been selected");
		}
		if (reader == null)
		{
			// BackupReader2 picks the set named by its LSN range in brackets.
			TextHolder connection = new TextHolder();
			connection.Text = ConnectionString + "[" + selectedSet.FirstLsn + "+" + selectedSet.LastLsn + "]";
			BackupReader2 backup = new BackupReader2(connection);
			BackupConnection2 backupConnection = backup.Connection as BackupConnection2;
			if (backupConnection != null)
			{
				backupConnection.Status = (StatusHandler)Delegate.Combine(backupConnection.Status, new StatusHandler(OnConnectionStatus));
			}
			backup.Open();
			reader = backup;
		}
		return reader;
	}

	private void OnConnectionStatus(object sender, ProgressEventArgs e)
	{
		StatusHandler handler = Status;
		if (handler != null)
		{
			handler(this, e);
		}
	}

	private void CloseReader()
	{
		if (reader != null)
		{
			reader.CloseConnection();
			reader = null;
		}
	}

	public void Dispose()
	{
		CloseReader();
	}

	/// <summary>
	/// The kinds of object in the order they are recovered, each after the kinds it can depend on:
	/// schemas, types, XML schema collections, rules and defaults, tables, then views, functions
	/// and procedures.
	/// </summary>
	private static readonly ObjectGroupKey[] recoveryOrder = new ObjectGroupKey[]
	{
		ObjectGroupKey.Schema, ObjectGroupKey.UserDefinedType, ObjectGroupKey.XmlSchemaCollection, ObjectGroupKey.Rule, ObjectGroupKey.Default,
		ObjectGroupKey.Table, ObjectGroupKey.View, ObjectGroupKey.Function, ObjectGroupKey.StoredProcedure
	};

	/// <summary>
	/// The objects in recovery order; objects of one kind keep the order they were given in.
	/// </summary>
	public static IList<DependencyReference> GetRecoveryOrder(IList<DependencyReference> objects)
	{
		List<DependencyReference> ordered = new List<DependencyReference>(objects.Count);
		foreach (ObjectGroupKey type in recoveryOrder)
		{
			foreach (DependencyReference obj in objects)
			{
				if (obj.TypeInDatabase == type)
				{
					ordered.Add(obj);
				}
			}
		}
		return ordered;
	}

	/// <summary>
	/// The script that recreates the objects of the chosen set in recovery order, ready to be read.
	/// </summary>
	public ExecutionBlock GetRecoveryScript(IList<DependencyReference> objects)
	{
		ExecutionBlock script = new ExecutionBlock();
		try
		{
			foreach (DependencyReference obj in GetRecoveryOrder(objects))
			{
				AddRecoveryScript(script, obj);
			}
			script.CompleteWrite();
		}
		catch
		{
			script.Dispose();
			throw;
		}
		return script;
	}

	/// <summary>
	/// Adds one object to a recovery script: its CREATE batches, then for a table an INSERT of each
	/// of its rows (all of them, read as GetTableData reads them). Every batch ends in a GO marker,
	/// where SqlScriptExecutor sends it. An object that cannot be scripted (its kind has no script,
	/// or the backup holds no definition) adds only a comment and gives false.
	/// </summary>
	public bool AddRecoveryScript(ExecutionBlock script, DependencyReference obj)
	{
		string text = obj.IsSchemaAvailable ? GetObjectScript(obj) : null;
		if (text == null)
		{
			script.AddBatch(string.Format("-- {0} ({1}) cannot be scripted from the backup", obj.QualifiedName, ImageCatalog.GetFolderName(obj.TypeInDatabase)));
			script.AddBatchMarker();
			return false;
		}
		StringBuilder batch = new StringBuilder();
		foreach (string line in text.Replace("\r\n", "\n").Split('\n'))
		{
			if (string.Equals(line.Trim(), "GO", StringComparison.OrdinalIgnoreCase))
			{
				AddScriptBatch(script, batch);
			}
			else
			{
				batch.Append(line).Append("\r\n");
			}
		}
		AddScriptBatch(script, batch);
		if (obj.TypeInDatabase != ObjectGroupKey.Table)
		{
			return true;
		}
		DataTable rows = GetTableData(obj, int.MaxValue, null);
		if (rows.Rows.Count == 0)
		{
			return true;
		}
		StringBuilder columns = new StringBuilder();
		foreach (DataColumn column in rows.Columns)
		{
			columns.Append(columns.Length == 0 ? "" : ", ").Append(IdentifierCodec.BracketQuote(column.ColumnName));
		}
		// Explicit values of an identity column are only taken while IDENTITY_INSERT is on.
		bool identity = GetTable(GetReader(), obj).Columns.Exists(delegate(Column c) { return c.IdentityIncrement != 0; });
		if (identity)
		{
			script.AddBatch("SET IDENTITY_INSERT " + obj.QualifiedName + " ON");
		}
		foreach (DataRow row in rows.Rows)
		{
			StringBuilder values = new StringBuilder();
			foreach (object value in row.ItemArray)
			{
				values.Append(values.Length == 0 ? "" : ", ").Append(SqlLiteralFormatter.FormatSqlValue(value is DBNull ? null : value));
			}
			// One INSERT a batch entry, so the executor's size split never cuts a statement.
			script.AddBatch(string.Format("INSERT INTO {0} ({1}) VALUES ({2})", obj.QualifiedName, columns, values));
		}
		if (identity)
		{
			script.AddBatch("SET IDENTITY_INSERT " + obj.QualifiedName + " OFF");
		}
		script.AddBatchMarker();
		return true;
	}

	private static void AddScriptBatch(ExecutionBlock script, StringBuilder batch)
	{
		string text = batch.ToString().TrimEnd();
		batch.Length = 0;
		if (text.Trim().Length > 0)
		{
			script.AddBatch(text);
			script.AddBatchMarker();
		}
	}
}
