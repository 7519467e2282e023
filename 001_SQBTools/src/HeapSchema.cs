/*
 * Builds a heap table's column layout from syscolumns and sysindexes for the object of the given
 * allocation unit. The constructor runs three queries in order. The first reads column rows and
 * splits them into fixed and variable lists. The second checks the clustered index status and may
 * add a leading 4-byte column. The third reads the first IAM page and the populated flag. The
 * arrays are fixed once built and exposed through the overrides, and sparse columns are always
 * empty.
 */
using System.Collections.Generic;
using System.Data;

internal class HeapSchema : RowsetSchemaBase
{
    private readonly IColumn[] fixedColumns;
    private readonly IColumn[] variableColumns;
    /// <summary>
    /// The highest colid seen, so that the added column takes the next number.
    /// </summary>
    private readonly int maxColumnId;
    public HeapSchema(AllocationUnitId auID, ISysTableStore sysTableStore, int defaultCollationID)
    {
        RowsetId = auID;
        var objectId = auID.ObjectId;

        var fixedList = new List<IColumn>();
        var variableList = new List<IColumn>();
        using (var dbCommand = sysTableStore.CreateCommand())
        {
            dbCommand.CommandText = "SELECT colid, xoffset, length, xtype, name, xprec, xscale, bitpos, collationid FROM syscolumns WHERE id=@objectID;";
            DataStoreBase.AddParameter(dbCommand, "@objectID", objectId);
            using (var dataReader = dbCommand.ExecuteReader())
            {
                maxColumnId = 0;
                while (dataReader.Read())
                {
                    var colId = dataReader.GetInt32(0);
                    var offset = dataReader.GetInt32(1);
                    var length = dataReader.GetInt32(2);
                    var type = (ColumnType)dataReader.GetInt32(3);
                    var name = dataReader.GetString(4);
                    // A null or zero collationid falls back to defaultCollationID.
                    IColumn column = new ColumnInfo(colId, offset, length, type, name, dataReader.GetByte(5), dataReader.GetByte(6), dataReader.GetByte(7), colId, dataReader.IsDBNull(8) || dataReader.GetInt32(8)==0 ? defaultCollationID : dataReader.GetInt32(8), -1);
                    if (column.ColNum > maxColumnId)
                    {
                        maxColumnId = column.ColNum;
                    }
                    // Positive offsets are fixed-length columns and negative ones are
                    // variable-length; columns with offset 0 go into neither list.
                    if (offset > 0)
                    {
                        fixedList.Add(column);
                    }
                    else if (offset < 0)
                    {
                        // A variable column with ColNum 0 marks the schema as having a hidden
                        // column.
                        if (column.ColNum == 0)
                        {
                            hasHiddenColumn = true;
                        }
                        variableList.Add(column);
                    }
                }
            }
        }
        using (var dbCommand = sysTableStore.CreateCommand())
        {
            dbCommand.CommandText = "SELECT status FROM sysindexes WHERE id=@id AND indid=1;";
            DataStoreBase.AddParameter(dbCommand, "@id", auID.ObjectId);
            using (var dataReader2 = dbCommand.ExecuteReader())
            {
                if (dataReader2.Read())
                {
                    var status = dataReader2.GetInt32(0);
                    // When status bit 2 is clear on indid 1, a 4-byte Int column numbered
                    // maxColumnId + 1 is put first among the variable columns; for example, colids
                    // up to 5 give column 6. If there is no indid 1 row, nothing is added.
                    if ((status & 2) == 0)
                    {
                        variableList.Insert(0, new ColumnInfo(maxColumnId + 1, -1, 4, ColumnType.Int, null));
                    }
                }
            }
        }
        using (var dbCommand = sysTableStore.CreateCommand())
        {
            dbCommand.CommandText = "SELECT FirstIAM, status FROM sysindexes WHERE id=@objectID AND indid < 2;";
            DataStoreBase.AddParameter(dbCommand, "@objectID", objectId);
            using (var dataReader3 = dbCommand.ExecuteReader())
            {
                if (dataReader3.Read())
                {
                    var array = new byte[6];
                    // The first six bytes of FirstIAM are read as a page id.
                    dataReader3.GetBytes(0, 0L, array, 0, array.Length);
                    FirstIam = new PageId(array, 0);
                    // Status bit 8 sets IsPopulated.
                    IsPopulated = (dataReader3.GetInt32(1) & 8) > 0;
                }
                else
                {
                    // With no row, FirstIam and IsPopulated keep their defaults and only a log
                    // entry is written.
                    Logger2.Instance.Log("Couldn't get FirstIAM for HoBT {0}", new object[] { auID });
                }
            }
        }
        fixedColumns = fixedList.ToArray();
        variableColumns = variableList.ToArray();
    }

    public override IColumn[] FixedColumns
    {
        get { return fixedColumns; }
    }

    public override IColumn[] VariableColumns
    {
        get { return variableColumns; }
    }

    public override IColumn[] SparseColumns
    {
        // Returns a new empty array on each get.
        get { return new IColumn[0]; }
    }
}
