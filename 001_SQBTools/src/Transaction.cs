/*
 * Builds the SQL text and the expected result columns for reading catalog data out of a backed up
 * database: programmable object definitions, user defined types, computed column definitions,
 * table type ids and table columns. It also maps type codes to CLR types. Each query class is
 * given a DatabaseContext and the identifiers to look up. It formats view names from
 * DatabaseContext.GetView into a SQL template and chooses the SQL 2000 or the later form from the
 * context's Version. Sql and TableDefinition are explicit interface implementations, so they can
 * be read only through a QueryBase reference, and each column list follows its SELECT order.
 * String identifiers are embedded with their single quotes doubled, and numeric ids are formatted
 * in directly.
 */
using System;
using System.Linq;

/// <summary>
/// Creates the queries that retrieve the definition of a programmable object
/// from the backed up database.
/// </summary>
internal sealed class ObjectQuery : QueryBase
{
    /// <summary>
    /// Only stores its arguments. Each read of Sql formats a new string and fetches the views from
    /// the context again.
    /// </summary>
    internal ObjectQuery(DatabaseContext backupViews, int objectID)
    {
        this.backupViews = backupViews;
        this.objectId = objectID;
    }


    /// <summary>
    /// Returns a query for SQL Server 2000 that gets the relevant information for this object
    /// </summary>
    private string BackupViewSQLServer2000
    {
        get
        {
            // Each view is fetched by number from the context, and its GetName result fills one of
            // the FROM or JOIN placeholders.
            var sysusersView = backupViews.GetView(2);
            var syscommentsView = backupViews.GetView(3);
            var sysobjectsView = backupViews.GetView(1);

            // The LEFT JOINs keep the object row even when no owner or text row matches, and leave
            // those columns null. One object can yield several rows, one for each joined text row,
            // and they come back in colid order.
            return string.Format(
                @"SELECT 
                               o.name AS name,
                               os.name AS schema_name,
                               o.id AS object_id,
                               sm.number AS number,
                               sm.text AS text,
                               sm.ctext AS imageval
                        FROM {0} o
                        LEFT JOIN {1} os ON o.uid = os.uid
                        LEFT JOIN {2} sm ON sm.id = o.id
                        WHERE o.id = {3}
                        ORDER BY sm.colid"
                    , sysobjectsView.GetName()
                    , sysusersView.GetName()
                    , syscommentsView.GetName()
                    , objectId);
        }
    }

    private string BackupViewSQLServer2005
    {
        get
        {
            var sysschemasView = backupViews.GetView(7);
            var syssqlmodulesView = backupViews.GetView(11);
            var sysobjectsView = backupViews.GetView(14);

            // number is 1 only when o.type equals 'P ', with the trailing space included in the
            // compared literal, and is 0 for every other type. This form has no ORDER BY.
            return string.Format(
                @"SELECT 
                               o.name AS name,
                               os.name AS schema_name,
                               o.object_id AS object_id,
                               (CASE WHEN o.type='P ' THEN 1 ELSE 0 END) AS number,
                               sm.definition AS text,
                               sm.imageval AS imageval
                        FROM {0} o
                        LEFT JOIN {1} os ON o.schema_id = os.schema_id
                        LEFT JOIN {2} sm ON sm.object_id = o.object_id
                        WHERE o.object_id = {3}"
                    , sysobjectsView.GetName()
                    , sysschemasView.GetName()
                    , syssqlmodulesView.GetName()
                    , objectId);
        }
    }


    /// <summary>
    /// The table definition for the columns the query returns
    /// </summary>
    /// <summary>
    /// The query for the backup's catalog version.
    /// </summary>
    string QueryBase.Sql
    {
        // Only DbVersion.Sql2000 selects the older template. Every other Version value gets the
        // 2005 template.
        get { return backupViews.Version == DbVersion.Sql2000 ? BackupViewSQLServer2000 : BackupViewSQLServer2005; }
    }

