/*
 * Describes the on-page layout of the catalog tables that must be read before any other schema
 * information exists. Each class fixes a rowset id, takes its first IAM page from the caller, and
 * lists its fixed, variable and sparse columns. Only AllocUnitsSchema and IndexesSchema can find
 * their own first IAM, by scanning the first thousand page numbers for an IAM page whose header
 * carries their allocation unit id. The other classes need their first IAM passed in, which
 * SystemCatalogLoader2 looks up in the already loaded sysallocunits rows, so AllocUnitsSchema has
 * to be built and read first. Every column property builds a new array on each get, so a caller
 * can change the result without affecting later calls.
 */
#region Using Directives


#endregion

/// <summary>
/// Makes all data for metadata table 'sysallocunits' avaliable.
/// The first IAM page is located by scanning the first pages of the backup.
/// </summary>
internal class AllocUnitsSchema : RowsetSchemaBase
{
    /// <summary>
    /// Returns the first page, in page-number order from 0 to 999, that the provider can supply,
    /// whose header names SelfAllocUnitId and whose type is Iam. Pages the provider cannot supply
    /// are skipped rather than treated as errors.
    /// </summary>
    public static PageId FindFirstIam(IPageProvider pageProvider)
    {
        // One 8192-byte buffer is reused for every probe; ReadHeader reads it straight after each
        // GetPage, so no earlier page's bytes are needed once the next page is fetched.
        byte[] buffer = new byte[8192];
        // The scan stops after 1000 page numbers; if the sysallocunits IAM lies further on, the
        // loop ends and the exception below is thrown.
        for (uint pageNumber = 0; pageNumber < 1000; pageNumber++)
        {
            // Only the page number changes between probes; the second PageId argument stays 1.
            PageId pageId = new PageId(pageNumber, 1);
            bool found = pageProvider.GetPage(pageId, buffer);
            // When found is false the buffer is not read, so stale bytes from an earlier page are
            // never mistaken for this one.
            if (found)
            {
                AllocationUnitId allocUnitId;
                DataPageHeader header = PageReaderBase.ReadHeader(buffer, out allocUnitId);
                // Checking the page type as well as the allocation unit id keeps non-IAM pages
                // that carry the same id from matching.
                if (allocUnitId.RawValue == SelfAllocUnitId.RawValue && header.GetPageType() == PageType.Iam)
                {
                    return pageId;
                }
            }
        }

        // The detail goes only to the log; the exception carries a generic fatal-initialisation
        // message.
        Logger2.Instance.Log("sysallocunits first IAM not found in first 1000 pages");
        throw new BackupReaderException(ZalriLio.BackupReader.Strings.ErrorGenericInitFatalError());
    }

    /// <summary>
    /// RowsetId is always SelfAllocUnitId, the same value FindFirstIam searches for, so a page
    /// found there and passed here belongs to this rowset.
    /// </summary>
    public AllocUnitsSchema(PageId firstIAM)
    {
        FirstIam = firstIAM;
        RowsetId = SelfAllocUnitId;
    }

    public override IColumn[] FixedColumns
    {
        get
        {
            // Fixed columns sit back to back from position 4. Each second argument equals the
            // previous second plus the previous third: auid at 4 with 8 puts type at 12, type's 1
            // puts ownerid at 13, and pcreserved at 61 with 8 ends the run at 69.
            return new IColumn[]
            {
                new ColumnInfo(1,4,8,ColumnType.bigint,"auid"),
                new ColumnInfo(2,12,1,ColumnType.tinyint,"type"),
                new ColumnInfo(3,13,8,ColumnType.bigint,"ownerid"),
                new ColumnInfo(4,21,4,ColumnType.int_,"status"),
                new ColumnInfo(5,25,2,ColumnType.smallint,"fgid"),
                new ColumnInfo(6,27,6,ColumnType.@binary,"pgfirst"),
                new ColumnInfo(7,33,6,ColumnType.@binary,"pgroot"),
                new ColumnInfo(8,39,6,ColumnType.@binary,"pgfirstiam"),
                new ColumnInfo(9,45,8,ColumnType.bigint,"pcused"),
                new ColumnInfo(10,53,8,ColumnType.bigint,"pcdata"),
                new ColumnInfo(11,61,8,ColumnType.bigint,"pcreserved")
            };
        }
    }

    public override IColumn[] VariableColumns
    {
        // Tables with no variable or sparse columns return an empty array rather than null, so
        // callers can iterate without a null check.
        get { return new IColumn[0]; }
    }

    public override IColumn[] SparseColumns
    {
        get { return new IColumn[0]; }
    }

