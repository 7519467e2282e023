/*
 * Answers catalog questions for a database read from a backup. It maps numbered system tables and
 * views to names and SQL, and runs single-value lookups against the shared context. GetSqlCmd and
 * GetDependentTables go together: a view's SELECT is scanned for base table names, so those tables
 * can be loaded before the view is created. Most lookups go through Scalar, which loads the table
 * they read by number before querying. OBJECT_ID runs its own command instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// The catalog views of a SQL Server 2005 or 2008 database (sys.objects, sys.schemas, sys.types,
/// sys.columns, sys.sql_modules...), created as SQLite views over the base system tables copied
/// from the backup. Views and tables are known by number; a view is created on first use, after
/// the base tables it reads are loaded.
/// </summary>
internal class SysCatalogBuilder : MetadataProvider
{
	/// <summary>
	/// The base tables by number.
	/// </summary>
	private static readonly Dictionary<int, string> tables = new Dictionary<int, string>
	{
		{ 1, "sysqnames" },
		{ 2, "sysschobjs" },
		{ 3, "sysclsobjs" },
		{ 4, "syscolpars" },
		{ 5, "sysscalartypes" },
		{ 6, "sysobjvalues" },
		{ 7, "sysowners" },
		{ 8, "sysidxstats" },
		{ 9, "sysiscols" },
		{ 10, "sysrowsets" },
		{ 11, "sysallocunits" },
		{ 12, "syssingleobjrefs" },
		{ 13, "sysxprops" },
		{ 14, "sysmultiobjrefs" },
		{ 15, "systypedsubobjs" },
		{ 16, "sysnsobjs" },
		{ 17, "sysprivs" },
		{ 43, "syssubobjs" },
		{ 44, "sysxmlcomponent" },
		{ 45, "sysxmlfacet" },
		{ 46, "sysxmlplacement" },
	};

	/// <summary>
	/// The views by number: name and SELECT.
	/// </summary>
	private static readonly Dictionary<int, string[]> views = new Dictionary<int, string[]>
	{
		// A collection's namespaces are references of class 82 to their names; class 83 (read by
		// MetadataQueryer.QueryDependencies) lists a wildcard's namespaces the same way.
		{ 1, new[] { "v_xml_schema_namespaces",
			"SELECT r.depid AS xml_collection_id, n.name AS name, r.depsubid AS xml_namespace_id FROM sysmultiobjrefs r " +
			"LEFT JOIN sysqnames n ON n.nid = r.indepid WHERE r.class = 82" } },
		{ 2, new[] { "v_xml_schema_facets",
			"SELECT f.compid AS xml_component_id, f.ord AS facet_id, f.kind AS kind, (f.status & 1) AS is_fixed, f.dflt AS value FROM sysxmlfacet f" } },
		{ 3, new[] { "v_xml_schema_model_groups",
			"SELECT x.id AS xml_component_id, x.xsdid AS xml_collection_id, x.uriord AS xml_namespace_id, n.name AS name, x.enum AS compositor " +
			"FROM sysxmlcomponent x LEFT JOIN sysqnames n ON n.nid = x.nameid WHERE x.kind = 'M'" } },
		{ 4, new[] { "v_xml_schema_component_placements",
			"SELECT p.placingid AS xml_component_id, p.ordinal AS placement_id, p.placedid AS placed_xml_component_id, (p.status & 1) AS is_default_fixed, " +
			"p.minoccur AS min_occurences, p.maxoccur AS max_occurences, p.defval AS default_value FROM sysxmlplacement p WHERE p.ordinal > 0" } },
		{ 5, new[] { "v_xml_schema_collections",
			"SELECT c.id AS xml_collection_id, c.intprop AS schema_id, c.name AS name FROM sysclsobjs c WHERE c.class = 10" } },
		{ 6, new[] { "v_xml_schema_components",
			"SELECT x.id AS xml_component_id, x.xsdid AS xml_collection_id, x.uriord AS xml_namespace_id, x.qual AS is_qualified, n.name AS name, " +
			"x.symspace AS symbol_space, x.kind AS kind, x.deriv AS derivation, b.placedid AS base_xml_component_id, x.nmscope AS scoping_xml_component_id, " +
			"x.status AS status, x.enum AS enum, x.defval AS defval FROM sysxmlcomponent x LEFT JOIN sysqnames n ON n.nid = x.nameid " +
			"LEFT JOIN sysxmlplacement b ON b.placingid = x.id AND b.ordinal = 0" } },
		{ 7, new[] { "v_schemas",
			"SELECT c.name AS name, c.id AS schema_id, c.intprop AS principal_id FROM sysclsobjs c WHERE c.class = 50" } },
		{ 8, new[] { "v_database_principals",
			"SELECT o.name AS name, o.id AS principal_id, o.type AS type, o.dfltsch AS default_schema_name FROM sysowners o" } },
		{ 11, new[] { "v_sql_modules",
			"SELECT v.objid AS object_id, NULL AS definition, v.imageval AS imageval FROM sysobjvalues v WHERE v.valclass = 1 AND v.valnum = 0" } },
		{ 14, new[] { "v_objects",
			"SELECT o.name AS name, o.id AS object_id, o.nsid AS schema_id, o.type AS type, o.pid AS parent_object_id, " +
			"(o.status & 1) AS is_ms_shipped, o.created AS create_date, o.modified AS modify_date FROM sysschobjs o WHERE o.nsclass = 0 AND o.pclass = 1" } },
		{ 19, new[] { "v_computed_columns",
			"SELECT c.id AS object_id, c.colid AS column_id, c.name AS name, v.imageval AS definition, " +
			"(CASE WHEN (c.status & 512) = 512 THEN 1 ELSE 0 END) AS is_persisted FROM syscolpars c " +
			"INNER JOIN sysobjvalues v ON v.valclass = 2 AND v.objid = c.id AND v.subobjid = c.colid WHERE c.number = 0 AND (c.status & 16) = 16" } },
		{ 22, new[] { "v_key_constraint_columns",
			"SELECT i.id AS object_id, o.name AS name, i.indid AS index_id, (CASE WHEN (i.status & 32) = 32 THEN 1 ELSE 0 END) AS is_primary_key, " +
			"(CASE WHEN i.type = 1 THEN 1 ELSE 0 END) AS is_clustered, i.fillfact AS fill_factor, c.name AS column_name, k.intprop AS key_ordinal, " +
			"(CASE WHEN (k.status & 4) = 4 THEN 1 ELSE 0 END) AS is_descending_key FROM sysidxstats i " +
			"INNER JOIN sysschobjs o ON o.id = i.intprop AND o.pid = i.id AND o.type IN ('PK', 'UQ') " +
			"INNER JOIN sysiscols k ON k.idmajor = i.id AND k.idminor = i.indid AND (k.status & 16) = 0 " +
			"INNER JOIN syscolpars c ON c.id = i.id AND c.colid = k.subid AND c.number = 0" } },
		{ 29, new[] { "v_types",
			"SELECT t.name AS name, t.xtype AS system_type_id, t.id AS user_type_id, t.schid AS schema_id, t.length AS max_length, " +
			"t.prec AS precision, t.scale AS scale, t.collationid AS collation_id, (CASE WHEN (t.status & 1) = 1 THEN 0 ELSE 1 END) AS is_nullable, " +
			"(CASE WHEN t.id > 256 THEN 1 ELSE 0 END) AS is_user_defined, (CASE WHEN t.xtype = 240 THEN 1 ELSE 0 END) AS is_assembly_type, " +
			"t.dflt AS default_object_id, t.chk AS rule_object_id, (CASE WHEN t.xtype = 243 THEN 1 ELSE 0 END) AS is_table_type FROM sysscalartypes t" } },
		{ 42, new[] { "v_columns",
			"SELECT c.id AS object_id, c.name AS name, c.colid AS column_id, c.xtype AS system_type_id, c.utype AS user_type_id, " +
			"c.length AS max_length, c.prec AS precision, c.scale AS scale, c.collationid AS collation_id, " +
			"(CASE WHEN (c.status & 1) = 1 THEN 0 ELSE 1 END) AS is_nullable, (CASE WHEN (c.status & 2) = 2 THEN 1 ELSE 0 END) AS is_ansi_padded, " +
			"(CASE WHEN (c.status & 8) = 8 THEN 1 ELSE 0 END) AS is_rowguidcol, (CASE WHEN (c.status & 4) = 4 THEN 1 ELSE 0 END) AS is_identity, " +
			"(CASE WHEN (c.status & 16) = 16 THEN 1 ELSE 0 END) AS is_computed, (CASE WHEN (c.status & 512) = 512 THEN 1 ELSE 0 END) AS is_persisted, " +
			"(CASE WHEN (c.status & 16777216) = 16777216 THEN 1 ELSE 0 END) AS is_sparse, (CASE WHEN (c.status & 33554432) = 33554432 THEN 1 ELSE 0 END) AS is_column_set, " +
			"c.dflt AS default_object_id, c.chk AS rule_object_id, c.xmlns AS xml_collection_id FROM syscolpars c WHERE c.number = 0" } },
		{ 52, new[] { "v_default_constraints",
			"SELECT o.name AS name, o.id AS object_id, o.pid AS parent_object_id, o.nsid AS schema_id, v.imageval AS definition " +
			"FROM sysschobjs o LEFT JOIN sysobjvalues v ON v.valclass = 1 AND v.objid = o.id WHERE o.type = 'D '" } },
		{ 57, new[] { "v_identity_columns",
			"SELECT c.id AS object_id, c.colid AS column_id, c.name AS name, v.value AS seed_value, w.value AS increment_value " +
			"FROM syscolpars c LEFT JOIN sysobjvalues v ON v.valclass = 51 AND v.objid = c.id AND v.subobjid = c.colid AND v.valnum = 0 " +
			"LEFT JOIN sysobjvalues w ON w.valclass = 51 AND w.objid = c.id AND w.subobjid = c.colid AND w.valnum = 1 WHERE c.number = 0 AND (c.status & 4) = 4" } },
		{ 78, new[] { "v_table_types",
			"SELECT t.name AS name, t.id AS user_type_id, t.schid AS schema_id, t.xtype AS system_type_id, o.id AS type_table_object_id " +
			"FROM sysscalartypes t LEFT JOIN sysschobjs o ON o.type = 'TT' AND o.pid = t.id WHERE t.xtype = 243" } },
	};

	/// <summary>
	/// The context goes to the base class. Every query below reaches it through the inherited
	/// context field.
	/// </summary>
	internal SysCatalogBuilder(DatabaseContext backupViews)
		: base(backupViews)
	{
	}

	internal override DbVersion DBVersion
	{
		// The getter returns a constant, so a 2008 database is also reported as 2005 here and is
		// given the same views.
		get { return DbVersion.Sql2005; }
	}

	/// <summary>
	/// The schema part is always "sys". A number missing from the map throws rather than returning
	/// null; for example, 18 falls between 17 and 43 and throws.
	/// </summary>
	internal override TableName GetTableName(int table)
	{
		string name;
		if (!tables.TryGetValue(table, out name))
		{
			throw new ArgumentException(string.Format("Unknown system table number {0}", table));
		}
		return new TableName2("sys", name);
	}

	internal override string GetViewName(int view)
	{
		// Element 0 of a view definition is its name; for example, view 7 gives "v_schemas".
		return GetView(view)[0];
	}

	internal override string GetSqlCmd(int view)
	{
		string[] definition = GetView(view);
		// IF NOT EXISTS lets the statement run again after the view exists without failing. For
		// example, view 7 gives "CREATE VIEW IF NOT EXISTS v_schemas AS SELECT c.name ... WHERE
		// c.class = 50;".
		return "CREATE VIEW IF NOT EXISTS " + definition[0] + " AS " + definition[1] + ";";
	}

	/// <summary>
	/// Shared by GetViewName and GetSqlCmd. Numbers between the keys, such as 9 or 10, are unknown
	/// and throw ArgumentException.
	/// </summary>
	private static string[] GetView(int view)
	{
		string[] definition;
		if (!views.TryGetValue(view, out definition))
		{
			throw new ArgumentException(string.Format("Unknown catalog view number {0}", view));
		}
		return definition;
	}

	/// <summary>
	/// The numbers of the base tables the SQL names.
	/// </summary>
	internal override IList<int> GetDependentTables(string sql)
	{
		// Each table in the map is tested once, so a table named several times in the SQL still
		// appears only once in the result.
		List<int> result = new List<int>();
		foreach (KeyValuePair<int, string> table in tables)
		{
			// The word boundaries stop a table name from matching inside a longer identifier, and
			// the test ignores case. For example, the v_xml_schema_components SELECT names
			// sysxmlcomponent, sysqnames and sysxmlplacement, which gives the numbers 44, 1 and
			// 46.
			if (Regex.IsMatch(sql, @"\b" + table.Value + @"\b", RegexOptions.IgnoreCase))
			{
				result.Add(table.Key);
			}
		}
		return result;
	}

	internal override string USER_NAME(int uid)
	{
		// Table 7 is sysowners, which Scalar loads before querying. A uid with no row, or with a
		// NULL name, gives null.
		return (string)Scalar("SELECT name FROM sysowners WHERE id=@p;", uid, 7);
	}

	internal override string SCHEMA_NAME(int schemaid)
	{
		// Table 3 is sysclsobjs. Class 50 rows are schemas, the same filter v_schemas uses.
		return (string)Scalar("SELECT name FROM sysclsobjs WHERE class=50 AND id=@p;", schemaid, 3);
	}

	internal override string DB_NAME()
	{
		// sysfiles1 has no number in the table map, so -1 skips the load step. Null comes back
		// when no row has fileid 1.
		object name = Scalar("SELECT name FROM sysfiles1 WHERE fileid=@p;", 1, -1);
		// Trailing spaces and NUL characters are trimmed from the stored name; for example, "Sales
		// \0\0" becomes "Sales".
		return name == null ? null : ((string)name).TrimEnd(' ', '\0');
	}

	internal override int SCHEMA_ID(string schema)
	{
		object id = Scalar("SELECT id FROM sysclsobjs WHERE class=50 AND name=@p;", schema, 3);
		// -1 means no schema has that name. Convert.ToInt32 accepts whatever integer type the
		// store returns, for example a 64-bit value.
		return id == null ? -1 : Convert.ToInt32(id);
	}

	internal override object OBJECT_ID(string objectName, int schemaid)
	{
		// Runs its own command because it needs two parameters, and so skips Scalar's load step
		// for sysschobjs.
		using (IDbCommand command = context.CreateCommand())
		{
			command.CommandText = "SELECT id FROM sysschobjs WHERE name=@name AND nsid=@schema;";
			DataStoreBase.AddParameter(command, "@name", objectName);
			DataStoreBase.AddParameter(command, "@schema", schemaid);
			object id = command.ExecuteScalar();
			// Returns a boxed int, or null when no object has that name in that schema. A missing
			// row and a NULL id both give null.
			return id == null || id is DBNull ? null : (object)Convert.ToInt32(id);
		}
	}

	/// <summary>
	/// The module text is kept as UTF-16 in sysobjvalues.imageval.
	/// </summary>
	internal override string GetViewDefinition(int objectId)
	{
		context.EnsureTableLoaded(6);
		// valclass 1 with valnum 0 selects the module text row, the same filter v_sql_modules
		// uses.
		object text = Scalar("SELECT imageval FROM sysobjvalues WHERE valclass=1 AND valnum=0 AND objid=@p;", objectId, 6);
		byte[] bytes = text as byte[];
		if (bytes != null)
		{
			// Encoding.Unicode decodes UTF-16 little-endian; for example, the bytes 41 00 42 00
			// give "AB".
			return Encoding.Unicode.GetString(bytes);
		}
		// A value already stored as text is returned unchanged. Any other type, or no row, gives
		// null.
		return text as string;
	}

	private object Scalar(string sql, object value, int table)
	{
		// A number of 0 or below skips loading, for tables outside the map such as sysfiles1.
		if (table > 0)
		{
			context.EnsureTableLoaded(table);
		}
		using (IDbCommand command = context.CreateCommand())
		{
			command.CommandText = sql;
			// Every query passed in here names its single parameter @p.
			DataStoreBase.AddParameter(command, "@p", value);
			object result = command.ExecuteScalar();
			// DBNull becomes null, so callers test a single value. A missing row already gives
			// null from ExecuteScalar.
			return result is DBNull ? null : result;
		}
	}
}
