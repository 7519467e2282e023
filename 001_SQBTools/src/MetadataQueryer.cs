/*
 * Builds SQL text against views and tables that the DatabaseContext looks up by number, runs it,
 * and returns either readers or values taken from them. Every query method first checks that the
 * connection is open and, if not, returns null, an empty string, false or an empty reader instead
 * of running anything. Methods that return a reader leave it open, and the caller must close it;
 * the other methods close their own readers. Ids are concatenated straight into the SQL text.
 * EnumObjects builds a SchemaComponentCollection that keeps a reference to this queryer, so
 * entries can run further queries when they are loaded later.
 */
using System.Collections.Generic;
using System.Data;
using System.Text;

internal sealed class MetadataQueryer : ObjectSource {
	readonly DatabaseContext context;
	/// <summary>
	/// Built on first access of TableDefinition and reused afterwards.
	/// </summary>
	TableDefinition2 tableDefinition;
	/// <summary>
	/// Used only by EnumObjects to pick the collection rows.
	/// </summary>
	readonly int schemaCollectionId;

	internal MetadataQueryer(DatabaseContext backupViews, int xmlSchemaCollectionID)
	{
		context = backupViews;
		schemaCollectionId = xmlSchemaCollectionID;
	}

	/// <summary>
	/// Nothing to release, because commands and readers live only inside each method.
	/// </summary>
	public override void Dispose()
	{
	}

	/// <summary>
	/// Returns the space-separated names of the rows with class 83 whose depid matches, ordered by
	/// indepid, or null when the connection is closed or no rows match. Example: names "a" then an
	/// unmatched join produce "a ##local".
	/// </summary>
	internal string QueryDependencies(int depid)
	{
		if (context.GetConnectionState() != ConnectionState.Open)
		{
			return null;
		}
		// Asks for indexes on the columns that the join and the WHERE clause use, then takes the
		// real table names from the same numbers.
		context.CreateIndex(14, new[] { "depid", "class" });
		context.CreateIndex(1, new[] { "nid" });
		string dependencyTable = context.GetTable(14).Name;
		string objectTable = context.GetTable(1).Name;
		IDbCommand command = context.CreateCommand();
		command.CommandText = "SELECT \r\n                                        q.name AS name \r\n                                    FROM  " + dependencyTable + " mor \r\n                                    LEFT JOIN " + objectTable + " AS q on q.nid = mor.indepid \r\n                                    WHERE mor.class = 83 AND mor.depid = " + depid + " ORDER BY mor.indepid ASC";
		command.CommandTimeout = ObjectSource.DefaultTimeoutMs;
		AbstractDataReader reader = DataReaderWrapper.Create(command, command.ExecuteReader());
		var stringBuilder = new StringBuilder(100);
		bool found = false;
		while (reader.Read())
		{
			string dependency = AbstractDataReader.GetString2(reader, "name", false, "");
			// An unmatched LEFT JOIN gives no name, so GetString2 returns its "" default, and that
			// row is written as "##local".
			if (dependency == "")
			{
				dependency = "##local";
			}
			stringBuilder.Append(dependency);
			stringBuilder.Append(" ");
			found = true;
		}
		reader.Close();
		if (!found)
		{
			return null;
		}
		// Drops the trailing separator; found guarantees that at least one name and its space were
		// appended.
		return stringBuilder.ToString(0, stringBuilder.Length - 1);
	}