    /// <summary>
    /// The sysallocunits table is allocated inside itself, so its own allocation unit id is fixed.
    /// </summary>
    public static readonly AllocationUnitId SelfAllocUnitId = new AllocationUnitId(0, 7);
}

/// <summary>
/// Makes all data for metadata table 'sysschobjs' avaliable.
/// </summary>
internal sealed class SchemaObjectsSchema : RowsetSchemaBase
{
    /// <summary>
    /// The instantiator is responsible for working out the first IAM page.
    /// </summary>
    /// <param name="firstIAM">first IAM page pointer for sysschobjs</param>
    public SchemaObjectsSchema(PageId firstIAM)
    {
        // SchemaObjectsAllocUnitId is also the key that SystemCatalogLoader2 matches against
        // sysallocunits.ownerid to obtain the firstIAM passed here.
        RowsetId = SchemaObjectsAllocUnitId;
        FirstIam = firstIAM;
    }

    public override IColumn[] FixedColumns
    {
        get
        {
            // Column number 2 is missing because name, the one variable-length column, carries it;
            // the fixed and variable lists together number 1 to 11.
            return new IColumn[]
            {
                new ColumnInfo(1,4,4,ColumnType.int_,"id"),
                new ColumnInfo(3,8,4,ColumnType.int_,"nsid"),
                new ColumnInfo(4,12,1,ColumnType.tinyint,"nsclass"),
                new ColumnInfo(5,13,4,ColumnType.int_,"status"),
                new ColumnInfo(6,17,2,ColumnType.char_,"type"),
                new ColumnInfo(7,19,4,ColumnType.int_,"pid"),
                new ColumnInfo(8,23,1,ColumnType.tinyint,"pclass"),
                new ColumnInfo(9,24,4,ColumnType.int_,"intprop"),
                new ColumnInfo(10,28,8,ColumnType.datetime,"created"),
                new ColumnInfo(11,36,8,ColumnType.datetime,"modified")
            };
        }
    }


    public override IColumn[] VariableColumns
    {
        get
        {
            // The variable column gets -1 where fixed columns get a position; ColumnParamsSchema
            // and IndexesSchema continue with -2 and -3 for later variable columns.
            return new IColumn[]
            {
                new ColumnInfo(2,-1,256,ColumnType.nvarchar,"name")
            };
        }
    }

    public override IColumn[] SparseColumns
    {
        get { return new IColumn[0]; }
    }

    #region Constants

    public static readonly AllocationUnitId SchemaObjectsAllocUnitId = new AllocationUnitId(1, 34);
    #endregion
}

/// <summary>
/// Makes all data for metadata table 'syscolpars' avaliable.
/// </summary>
internal sealed class ColumnParamsSchema : RowsetSchemaBase
{
    public ColumnParamsSchema(PageId firstIAM)
    {
        RowsetId = ColumnParamsAllocUnitId;
        FirstIam = firstIAM;
    }

    public override IColumn[] FixedColumns
    {
        get
        {
            // Columns 4 (name) and 16 (idtval) are listed under VariableColumns, so the two lists
            // together number 1 to 16. The fixed run goes back to back from 4, with chk at 41 plus
            // 4 ending it at 45.
            return new IColumn[]
            {
                new ColumnInfo(1,4,4,ColumnType.int_,"id"),
                new ColumnInfo(2,8,2, ColumnType.smallint, "number"),
                new ColumnInfo(3,10,4,ColumnType.int_,"colid"),
                new ColumnInfo(5,14,1,ColumnType.tinyint,"xtype"),
                new ColumnInfo(6,15,4,ColumnType.int_,"utype"),
                new ColumnInfo(7,19,2,ColumnType.smallint,"length"),
                new ColumnInfo(8,21,1,ColumnType.tinyint,"prec"),
                new ColumnInfo(9,22,1,ColumnType.tinyint,"scale"),
                new ColumnInfo(10,23,4,ColumnType.int_,"collationid"),
                new ColumnInfo(11,27,4,ColumnType.int_,"status"),
                new ColumnInfo(12,31,2,ColumnType.smallint,"maxinrow"),
                new ColumnInfo(13,33,4,ColumnType.int_,"xmlns"),
                new ColumnInfo(14,37,4,ColumnType.int_,"dflt"),
                new ColumnInfo(15,41,4,ColumnType.int_,"chk"),
            };
        }
    }

    public override IColumn[] VariableColumns
    {
        get
        {
            // The two variable columns take -1 and -2 in the order they are listed.
            return new IColumn[]
            {
                new ColumnInfo(4,-1,256,ColumnType.nvarchar,"name"),
                new ColumnInfo(16,-2,64,ColumnType.varbinary,"idtval")
            };
        }
    }