    TableDefinition2 QueryBase.TableDefinition
    {
        get
        {
            // Built on the first read and cached in tableDefinition. The six Add calls follow the
            // SELECT column order that both SQL forms share.
            if (tableDefinition == null)
            {
                tableDefinition = new TableDefinition2();
                tableDefinition.Add(new ColumnDefinition2("name", 1, 128, "name"));
                tableDefinition.Add(new ColumnDefinition2("schema_name", 1, 128, "schema_name"));
                tableDefinition.Add(new ColumnDefinition2("object_id", 0, 0, "object_id"));
                tableDefinition.Add(new ColumnDefinition2("number", 0, 0, "number"));
                tableDefinition.Add(new ColumnDefinition2("text", 1, 1000, "text"));
                tableDefinition.Add(new ColumnDefinition2("imageval", 5, 1000, "imageval"));
            }
            return tableDefinition;
        }
    }


    /// <summary>
    /// Supplies the views by number and the Version that selects the SQL form.
    /// </summary>
    private readonly DatabaseContext backupViews;
    /// <summary>
    /// Null until TableDefinition is first read.
    /// </summary>
    private TableDefinition2 tableDefinition;
    private readonly int objectId;
}


/// <summary>
/// Creates the queries that retrieve the data of a user defined type
/// from the backed up database.
/// </summary>
internal sealed class TypeQuery : QueryBase
{
    /// <summary>
    /// Either name may be null; the SQL then compares against an empty string.
    /// </summary>
    internal TypeQuery(DatabaseContext backupViews, string typeName, string typeSchema)
    {
        this.backupViews = backupViews;
        this.typeName = typeName;
        this.typeSchema = typeSchema;
    }


    /// <summary>
    /// Returns a query for SQL Server 2000 that retrieves the data for type
    /// </summary>
    private string BackupViewSQLServer2000
    {
        get
        {
            var sysusersView = backupViews.GetView(2);
            var systypesView = backupViews.GetView(13);

            // basetypes is a second join to the same view, limited to rows whose xtype equals
            // xusertype, and it supplies the built-in type name under the user type. Length is
            // halved for nchar and nvarchar, so a stored length of 40 gives 20. IsTableType is the
            // constant 0, which gives this form the same columns as the 2005 form. Single quotes
            // in the names are doubled, so a'b is written as 'a''b'.
            return string.Format(
                @"SELECT
                            t.name AS name,
                            ts.name AS schema_name,
                            t.allownulls AS allownulls,
                            0 AS IsTableType,
                            basetypes.name AS BaseType,
                            (CASE WHEN basetypes.name IN ('nchar', 'nvarchar') THEN t.length/2 ELSE t.length END) AS Length,
                            t.xprec AS prec,
                            t.xscale AS scale
                        FROM {0} t 
                        LEFT JOIN {1} ts ON t.uid=ts.uid
                        LEFT JOIN {0} basetypes ON t.xtype=basetypes.xtype AND basetypes.xtype=basetypes.xusertype
                        WHERE t.usertype>256
                        AND t.name = '{2}' AND ts.name = '{3}'"
                    , systypesView.GetName()
                    , sysusersView.GetName()
                    , (typeName ?? string.Empty).Replace("'", "''")
                    , (typeSchema ?? string.Empty).Replace("'", "''")
                );
        }
    }

    private string BackupViewSQLServer2005
    {
        get
        {
            var sysSchemaView = backupViews.GetView(7);
            var systypesView = backupViews.GetView(29);

            // The max_length>=0 test keeps -1 as -1, where integer division would turn it into 0.
            // A value of 100 for nvarchar becomes 50. Only rows with is_user_defined=1 and
            // is_assembly_type=0 are kept, and both the name and the schema must match exactly.
            return string.Format(
                @"SELECT
                            t.name AS name,
                            ts.name AS schema_name,
                            t.is_nullable AS allownulls,
                            t.is_table_type AS IsTableType,
                            basetypes.name AS BaseType,
                            (CASE WHEN t.max_length>=0 AND basetypes.name IN ('nchar', 'nvarchar') THEN t.max_length/2 ELSE t.max_length END) AS Length,
                            t.precision AS prec,
                            t.scale AS scale
                        FROM {0} t 
                        LEFT JOIN {1} ts ON t.schema_id=ts.schema_id
                        LEFT JOIN {0} basetypes ON t.system_type_id=basetypes.system_type_id AND basetypes.system_type_id=basetypes.user_type_id
                        WHERE t.is_user_defined=1 AND t.is_assembly_type = 0
                        AND t.name = '{2}' AND ts.name = '{3}'"
                    , systypesView.GetName()
                    , sysSchemaView.GetName()
                    , (typeName ?? string.Empty).Replace("'", "''")
                    , (typeSchema ?? string.Empty).Replace("'", "''")
                );
        }
    }


