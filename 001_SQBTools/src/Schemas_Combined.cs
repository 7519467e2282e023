/*
 * Turns catalog rows into table schemas. TableSchema bundles a table's rowset schemas, its column
 * descriptors and a BiDictionary built from a hobt-to-column map. LegacySchemaProvider answers
 * lookups from sysobjects, sysusers and sysindexes, while SchemaProvider uses sysclsobjs,
 * sysschobjs, sysallocunits and sysrowsets. Both run SQL against the ISysTableStore, so the tables
 * they query must already be loaded into it. Both build rowset schemas with the page provider's
 * default collation and create their IndexFinder lazily.
 */
using System;
using System.Collections.Generic;
using System.Data;

internal sealed partial class TableSchema : TableDefinitionBase
{
    public ColumnBase2[] Columns { get; private set; }

    /// <summary>
    /// Built anew on every get. Entries that are null or have a null Name are left out, and two
    /// columns with the same name make Dictionary.Add throw ArgumentException.
    /// </summary>
    public Dictionary<string, ColumnBase2> ColumnNameMap
    {
        get
        {
            var d = new Dictionary<string, ColumnBase2>(Columns.Length);

            foreach (var v in Columns)
            {
                if ((v != null) && (v.Name != null))
                    d.Add(v.Name, v);
            }
            return d;
        }
    }
    public int ColumnCount { get; private set; }

    private readonly BiDictionary<int, int> _hobtToColumnLookup;


    /// <summary>
    /// The arrays are stored by reference as given. hobtColumnMap is wrapped in a BiDictionary and
    /// exposed through HobtColumnMap.
    /// </summary>
    public TableSchema(RowsetSchemaBase[] hobts, ColumnBase2[] columns, Dictionary<int, int> hobtColumnMap, int colCount)
    {
        _hobts = hobts;
        Columns = columns;
        _hobtToColumnLookup = new BiDictionary<int, int>(hobtColumnMap);
        ColumnCount = colCount;
    }

    /// <summary>
    /// Keyed by ColNum and rebuilt on each get. Unlike ColumnNameMap, it does not skip null
    /// entries, so a null column throws NullReferenceException, and a repeated ColNum throws
    /// ArgumentException.
    /// </summary>
    public Dictionary<int, ColumnBase2> ColumnIDMap
    {
        get
        {
            var d = new Dictionary<int, ColumnBase2>();
            foreach (var v in Columns)
            {
                d.Add(v.ColNum, v);
            }
            return d;
        }
    }

    public BiDictionary<int, int> HobtColumnMap
    {
        get { return _hobtToColumnLookup; }
    }

    public RowsetSchemaBase[] Hobts
    {
        get { return _hobts; }
    }
    private readonly RowsetSchemaBase[] _hobts;

    private readonly int _droppedColumn = -1;

    /// <summary>
    /// Returns a new schema over copies of the column list and the map, sharing the same Hobts
    /// array, with ColumnCount carried over unchanged. For example, with _droppedColumn 3,
    /// Columns[2] is removed from the list and key 2 is removed from the map; at -1 both copies
    /// stay whole.
    /// </summary>
    public TableSchema WithoutDroppedColumn()
    {
        var columns = new List<ColumnBase2>(Columns);
        var hobtColumnMap = new Dictionary<int, int>(_hobtToColumnLookup);
        int colCount = ColumnCount;
        if (_droppedColumn > -1)
        {
            columns.Remove(Columns[_droppedColumn - 1]);
            hobtColumnMap.Remove(_droppedColumn - 1);
        }
        return new TableSchema(_hobts, columns.ToArray(), hobtColumnMap, colCount);
    }
}

internal sealed class LegacySchemaProvider : ISchemaProvider
{
    private IPageProvider _pageProvider;
    private ISysTableStore _sysTableStore;
    private IndexFinder _indexProvider;

    public LegacySchemaProvider(IPageProvider pageProvider, ISysTableStore sysTableStore)
    {
        _pageProvider = pageProvider;
        _sysTableStore = sysTableStore;
    }

    /// <summary>
    /// Each call builds a new HeapSchema from the store and the provider's default collation;
    /// nothing is cached.
    /// </summary>
    public RowsetSchemaBase GetHobtSchema(AllocationUnitId auID)
    {
        return new HeapSchema(auID, _sysTableStore, _pageProvider.DefaultCollationID);
    }

    /// <summary>
    /// The index id is fixed at 1, so the schema is built for AllocationUnitId(1, objectID)
    /// directly, without asking sysindexes as GetAllocUnitID does.
    /// </summary>
    public TableSchema GetTableSchema(uint objectID)
    {
        ushort indexId = 1;
        return new TableSchema(GetHobtSchema(new AllocationUnitId(indexId, objectID)));
    }

    /// <summary>
    /// Requires a bootstrapped store and returns 0, rather than throwing, when no object matches. A
    /// null or empty schema limits the search to uid 1; otherwise the uid comes from sysusers by
    /// schema name.
    /// </summary>
    public uint GetObjectID(string schema, string name)
    {
        if (!_sysTableStore.Bootstrapped)
            throw new ApplicationException("SysTableStore not bootstrapped");

        using (IDbCommand cmd = _sysTableStore.CreateCommand())
        {
            if (string.IsNullOrEmpty(schema))
                cmd.CommandText = "SELECT id FROM sysobjects WHERE name=@name AND uid=1";
            else
                cmd.CommandText = "SELECT id FROM sysobjects WHERE name=@name AND uid IN (SELECT uid FROM sysusers WHERE name=@schema);";

            DataStoreBase.AddParameter(cmd, "@name", name);
            DataStoreBase.AddParameter(cmd, "@schema", schema);
            using (IDataReader r = cmd.ExecuteReader())
            {
                if (!r.Read())
                    return 0;

                return (uint)r.GetInt32(0);
            }
        }
    }

