/*
 * Answers the IIndexSqlProvider2008 queries over a live SQL Server connection: index-1 key
 * columns, partition-column ordinals and base ids, type sizes, and the full per-column layout of a
 * partition. Each query method returns an open reader for the caller to read and dispose.
 * GetHobtColumn instead copies one reader row into an IndexRecord by position. The status bits in
 * GetColumnsForIndexReader differ from those of the 2005 provider, so status values from the two
 * cannot be mixed.
 */
using System.Data;
using System.Data.SqlClient;

	sealed internal class IndexSqlProvider2008 : IIndexSqlProvider2008
	{
		private readonly SqlConnection sqlConnection;

		internal IndexSqlProvider2008(SqlConnection conn)
		{
			sqlConnection = conn;
		}

		/// <summary>
		/// Returns the full list of keys idx column reader.
		/// </summary>
		public IDataReader GetFullKeysForClusteredReader1(uint objectID)
		{
			using(SqlCommand command = sqlConnection.CreateCommand())
			{
                // Status adds 4 for a descending key and 16 for an included column, so an included
                // descending column gives 20; rows come in no set order.
                command.CommandText = @"SELECT 
                                        ic.index_column_id, 
                                        (CASE WHEN ic.is_descending_key=1 THEN 4 ELSE 0 END) +
                                        (CASE WHEN ic.is_included_column=1 THEN 16 ELSE 0 END) AS status, 
                                        CAST(ic.key_ordinal AS int), 
                                        ic.column_id     
                                    FROM sys.index_columns ic
                                    WHERE ic.object_id=@objectID AND ic.index_id=1";
                DataStoreBase.AddParameter(command, "@objectID", (int)objectID);
                return command.ExecuteReader();
			}
		}

		/// <summary>
		/// Returns the list of all keys for a partition. Includes the ordinal and the corresponding BaseID.
		/// </summary>
		public IDataReader GetBaseMaxOrdKeyReader(ulong rowsetID)
		{
			using(SqlCommand command = sqlConnection.CreateCommand())
			{
				// Key ordinal, then partition_column_id, or leaf_null_bit when that is not 0;
				// ordinal-0 rows are included.
				command.CommandText = @"SELECT 
                                        CAST(pc.key_ordinal AS int), 
                                        (CASE WHEN pc.leaf_null_bit = 0 THEN pc.partition_column_id ELSE pc.leaf_null_bit END)
                                    FROM sys.system_internals_partition_columns pc
                                    WHERE pc.partition_id=@rowsetID";
				DataStoreBase.AddParameter(command, "@rowsetID", (long)rowsetID);
                return command.ExecuteReader();
			}
		}

		/// <summary>
		/// Returns the 'base' column IDs for a given rowset.
		/// </summary>
		public IDataReader GetRowsetColumnsReader(ulong rowsetID)
		{
			using(SqlCommand command = sqlConnection.CreateCommand())
			{
                // Partition column id paired with base id for every column of the partition, in no
                // set order.
                command.CommandText = @"SELECT 
                                        pc.partition_column_id, 
                                        (CASE WHEN pc.leaf_null_bit = 0 THEN pc.partition_column_id ELSE pc.leaf_null_bit END)
                                    FROM sys.system_internals_partition_columns pc 
                                    WHERE pc.partition_id=@rowsetID;";
                DataStoreBase.AddParameter(command, "@rowsetID", (long)rowsetID);
                return command.ExecuteReader();
			}
		}
        /// <summary>
        /// Takes no parameters. Returns one row per entry in sys.types with its max_length,
        /// precision and scale, sorted by system_type_id.
        /// </summary>
        public IDataReader DefaultTypeInformationReader()
        {
            using (SqlCommand command = sqlConnection.CreateCommand())
            {
                command.CommandText = @"  SELECT 
                            t.system_type_id, 
                            t.max_length, 
                            t.precision, 
                            t.scale 
                        FROM sys.types t 
                        ORDER BY t.system_type_id";
                return command.ExecuteReader();
            }
        }

		/// <summary>
		/// Returns information about the columns in an index.
		/// </summary>
		public IDataReader GetColumnsForIndexReader(ulong rowsetID)
		{
			using(SqlCommand command = sqlConnection.CreateCommand())
			{
				// Status bits are 1 replicated, 2 dropped, 4 logged for replication, 8 descending,
				// 16 uniqueifier, 32 filestream, 64 anti-matter and 128 not nullable. A descending
				// non-nullable key gives 136, where the 2005 layout gives 33. The in-row length is
				// 0 when it equals max_length, and the offsets come before the type columns, with
				// system_type_id last.
				command.CommandText = @"SELECT 
                                    pc.partition_id,
                                    (CASE WHEN pc.leaf_null_bit = 0 THEN pc.partition_column_id ELSE pc.leaf_null_bit END),
                                    (CASE WHEN pc.is_replicated = 1 THEN 1 ELSE 0 END) +
                                    (CASE WHEN pc.is_dropped = 1 THEN 2 ELSE 0 END) +
                                    (CASE WHEN pc.is_logged_for_replication = 1 THEN 4 ELSE 0 END) +
                                    (CASE WHEN pc.is_descending_key = 1 THEN 8 ELSE 0 END) +
                                    (CASE WHEN pc.is_uniqueifier = 1 THEN 16 ELSE 0 END) +
                                    (CASE WHEN pc.is_filestream = 1 THEN 32 ELSE 0 END) +
                                    (CASE WHEN pc.is_anti_matter = 1 THEN 64 ELSE 0 END) +
                                    (CASE WHEN pc.is_nullable = 0 THEN 128 ELSE 0 END) AS status,
                                    CAST(pc.key_ordinal AS int),
                                    CAST(pc.leaf_offset AS int),
                                    CAST(pc.internal_offset AS int),
                                    pc.leaf_bit_position,
                                    pc.internal_bit_position,
                                    pc.leaf_null_bit,
                                    pc.internal_null_bit,                    
                                    (CASE WHEN pc.max_inrow_length = max_length THEN 0 ELSE pc.max_inrow_length END),
                                    CAST(pc.max_length AS int),
                                    pc.precision,
                                    pc.scale,
                                    pc.collation_name,
                                    CAST(pc.system_type_id AS int)
                                FROM sys.system_internals_partition_columns pc
                                WHERE pc.partition_id = @rowsetID
                                ORDER BY pc.partition_column_id";

                // The long cast keeps all 64 bits of the ulong partition id.
                DataStoreBase.AddParameter(command, "@rowsetID", (long)rowsetID);
                return command.ExecuteReader();
			}
        }

        /// <summary>
        /// Copies reader positions 0 to 15 into IndexRecord fields, skipping position 7; flagsB
        /// takes flagsA's value. A null at position 14 gives keyId 0; otherwise the name there is
        /// converted through SqlCollationCatalog.GetCollationId. A row with fewer columns, or with
        /// other types at these positions, makes the typed getters throw.
        /// </summary>
        public IndexRecord GetHobtColumn(IDataReader reader, DefaultTypeInfo[] defaultTypeInformation)
        {
            IndexRecord colInfo = new IndexRecord();
            // GetInt64 cast to ulong keeps the bits, so a negative bigint becomes an id above
            // long.MaxValue.
            colInfo.hobtId = (ulong)reader.GetInt64(0);
            colInfo.objectId = reader.GetInt32(1);
            colInfo.status = reader.GetInt32(2);
            colInfo.rootPage = reader.GetInt32(3);
            colInfo.dataSpace = reader.GetInt32(4);
            colInfo.lobDataSpace = reader.GetInt32(5); 
            colInfo.flagsA = reader.GetByte(6); 
            colInfo.flagsB = colInfo.flagsA; //same as primary in 2005 & 2008
            colInfo.refCount = reader.GetInt16(8);
            colInfo.columnCount = reader.GetInt16(9);
            colInfo.sortOrder = reader.GetInt32(10); 
            colInfo.indexType = reader.GetInt32(11);
            colInfo.keyFlag = reader.GetByte(12); 
            colInfo.uniqueFlag = reader.GetByte(13); 
            colInfo.keyId = (reader.IsDBNull(14) ? 0 : SqlCollationCatalog.GetCollationId(reader.GetString(14), 10));
            colInfo.fillFactor = reader.GetInt32(15);
            return colInfo;
        }

    }