    /// <summary>
    /// The table definition for the columns the query returns
    /// </summary>
    /// <summary>
    /// The query for the backup's catalog version.
    /// </summary>
    string QueryBase.Sql
    {
        // Same version choice as ObjectQuery: Sql2000 gets the older template and any other
        // version gets the 2005 one.
        get { return backupViews.Version == DbVersion.Sql2000 ? BackupViewSQLServer2000 : BackupViewSQLServer2005; }
    }

    TableDefinition2 QueryBase.TableDefinition
    {
        get
        {
            // Cached after the first read. The eight columns follow the SELECT list shared by both
            // templates.
            if (tableDefinition == null)
            {
                tableDefinition = new TableDefinition2();
                //name
                tableDefinition.Add(new ColumnDefinition2("name", 1, 128, "name"));
                //schema_name
                tableDefinition.Add(new ColumnDefinition2("schema_name", 1, 128, "schema_name"));
                //allownulls
                tableDefinition.Add(new ColumnDefinition2("allownulls", 2, 0, "allownulls"));
                //IsTableType
                tableDefinition.Add(new ColumnDefinition2("IsTableType", 2, 0, "IsTableType"));
                //BaseType
                tableDefinition.Add(new ColumnDefinition2("BaseType", 1, 128, "BaseType"));
                //Length
                tableDefinition.Add(new ColumnDefinition2("Length", 0, 0, "Length"));
                //prec
                tableDefinition.Add(new ColumnDefinition2("prec", 0, 0, "prec"));
                //scale
                tableDefinition.Add(new ColumnDefinition2("scale", 0, 0, "scale"));
            }
            return tableDefinition;
        }
    }


    /// <summary>
    /// Supplies the views and the Version that chooses between the two templates.
    /// </summary>
    private readonly DatabaseContext backupViews;
    private TableDefinition2 tableDefinition;
    private readonly string typeName;
    private readonly string typeSchema;
}


/// <summary>
/// Creates the query that retrieves the definition of a computed column
/// from the backed up database.
/// </summary>
internal sealed class ComputedDefinitionQuery : QueryBase
{
    /// <summary>
    /// Stores the table's object id and the column id; the SQL is built later on each read of Sql.
    /// </summary>
    internal ComputedDefinitionQuery(DatabaseContext backupViews, int objectID, int columnID)
    {
        this.backupViews = backupViews;
        this.objectId = objectID;
        this.columnId = columnID;
    }

    private string BackupViewSQLServer2005
    {
        get
        {
            var computedColumnsView = backupViews.GetView(19);
            // Both ids are written inside quotes, so they are compared as literals against
            // object_id and column_id.
            return string.Format(
                @"SELECT
                            cc.definition AS Definition
                        FROM {0} cc 
                        WHERE cc.object_id='{1}' and cc.column_id = '{2}'
                        ORDER BY cc.object_id, cc.column_id"
                    , computedColumnsView.GetName()
                    , objectId
                    , columnId
                );
        }
    }

    /// <summary>
    /// The table definition for the columns the query returns
    /// </summary>
    string QueryBase.Sql
    {
        // There is no 2000 template here, so this query is returned whatever the context's Version
        // is.
        get { return BackupViewSQLServer2005; }
    }

    TableDefinition2 QueryBase.TableDefinition
    {
        get
        {
            // Cached after the first read; it holds the single Definition column.
            if (tableDefinition == null)
            {
                tableDefinition = new TableDefinition2();
                //definition
                tableDefinition.Add(new ColumnDefinition2("Definition", 1, 128, "Definition"));
            }
            return tableDefinition;
        }
    }

    private readonly DatabaseContext backupViews;
    private TableDefinition2 tableDefinition;
    private readonly int objectId;
    private readonly int columnId;
}


