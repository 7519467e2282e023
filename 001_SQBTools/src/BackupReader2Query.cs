using System;
using System.Collections.Generic;
using System.Data;

/// <summary>
/// Opening the backup for the metadata queries, and running them.
/// </summary>
internal sealed partial class BackupReader2
{
	private DbVersion version;

	private DbVersion sourceVersion;

	/// <summary>
	/// Opens the connection on the chosen backup set and the catalog context the queries use.
	/// </summary>
	internal void Open()
	{
		this.EnsureOpen();
		if (this.context == null)
		{
			this.sourceVersion = DatabaseContext.ToDbVersion(this.connection.Version);
			this.version = this.sourceVersion;
			this.context = new DatabaseContext(this.connection, this.version, this.sourceVersion);
		}
	}

	/// <summary>
	/// The ids of the objects that reference other objects or columns: the referencing objects of
	/// the class 0 and 1 rows of sysmultiobjrefs, the references sys.sql_dependencies shows.
	/// </summary>
	internal ICollection<int> QueryReferencingObjectIds()
	{
		if (this.context == null)
		{
			throw new InvalidOperationException("The backup must be opened before it is queried");
		}
		this.context.EnsureTableLoaded(14);
		HashSet<int> ids = new HashSet<int>();
		using (IDbCommand command = this.context.CreateCommand())
		{
			command.CommandText = "SELECT DISTINCT depid FROM " + this.context.GetTable(14).Name + " WHERE class IN (@objectClass, @schemaBoundClass)";
			DataStoreBase.AddParameter(command, "@objectClass", 0);
			DataStoreBase.AddParameter(command, "@schemaBoundClass", 1);
			using (IDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					ids.Add(Convert.ToInt32(reader.GetValue(0)));
				}
			}
		}
		return ids;
	}

	private AbstractDataReader RunQuery(int queryKind, ObjectSource source)
	{
		if (this.context == null)
		{
			throw new InvalidOperationException("The backup must be opened before it is queried");
		}
		Logger2.Instance.Log("Running metadata query (kind {0})", queryKind);
		return source.GetSpecialReader(BindingDataReader.Create(source));
	}
}