    /// <summary>
    /// Created on first access and reused after that. The store is passed on as
    /// SystemCatalogLoader, which yields null if it is some other ISysTableStore.
    /// </summary>
    public IndexFinder IndexProvider
    {
        get
        {
            if (_indexProvider == null)
                _indexProvider = new IndexProvider(_pageProvider, this, _sysTableStore as SystemCatalogLoader);
            return _indexProvider;
        }
    }

    /// <summary>
    /// Asks sysindexes for an indid of 0 or 1 for the object and uses the first row returned,
    /// throwing ArgumentException when there is none. The Int16 indid becomes the first argument of
    /// AllocationUnitId.
    /// </summary>
    public AllocationUnitId GetAllocUnitID(uint objectID)
    {
        ushort indexId;
        using (IDbCommand cmd = _sysTableStore.CreateCommand())
        {
            cmd.CommandText = "SELECT indid FROM sysindexes WHERE id=@id AND indid <= 1;";
            DataStoreBase.AddParameter(cmd, "@id", objectID);
            using (IDataReader r = cmd.ExecuteReader())
            {
                if (!r.Read())
                    throw new ArgumentException(string.Format("No object found with object ID {0}", objectID));

                indexId = (ushort)r.GetInt16(0);
            }
        }
        return new AllocationUnitId(indexId, objectID);
    }
}

internal sealed partial class SchemaProvider : ISchemaProvider
{
    private IPageProvider _pageProvider;
    private ISysTableStore _sysTableStore;
    private IndexFinder _indexProvider;

    public SchemaProvider(IPageProvider pageProvider, ISysTableStore sysTableStore)
    {
        _pageProvider = pageProvider;
        _sysTableStore = sysTableStore;
    }

    /// <summary>
    /// Builds a new HobtSchema per call from the store and the default collation.
    /// </summary>
    public RowsetSchemaBase GetHobtSchema(AllocationUnitId rowsetID)
    {
        return new HobtSchema(rowsetID, _sysTableStore, _pageProvider.DefaultCollationID);
    }

    /// <summary>
    /// Resolves the schema name to an id, then the object name within it, and throws
    /// ApplicationException if either lookup finds nothing. A null schema skips sysclsobjs and uses
    /// id 4 directly, which lets SystemCatalogLoader2 resolve sysclsobjs itself before that table
    /// is loaded. An empty string is treated as dbo and looked up like any other name.
    /// </summary>
    public uint GetObjectID(string schema, string name)
    {
        int schemaId;
        if (schema == null)
        {
            schemaId = 4;
        }
        else
        {
            if (schema.Length == 0)
                schema = "dbo";

            using (IDbCommand cmd = _sysTableStore.CreateCommand())
            {
                cmd.CommandText = "SELECT id FROM sysclsobjs WHERE name=@name AND class=50;";
                DataStoreBase.AddParameter(cmd, "@name", schema);
                using (IDataReader r = cmd.ExecuteReader())
                {
                    if (!r.Read())
                        throw new ApplicationException(string.Format("Couldn't locate schema with name '{0}'", schema));

                    schemaId = r.GetInt32(0);
                }
            }
        }

        int objectId;
        using (IDbCommand cmd = _sysTableStore.CreateCommand())
        {
            cmd.CommandText = "SELECT id FROM sysschobjs WHERE name=@name AND nsid=@schemaID;";
            DataStoreBase.AddParameter(cmd, "@name", name);
            DataStoreBase.AddParameter(cmd, "@schemaID", schemaId);
            using (IDataReader r = cmd.ExecuteReader())
            {
                if (!r.Read())
                    throw new ApplicationException(string.Format("Couldn't locate object with name '{0}' in schema '{1}' (ID {2})", name, schema, schemaId));

                objectId = r.GetInt32(0);
            }
        }
        return (uint)objectId;
    }

    /// <summary>
    /// Created once on first access; the cast yields null when the store is not a
    /// SystemCatalogLoader2.
    /// </summary>
    public IndexFinder IndexProvider
    {
        get
        {
            if (_indexProvider == null)
                _indexProvider = new IndexCatalogBuilder(_pageProvider, this, _sysTableStore as SystemCatalogLoader2);
            return _indexProvider;
        }
    }

    /// <summary>
    /// The table with the columns of its base rowset.
    /// </summary>
    public TableSchema GetTableSchema(uint objectID)
    {
        // Depends on GetAllocUnitID, so sysallocunits and sysrowsets must already be loaded.
        return new TableSchema(GetHobtSchema(GetAllocUnitID(objectID)));
    }

    public AllocationUnitId GetAllocUnitID(uint objectID)
    {
        AllocationUnitId allocUnitId;
        using (IDbCommand cmd = _sysTableStore.CreateCommand())
        {
            // Joins each allocation unit to the rowset that owns it and keeps rows for the object
            // with idminor 0 or 1 and type 1. The first row's auid becomes the result; if there is
            // no row, ArgumentException is thrown.
            cmd.CommandText = "SELECT auid FROM sysallocunits INNER JOIN sysrowsets ON sysrowsets.rowsetid = sysallocunits.ownerid WHERE idmajor=@idmajor AND idminor<=1 AND type=1;";
            DataStoreBase.AddParameter(cmd, "@idmajor", objectID);
            using (IDataReader r = cmd.ExecuteReader())
            {
                if (!r.Read())
                    throw new ArgumentException(string.Format("Cannot populate system table: no rowset matching ID {0}", objectID));

                allocUnitId = new AllocationUnitId((ulong)r.GetInt64(0));
            }
        }
        return allocUnitId;
    }
}