/// <summary>
/// Creates the query that retrieves the id of the table behind a user defined
/// table type from the backed up database.
/// </summary>
internal sealed class TableTypeIdQuery : QueryBase
{
    /// <summary>
    /// Stores the type name and schema; null values become empty strings when the SQL is built.
    /// </summary>
    internal TableTypeIdQuery(DatabaseContext backupViews, string tableTypeName, string tableTypeSchema)
    {
        this.backupViews = backupViews;
        this.tableTypeName = tableTypeName;
        this.tableTypeSchema = tableTypeSchema;
    }


    private string BackupViewSQLServer2005
    {
        get
        {
            // The format arguments come schema first, then name. So {2} in s.name receives
            // tableTypeSchema and {3} in tt.name receives tableTypeName, with single quotes
            // doubled.
            var systabletypesView = backupViews.GetView(78);
            var sysschemaView = backupViews.GetView(7);
            // The schema name is matched in the WHERE clause, so only a type in the requested
            // schema returns a row.
            return string.Format(
                    @"SELECT
                                tt.type_table_object_id AS TableTypeTableID
                          FROM
                                {0} tt 
                          LEFT JOIN {1} s ON tt.schema_id = s.schema_id
                          WHERE tt.name = '{3}' AND s.name = '{2}'
                        "
                    , systabletypesView.GetName()
                    , sysschemaView.GetName()
                    , (tableTypeSchema ?? string.Empty).Replace("'", "''")
                    , (tableTypeName ?? string.Empty).Replace("'", "''")
                );
        }
    }


    /// <summary>
    /// The table definition for the columns the query returns
    /// </summary>
    string QueryBase.Sql
    {
        // Always returns the 2005 template, whatever the context's Version is.
        get { return BackupViewSQLServer2005; }
    }

    TableDefinition2 QueryBase.TableDefinition
    {
        get
        {
            // Cached after the first read; it holds the single TableTypeTableID column.
            if (tableDefinition == null)
            {
                tableDefinition = new TableDefinition2();
                //typeTableId
                tableDefinition.Add(new ColumnDefinition2("TableTypeTableID", 0, 0, "TableTypeTableID"));
            }
            return tableDefinition;
        }
    }


    private readonly DatabaseContext backupViews;
    private TableDefinition2 tableDefinition;
    private readonly string tableTypeName;
    private readonly string tableTypeSchema;
}


/// <summary>
/// Creates the queries that retrieve the columns of a table
/// from the backed up database.
/// </summary>
internal sealed class ColumnQuery : QueryBase
{
    /// <summary>
    /// Stores the object id whose columns are listed; the SQL is built on each read of Sql.
    /// </summary>
    internal ColumnQuery(DatabaseContext backupViews, int objectID)
    {
        this.backupViews = backupViews;
        this.objectId = objectID;
    }


    /// <summary>
    /// Returns a query for SQL Server 2000 that gets the columns of this table
    /// </summary>
    private string BackupViewSQLServer2000
    {
        get
        {
            // ilt fills placeholder {3}. It is joined on the object id only, and its seed and
            // increment are used only when colstat has bit 1 set; otherwise both are 0.
            var syscolumnsView = backupViews.GetView(14);
            var systypesView = backupViews.GetView(13);
            var sysobjectsView = backupViews.GetView(1);
            var ilt = backupViews.GetView(16);

            // IsIdentity is true when status has bit 128 set, so 130 gives true and 2 gives false.
            // IsComputed, IsPersisted, IsColumnSet, IsSparse, IsRowGuidCol and XmlSchemaCollection
            // are constants here, so the rows carry the same 17 columns as the 2005 form.
            // basetypes drives the nchar/nvarchar halving, and t gives the declared type name. The
            // verbatim string is split and rejoined with "\n" between the seed and increment
            // lines.
            return string.Format(
                @"SELECT
                            c.name AS ColumnName,
                            c.colid AS ColumnID, 
                            0 AS IsComputed,
                            1 AS IsPersisted,
                            0 AS IsColumnSet,
                            0 AS IsSparse,
                            ((c.status&128)=128)AS IsIdentity,   
                            c.xprec AS Precision,
                            t.name AS TypeName,
                            (CASE WHEN c.length>=0 AND basetypes.name IN ('nchar', 'nvarchar') THEN c.length/2 ELSE c.length END) AS Length,
                            c.xscale AS Scale,
                            c.isnullable AS AllowNulls,
                            0 AS IsRowGuidCol,
                            (CASE WHEN (c.colstat&1)=1 THEN ilt.seed ELSE 0 END) AS IdentitySeed," + "\n" + @"                            (CASE WHEN (c.colstat&1)=1 THEN ilt.increment ELSE 0 END) AS IdentityIncrement,
                            c.cdefault AS DefaultTextID,
                            0 AS XmlSchemaCollection
                        FROM {0} c 
                        INNER JOIN {1} o ON c.id=o.id
                        LEFT JOIN {2} basetypes ON c.xtype=basetypes.xtype AND basetypes.xtype=basetypes.xusertype
                        LEFT JOIN {2} t ON c.xusertype=t.xusertype
                        LEFT JOIN {3} ilt ON ilt.id = o.id
                        WHERE o.id='{4}'
                        ORDER BY c.id, c.colid"
                    , syscolumnsView.GetName()
                    , sysobjectsView.GetName()
                    , systypesView.GetName()
                    , ilt.GetName()
                    , objectId);
        }
    }