	/// <summary>
	/// Resolves a collection id in three steps: the collection row gives schema_id and
	/// principal_id, the schema row gives the name, and the principal row gives the owner. Both
	/// outputs are null when the connection is closed.
	/// </summary>
	internal void GetSchemaAndPrincipalNames(int schemaid, out string name, out string owner)
	{
		if (context.GetConnectionState() != ConnectionState.Open)
		{
			name = (owner = null);
			return;
		}
		var view = context.GetView(5);
		var command = context.CreateCommand();
		command.CommandText = "select * from " + view.FullName() + " where xml_collection_id=" + schemaid;
		command.CommandTimeout = ObjectSource.DefaultTimeoutMs;
		AbstractDataReader reader = DataReaderWrapper.Create(command, command.ExecuteReader());
		reader.Read();
		int collectionSchemaId = AbstractDataReader.GetInt32(reader, "schema_id", true, -1);
		int principalId = AbstractDataReader.GetInt32(reader, "principal_id", false, -1);
		reader.Close();
		command = context.CreateCommand();
		var schemaView = context.GetView(7);
		command.CommandText = "select * from " + schemaView.FullName() + " where schema_id=" + collectionSchemaId;
		reader = DataReaderWrapper.Create(command, command.ExecuteReader());
		reader.Read();
		name = AbstractDataReader.GetString2(reader, "name", true, null);
		reader.Close();
		// -1 is the GetInt32 default when principal_id has no value, so no owner lookup is made.
		if (principalId == -1)
		{
			owner = null;
			return;
		}
		command = context.CreateCommand();
		var principalView = context.GetView(8);
		command.CommandText = "select * from " + principalView.FullName() + " where principal_id=" + principalId;
		reader = DataReaderWrapper.Create(command, command.ExecuteReader());
		owner = null;
		if (reader.Read())
		{
			string principalName = AbstractDataReader.GetString2(reader, "name", false, null);
			// An empty principal name leaves owner null, the same as when no row is found.
			if (principalName != "")
			{
				owner = principalName;
			}
		}
		reader.Close();
	}

	/// <summary>
	/// Returns the last non-empty name among the matching rows, or "" when there is none or the
	/// connection is closed.
	/// </summary>
	internal string QueryNamespaceName(int schcollid, int namespaceid)
	{
		if (context.GetConnectionState() != ConnectionState.Open)
		{
			return "";
		}
		ViewInfo view = context.GetView(1);
		IDbCommand command = context.CreateCommand();
		// A collection id of -1 is looked up under collection 1.
		if (schcollid == -1)
		{
			command.CommandText = "SELECT * FROM " + view.FullName() + " WHERE xml_collection_id=1" + " AND xml_namespace_id = " + namespaceid;
		}
		else
		{
			command.CommandText = "SELECT * FROM " + view.FullName() + " WHERE xml_collection_id=" + schcollid + " AND xml_namespace_id = " + namespaceid;
		}
		command.CommandTimeout = ObjectSource.DefaultTimeoutMs;
		AbstractDataReader reader = DataReaderWrapper.Create(command, command.ExecuteReader());
		var result = "";
		while (reader.Read())
		{
			var name = AbstractDataReader.GetString2(reader, "name", true, null);
			if (!((name == null) || name.Length == 0))
			{
				result = name;
			}
		}
		reader.Close();
		return result;
	}

	/// <summary>
	/// Rows from view 2 for the given component ids, ordered by id. schemaids must hold at least
	/// one id for BuildIdList to produce a closed list.
	/// </summary>
	internal AbstractDataReader QueryComponentsByIds(IList<int> schemaids)
	{
		if (context.GetConnectionState() != ConnectionState.Open)
		{
			return EmptyDataReader.Create();
		}
		ViewInfo view = context.GetView(2);
		IDbCommand command = context.CreateCommand();
		command.CommandText = "select * from " + view.FullName() + " where xml_component_id IN " + BuildIdList(schemaids) + " order by xml_component_id";
		command.CommandTimeout = ObjectSource.DefaultTimeoutMs;
		AbstractDataReader reader = DataReaderWrapper.Create(command, command.ExecuteReader());
		return reader;
	}

	internal AbstractDataReader QueryAllComponents()
	{
		if (context.GetConnectionState() != ConnectionState.Open)
		{
			return EmptyDataReader.Create();
		}
		ViewInfo view = context.GetView(2);
		IDbCommand command = context.CreateCommand();
		// The All* queries are limited to component ids 0 through 65535 and return rows in id
		// order.
		command.CommandText = "select * from " + view.FullName() + " where xml_component_id >= " + 0 + " and xml_component_id <= " + 65535 + " order by xml_component_id";
		command.CommandTimeout = ObjectSource.DefaultTimeoutMs;
		AbstractDataReader reader = DataReaderWrapper.Create(command, command.ExecuteReader());
		return reader;
	}

