/*
 * Runs catalog queries on a live SQL Server connection for the IIndexSqlProvider interface and
 * returns an open reader, or a single bool for GetHasClusteredIndex. Each method builds a command,
 * binds its ids through DataStoreBase.AddParameter and executes it. objectID is cast to int and
 * indexID to short to match the signed catalog columns. The caller reads and disposes each reader,
 * and the connection must already be open. Several queries add up bit values for boolean catalog
 * columns to make one status integer.
 */
using System.Data;
using System.Data.SqlClient;

	internal class IndexSqlProvider2000 : IIndexSqlProvider
	{
		
		/// <summary>
		/// Supplied by the caller, which owns its lifetime; every query runs on it.
		/// </summary>
		private readonly SqlConnection sqlConnection;

		internal IndexSqlProvider2000(SqlConnection conn)
		{
			sqlConnection = conn;
		}

		/// <summary>
		/// Returns a reader for the available keys.
		/// </summary>
		public IDataReader GetKeysReader(uint objectID, ushort indexID)
		{
			// Returns key columns only, in key-ordinal order. Each row holds the column id, the
			// key ordinal and a status in which 4 marks a descending key and 16 an included
			// column, so a descending key column gives 4.
			using(SqlCommand command = sqlConnection.CreateCommand())
			{
                string query = @"SELECT 
                                    ic.column_id,
                                    CAST(ic.key_ordinal AS int),
                                    (CASE WHEN ic.is_descending_Key=1 THEN 4 ELSE 0 END) +
                                    (CASE WHEN ic.is_included_column=1 THEN 16 ELSE 0 END) AS status
								FROM sys.index_columns ic
								WHERE ic.object_id=@objectID AND ic.index_id=@indexID AND (ic.key_ordinal!=0)
								ORDER BY ic.key_ordinal";
				
				command.CommandText = query;
				// The casts keep the bits: a uint objectID of 4294967295 is sent as -1, and a
				// ushort above 32767 becomes a negative short.
				DataStoreBase.AddParameter(command, "@objectID", (int)objectID);
				DataStoreBase.AddParameter(command, "@indexID", (short)indexID);

				return command.ExecuteReader();
			}
		}

		/// <summary>
		/// Returns the available IndexIDs for a given table
		/// </summary>
		public IDataReader GetIndexIDsReader(uint objectID)
		{
			// One row per index of the object, in index_id order; a heap's row has index 0.
			using(SqlCommand command = sqlConnection.CreateCommand())
			{
                command.CommandText = @"SELECT 
                                        i.index_id 
                                    FROM sys.indexes i
                                    WHERE i.object_id=@objectID   
                                    ORDER BY i.index_id;";

				DataStoreBase.AddParameter(command, "@objectID", (int)objectID);

				return command.ExecuteReader();
			}
		}

		/// <summary>
		/// Returns the ColumndIDs that are found in a given table.
		/// </summary>
		public IDataReader GetColumnIDsReader(uint objectID)
		{
			using(SqlCommand command = sqlConnection.CreateCommand())
			{
                // Name and column id for every column of the object, in no set order.
                command.CommandText = @"SELECT
                                        c.name, 
                                        c.column_id 
                                    FROM sys.columns c
                                    WHERE c.object_id=@objectID;";

				DataStoreBase.AddParameter(command, "@objectID", (int)objectID);

				return command.ExecuteReader();
			}
		}

		/// <summary>
		/// Returns a reader for available RowsetIDs
		/// </summary>
		public IDataReader GetRowsetIDsReader(uint objectID, ushort indexID)
		{
			using(SqlCommand command = sqlConnection.CreateCommand())
			{
                // One row per partition of the index, with partition number and partition id. The
                // partition id is the value the 2005 and 2008 providers take as rowsetID.
                command.CommandText = @"SELECT 
                                        p.partition_number, 
                                        p.partition_id 
                                    FROM sys.partitions p
                                    WHERE p.object_id=@objectID AND p.index_id=@indexID;";

                DataStoreBase.AddParameter(command, "@objectID", (int)objectID);
                DataStoreBase.AddParameter(command, "@indexID", (short)indexID);
                return command.ExecuteReader();
			}
		}

		/// <summary>
		/// Returns whether there is a clustered index for the given table.
		/// </summary>
		public bool GetHasClusteredIndex(uint objectID)
		{
			using(SqlCommand command = sqlConnection.CreateCommand())
			{
                // ExecuteScalar returns null when no row comes back, so the result is true only if
                // the object has an index with id 1.
                command.CommandText = @"SELECT 1 
                                    FROM sys.indexes i 
                                    WHERE i.object_id=@objectID AND i.index_id=1;";

                DataStoreBase.AddParameter(command, "@objectID", (int)objectID);
                return (command.ExecuteScalar() != null);
			}
		}
		
		/// <summary>
		/// Returns the general information about the index from IndexID.
		/// </summary>
		public IDataReader GetIndexReader1(uint objectID, ushort indexID)
		{
			using(SqlCommand command = sqlConnection.CreateCommand())
			{
                // Each flag adds its own bit, so status is their sum; a unique primary-key index
                // gives 0x8 + 0x20 = 0x28. The lock bits 0x200 and 0x400 are set when those locks
                // are not allowed. The second column is the index type as an int.
                command.CommandText = @"SELECT 
                                        (CASE WHEN i.ignore_dup_key=1 THEN 0x4 ELSE 0 END) +
                                        (CASE WHEN i.is_unique=1 THEN 0x8 ELSE 0 END) +
                                        (CASE WHEN i.is_padded=1 THEN 0x10 ELSE 0 END) +
                                        (CASE WHEN i.is_primary_key=1 THEN 0x20 ELSE 0 END) +
                                        (CASE WHEN i.is_unique_constraint=1 THEN 0x40 ELSE 0 END) +
                                        (CASE WHEN i.is_disabled=1 THEN 0x80 ELSE 0 END) +
                                        (CASE WHEN i.is_hypothetical=1 THEN 0x100 ELSE 0 END) +
                                        (CASE WHEN i.allow_row_locks=0 THEN 0x200 ELSE 0 END) +
                                        (CASE WHEN i.allow_page_locks=0 THEN 0x400 ELSE 0 END) AS  status, 
                                        CAST(i.type AS int)
                                     FROM sys.indexes i
                                     WHERE i.object_id=@objectID AND i.index_id=@indexID";

                DataStoreBase.AddParameter(command, "@objectID", (int)objectID);
                DataStoreBase.AddParameter(command, "@indexID", (short)indexID);
                return command.ExecuteReader();
			}
		}
		
		/// <summary>
		/// Returns the IndexRowsetID from the IndexID.
		/// </summary>
		public IDataReader GetIndexReader2(uint objectID, ushort indexID)
		{
			using(SqlCommand command = sqlConnection.CreateCommand())
			{
                // Returns partition id, partition number and root page for each partition, in
                // partition-number order. Only allocation units of type 1 are joined.
                command.CommandText = @"SELECT 
                                        p.partition_id, 
                                        p.partition_number, 
                                        iau.root_page
                                    FROM sys.system_internals_allocation_units iau
                                    INNER JOIN sys.partitions p ON iau.container_id = p.partition_id
                                    WHERE p.object_id=@objectID AND p.index_id=@indexID AND iau.type=1
                                    ORDER BY p.partition_number";

                DataStoreBase.AddParameter(command, "@objectID", (int)objectID);
                DataStoreBase.AddParameter(command, "@indexID", (short)indexID);
                return command.ExecuteReader();
			}
		}
		
		/// <summary>
		/// Returns the full list of keys for a given non-clustered index. 
		/// </summary>
		public IDataReader GetFullKeysNonClusteredReader1(uint objectID, ushort indexID)
		{
			using(SqlCommand command = sqlConnection.CreateCommand())
			{
				// Unlike GetKeysReader, this returns every column of the index, including those
				// with key ordinal 0, in no set order. index_column_id is the fourth field, and
				// status carries only the descending bit 4.
				string query = @"SELECT 
                                    ic.column_id,
                                    CAST(ic.key_ordinal AS int),
                                    (CASE WHEN ic.is_descending_Key=1 THEN 4 ELSE 0 END) AS status,
                                    ic.index_column_id
								FROM sys.index_columns ic
								WHERE ic.object_id=@objectID AND ic.index_id=@indexID";

				command.CommandText = query;
                DataStoreBase.AddParameter(command, "@objectID", (int)objectID);
                DataStoreBase.AddParameter(command, "@indexID", (short)indexID);
                return command.ExecuteReader();
			}
		}
		
		/// <summary>
		/// Returns the full list of keys for the clustered index of a given table.
		/// </summary>
		public IDataReader GetFullKeysNonClusteredReader2(uint objectID)
		{
			using(SqlCommand command = sqlConnection.CreateCommand())
			{
				// Key ordinal and descending bit for every column of the object's index 1. No
				// column id is returned, so rows can be told apart only by ordinal.
				string query = @"SELECT 
                                    CAST(ic.key_ordinal AS int),
                                    (CASE WHEN ic.is_descending_Key=1 THEN 4 ELSE 0 END) AS status
								FROM sys.index_columns ic
								WHERE ic.object_id=@objectID AND ic.index_id=1";

				command.CommandText = query;
                DataStoreBase.AddParameter(command, "@objectID", (int)objectID);
                return command.ExecuteReader();
			}
		}
	}