    private string BackupViewSQLServer2005
    {
        get
        {
            // The views are fetched by number, and their names fill placeholders {0} to {3} in the
            // order of the format arguments.
            var syscolumnsView = backupViews.GetView(42);
            var systypesView = backupViews.GetView(29);
            var sysobjectsView = backupViews.GetView(14);
            var sysidentityColumnsView = backupViews.GetView(57);

            // Seed and increment come from a LEFT JOIN on both object id and column id. A column
            // with no matching row gets nulls there, where the 2000 form gives zeros. A max_length
            // of -1 stays -1, and 100 for nvarchar becomes 50.
            return string.Format(
                @"SELECT
                            c.name AS ColumnName,
                            c.column_id AS ColumnID,
                            c.is_computed AS IsComputed, 
                            c.is_persisted AS IsPersisted,
                            c.is_column_set AS IsColumnSet,
                            c.is_sparse AS IsSparse,
                            c.is_identity AS IsIdentity,
                            c.precision AS Precision,
                            t.name AS TypeName,
                            (CASE WHEN c.max_length>=0 AND basetypes.name IN ('nchar', 'nvarchar') THEN c.max_length/2 ELSE c.max_length END) AS Length,
                            c.scale AS Scale,
                            c.is_nullable AS AllowNulls,
                            c.is_rowguidcol AS IsRowGuidCol,
                            ic.seed_value AS IdentitySeed," + "\n" + @"                            ic.increment_value AS IdentityIncrement,
                            c.default_object_id AS DefaultTextID,
                            c.xml_collection_id AS XmlSchemaCollection
                        FROM {0} c 
                        INNER JOIN {1} o ON c.object_id=o.object_id
                        LEFT JOIN {2} basetypes ON c.system_type_id=basetypes.system_type_id AND basetypes.system_type_id=basetypes.user_type_id
                        LEFT JOIN {2} t ON c.user_type_id=t.user_type_id 
                        LEFT JOIN {3} ic ON ic.object_id=c.object_id AND ic.column_id=c.column_id
                        WHERE o.object_id='{4}'
                        ORDER BY c.object_id, c.column_id"
                    , syscolumnsView.GetName()
                    , sysobjectsView.GetName()
                    , systypesView.GetName()
                    , sysidentityColumnsView.GetName()
                    , objectId);
        }
    }


    /// <summary>
    /// The table definition for the columns the query returns
    /// </summary>
    /// <summary>
    /// The query for the backup's catalog version.
    /// </summary>
    string QueryBase.Sql
    {
        // Sql2000 selects the older template and every other Version gets the 2005 one, as in the
        // other queries.
        get { return backupViews.Version == DbVersion.Sql2000 ? BackupViewSQLServer2000 : BackupViewSQLServer2005; }
    }