    public override IColumn[] SparseColumns
    {
        get { return new IColumn[0]; }
    }

    #region Constants

    public static readonly AllocationUnitId ColumnParamsAllocUnitId = new AllocationUnitId(1, 41);

    #endregion
}

/// <summary>
/// Makes all data for legacy metadata table 'syscolumns' avaliable.
/// </summary>
internal sealed class ColumnsSchema : RowsetSchemaBase
{
    public ColumnsSchema(PageId firstIAM)
    {
        // RowsetId is built from a raw 64-bit value instead of a shared constant. No scan exists
        // for this table, so firstIAM must come from the caller.
        RowsetId = new AllocationUnitId(281474976907264UL);
        firstIam = firstIAM;
    }

    /// <summary>
    /// FixedDataLength and ColumnCount are overridden here and in IndexesSchema, while the other
    /// schemas in this file use the base class values.
    /// </summary>
    public override int FixedDataLength
    {
        get { return 42; }
    }

    public override int ColumnCount
    {
        get { return 21; }
    }

    public override IColumn[] FixedColumns
    {
        get
        {
            // Columns 1 and 18 are the variable ones, so together with these 19 fixed entries the
            // numbers cover 1 to 21, matching ColumnCount.
            return new IColumn[]
            {
                new ColumnInfo(2,4,4,ColumnType.int_,"id"),
                new ColumnInfo(3,8,1,ColumnType.tinyint,"xtype"),
                new ColumnInfo(4,9,1,ColumnType.tinyint,"typestat"),
                new ColumnInfo(5,10,2,ColumnType.smallint,"xusertype"),
                new ColumnInfo(6,12,2,ColumnType.smallint,"length"),
                new ColumnInfo(7,14,1,ColumnType.tinyint,"xprec"),
                new ColumnInfo(8,15,1,ColumnType.tinyint,"xscale"),
                new ColumnInfo(9,16,2,ColumnType.smallint,"colid"),
                new ColumnInfo(10,18,2,ColumnType.smallint,"xoffset"),
                new ColumnInfo(11,20,1,ColumnType.tinyint,"bitpos"),
                new ColumnInfo(12,21,1,ColumnType.tinyint,"reserved"),
                new ColumnInfo(13,22,2,ColumnType.smallint,"colstat"),
                new ColumnInfo(14,24,4,ColumnType.int_,"cdefault"),
                new ColumnInfo(15,28,4,ColumnType.int_,"domain"),
                new ColumnInfo(16,32,2,ColumnType.smallint,"number"),
                new ColumnInfo(17,34,2,ColumnType.smallint,"colorder"),
                new ColumnInfo(19,36,2,ColumnType.smallint,"offset"),
                new ColumnInfo(20,38,4,ColumnType.int_,"collationid"),
                new ColumnInfo(21,42,4,ColumnType.int_,"language")
            };
        }
    }

    public override IColumn[] VariableColumns
    {
        get
        {
            return new IColumn[]
            {
                new ColumnInfo(1,-1,0,ColumnType.nvarchar,"name"),
                new ColumnInfo(18,-2,255,ColumnType.varbinary,"autoval"),
            };
        }
    }

    public override IColumn[] SparseColumns
    {
        get { return new IColumn[0]; }
    }
}

/// <summary>
/// Makes all data for legacy metadata table 'sysindexes' avaliable.
/// </summary>
internal sealed class IndexesSchema : RowsetSchemaBase
{
    /// <summary>
    /// Same scan as AllocUnitsSchema.FindFirstIam, but it compares the raw value that the
    /// constructor also uses as RowsetId. It returns PageId.Empty instead of throwing when none of
    /// the first 1000 pages matches, so callers must check for Empty.
    /// </summary>
    public static PageId FindFirstIam(IPageProvider pageProvider)
    {
        byte[] buffer = new byte[8192];
        for (uint pageNumber = 0; pageNumber < 1000; pageNumber++)
        {
            PageId pageId = new PageId(pageNumber, 1);
            bool found = pageProvider.GetPage(pageId, buffer);
            if (found)
            {
                AllocationUnitId allocUnitId;
                DataPageHeader header = PageReaderBase.ReadHeader(buffer, out allocUnitId);
                if (allocUnitId.RawValue == 281474976841728UL && header.GetPageType() == PageType.Iam)
                {
                    return pageId;
                }
            }
        }

        return PageId.Empty;
    }

    public IndexesSchema(PageId firstIAM)
    {
        // This value must stay equal to the one FindFirstIam tests; otherwise a page it returns
        // would not belong to this rowset.
        RowsetId = new AllocationUnitId(281474976841728UL);
        FirstIam = firstIAM;
    }

    public override int FixedDataLength
    {
        get { return 78; }
    }

