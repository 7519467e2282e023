/*
 * Reads SQL Server metadata and raw pages over a live SqlConnection, and turns them into the
 * schema, page and progress objects the rest of the program works with. SqlSchemaLookup resolves a
 * schema and object name to an object ID, then the ID to an allocation unit. It then gets that
 * unit's column layout by constructing a NamedPartitionColumnLoader, whose constructor runs
 * TableColumnLoader.LoadColumns at once. DbccPageProvider fetches 8192-byte pages by running DBCC
 * PAGE, parses the hex dump that arrives through the connection's InfoMessage event, and keeps
 * copies in a first-in, first-out cache. PfsPageLocator and PfsPage use those pages to answer
 * whether a page is allocated; the remaining types hold column, log block, list, progress and page
 * header data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.InteropServices;

/// <summary>
/// Answers ISchemaProvider queries with SELECTs against catalog views on the held connection; the
/// ID lookups throw when their query returns no row.
/// </summary>
class SqlSchemaLookup : ISchemaProvider
{
    private readonly SqlConnection connection;
	private readonly IPageProvider pageProvider;
	private IndexFinder indexFinder;

	/// <summary>
	/// Resolves a name in two queries: first the schema ID, then sys.objects filtered by name and
	/// that schema ID. A null schema skips the first query and uses schema ID 4 directly; an empty
	/// schema is treated as "dbo". Either query throws ApplicationException when nothing matches.
	/// </summary>
	public uint GetObjectID(string schema, string name)
	{
		int schemaID;
		if (schema == null)
		{
			schemaID = 4;
		}
		else
		{
			if (schema.Length == 0)
			{
				schema = "dbo";
			}
			using (SqlCommand command = connection.CreateCommand())
			{                
				command.CommandText = "SELECT ss.schema_id FROM sys.schemas ss WHERE ss.name=@name";
				DataStoreBase.AddParameter(command, "@name", schema);
				using (SqlDataReader reader = command.ExecuteReader())
				{
					if(!reader.Read())
					{
						throw new ApplicationException(string.Format("Couldn't locate schema with name '{0}'", schema));
					}
					schemaID = reader.GetInt32(0);
				}
            }
        }
		
		using(SqlCommand command = connection.CreateCommand())
		{
			command.CommandText = 
				@"SELECT so.object_id FROM sys.objects so WHERE so.name=@name AND so.schema_id=@schemaID;";
			DataStoreBase.AddParameter(command, "@name", name);
			DataStoreBase.AddParameter(command, "@schemaID", schemaID);
			using (SqlDataReader r = command.ExecuteReader())
			{
				if (!r.Read())
					throw new ApplicationException(string.Format("Couldn't locate object with name '{0}' in schema '{1}' (ID {2})",name,schema,schemaID));
				else
					return (uint)r.GetInt32(0);
			}
		}
	}

	/// <summary>
	/// Construction runs the column and IAM queries immediately, so a missing-row error surfaces
	/// here. The version is fixed at Sql2008, and the page provider only supplies the default
	/// collation for columns that have none of their own.
	/// </summary>
	public RowsetSchemaBase GetHobtSchema(AllocationUnitId auID)
	{
		return new NamedPartitionColumnLoader(DbVersion.Sql2008, connection, auID, pageProvider.DefaultCollationID);
	}

	/// <summary>
	/// Chains the lookups: object ID to allocation unit through GetAllocUnitID, unit to column
	/// layout through GetHobtSchema, and the layout wrapped in a TableSchema.
	/// </summary>
	public TableSchema GetTableSchema(uint objectID)
	{
		return new TableSchema(GetHobtSchema(GetAllocUnitID(objectID)));
	}

	public IndexFinder IndexProvider
	{
		get { return indexFinder; }
	}

	/// <summary>
	/// Takes the first row among the object's partitions with index_id at most 1 joined to
	/// allocation units of type 1; if several partitions match, only the first returned row is
	/// used. No row raises ArgumentException.
	/// </summary>
	public AllocationUnitId GetAllocUnitID(uint objectID)
	{
		// use the system_internals_allocation_units DMV
		// which holds allocations on indexes, text/image pages
		// and this one
		using(SqlCommand command = connection.CreateCommand())
		{
			command.CommandText = 
				@"SELECT 
                        iau.allocation_unit_id 
                      FROM sys.system_internals_allocation_units iau
                      INNER JOIN sys.partitions sp ON sp.partition_id = iau.container_id 
                      WHERE sp.object_id=@objectID AND sp.index_id<=1 AND iau.type=1;";
			// The uint ID is cast back to int to match the signed object_id column.
			DataStoreBase.AddParameter(command, "@objectID", (int)objectID);
			using(SqlDataReader reader = command.ExecuteReader())
			{
				if (!reader.Read())
					throw new ArgumentException(string.Format("Cannot populate system table: no rowset matching ID {0}", objectID));
				else
					return new AllocationUnitId((ulong)reader.GetInt64(0));
			}
		}
	}
}

abstract partial class TableColumnLoader : RowsetSchemaBase
{
	
    protected readonly SqlConnection connection;
	/// <summary>
	/// Filled once by LoadColumns from the lists built there; these arrays are null until that
	/// call.
	/// </summary>
	private IColumn[] fixedColumns;
	private IColumn[] variableColumns;
	private IColumn[] nullColumns;
	/// <summary>
	/// Highest ColNum seen during LoadColumns, plus one when a hidden column was found.
	/// </summary>
	private int columnCount = 0;

	public override IColumn[] FixedColumns
	{
		get
		{
			return this.fixedColumns;
		}
	}

	public override IColumn[] VariableColumns
	{
		get
		{
			return this.variableColumns;
		}
	}

	public override int ColumnCount
	{
		get
		{
			return this.columnCount;
		}
	}

	/// <summary>
	/// Each override returns an open reader whose eleven columns must appear in the ordinal order
	/// LoadColumns reads them; LoadColumns disposes the reader.
	/// </summary>
	protected abstract IDataReader GetHobtColumnReader(ulong rowsetID);
	/// <summary>
	/// Must return a row holding a six-byte first IAM page and then the allocation unit ID as a
	/// bigint.
	/// </summary>
	protected abstract IDataReader GetIAMReader(ulong rowsetID);

    /// <summary>
    /// Builds the column arrays from the HoBT column reader, then reads the first IAM page and
    /// rowset ID from the IAM reader. Each column row goes into exactly one list by the sign of its
    /// Xoffset: positive to fixed, negative to variable, zero to the null list. The IAM step throws
    /// ApplicationException when no row comes back, while the column step accepts zero rows and
    /// leaves all arrays empty.
    /// </summary>
    protected void LoadColumns(AllocationUnitId rowsetID, int defaultCollationID)
	{
		List<IColumn> fixedCols = new List<IColumn>();
		List<IColumn> varCols = new List<IColumn>();
		List<IColumn> nullCols = new List<IColumn>();

		// get HoBT columns
		using (IDataReader r = this.GetHobtColumnReader(rowsetID.RawValue))
		{
			// Reset so each load counts from zero.
			this.columnCount = 0;

			while (r.Read())
			{
				// first get columns at leaf level

				int                    partition_column_id = r.GetInt32(0);
				short                                 xtype = r.GetInt16(1);
				short                                   col = r.GetInt16(6);
				byte                               maxlength = r.GetByte(5);
				string name = r.IsDBNull(4) ? null : r.GetString(4);
				
				byte                               precision = r.GetByte(7);
				byte                                   scale = r.GetByte(8);
				byte                        leaf_bit_position = r.GetByte(3);
				short                              leaf_offset = r.GetInt16(2);
				// A null collation name in column 9 falls back to the database default passed in;
				// any other name is mapped through SqlCollationCatalog for the loader's dbVersion.
				int                       collationIDForColumn = r.IsDBNull(9) ? defaultCollationID : SqlCollationCatalog.GetCollationId(r.GetString(9), dbVersion);

				// Column 10 is passed as-is: PartitionColumnLoader always supplies -1, and
				// NamedPartitionColumnLoader supplies 0 or the in-row length.
				ColumnInfo leaf = new ColumnInfo(partition_column_id, leaf_offset, maxlength, (ColumnType)xtype, name, precision, scale, leaf_bit_position, col, collationIDForColumn, r.GetInt32(10));
			
				// ColumnCount tracks the largest ColNum, not the number of rows, so gaps in
				// numbering still count; ColNums 1, 2 and 5 give 5.
				if (leaf.ColNum > columnCount)
				{
					columnCount = leaf.ColNum;
				}
				if (leaf.Xoffset > 0)
				{
					fixedCols.Add(leaf);
				}
				else if (leaf.Xoffset < 0)
				{
					// A variable column numbered 0 marks the hidden column. The ColNum maximum
					// never counts it, so it is added once after the loop.
					if (leaf.ColNum == 0)
					{
						this.hasHiddenColumn = true;
					}
					varCols.Add(leaf);
				}
				else if (leaf.Xoffset == 0)
				{
					nullCols.Add(leaf);
				}
			}
			
			// Example: ColNums 0, 1 and 2, with the 0 in the variable list, give a count of 2 in
			// the loop and 3 after this step.
			if(this.hasHiddenColumn)
			{
				columnCount++;
			}
		}

		this.fixedColumns = fixedCols.ToArray();
		this.variableColumns = varCols.ToArray();
		this.nullColumns = nullCols.ToArray();

		// find the initial IAM page
		using (IDataReader r = this.GetIAMReader(rowsetID.RawValue))
		{
			// expect one row returned, therefore one right at first
			if (!r.Read())
			{
				throw new ApplicationException(string.Format("Couldn't locate entry for HoBT {0} in allocations table", rowsetID));
			}
			
			// The query casts first_iam_page to BINARY(6), so exactly six bytes are copied into
			// the PageId.
			byte[] rawPageID = new byte[6];
			r.GetBytes(0, 0, rawPageID, 0, rawPageID.Length);
			this.FirstIam = new PageId(rawPageID, 0);
			
			// RowsetId comes from the allocation unit row returned, not from the ID passed in.
			this.RowsetId = new AllocationUnitId((ulong)r.GetInt64(1));
		}
	}
}

/// <summary>
/// Loads columns without names: the name column is selected as null, so every ColumnInfo gets a
/// null name, and the last column is always -1.
/// </summary>
class PartitionColumnLoader : TableColumnLoader
{
    public PartitionColumnLoader(DbVersion version, SqlConnection conn, AllocationUnitId rowsetID, int defaultCollationID) : base(version, conn)
	{
		this.LoadColumns(rowsetID, defaultCollationID);
	}

	/// <summary>
	/// Column 0 is partition_column_id when leaf_null_bit is 0 and the null bit otherwise, and rows
	/// are sorted by that same value.
	/// </summary>
	protected override IDataReader GetHobtColumnReader(ulong rowsetID)
	{
		using(SqlCommand command = connection.CreateCommand())
		{
			command.CommandText = @"SELECT 
                            (CASE WHEN ipc.leaf_null_bit = 0 THEN ipc.partition_column_id ELSE ipc.leaf_null_bit END), 
                            ipc.leaf_offset, 
                            ipc.leaf_null_bit, 
                            ipc.leaf_bit_position, 
                            null,
                            ipc.system_type_id, 
                            ipc.max_length,                             
                            ipc.precision, 
                            ipc.scale,       
                            ipc.collation_name,
                            -1 AS int
                      FROM sys.system_internals_partition_columns ipc 
                      WHERE ipc.partition_id=@allocation_unit_id 
                      ORDER BY (CASE WHEN ipc.leaf_null_bit = 0 THEN ipc.partition_column_id ELSE ipc.leaf_null_bit END)";
			DataStoreBase.AddParameter(command, "@allocation_unit_id", (long)rowsetID);
			return command.ExecuteReader();
		}
	}

	/// <summary>
	/// Looks up allocation units of type 1 whose container_id equals the given ID; LoadColumns
	/// reads only the first row.
	/// </summary>
	protected override IDataReader GetIAMReader(ulong rowsetID)
	{
		using (SqlCommand command = connection.CreateCommand())
		{
			command.CommandText = @"
                                select 
                                    CAST(iau.first_iam_page AS BINARY(6)), 
                                    iau.allocation_unit_id  
                                from sys.system_internals_allocation_units iau
                                where iau.container_id = @containerID and type=1";
			DataStoreBase.AddParameter(command, "@containerID", (long)rowsetID);
			return command.ExecuteReader();
		}
	}
}

/// <summary>
/// Same flow as PartitionColumnLoader, but joins sys.partitions and sys.columns to fill in column
/// names and reports the in-row length.
/// </summary>
class NamedPartitionColumnLoader : TableColumnLoader
{
    public NamedPartitionColumnLoader(DbVersion version, SqlConnection conn, AllocationUnitId rowsetID, int defaultCollationID) : base(version, conn)
	{
		this.LoadColumns(rowsetID, defaultCollationID);
	}
	
	protected override IDataReader GetHobtColumnReader(ulong rowsetID)
	{
        using (SqlCommand command = connection.CreateCommand())
        {
            // The left join to sys.columns yields a null name when no column matches, and
            // LoadColumns keeps it as null. The last column is 0 when max_inrow_length equals
            // max_length and the in-row length otherwise. The filter sp.index_id <= 1 drops rows
            // whose partition is not found, because a null index_id fails the comparison.
            command.CommandText =
@"SELECT
                        (CASE WHEN spc.leaf_null_bit = 0 THEN spc.partition_column_id ELSE spc.leaf_null_bit END),
                        spc.leaf_offset AS offset,
                        spc.leaf_null_bit AS nullbit,
                        spc.leaf_bit_position AS bitpos,
                        sc.name as name,
                        spc.system_type_id as xtype,
                        spc.max_length as length,
                        spc.precision as precision,
                        spc.scale as scale,
                        spc.collation_name as collation_name,
                        (CASE spc.max_inrow_length WHEN spc.max_length THEN 0 ELSE spc.max_inrow_length END) as maxinrowlen
                     from sys.system_internals_partition_columns spc
                     left join sys.partitions sp on sp.partition_id = spc.partition_id
                     left join sys.columns sc on sc.column_id = spc.partition_column_id and sc.object_id = sp.object_id
                     where spc.partition_id = @allocation_unit_id  and sp.index_id <= 1 
                     ORDER BY (CASE WHEN spc.leaf_null_bit = 0 THEN spc.partition_column_id ELSE spc.leaf_null_bit END)
                        ";
            DataStoreBase.AddParameter(command, "@allocation_unit_id", (long)rowsetID);
            return command.ExecuteReader();
        }
	}
	
	/// <summary>
	/// Same query as in PartitionColumnLoader: the first IAM page as six bytes, then the allocation
	/// unit ID.
	/// </summary>
	protected override IDataReader GetIAMReader(ulong rowsetID)
	{
		using(SqlCommand command = connection.CreateCommand())
		{
			command.CommandText = @"
                                select 
                                    CAST(iau.first_iam_page AS BINARY(6)), 
                                    iau.allocation_unit_id  
                                from sys.system_internals_allocation_units iau
                                where iau.container_id = @containerID and type=1";
			DataStoreBase.AddParameter(command, "@containerID", (long)rowsetID);
			return command.ExecuteReader();
		}
	}
}

partial class DbccPageProvider : IPageProvider
{
    private readonly SqlConnection connection;
	/// <summary>
	/// Cached page bytes keyed by page ID; pageOrder records insertion order so CachePage can evict
	/// the oldest entry.
	/// </summary>
	private readonly Dictionary<PageId,byte[]> pageCache;
	private readonly LinkedList<PageId> pageOrder;
	
	/// <summary>
	/// Set by OnInfoMessage while DBCC PAGE runs, and cleared to null on the failure and success
	/// paths that follow it.
	/// </summary>
	private SqlErrorCollection infoMessages;

	/// <summary>
	/// Replaces rather than appends, so only the message collection from the most recent event is
	/// kept for parsing.
	/// </summary>
	private void OnInfoMessage(object sender, SqlInfoMessageEventArgs e)
	{
		infoMessages = e.Errors;
	}
	
	/// <summary>
	/// Copies a page into targetArray, which must hold at least 8192 bytes, straight from the cache
	/// on a hit. Otherwise it turns the trace flag on, runs DBCC PAGE with InfoMessage subscribed,
	/// turns the flag off and parses the captured messages as a hex dump. Returns false when the
	/// trace flag cannot be set, DBCC PAGE fails, no messages arrive or no "Memory Dump" line is
	/// found. The page is cached only on success.
	/// </summary>
	public bool GetPage(PageId pfid, byte[] targetArray)
	{
		// See if we have the page cached
		if(pageCache.ContainsKey(pfid))
		{
			byte[] cached = pageCache[pfid];
			Buffer.BlockCopy(cached, 0, targetArray, 0, 8192);
			return true;
		}

		// Not cached - retrieve it from the Database
		using(SqlCommand command = connection.CreateCommand())
		{
			command.CommandType = CommandType.Text;
			// If this command fails, the method returns before subscribing to InfoMessage, so
			// nothing needs undoing.
			command.CommandText = "DBCC TRACEON(3604)";
			try
			{
				command.ExecuteNonQuery();
			}
			catch(Exception)
			{
				// We are not in a Sys-admin role, this will not work
                return false;
			}
		}

		// Subscribed only around the DBCC PAGE command, so the messages captured are its dump
		// lines.
		connection.InfoMessage += OnInfoMessage;

		bool success = true;
		using(SqlCommand command = connection.CreateCommand())
		{
			command.CommandType = CommandType.Text;
			// The database name is bracket-quoted with any ] doubled, so a name like a]b becomes
			// [a]]b]; the file and page numbers come from the PageId.
			command.CommandText = string.Format("DBCC PAGE ([{0}], {1}, {2}, 2)", connection.Database.Replace("]", "]]"), pfid.GetFileId().ToString(), pfid.GetPageNo().ToString());
			try
			{
				command.ExecuteNonQuery();
			}
			catch(Exception)
			{
				success = false;
			}
		}

		// Unsubscribed before the trace-off command, so that command's messages cannot replace the
		// captured dump.
		connection.InfoMessage -= OnInfoMessage;

		// Runs even after a failed DBCC PAGE so the flag is turned off; a failure here is ignored.
		using(SqlCommand command = connection.CreateCommand())
		{
			command.CommandType = CommandType.Text;
			command.CommandText = "DBCC TRACEOFF(3604)";
			try
			{
				command.ExecuteNonQuery();
			}
			catch(Exception)
			{
				// We will assume that we are not in a OwnerPrivilage role
			}
		}

		if(!success)
		{
			this.infoMessages = null;
			return false;
		}

		if(infoMessages == null)
		{
			return false;
		}

		// The dump starts on the message after the one containing "Memory Dump", and exactly 512
		// lines are read from there.
		int firstLine = -1;
		int i;
		for(i = 0; i < infoMessages.Count; i++)
		{
			if(infoMessages[i].Message.Contains("Memory Dump"))
			{
				firstLine = i + 1;
				break;
			}
		}
		// 512 lines of 16 bytes each give the 8192 bytes of a page.
		int lastLine = firstLine + 512;

		if(firstLine < 0)
		{
			infoMessages = null;
			return false;
		}

		int lineNum = firstLine;
		int byteNum = 0;
		for(; lineNum < lastLine; lineNum++)
		{
			// Each dump line is cut to the 35 characters starting four past its first colon, then
			// spaces are removed and the text is lowercased so a to f can be decoded; the loop
			// below reads the first 32 characters left.
			string theLine = infoMessages[lineNum].Message.Substring(infoMessages[lineNum].Message.IndexOf(':') + 4, 35).Replace(" ", "").ToLower();
			for (int j = 0; j < 32; j+=2)
			{
				char c1 = theLine[j];
				char c2 = theLine[j+1];
				// Two hex digits make one byte: the first goes into the high nibble and the second
				// is added, so "4f" gives 4 << 4 = 64 plus 15 = 79. byteNum advances once per
				// pair, 16 times per line.
				targetArray[byteNum] = (byte)(((c1 >= 'a' && c1 <= 'f') ? ( c1 - 'a' + 10 ) : ( c1 - '0' )) << 4);
				targetArray[byteNum++] += (byte)((c2 >= 'a' && c2 <= 'f') ? ( c2 - 'a' + 10 ) : ( c2 - '0' ));
			}
		}

		// Only reached for pages not already cached, which keeps pageCache.Add from meeting a
		// duplicate key.
		this.CachePage(pfid, targetArray);

		infoMessages = null;
		return true;
	}

	/// <summary>
	/// When more than 512 pages are cached, the oldest by insertion is removed and its buffer
	/// reused for the new page; otherwise a new 8192-byte buffer is allocated. The cache therefore
	/// levels off at 513 entries, and cache hits do not change the eviction order.
	/// </summary>
	private void CachePage(PageId pfid, byte[] targetArray)
	{
		PageId toBeRemoved;
		byte[] newPageBytes;
		if(pageCache.Count > 512)
		{
			// We have greater than 512 cached pages - therefore we must make space
			// Currently just do a FIFO removal
			toBeRemoved = pageOrder.First.Value;
			pageOrder.RemoveFirst();
			newPageBytes = pageCache[toBeRemoved];
			pageCache.Remove(toBeRemoved);
		}
		else
		{
			newPageBytes = new byte[8192];
		}

		Buffer.BlockCopy(targetArray, 0, newPageBytes, 0, 8192);

		pageCache.Add(pfid, newPageBytes);
		pageOrder.AddLast(pfid);
	}

	/// <summary>
	/// Queried on every read rather than stored. An empty collation name gives 0; any other name is
	/// mapped through SqlCollationCatalog.
	/// </summary>
	public int DefaultCollationID
	{
		get
		{
			using(SqlCommand command = connection.CreateCommand())
			{
				command.CommandText = "SELECT DATABASEPROPERTYEX(@database, 'Collation')  SQLCollation";
				command.Parameters.AddWithValue("@database", connection.Database);
				using(SqlDataReader reader = command.ExecuteReader())
				{
					reader.Read();
					string collationName = reader.GetString(0);
                    if (!string.IsNullOrEmpty(collationName))
                        return SqlCollationCatalog.GetCollationId(collationName, dbVersion);
                    else
                        return 0;
				}
			}
		}
	}

	/// <summary>
	/// This provider has no FILESTREAM source and always returns null.
	/// </summary>
	public IFileStreamSource SQLFileStream
	{
		get { return null; }
	}
}

/// <summary>
/// Fills a local store from the live database: Initialise writes the default collation and
/// full-text flag into a properties table, then marks the store as initialised and bootstrapped.
/// </summary>
class MetaInformationInitialiser : DataStoreBase
{
    private readonly SqlConnection connection;
    protected override AllocationRowProvider GetRowProvider(IPageProvider pageProvider)
    {
        return new AllocationRowProvider(pageProvider, true);
    }

    public override void InitialiseMetaInformation(IPageProvider pageProvider, IProgressTracker tracker)
    {
        Initialise(pageProvider, tracker);
    }

    /// <summary>
    /// Creates the properties table, reads the full-text setting from SQL Server, then inserts one
    /// row holding the page provider's default collation ID and that flag.
    /// </summary>
    private void StoreDatabaseProperties(IPageProvider pageProvider)
    {
        // Create table to store information in
        using (IDbCommand command = sqLiteConnection.CreateCommand())
        {
            command.CommandText = "CREATE TABLE " + PropertyKeys.DbPropertiesKey + "(CollationID int, FullTextEnabled boolean)";
            command.ExecuteNonQuery();
        }

        bool fullTextEnabled;
        using (SqlCommand command = connection.CreateCommand())
        {
            command.CommandText = "SELECT DATABASEPROPERTY(@Database,'IsFulltextEnabled')";
            DataStoreBase.AddParameter(command, "@Database", connection.Database);
            
            using (SqlDataReader reader = command.ExecuteReader())
            {
                // No row means the property could not be read, and full text is treated as
                // disabled; only a value of exactly 1 counts as enabled.
                if (!reader.Read())
                {
                    fullTextEnabled = false;
                }
                else
                {
                    fullTextEnabled = ((reader.GetInt32(0) == 1));
                }
            }
        }

        // Write Default collation and FTS status
        using (IDbCommand command = sqLiteConnection.CreateCommand())
        {
            command.CommandText = "INSERT INTO " + PropertyKeys.DbPropertiesKey +
                                     " VALUES(@collationID,@fullTextEnabled)";
            DataStoreBase.AddParameter(command, "@collationID", pageProvider.DefaultCollationID);
            DataStoreBase.AddParameter(command, "@fullTextEnabled", fullTextEnabled);
            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Writes the database properties before setting both flags, so an exception from those queries
    /// leaves the flags unset.
    /// </summary>
    public override void Initialise(IPageProvider pageProvider, IProgressTracker tracker)
    {
        StoreDatabaseProperties(pageProvider);

		isInitialised = true;
		isBootstrapped = true;
    }

	/// <summary>
	/// Looks the table up with a null schema, which makes GetObjectID use schema ID 4. It then
	/// reads the rows from the IAM chain of the first HoBT and hands the columns and rows to
	/// CreateSysTable.
	/// </summary>
	private void LoadSystemTable(string tableName, ISchemaProvider systemTables, IamRowReader fileViewer)
	{
		uint objectId = systemTables.GetObjectID(null, tableName);
		TableSchema pfcAccessTable = systemTables.GetTableSchema(objectId);
        base.CreateSysTable(tableName, pfcAccessTable.Columns, fileViewer.GetTableRowsFromIAM(pfcAccessTable.Hobts[0].RowsetId, pfcAccessTable, null));
	}

	/// <summary>
	/// Returns PageId.Empty rather than throwing when no allocation unit has the given container
	/// ID; with several matches, only the first row is used.
	/// </summary>
	private PageId GetFirstIamPage(AllocationUnitId rowsetID)
	{
		// get the initial IAM page
		using (SqlCommand command = connection.CreateCommand())
		{                
			command.CommandText = "SELECT iau.first_iam_page FROM sys.system_internals_allocation_units iau WHERE iau.container_id=@auID;";
			DataStoreBase.AddParameter(command, "@auID", rowsetID.RawValue);
			using (SqlDataReader reader = command.ExecuteReader())
			{
				if(!reader.Read())
				{
                    return PageId.Empty;
				}
			
				byte[] rawPageID = new byte[6];
				reader.GetBytes(0, 0, rawPageID, 0, rawPageID.Length);
				return new PageId(rawPageID, 0);
			}
		}
	}
}

/// <summary>
/// Holds a copy of one PFS page and answers allocation queries for the 8088 pages it maps, starting
/// at its own page number. A page numbered 1 is treated as mapping from page 0, so that PFS page
/// covers pages 0 to 8087.
/// </summary>
sealed class PfsPage : PageReaderBase
{
    private byte[] pageBytes;
    private uint firstPageId;
    
	public PfsPage(byte[] bytes)
	{
		ParseHeader(bytes);
		// Copies the bytes so later reuse of the caller's buffer does not change this page.
		pageBytes = new byte[8192];
		Buffer.BlockCopy(bytes, 0, pageBytes, 0, pageBytes.Length);
		firstPageId = header.CurrentPage.GetPageNo();
		if (firstPageId == 1)
		{
			firstPageId = 0;
		}
	}
	
	/// <summary>
	/// A page counts as allocated when bit 0x40 of its PFS byte is set.
	/// </summary>
	public bool IsPageAllocated(PageId ps)
	{
		return (GetPfsByte(ps) & 0x40) > 0;
	}

	/// <summary>
	/// Each mapped page has one byte, at index 100 plus its distance from firstPageId: with
	/// firstPageId 8088, page 8100 reads index 112. Pages in another file or outside the range
	/// throw ArgumentException.
	/// </summary>
	private byte GetPfsByte(PageId ps)
	{
		if (ps.GetFileId() != header.CurrentPage.GetFileId() || ps.GetPageNo() < firstPageId || ps.GetPageNo() > (firstPageId + 8088u))
		{
			throw new ArgumentException(string.Format("Page {0} isn't mapped by PFS map on page {1}", ps, header.CurrentPage));
		}
		return this.pageBytes[100u + (ps.GetPageNo() - firstPageId)];
	}

	public ushort FileId
    {
		get { return header.CurrentPage.GetFileId(); }
	}
	
	public uint FirstPageId
    {
		get { return firstPageId; }
	}
	
	/// <summary>
	/// With firstPageId 8088 this is 16175.
	/// </summary>
	public uint LastPageId
    {
		get { return (firstPageId + 8088u - 1u); }
	}
	
	/// <summary>
	/// Requires the same file and a page number above FirstPageId and no greater than LastPageId.
	/// </summary>
	public bool Covers(PageId ps)
	{
		return (this.FileId == ps.GetFileId() && this.FirstPageId < ps.GetPageNo() && !(this.LastPageId < ps.GetPageNo()));
	}
}

/// <summary>
/// Keeps the last PFS page read, so consecutive lookups in the same range fetch nothing new.
/// </summary>
sealed class PfsPageLocator
{
	private PfsPage currentPfsPage;
	private IPageProvider pageProvider;

    public PfsPageLocator(IPageProvider pageProvider)
	{
		this.pageProvider = pageProvider;
	}

	public PfsPage GetPfsPage(PageId ps)
	{
		// A new PFS page is fetched when none is held or the held one does not cover the requested
		// page.
		if (this.currentPfsPage == null || !this.currentPfsPage.Covers(ps))
		{
			// Rounds down to a multiple of 8088: page 20000 gives 2 * 8088 = 16176. Pages below
			// 8088 give 0, which is moved to 1, and PfsPage maps page 1 back to a first page of 0.
			uint offset = 8088u * (ps.GetPageNo() / 8088u);
			if (offset == 0)
			{
				offset = 1;
			}
			byte[] array = new byte[8192];
			bool success = this.pageProvider.GetPage(new PageId(offset, ps.GetFileId()), array);
			if (!success)
			{
				// A failed fetch throws, and currentPfsPage keeps its previous value.
				throw new ArgumentException(string.Format("Unable to get PFS page for page ID {0}", ps));
			}

			currentPfsPage = new PfsPage(array);
		}
		return currentPfsPage;
	}
}

/// <summary>
/// Abstract column contract with no state or logic of its own; SqlColumn implements it from a raw
/// record.
/// </summary>
abstract class ColumnBase : IColumn, IColumnInfo
{
	#region BaseColumn Members
	
	public abstract int BaseColNum { get; }

	public abstract bool BaseKey { get; }

	public abstract bool Descending { get; }

	public abstract bool DuplicateKey { get; }

	#endregion

	public abstract int ColNum { get; set; }
	
	public abstract int Xoffset { get; set; }

	public abstract int OffsetLeaf { get; }

	public abstract int OffsetInt { get; }
	
	public abstract ColumnBase Clone();

	public abstract byte BitPos { get; }
	
	public abstract int NullBitPosition { get; set; }

	public abstract int NullBitPosLeaf { get; }

	public abstract int NullBitPosInt { get; }

	public abstract int GetOffset(bool leaf);

	public abstract ColumnBase2 TableColumn { get; }

    public abstract int Length { get; }

    public abstract byte Precision { get; }

    public abstract byte Scale { get; }

    public abstract string Name { get; }

	public abstract int CollationID { get; }

    public abstract int BaseOrdKey { get; }

	public abstract bool RowCompressed { get; set; }
	
	public abstract int MaxInRowLength { get; }

	public abstract ColumnType Xtype { get; }
}

/// <summary>
/// Column decoded from a fixed-layout record; most overrides are thin views over the decoded
/// fields.
/// </summary>
class SqlColumn : ColumnBase
{
	#region SQL 2000 columns

    public byte systemTypeId;
    public short leafOffset;
    public ushort maxLength;
	public byte precision;
	public byte scale;
	public int collationId;
	public short baseColNum;
	public short offsetValue;
	public short nullBit;
	public short bitPosition;
	public byte nullBitLeaf;
	public byte bitPos;
	public short keyFlags;

    #endregion

	private int colNum;
	
	/// <summary>
	/// Reads the fields at fixed positions from offset: type at +0, leaf offset +2, max length +4,
	/// precision +6, scale +7, collation +8, base column +16, offset +18, null bit +24, bit
	/// position +26, then single bytes at +28, +29 and +30. bytes must hold at least offset + 31
	/// bytes, and ColNum stays -1 until set.
	/// </summary>
	public SqlColumn(byte[] bytes, int offset)
	{
		systemTypeId = bytes[offset];
		leafOffset = System.BitConverter.ToInt16(bytes, offset + 2);
		maxLength = System.BitConverter.ToUInt16(bytes, offset + 4);
		precision = bytes[offset + 6];
		scale = bytes[offset + 7];
		collationId = System.BitConverter.ToInt32(bytes, offset + 8);
		baseColNum = System.BitConverter.ToInt16(bytes, offset + 16);
		offsetValue = System.BitConverter.ToInt16(bytes, offset + 18);
		nullBit = System.BitConverter.ToInt16(bytes, offset + 24);
        bitPosition = System.BitConverter.ToInt16(bytes, offset + 26);
        nullBitLeaf = bytes[offset + 28];
        bitPos = bytes[offset + 29];
        // Only one byte is read, so the flag bits used below come from that byte.
        keyFlags = bytes[offset + 30];
		colNum = -1;
	}
	
	/// <summary>
	/// Used by Clone, which fills every field itself.
	/// </summary>
	private SqlColumn()
	{
	}
	
	#region Implementation of IColumnInfo
	public override int MaxInRowLength
	{
		get { return -1; }
	}

	public override bool RowCompressed
	{
		get { return false; }
        // Reading always gives false; setting throws.
        set { throw new System.InvalidOperationException("RowCompression is a feature of SqlServer 2008 and above."); }
	}
	
	/// <summary>
	/// Copies every decoded field plus colNum and baseOrdKey, so the clone then carries its own
	/// ColNum and flags.
	/// </summary>
	public override ColumnBase Clone()
	{
		SqlColumn clone = new SqlColumn();
		clone.nullBitLeaf = nullBitLeaf;
		clone.bitPos = bitPos;
		clone.maxLength = maxLength;
		clone.collationId = collationId;
		clone.colNum = colNum;
		clone.nullBit = nullBit;
		clone.bitPosition = bitPosition;
		clone.baseColNum = baseColNum;
		clone.offsetValue = offsetValue;
		clone.keyFlags = keyFlags;
		clone.leafOffset = leafOffset;
		clone.systemTypeId = systemTypeId;
		clone.precision = precision;
		clone.scale = scale;
		clone.baseOrdKey = baseOrdKey;
		return clone;
	}
	
	/// <summary>
	/// Flag bits: 1 marks BaseKey, 2 DuplicateKey and 4 Descending; keyFlags 5 is a descending base
	/// key without duplicates.
	/// </summary>
	public override bool Descending { get { return ((this.keyFlags & 4) > 0); } }
	public override bool BaseKey { get { return ((this.keyFlags & 1) > 0); } }
	public override bool DuplicateKey { get { return ((keyFlags & 2) > 0); } }

    /// <summary>
    /// Sets or clears only bit 2, leaving the other flags unchanged.
    /// </summary>
    public void SetDuplicateKey(bool duplicates)
    {
        if (duplicates)
        {
            keyFlags |= 2;
        }
        else
        {
            keyFlags &= ~2;
        }
    }
	
    /// <summary>
    /// The setter accepts only the current value; any other value throws, so the offset stays as
    /// decoded.
    /// </summary>
    public override int Xoffset
	{
		get { return offsetValue; }
		set
		{
			if(offsetValue != value)
			{
                throw new System.ApplicationException("Not expecting SQL 2000 key to change offset");
			}
		}
	}

	public override ColumnBase2 TableColumn { get { return null; } }

    public override int Length { get { return maxLength; } }

    public override int BaseColNum { get { return baseColNum; } }

    public override int ColNum { get { return colNum; } set { colNum = value; } }
    
    public override ColumnType Xtype
    {
        get { return (ColumnType)systemTypeId; }
    }

    public override string Name { get { return null; } }

    public override int OffsetLeaf
    {
        get { return Xoffset; }
    }

    public override int OffsetInt
    {
        get { return Xoffset; }
    }

    public override int GetOffset(bool leafLevel)
    {
        if (!leafLevel)
        {
            return OffsetInt;
        }
        return OffsetLeaf;
    }

    public override byte Precision { get { return precision; } }
    public override byte Scale { get { return scale; } }

    public override byte BitPos { get { return bitPos; } }

    /// <summary>
    /// Derived from ColNum, and assignments are ignored, so set ColNum to change it.
    /// </summary>
    public override int NullBitPosition
    {
        get { return ColNum; }
        set { }
    }

    public override int NullBitPosLeaf { get { return NullBitPosition; } }
    public override int NullBitPosInt { get { return NullBitPosition; } }
    public override int CollationID { get { return this.collationId; } }
	
	#endregion
	#region BaseColumn Members

	private int baseOrdKey;

	public override int BaseOrdKey { get { return baseOrdKey; } }
	
	/// <summary>
	/// baseOrdKey is not read from the record; it stays 0 until set here.
	/// </summary>
	public void SetBaseOrdKey(int ordKey)
	{
		baseOrdKey = ordKey;
	}

    #endregion
}

/// <summary>
/// Holds a log block's header, the extents it occupies, its sequence number and its parity byte,
/// all fixed at construction.
/// </summary>
sealed class LogBlock
{
	public BlockHeader commonBlockHeader;
    private LogBlock.Extent[] extents;
	private short vlfSequenceNumber;
	private byte parity;

	public LogBlock(BlockHeader commonBlockHeader, LogBlock.Extent[] mqtlInfos, short vlfSequenceNumber, byte parity)
	{
		this.commonBlockHeader = commonBlockHeader;
		this.extents = mqtlInfos;
		this.vlfSequenceNumber = vlfSequenceNumber;
		this.parity = parity;
	}

	/// <summary>
	/// Where the block starts in the backup: the offset of its first extent.
	/// </summary>
	public long StartPosition
	{
		// A null or empty extent array gives 0.
		get { return (this.extents == null || this.extents.Length == 0) ? 0L : this.extents[0].Offset; }
	}

	public LogBlock.Extent[] Extents
	{
		get { return this.extents; }
	}

	public byte Parity
	{
		get { return this.parity; }
	}

	public short VlfSequenceNumber
	{
		get { return this.vlfSequenceNumber; }
	}

	/// <summary>
	/// Offset is signed and length unsigned; neither is checked against the other.
	/// </summary>
	public struct Extent
	{
        private long offset;
        private ulong length;
        public Extent(long offset, ulong length)
		{
			this.offset = offset;
			this.length = length;
		}

		public long Offset
		{
			get { return this.offset; }
		}

        public ulong Length
		{
			get { return this.length; }
		}
	}
}

/// <summary>
/// Growable array of ListEntry that starts with room for one item and grows by five slots when
/// full, so capacities run 1, 6, 11, 16.
/// </summary>
sealed class ItemList
{
	private ListEntry[] items;
	private int count;

	public ItemList()
	{
		this.items = new ListEntry[1];
	}

	public void Add(ListEntry item)
	{
		if (this.count == this.items.Length)
		{
			ListEntry[] array = new ListEntry[this.count + 5];
			System.Array.Copy(this.items, array, this.items.Length);
			this.items = array;
		}
		this.items[this.count] = item;
		this.count++;
	}

	public int Count
	{
		get { return this.count; }
	}

	/// <summary>
	/// Items come back in the order they were added.
	/// </summary>
	public ListEntry this[int number]
	{
		get { return this.items[number]; }
	}
}

/// <summary>
/// Holds byte counts and text for a progress display: Percentage is derived from the counts, and
/// the description is built from a format string when CurrentItem is set.
/// </summary>
class ProgressTracker3
{
    private ulong totalSize;
    private ulong completed;
	private string description = "";
	private string progressFormat = "{0}";
	private string currentItem = "";
	
	/// <summary>
	/// The format comes from the "ProgressBackup" resource when a ResourceManager is given. A
	/// missing resource or no manager leaves "{0}", which shows the item text unchanged.
	/// </summary>
	public ProgressTracker3(ulong totalSize, System.Resources.ResourceManager rm)
	{
		this.totalSize = totalSize;
		if (rm != null)
		{
			this.progressFormat = rm.GetString("ProgressBackup");
		}
		if (this.progressFormat == null)
		{
			this.progressFormat = "{0}";
		}
	}
	
	internal ulong Completed
	{
		get { return this.completed; }
		set { this.completed = value; }
	}
	
	internal string Description
	{
		get { return this.description; }
		set { this.description = value; }
	}
	
	internal ulong TotalSize
	{
		get { return this.totalSize; }
		set { this.totalSize = value; }
	}
	
	/// <summary>
	/// Write-only: it rebuilds Description from the format, so a direct set of Description is
	/// replaced at the next item.
	/// </summary>
	internal string CurrentItem
	{
		set
		{
			this.currentItem = value;
			this.description = string.Format(this.progressFormat, this.currentItem);
		}
	}
	
	/// <summary>
	/// Integer percentage rounded down, multiplying before dividing: 250 of 1000 gives 25, and 1 of
	/// 3 gives 33. A total of zero returns 0 instead of dividing by zero.
	/// </summary>
	internal int Percentage
	{
		get
		{
			if (this.totalSize == 0uL)
			{
				return 0;
			}
			return (int)(this.completed * 100uL / this.totalSize);
		}
	}
}

/// <summary>
/// Fixed-offset view of page header bytes. Fields at the same offset share storage, so rawInt and
/// rawUint both read the first four bytes, which cover pageType, pageFlags and indexId.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
struct PageOverlay
{
	[FieldOffset(0)]
	internal byte pageType;
	[FieldOffset(1)]
	internal byte pageFlags;
	[FieldOffset(2)]
	internal short indexId;
	[FieldOffset(4)]
	internal short slotCount;
	[FieldOffset(6)]
	internal short freeBytes;
	[FieldOffset(36)]
	internal uint lsnPart1;
	[FieldOffset(40)]
	internal uint lsnPart2;
	[FieldOffset(314)]
	internal byte flagsByte;
	[FieldOffset(0)]
	internal int rawInt;
	[FieldOffset(0)]
	internal uint rawUint;
	[FieldOffset(408)]
	internal System.Guid resourceGuid;
	[FieldOffset(532)]
	internal PageId recordPageId;
	[FieldOffset(540)]
	internal Lsn firstLink;
	[FieldOffset(552)]
    internal Lsn secondLink;

    /// <summary>
    /// Copies the struct's bytes from bytes, starting at offset, through a pinned pointer with no
    /// bounds check. The array must hold offset plus the struct size, which runs past byte 552.
    /// Requires compiling with unsafe code enabled.
    /// </summary>
    public unsafe static PageOverlay FromBytes(byte[] bytes, int offset)
    {
        PageOverlay result;
        fixed (byte* ptr = bytes)
        {
            result = *(PageOverlay*)(ptr + offset);
        }
        return result;
    }
}
