/*
 * Builds the SQLite copy of a database's system tables from its pages, in a fixed order.
 * sysallocunits comes first; the next three tables find their first IAM page by querying it; the
 * rest come through a schema provider that works over this store. InitialiseMetaInformation only
 * writes the database-properties table. Both initialisers set both flags, after which
 * DataStoreBase.CreateCommand works. Both also create the properties table with a plain CREATE
 * TABLE, so running both on one store fails the second time.
 */
using System;
using System.Data.SQLite;
using System.Data;

	internal class SysTableStore : DataStoreBase
	{
		/// <summary>
		/// The connection and temp directory exist from construction, but nothing is bootstrapped
		/// yet.
		/// </summary>
		public SysTableStore()
		{
            //Open Db.
            OpenConnection();
        }

        protected override AllocationRowProvider GetRowProvider(IPageProvider pageProvider)
        {
            return new AllocationRowProvider(pageProvider, true);
        }

        public override void InitialiseMetaInformation(IPageProvider pageProvider, IProgressTracker tracker)
        {
            // Progress goes straight from 0 to 100 around the single step.
            tracker.SetStatus(0);
            AddSysDatabases(pageProvider);
            tracker.SetStatus(100);
            isBootstrapped = true;
            this.isInitialised = true;
        }

        public override void Initialise(IPageProvider pageProvider, IProgressTracker tracker)
        {
            // The schema provider gets this store, so anything it reads through CreateCommand
            // needs isBootstrapped set first.
            ISchemaProvider schemaProvider = new SysSchemaProvider(pageProvider, this);
            AllocationRowProvider rowProvider = GetRowProvider(pageProvider);
            tracker.SetStatus(0);

            int i = 0;
            // sysallocunits has to load first: its first IAM page is found from the pages alone,
            // and the next three tables find theirs by querying it.
            PageId sysAllocUnitsFirstIam = SysAllocUnitsSchema.FindFirstIam(pageProvider);
            SysAllocUnitsSchema sysAllocUnits = new SysAllocUnitsSchema(sysAllocUnitsFirstIam);
            CreateSysTable("sysallocunits", sysAllocUnits.Columns, rowProvider.GetTableRowsFromIAM(sysAllocUnits.RowsetId, new TableSchema(sysAllocUnits), null));
            
            // Integer division over 14 steps: step 1 reports 7, step 7 reports 50, and step 14,
            // after syssingleobjrefs, reports 100.
            tracker.SetStatus((++i) * 100 / 14);
            // If sysallocunits has no matching row, the schema is given PageId.Empty.
            SysRowsetsSchema sysRowSets = new SysRowsetsSchema(GetSysHobtLocsFromSysAllocUnitsSQLite(SysRowsetsSchema.SysRowsetsRowsetId));
            CreateSysTable("sysrowsets", sysRowSets.Columns, rowProvider.GetTableRowsFromIAM(sysRowSets.RowsetId, new TableSchema(sysRowSets), null));

            tracker.SetStatus((++i) * 100 / 14);
            SysRscolsSchema sysRsCols = new SysRscolsSchema(GetSysHobtLocsFromSysAllocUnitsSQLite(SysRscolsSchema.SysRscolsRowsetId));
            CreateSysTable("sysrscols", sysRsCols.Columns, rowProvider.GetTableRowsFromIAM(sysRsCols.RowsetId, new TableSchema(sysRsCols), null));

            tracker.SetStatus((++i) * 100 / 14);
            SysColParsSchema sysColPars = new SysColParsSchema(GetSysHobtLocsFromSysAllocUnitsSQLite(SysColParsSchema.SysColParsRowsetId));
            CreateSysTable("syscolpars", sysColPars.Columns, rowProvider.GetTableRowsFromIAM(sysColPars.RowsetId, new TableSchema(sysColPars), null));

            tracker.SetStatus((++i) * 100 / 14);
            // CreateCommand throws until this is set, so it must come after the four base tables
            // and before anything routed through the schema provider.
            isBootstrapped = true;

            // The rest of the system tables are all in hobt format, so use the schema provider to determine the columns, and use the
            // system tables which have already been populated to retrieve the initial IAMPage
            RowsetSchemaBase schemaWrapper = schemaProvider.GetHobtSchema(new AllocationUnitId(1, 34));
            // No status step follows sysschobjs; it shares the step reported after sysclsobjs.
            CreateSysTable("sysschobjs", schemaWrapper.Columns, rowProvider.GetTableRowsFromIAM(schemaWrapper.RowsetId, new TableSchema(schemaWrapper), null));

            PopulateTable("sysclsobjs", schemaProvider, rowProvider);
            tracker.SetStatus((++i) * 100 / 14);

            PopulateTable("sysscalartypes", schemaProvider, rowProvider);
            tracker.SetStatus((++i) * 100 / 14);

            PopulateTable("sysfiles1", schemaProvider, rowProvider);
            tracker.SetStatus((++i) * 100 / 14);

            PopulateTable("sysnsobjs", schemaProvider, rowProvider);
            tracker.SetStatus((++i) * 100 / 14);

            PopulateTable("systypedsubobjs", schemaProvider, rowProvider);
            tracker.SetStatus((++i) * 100 / 14);

            PopulateTable("sysidxstats", schemaProvider, rowProvider);
            tracker.SetStatus((++i) * 100 / 14);

            PopulateTable("sysiscols", schemaProvider, rowProvider);
            tracker.SetStatus((++i) * 100 / 14);

            PopulateTable("sysowners", schemaProvider, rowProvider);
            tracker.SetStatus((++i) * 100 / 14);

            PopulateTable("sysprivs", schemaProvider, rowProvider);
            tracker.SetStatus((++i) * 100 / 14);

            PopulateTable("syssingleobjrefs", schemaProvider, rowProvider);
            tracker.SetStatus((++i) * 100 / 14);

            AddSysDatabases(pageProvider);
            isInitialised = true;
        }

        /// <summary>
        /// Uses sqLiteConnection directly rather than CreateCommand, because
        /// InitialiseMetaInformation calls this before isBootstrapped is set. A second call fails
        /// because the table already exists.
        /// </summary>
        private void AddSysDatabases(IPageProvider pageProvider)
        {
            // Create the schema for sysdatabases
            using (IDbCommand command = sqLiteConnection.CreateCommand())
            {
                command.CommandText = "CREATE TABLE " + PropertyKeys.DbPropertiesKey + "(CollationID int, FullTextEnabled boolean)";
                command.ExecuteNonQuery();
            }

            // The whole page is read into an 8192-byte buffer, and ReadHeader fills sysAllocUnitID
            // from its header.
            byte[] bootPage = new byte[8192];
            pageProvider.GetPage(new PageId(9, 1), bootPage);
            AllocationUnitId sysAllocUnitID;
            PageReaderBase.ReadHeader(bootPage, out sysAllocUnitID);
            // An Int16 is read from the last two bytes, and bit 32 of the byte 403 places past it
            // gives the full-text flag; for example, a value of 96 tests byte 499.
            int status = BitConverter.ToInt16(bootPage, 8190);
            bool fullTextEnabled = ((bootPage[403 + status] & 32) > 0);
            
            // Incomplete system table, but not really used elsewhere.
            using (IDbCommand command = sqLiteConnection.CreateCommand())
            {
                // The table name is joined into the SQL text, while both values are bound as
                // parameters.
                command.CommandText = "INSERT INTO " + PropertyKeys.DbPropertiesKey + " VALUES(@collationID,@fullTextEnabled)";
                AddParameter(command, "@collationID", pageProvider.DefaultCollationID);
                AddParameter( command, "@fullTextEnabled", fullTextEnabled);
                command.ExecuteNonQuery();
            }
        }
       
        /// <summary>
        /// Differs from the public PopulateTable: there is no existing-table check, the name lookup
        /// uses a null schema, and only the first hobt's rowset is read.
        /// </summary>
        private void PopulateTable(string name, ISchemaProvider schemaProvider, AllocationRowProvider rowProvider)
        {
            uint objectID = schemaProvider.GetObjectID(null, name);
            TableSchema schema = schemaProvider.GetTableSchema(objectID);
            CreateSysTable(name, schema.Columns, rowProvider.GetTableRowsFromIAM(schema.Hobts[0].RowsetId, schema, null));
        }

        private PageId GetSysHobtLocsFromSysAllocUnitsSQLite(AllocationUnitId ownerID)
        {
            PageId firstIam;
            using (IDbCommand command = sqLiteConnection.CreateCommand())
            {
                // Matches on ownerid, bound through AddParameter, which stores an unsigned raw
                // value in the signed form SQLite keeps.
                command.CommandText = "SELECT pgfirstiam FROM sysallocunits WHERE ownerid=@auID;";
                AddParameter(command, "@auID", ownerID.RawValue);
                using (IDataReader reader = command.ExecuteReader())
                {
                    // If no row matches, PageId.Empty is returned instead of throwing.
                    if (!reader.Read())
                    {
                        return PageId.Empty;
                    }
                    // Only the first 6 bytes of the stored value are copied and decoded as a
                    // PageId.
                    byte[] data = new byte[6];
                    reader.GetBytes(0, 0, data, 0, data.Length);
                    firstIam = new PageId(data, 0);
                }
            }
            return firstIam;
        }
    }