    public override int ColumnCount
    {
        get { return 28; }
    }

    public override IColumn[] FixedColumns
    {
        get
        {
            // The fixed entries start at 4 and follow back to back: for example, first at 12 with
            // 6 bytes puts indid at 18, and root at 20 with 6 puts minlen at 26.
            return new IColumn[]
            {
                new ColumnInfo(1,4,4,ColumnType.int_,"id"),
                new ColumnInfo(2,8,4,ColumnType.int_,"status"),
                new ColumnInfo(3,12,6,ColumnType.@binary,"first"),
                new ColumnInfo(4,18,2,ColumnType.smallint,"indid"),
                new ColumnInfo(5,20,6,ColumnType.@binary,"root"),
                new ColumnInfo(6,26,2,ColumnType.smallint,"minlen"),
                new ColumnInfo(7,28,2,ColumnType.smallint,"keycnt"),
                new ColumnInfo(8,30,2,ColumnType.smallint,"groupid"),
                new ColumnInfo(9,32,4,ColumnType.int_,"dpages"),
                new ColumnInfo(10,36,4,ColumnType.int_,"reserved"),
                new ColumnInfo(11,40,4,ColumnType.int_,"used"),
                new ColumnInfo(12,44,8,ColumnType.bigint,"rowcnt"),
                new ColumnInfo(13,52,4,ColumnType.int_,"rowmodctr"),
                new ColumnInfo(14,56,1,ColumnType.tinyint,"reserved3"),
                new ColumnInfo(15,57,1,ColumnType.tinyint,"reserved4"),
                new ColumnInfo(16,58,2,ColumnType.smallint,"xmaxlen"),
                new ColumnInfo(17,60,2,ColumnType.smallint,"maxirow"),
                new ColumnInfo(18,62,1,ColumnType.tinyint,"OrigFillFactor"),
                new ColumnInfo(19,63,1,ColumnType.tinyint,"StatVersion"),
                new ColumnInfo(20,64,4,ColumnType.int_,"reserved2"),
                new ColumnInfo(21,68,6,ColumnType.@binary,"FirstIAM"),
                new ColumnInfo(22,74,2,ColumnType.smallint,"impid"),
                new ColumnInfo(23,76,2,ColumnType.smallint,"lockflags"),
                new ColumnInfo(24,78,4,ColumnType.int_,"pgmodctr")
            };
        }
    }

    public override IColumn[] VariableColumns
    {
        get
        {
            // Variable columns 25 to 27 take -1, -2 and -3 in listing order.
            return new IColumn[]
            {
                new ColumnInfo(25,-1,1088,ColumnType.varbinary,"keys"),
                new ColumnInfo(26,-2,256,ColumnType.nvarchar,"name"),
                new ColumnInfo(27,-3,16,ColumnType.image,"statblob")
            };
        }
    }

    public override IColumn[] SparseColumns
    {
        get { return new IColumn[0]; }
    }
}

/// <summary>
/// Makes all data for metadata table 'sysrowsets' avaliable.
/// </summary>
internal sealed class RowsetsSchema : RowsetSchemaBase
{
    public RowsetsSchema(PageId firstIAM)
    {
        // RowsetsAllocUnitId is the ownerid key used to find this table's first IAM in
        // sysallocunits. sysrowsets must be loaded before SchemaProvider.GetAllocUnitID can join
        // against it.
        RowsetId = RowsetsAllocUnitId;
        FirstIam = firstIAM;
    }

    public override IColumn[] FixedColumns
    {
        get
        {
            // rowsetid and idmajor are later indexed by SystemCatalogLoader2, and SchemaProvider
            // filters on idmajor and idminor.
            return new IColumn[]
            {
                new ColumnInfo(1,4,8,ColumnType.bigint,"rowsetid"),
                new ColumnInfo(2,12,1,ColumnType.tinyint,"ownertype"),
                new ColumnInfo(3,13,4,ColumnType.int_,"idmajor"),
                new ColumnInfo(4,17,4,ColumnType.int_,"idminor"),
                new ColumnInfo(5,21,4,ColumnType.int_,"numpart"),
                new ColumnInfo(6,25,4,ColumnType.int_,"status"),
                new ColumnInfo(7,29,2,ColumnType.smallint,"fgidfs"),
                new ColumnInfo(8,31,8,ColumnType.bigint,"rcrows")
            };
        }
    }

    public override IColumn[] VariableColumns
    {
        get { return new IColumn[0]; }
    }

    public override IColumn[] SparseColumns
    {
        get { return new IColumn[0]; }
    }

    public static readonly AllocationUnitId RowsetsAllocUnitId = new AllocationUnitId(0, 5);
}