	/// <summary>
	/// Same as QueryComponentsByIds but reads view 3.
	/// </summary>
	internal AbstractDataReader QueryAttributesByIds(IList<int> schemaids)
	{
		if (context.GetConnectionState() != ConnectionState.Open)
		{
			return EmptyDataReader.Create();
		}
		ViewInfo view = context.GetView(3);
		IDbCommand command = context.CreateCommand();
		command.CommandText = "select * from " + view.FullName() + " where xml_component_id IN " + BuildIdList(schemaids) + " order by xml_component_id";
		command.CommandTimeout = ObjectSource.DefaultTimeoutMs;
		AbstractDataReader reader = DataReaderWrapper.Create(command, command.ExecuteReader());
		return reader;
	}

	internal AbstractDataReader QueryAllAttributes()
	{
		if (context.GetConnectionState() != ConnectionState.Open)
		{
			return EmptyDataReader.Create();
		}
		ViewInfo view = context.GetView(3);
		IDbCommand command = context.CreateCommand();
		command.CommandText = "select * from " + view.FullName() + " where xml_component_id >= " + 0 + " and xml_component_id <= " + 65535 + " order by xml_component_id";
		command.CommandTimeout = ObjectSource.DefaultTimeoutMs;
		AbstractDataReader reader = DataReaderWrapper.Create(command, command.ExecuteReader());
		return reader;
	}

	/// <summary>
	/// Reads placement rows from view 4; QueryGroupsByIds below filters the same view by id.
	/// </summary>
	internal AbstractDataReader QueryAllGroups()
	{
		if (context.GetConnectionState() != ConnectionState.Open)
		{
			return EmptyDataReader.Create();
		}
		ViewInfo view = context.GetView(4);
		IDbCommand command = context.CreateCommand();
		command.CommandText = "select * from " + view.FullName() + " where xml_component_id >= " + 0 + " and xml_component_id <= " + 65535 + " order by xml_component_id";
		command.CommandTimeout = ObjectSource.DefaultTimeoutMs;
		AbstractDataReader reader = DataReaderWrapper.Create(command, command.ExecuteReader());
		return reader;
	}

	internal AbstractDataReader QueryGroupsByIds(IList<int> schemaids)
	{
		if (context.GetConnectionState() != ConnectionState.Open)
		{
			return EmptyDataReader.Create();
		}
		ViewInfo view = context.GetView(4);
		IDbCommand command = context.CreateCommand();
		command.CommandText = "select * from " + view.FullName() + " WHERE xml_component_id IN " + BuildIdList(schemaids) + " order by xml_component_id";
		command.CommandTimeout = ObjectSource.DefaultTimeoutMs;
		AbstractDataReader reader = DataReaderWrapper.Create(command, command.ExecuteReader());
		return reader;
	}

	internal AbstractDataReader QueryNamedComponentsInSpaces()
	{
		if (context.GetConnectionState() != ConnectionState.Open)
		{
			return EmptyDataReader.Create();
		}
		ViewInfo view = context.GetView(6);
		IDbCommand command = context.CreateCommand();
		// All named components in the 0–65535 range, with symbol space limited to E, M, T, N, A or
		// G.
		command.CommandText = "select * from " + view.FullName() + " where xml_component_id >= " + 0 + " and xml_component_id <= " + 65535;
		command.CommandText += " and symbol_space in ('E','M','T','N','A','G') order by xml_component_id";
		command.CommandTimeout = ObjectSource.DefaultTimeoutMs;
		AbstractDataReader reader = DataReaderWrapper.Create(command, command.ExecuteReader());
		return reader;
	}

