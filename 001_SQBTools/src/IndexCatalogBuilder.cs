/*
 * Reads index and partition-column metadata through an IIndexSqlProvider2005 and turns the rows
 * into key-column lists, column-id maps and a highest key ordinal for the base index reader. The
 * short constructor builds both query providers over an already loaded system-table store. The
 * long constructor takes the providers directly, so any IIndexSqlProvider2005 can supply the rows.
 */
using System.Data;
using System.Collections.Generic;

	internal class IndexCatalogBuilder : IndexReaderBase
	{
		protected IIndexSqlProvider2005 indexSql2005Provider;
		public IndexCatalogBuilder(IPageProvider pageProvider, ISchemaProvider schemaProvider, ISysTableStore sysTableStore) :
			this(new SystemCatalogReader(sysTableStore), new SystemQueriesReader(sysTableStore), pageProvider, schemaProvider)
		{
		}

		public IndexCatalogBuilder(IIndexSqlProvider indexSQLProvider, IIndexSqlProvider2005 indexSQLProvider2005, IPageProvider pageProvider, ISchemaProvider schemaProvider):
            base(indexSQLProvider)
		{
			// context and schemaProvider are fields of the base class, set here rather than
			// through the base constructor.
			this.context = pageProvider;
			this.schemaProvider = schemaProvider;
			this.indexSql2005Provider = indexSQLProvider2005;
		}

		/// <summary>
		/// Maps partition column id to base id; a duplicate key would make the add fail.
		/// </summary>
		/// <summary>
		/// The key columns of the clustered rowset (key ordinal above 0), in column order.
		/// </summary>
		protected override ColumnBase[] GetFullKeysForClusteredIndex(uint objectID, ulong rowsetID)
		{
			List<IndexRecord> keys = new List<IndexRecord>();
			foreach (IndexRecord column in GetColumnsForIndex(rowsetID, true))
			{
				// Keeps only records whose rootPage field is above 0, in the order
				// GetColumnsForIndex returned them.
				if (column.rootPage > 0)
				{
					keys.Add(column);
				}
			}
			return ToKeyColumns(keys.ToArray());
		}

		protected override BiDictionary<int, int> GetRowsetColumnsMap(ulong rowsetID)
		{
			BiDictionary<int, int> baseOrdKeyToHobtColID = new BiDictionary<int, int>();
			using (IDataReader reader = this.indexSql2005Provider.GetRowsetColumnsMap(rowsetID))
			{
				while(reader.Read())
				{
					// Column 0 of each row becomes the key and column 1 the value.
					baseOrdKeyToHobtColID.Add(reader.GetInt32(0), reader.GetInt32(1));
				}
			}
			return baseOrdKeyToHobtColID;
		}

		/// <summary>
		/// Adds each ordinal above 0 to the map passed in and returns the largest ordinal seen. For
		/// example, rows with ordinals 0, 1 and 2 add two entries and return 2; no rows returns 0.
		/// </summary>
		protected override int GetBaseMaxOrdKey(BiDictionary<int, int> baseOrdKeyToHobtColID, ulong baseRowsetID)
		{
			int baseMaxOrdKey = 0;
			using (IDataReader reader = this.indexSql2005Provider.GetBaseMaxOrdKeyReader(baseRowsetID))
			{
				while(reader.Read())
				{
					int ord = reader.GetInt32(0);
					if(ord > 0)
					{
						baseOrdKeyToHobtColID.Add(ord, reader.GetInt32(1));
					}
					if(ord > baseMaxOrdKey)
					{
						baseMaxOrdKey = ord;
					}
				}
			}
			return baseMaxOrdKey;
		}

		protected override IndexRecord[] GetColumnsForIndex(ulong rowsetID, bool clusteredIndex)
		{
			// One IndexRecord per reader row, in reader order; 10 is only the starting capacity of
			// the list.
			List<IndexRecord> columnInfo = new List<IndexRecord>(10);
			using (IDataReader colReader = this.indexSql2005Provider.GetColumnsForIndexReader(rowsetID))
			{
				while(colReader.Read())
				{
					columnInfo.Add(new IndexRecord(colReader));
				}
			}
			return columnInfo.ToArray();			
		}
	}