    TableDefinition2 QueryBase.TableDefinition
    {
        get
        {
            // Built once and cached. The 17 Add calls follow the SELECT order, so each entry lines
            // up with the same position in either template.
            if (tableDefinition == null)
            {
                tableDefinition = new TableDefinition2();
                tableDefinition.Add(new ColumnDefinition2("ColumnName", 1, 128, "ColumnName"));
                tableDefinition.Add(new ColumnDefinition2("ColumnID", 0, 0, "ColumnID"));
                tableDefinition.Add(new ColumnDefinition2("IsComputed", 2, 0, "IsComputed"));
                tableDefinition.Add(new ColumnDefinition2("IsPersisted", 2, 0, "IsPersisted"));
                tableDefinition.Add(new ColumnDefinition2("IsColumnSet", 2, 0, "IsColumnSet"));
                tableDefinition.Add(new ColumnDefinition2("IsSparse", 2, 0, "IsSparse"));
                tableDefinition.Add(new ColumnDefinition2("IsIdentity", 2, 0, "IsIdentity"));
                tableDefinition.Add(new ColumnDefinition2("Precision", 0, 0, "Precision"));
                tableDefinition.Add(new ColumnDefinition2("TypeName", 1, 128, "TypeName"));
                tableDefinition.Add(new ColumnDefinition2("Length", 0, 0, "Length"));
                tableDefinition.Add(new ColumnDefinition2("Scale", 0, 0, "Scale"));
                tableDefinition.Add(new ColumnDefinition2("AllowNulls", 2, 0, "AllowNulls"));
                tableDefinition.Add(new ColumnDefinition2("IsRowGuidCol", 2, 0, "IsRowGuidCol"));
                tableDefinition.Add(new ColumnDefinition2("IdentitySeed", 0, 0, "IdentitySeed"));
                tableDefinition.Add(new ColumnDefinition2("IdentityIncrement", 0, 0, "IdentityIncrement"));
                tableDefinition.Add(new ColumnDefinition2("DefaultTextID", 0, 0, "DefaultTextID"));
                tableDefinition.Add(new ColumnDefinition2("XmlSchemaCollection", 0, 0, "XmlSchemaCollection"));
            }
            return tableDefinition;
        }
    }


    /// <summary>
    /// Supplies the views by number and the Version that decides which template Sql returns.
    /// </summary>
    private readonly DatabaseContext backupViews;
    private TableDefinition2 tableDefinition;
    private readonly int objectId;
}


/// <summary>
/// Makes it possible to translate from SQL Server type codes to CLR types.
/// </summary>
internal sealed class SqlClrTypeMapper : TypeMapperBase
{
    /// <summary>
    /// A switch maps each listed code to a CLR type. Several codes share a result: 60, 106, 108 and
    /// 122 all give Decimal. Codes 40 to 43 give a byte array rather than a date type, so those
    /// values come back as raw bytes.
    /// </summary>
    public Type GetType(int xtype)
    {
        switch (xtype)
        {
            //image
            case 34: return typeof(System.Byte[]);

            //text
            case 35: return typeof(System.String);

            //uniqueidentifier
            case 36: return typeof(System.Guid);

            //date, time, datetime2, datetimeoffset
            case 40:
            case 41:
            case 42:
            case 43: return typeof(System.Byte[]);

            //tinyint
            case 48: return typeof(byte);

            //smallint
            case 52: return typeof(System.Int16);

            //int
            case 56: return typeof(int);

            //smalldatetime
            case 58: return typeof(DateTime);

            //real
            case 59: return typeof(System.Single);

            //money
            case 60: return typeof(System.Decimal);

            //datetime
            case 61: return typeof(DateTime);

            //float
            case 62: return typeof(System.Double);

            //sql_variant
            case 98: return typeof(object);

            //ntext
            case 99: return typeof(System.String);

            //bit
            case 104: return typeof(System.Boolean);

            //decimal
            case 106: return typeof(System.Decimal);

            //numeric
            case 108: return typeof(System.Decimal);

            //smallmoney
            case 122: return typeof(System.Decimal);

            //bigint
            case 127: return typeof(System.Int64);

            //varbinary
            case 165: return typeof(System.Byte[]);

            //varchar
            case 167: return typeof(System.String);

            //binary
            case 173: return typeof(System.Byte[]);

            //char
            case 175: return typeof(string);

            //timestamp
            case 189: return typeof(System.Byte[]);

            //nvarchar
            case 231: return typeof(System.String);

            //nchar
            case 239: return typeof(System.String);

            //xml
            case 241: return typeof(System.Data.SqlTypes.SqlXml);
        }


        // Reached by every code without a case, for example 240. It gives the same result as
        // sql_variant (98).
        return typeof(System.Object);
    }

}