	/// <summary>
	/// Builds a parenthesised SQL list, for example [3, 7] gives "(3,7," and then "(3,7)". Replace
	/// works only on the last character, so only the trailing comma is closed off.
	/// </summary>
	static string BuildIdList(ICollection<int> schemaids)
	{
		var stringBuilder = new StringBuilder(100);
		stringBuilder.Append("(");
		foreach (int schemaid in schemaids)
		{
			stringBuilder.Append(schemaid);
			stringBuilder.Append(",");
		}
		stringBuilder.Replace(",", ")", stringBuilder.Length - 1, 1);
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Returns the named components that any of the given components place, limited to placed ids
	/// below 65536. A collection or namespace id of -1 means that filter is not added. Unlike
	/// QueryNamedComponentsByIds, symbol space T is left out.
	/// </summary>
	internal AbstractDataReader QueryPlacedComponents(int schcollid, int namespaceid, IList<int> schemaids)
	{
		if (context.GetConnectionState() != ConnectionState.Open)
		{
			return EmptyDataReader.Create();
		}
		ViewInfo view = context.GetView(6);
		ViewInfo placementView = context.GetView(4);
		IDbCommand command = context.CreateCommand();
		command.CommandText = "SELECT * FROM " + view.FullName() + " \r\n                                    WHERE xml_component_id IN (SELECT placed_xml_component_id AS id FROM " + placementView.FullName() + "\r\n                                    WHERE xml_component_id IN " + BuildIdList(schemaids) + " AND\r\n                                    placed_xml_component_id < 65536)";
		if (schcollid != -1)
		{
			command.CommandText = command.CommandText + " AND xml_collection_id = " + schcollid;
		}
		if (namespaceid != -1)
		{
			command.CommandText = command.CommandText + " AND xml_namespace_id = " + namespaceid;
		}
		command.CommandText += " AND symbol_space in ('E','M','N','A','G')";
		command.CommandTimeout = ObjectSource.DefaultTimeoutMs;
		AbstractDataReader reader = DataReaderWrapper.Create(command, command.ExecuteReader());
		return reader;
	}

	/// <summary>
	/// Named components with exactly the given ids, in the same six symbol spaces as
	/// QueryNamedComponentsInSpaces.
	/// </summary>
	internal AbstractDataReader QueryNamedComponentsByIds(IList<int> schemaids)
	{
		if (context.GetConnectionState() != ConnectionState.Open)
		{
			return EmptyDataReader.Create();
		}
		ViewInfo view = context.GetView(6);
		IDbCommand command = context.CreateCommand();
		command.CommandText = "SELECT * FROM " + view.FullName() + " WHERE xml_component_id IN " + BuildIdList(schemaids);
		command.CommandText += " AND symbol_space in ('E','M','T','N','A','G')";
		command.CommandTimeout = ObjectSource.DefaultTimeoutMs;
		AbstractDataReader reader = DataReaderWrapper.Create(command, command.ExecuteReader());
		return reader;
	}

	/// <summary>
	/// Fills the list with the ids of components in the given collection and namespace, then adds
	/// ids placed by them that are above 65535. The list is cleared first, so a closed connection
	/// leaves it empty and returns false.
	/// </summary>
	internal bool TryLoadComponentIds(int schemaRowid, int schemaNSRowid, IList<int> schemaComponentRowIdList)
	{
		schemaComponentRowIdList.Clear();
		if (context.GetConnectionState() != ConnectionState.Open)
		{
			return false;
		}
		ViewInfo view = context.GetView(6);
		IDbCommand command = context.CreateCommand();
		command.CommandText = "SELECT xml_component_id as xml_component_id\r\n                FROM " + view.FullName() + " WHERE xml_collection_id = " + schemaRowid + " AND xml_namespace_id=" + schemaNSRowid;
		command.CommandTimeout = ObjectSource.DefaultTimeoutMs;
		AbstractDataReader reader = DataReaderWrapper.Create(command, command.ExecuteReader());
		while (reader.Read())
		{
			int componentId = AbstractDataReader.GetInt32(reader, "xml_component_id", true, -1);
			if (componentId != -1)
			{
				schemaComponentRowIdList.Add(componentId);
			}
		}
		reader.Close();
		// The placement query runs only when ids were found, which also keeps BuildIdList from
		// getting an empty list.
		if (schemaComponentRowIdList.Count > 0)
		{
			ViewInfo placementView = context.GetView(4);
			command = context.CreateCommand();
			command.CommandText = "SELECT placed_xml_component_id as xml_component_id\r\n                    FROM " + placementView.FullName() + " where xml_component_id IN " + BuildIdList(schemaComponentRowIdList);
			command.CommandTimeout = ObjectSource.DefaultTimeoutMs;
			reader = DataReaderWrapper.Create(command, command.ExecuteReader());
			while (reader.Read())
			{
				int placedId = AbstractDataReader.GetInt32(reader, "xml_component_id", true, -1);
				// Contains is checked against the growing list, so a placed id that appears in
				// several placement rows is added once.
				if (placedId != -1 && !schemaComponentRowIdList.Contains(placedId) && placedId > 65535)
				{
					schemaComponentRowIdList.Add(placedId);
				}
			}
			reader.Close();
		}
		return true;
	}

	/// <summary>
	/// Returns a collection that is empty when the connection is closed. Otherwise each collection
	/// row with an id and a name gets one indexed entry per distinct namespace, or one plain entry
	/// when it has no namespaces. Entries that share a collection id are then merged.
	/// </summary>
	public override IEnumerable<IRowBinder> EnumObjects()
	{
		var result = new SchemaComponentCollection(this);
		if (context.GetConnectionState() != ConnectionState.Open)
		{
			return result;
		}
		ViewInfo view = context.GetView(5);
		ViewInfo componentView = context.GetView(6);
		IDbCommand command = context.CreateCommand();
		command.CommandText = "SELECT * FROM " + view.FullName() + " WHERE xml_collection_id = " + schemaCollectionId;
		command.CommandTimeout = ObjectSource.DefaultTimeoutMs;
		AbstractDataReader reader = DataReaderWrapper.Create(command, command.ExecuteReader());
		TableDefinition.BuildIndexFromReader(reader);
		while (reader.Read())
		{
			int collectionId = AbstractDataReader.GetInt32(reader, "xml_collection_id", true, -1);
			string collectionName = AbstractDataReader.GetString2(reader, "name", true, null);
			// Skips rows with no id or with a name that is exactly "".
			if (collectionId == -1 || !(collectionName != ""))
			{
				continue;
			}
			command = context.CreateCommand();
			command.CommandText = "SELECT DISTINCT xml_namespace_id from " + componentView.FullName() + " WHERE xml_collection_id = " + collectionId;
			command.CommandTimeout = ObjectSource.DefaultTimeoutMs;
			AbstractDataReader namespaceReader = DataReaderWrapper.Create(command, command.ExecuteReader());
			bool hasNamespaces = false;
			while (namespaceReader.Read())
			{
				int namespaceId = AbstractDataReader.GetInt32(namespaceReader, "xml_namespace_id", true, -1);
				if (namespaceId != -1)
				{
					result.AddIndexedEntry(collectionId, namespaceId, collectionName);
					hasNamespaces = true;
				}
			}
			namespaceReader.Close();
			if (!hasNamespaces)
			{
				result.AddEntry(collectionId, collectionName);
			}
		}
		reader.Close();
		// Must run after every entry has been added, because merging compacts the entry list.
		result.MergeDuplicateEntries();
		return result;
	}

	/// <summary>
	/// Five output columns with their display names, built on first access and cached.
	/// </summary>
	public override TableDefinition2 TableDefinition
	{
		get
		{
			if (tableDefinition == null)
			{
				tableDefinition = new TableDefinition2();
				tableDefinition.Add(new ColumnDefinition2("object_id", 0, 0, "SchemaId"));
				tableDefinition.Add(new ColumnDefinition2("schemaname", 1, 128, "SchemaName"));
				tableDefinition.Add(new ColumnDefinition2("name", 1, 128, "Name"));
				tableDefinition.Add(new ColumnDefinition2("document", 1, 4000, "Document"));
				tableDefinition.Add(new ColumnDefinition2("owner", 1, 128, "Owner"));
			}
			return tableDefinition;
		}
	}
}
