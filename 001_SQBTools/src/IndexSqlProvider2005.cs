/*
 * Runs partition-column and index-1 queries on a live SQL Server connection for the
 * IIndexSqlProvider2005 interface and returns open readers for the caller to read and dispose.
 * Rowset ids are partition ids. They are cast to long before binding, so all 64 bits of the ulong
 * reach the parameter, and the value is negative when the top bit is set. Most queries return a
 * base column id, which is partition_column_id when leaf_null_bit is 0 and leaf_null_bit
 * otherwise. Flags are added together into one status column.
 */
using System.Data;
using System.Data.SqlClient;

	sealed internal class IndexSqlProvider2005 : IIndexSqlProvider2005
	{
		private readonly SqlConnection sqlConnection;

		internal IndexSqlProvider2005(SqlConnection conn)
		{
			sqlConnection = conn;
		}

        /// <summary>
        /// Every column of the object's index 1: index column id, status (4 when descending), key
        /// ordinal and column id, in no set order.
        /// </summary>
        public IDataReader GetFullKeysForClusteredReader1(uint objectID)
        {
            using (SqlCommand command = sqlConnection.CreateCommand())
            {
                command.CommandText = @"SELECT 
                                        ic.index_column_id,
                                        (CASE WHEN ic.is_descending_Key=1 THEN 4 ELSE 0 END) AS status,
                                        CAST(ic.key_ordinal AS int),
                                        ic.column_id
                                    FROM sys.index_columns ic
                                    WHERE object_id=@objectID AND index_id=1";

                DataStoreBase.AddParameter(command, "@objectID", (int)objectID);
				return command.ExecuteReader();
			}
		}

		/// <summary>
		/// Returns the list of keys corresponding to a given partition (rowsetID),
		/// note that these keys are also in ordinal order (0 not included).
		/// </summary>
		public IDataReader GetFullKeysForClusteredReader2(ulong rowsetID)
		{
			using(SqlCommand command = sqlConnection.CreateCommand())
			{
				// Same column layout as GetColumnsForIndexReader, limited to key columns (key
				// ordinal not 0). Status bits are 1 descending, 2 uniqueifier, 8 filestream, 16
				// anti-matter and 32 not nullable, so a descending non-nullable key gives 1 + 32 =
				// 33.
				string query = @" SELECT
                            ipc.partition_id,
                            (CASE WHEN ipc.leaf_null_bit = 0 THEN ipc.partition_column_id ELSE ipc.leaf_null_bit END),
                            (CASE WHEN ipc.is_descending_key = 1 THEN 1 ELSE 0 END) +
                            (CASE WHEN ipc.is_uniqueifier = 1 THEN 2 ELSE 0 END) +
                            (CASE WHEN ipc.is_filestream = 1 THEN 8 ELSE 0 END) +
                            (CASE WHEN ipc.is_anti_matter = 1  THEN 16 ELSE 0 END) +
                            (CASE WHEN ipc.is_nullable = 0 THEN 32 ELSE 0 END) AS status,
                            CAST(ipc.key_ordinal AS int),
                            CAST(ipc.system_type_id AS int),
                            CAST(ipc.max_length AS int),
                            ipc.precision,
                            ipc.scale,
                            ipc.collation_name, 
                            CAST(ipc.leaf_offset AS int),
                            CAST(ipc.internal_offset AS int),
                            ipc.leaf_bit_position,
                            ipc.internal_bit_position,
                            CAST(ipc.leaf_null_bit AS int),
                            CAST(ipc.internal_null_bit AS int)
                        FROM sys.system_internals_partition_columns ipc
                        WHERE ipc.partition_id = @rowsetID AND ipc.key_ordinal!=0
                    ";
				command.CommandText = query;
                // For example, a rowsetID of 2^63 is sent as long.MinValue and still matches the
                // same bigint.
                DataStoreBase.AddParameter(command, "@rowsetID", (long)rowsetID);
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
                // Every partition column, including ordinal 0, as key ordinal then base id.
                // IndexCatalogBuilder.GetBaseMaxOrdKey reads these two positions and drops ordinal
                // 0 itself.
                command.CommandText = @"
                            SELECT 
                                CAST(ipc.key_ordinal AS int), 
                                (CASE WHEN ipc.leaf_null_bit = 0 THEN ipc.partition_column_id ELSE ipc.leaf_null_bit END)
                            FROM sys.system_internals_partition_columns ipc
                            WHERE ipc.partition_id = @rowsetID";
				DataStoreBase.AddParameter(command, "@rowsetID", (long)rowsetID);
                return command.ExecuteReader();
			}
		}

		/// <summary>
		/// Returns the 'base' column IDs for a given rowset.
		/// </summary>
		public IDataReader GetRowsetColumnsMap(ulong rowsetID)
		{
			using(SqlCommand command = sqlConnection.CreateCommand())
			{
				//this is a a bit silly as it returns the same as the query below, but it doesn't return the type information.
				command.CommandText = @"SELECT 
                                        ipc.partition_column_id, 
                                        (CASE WHEN ipc.leaf_null_bit = 0 THEN ipc.partition_column_id ELSE ipc.leaf_null_bit END) 
                                    FROM sys.system_internals_partition_columns ipc 
                                    WHERE ipc.partition_id = @rowsetID;";
				DataStoreBase.AddParameter(command, "@rowsetID", (long)rowsetID);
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
				// Same columns and positions as GetFullKeysForClusteredReader2, but with no key
				// filter and ordered by partition_column_id. A consumer that reads by position
				// depends on this column order.
				string query = @"SELECT 
                            ipc.partition_id,
                            (CASE WHEN ipc.leaf_null_bit = 0 THEN ipc.partition_column_id ELSE ipc.leaf_null_bit END),
                            (CASE WHEN ipc.is_descending_key = 1 THEN 1 ELSE 0 END) +
                            (CASE WHEN ipc.is_uniqueifier = 1 THEN 2 ELSE 0 END) +
                            (CASE WHEN ipc.is_filestream = 1 THEN 8 ELSE 0 END) +
                            (CASE WHEN ipc.is_anti_matter = 1 THEN 16 ELSE 0 END) +
                            (CASE WHEN ipc.is_nullable = 0 THEN 32 ELSE 0 END) AS status,
                            CAST(ipc.key_ordinal AS int),
                            CAST(ipc.system_type_id AS int),
                            CAST(ipc.max_length AS int),
                            ipc.precision,
                            ipc.scale,
                            ipc.collation_name, 
                            CAST(ipc.leaf_offset AS int),
                            CAST(ipc.internal_offset AS int),
                            ipc.leaf_bit_position,
                            ipc.internal_bit_position,
                            CAST(ipc.leaf_null_bit AS int),
                            CAST(ipc.internal_null_bit AS int)
					  FROM sys.system_internals_partition_columns ipc
					  WHERE ipc.partition_id = @rowsetID
					  ORDER BY ipc.partition_column_id";

				command.CommandText = query;
				DataStoreBase.AddParameter(command, "@rowsetID", (long)rowsetID);
				return command.ExecuteReader();
			}
		}
	}
