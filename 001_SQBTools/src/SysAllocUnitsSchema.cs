/// <summary>
/// Fixed layout for the allocation-unit catalog: twelve fixed columns whose offsets run from 4 to
/// 69, each start being the previous start plus its length, with no variable or sparse columns.
/// FindFirstIam looks through PageId(n, 1) for n from 0 to 999 and skips any page that GetPage does
/// not return. It returns the first page whose header names SysAllocUnitsRowsetId and has type Iam.
/// If none matches, it logs and throws BackupReaderException. The constructor stores that page as
/// FirstIam and sets RowsetId to SysAllocUnitsRowsetId.
/// </summary>
internal class SysAllocUnitsSchema : RowsetSchemaBase {
    public static readonly AllocationUnitId SysAllocUnitsRowsetId = new AllocationUnitId(0, 7);

    public static PageId FindFirstIam(IPageProvider pageProvider) {
        byte[] array = new byte[8192];
        for (uint filePage = 0u; filePage < 1000u; filePage += 1u)
        {
            PageId pageId = new PageId(filePage, 1);
            bool page = pageProvider.GetPage(pageId, array);
            if (page)
            {
                AllocationUnitId objectID;
                DataPageHeader header = PageReaderBase.ReadHeader(array, out objectID);
                if (AllocationUnitId.IsEqual(objectID, SysAllocUnitsRowsetId) && header.GetPageType() == PageType.Iam)
                {
                    return pageId;
                }
            }
        }
        Logger2.Instance.Log("sysallocunits first IAM not found in first 1000 pages", new object[0]);
        throw new BackupReaderException(ZalriLio.BackupReader.Strings.ErrorGenericInitFatalError());
    }

    public SysAllocUnitsSchema(PageId firstIAM) {
        this.FirstIam = firstIAM;
        this.RowsetId = SysAllocUnitsRowsetId;
    }

    public override IColumn[] FixedColumns
    {
        get
        {
            return new IColumn[]
			{
				new ColumnInfo(1, 4, 8, 127, "auid"),
				new ColumnInfo(2, 12, 1, 48, "type"),
				new ColumnInfo(3, 13, 8, 127, "ownerid"),
				new ColumnInfo(4, 21, 4, 56, "status"),
				new ColumnInfo(5, 25, 2, 52, "fgid"),
				new ColumnInfo(6, 27, 6, 173, "pgfirst"),
				new ColumnInfo(7, 33, 6, 173, "pgroot"),
				new ColumnInfo(8, 39, 6, 173, "pgfirstiam"),
				new ColumnInfo(9, 45, 8, 127, "pcused"),
				new ColumnInfo(10, 53, 8, 127, "pcdata"),
				new ColumnInfo(11, 61, 8, 127, "pcreserved"),
				new ColumnInfo(12, 69, 4, 56, "dbfragid")
			};
        }
    }

    public override IColumn[] VariableColumns
    {
        get
        {
            return new IColumn[0];
        }
    }

    public override IColumn[] SparseColumns
    {
        get
        {
            return new IColumn[0];
        }
    }
}
