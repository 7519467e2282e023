/*
 * Builds one rowset's column layout while the program runs, from catalog tables reached through an
 * ISysTableStore. The constructor runs three queries in order. The first reads the rowset's
 * columns and sorts them into fixed, variable and sparse lists by the sign of their offset. The
 * second checks for a sysrscols row with rscolid 0. The third reads sysallocunits to set FirstIam
 * and RowsetId. The arrays are built once here, and the overriding properties return them
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;

internal sealed class CatalogRowsetSchema : RowsetSchemaBase {
    private readonly IColumn[] fixedColumns;

    private readonly IColumn[] variableColumns;

    private readonly IColumn[] sparseColumns;

    /// <summary>
    /// Holds the largest ColNum read, not the number of columns. ColumnCount returns it in place of
    /// the base class's sum of the three array lengths.
    /// </summary>
    private readonly int columnCount;

    public CatalogRowsetSchema(AllocationUnitId rowsetID, ISysTableStore sysTableStore, int defaultCollationID) {
        List<IColumn> list = new List<IColumn>();
        List<IColumn> variableList = new List<IColumn>();
        List<IColumn> sparseList = new List<IColumn>();

        using (System.Data.IDbCommand command = sysTableStore.CreateCommand())
        {
            // Joins each sysrscols row of the rowset to its syscolpars entry. The WHERE test on
            // scp.id is not true for a row whose joins found nothing, so only columns with a name
            // and type come back, ordered by hbcolid.
            command.CommandText = "SELECT \r\n\t                                src.hbcolid AS hbcolid, \r\n\t                                src.offset AS offset, \r\n\t                                src.nullbit AS nullbit, \r\n\t                                src.bitpos AS bitpos,\t\t\t\t\t\t\r\n\t                                scp.name AS name, \r\n\t                                scp.xtype AS xtype, \r\n\t                                scp.length AS length, \r\n\t                                scp.prec AS prec, \r\n\t                                scp.scale AS scale, \r\n\t                                scp.collationid AS collationid,\r\n                                    src.maxinrowlen AS maxinrowlen\r\n                                FROM sysrscols src \r\n                                LEFT JOIN syscolpars AS scp ON src.rscolid = scp.colid\r\n                                LEFT JOIN sysrowsets AS srs ON srs.rowsetid = src.rsid\r\n                                WHERE src.rsid=@rsid AND scp.id=srs.idmajor\r\n                                ORDER BY src.hbcolid;";
            DataStoreBase.AddParameter(command, "@rsid", rowsetID.RawValue);

            using (System.Data.IDataReader reader = command.ExecuteReader())
            {
                this.columnCount = 0;
                while (reader.Read())
                {
                    int columnId = reader.GetInt32(0);
                    int offset = reader.GetInt32(1);
                    int nullBit = reader.GetInt32(2);
                    int bitPos = reader.GetInt32(3);
                    string name = reader.GetString(4);
                    int xtype = reader.GetInt32(5);
                    int length = reader.GetInt32(6);
                    byte precision = reader.GetByte(7);
                    byte scale = reader.GetByte(8);
                    int collationId = reader.GetInt32(9);
                    int maxInRowLength = reader.GetInt32(10);

                    // Only the low 16 bits of offset are kept and read as signed, so a stored
                    // value whose low half is 0xFFFF becomes -1. nullbit keeps its low 16 bits and
                    // bitpos its low byte.
                    short offsetValue = (short)(offset & 65535);
                    int nullBitValue = nullBit & 65535;
                    byte bitPosition = (byte)(bitPos & 255);

                    ColumnInfo columnInfo = new ColumnInfo(columnId, offsetValue, length, (ColumnType)xtype, name, precision, scale, bitPosition, nullBitValue, collationId, maxInRowLength);
                    // Tracks the highest ColNum seen. With no rows, columnCount stays 0.
                    if (columnInfo.ColNum > this.columnCount)
                    {
                        this.columnCount = columnInfo.ColNum;
                    }

                    // A positive Xoffset marks a fixed column, a negative one a variable column
                    // and zero a sparse column. Rows keep their hbcolid order within each list.
                    if (columnInfo.Xoffset > 0)
                    {
                        list.Add(columnInfo);
                    }
                    else if (columnInfo.Xoffset < 0)
                    {
                        variableList.Add(columnInfo);
                    }
                    else if (columnInfo.Xoffset == 0)
                    {
                        sparseList.Add(columnInfo);
                    }
                }
            }
        }

        using (System.Data.IDbCommand command2 = sysTableStore.CreateCommand())
        {
            // Only whether this rowset has a row with rscolid 0 matters; the row's contents are
            // not read.
            command2.CommandText = "SELECT * FROM sysrscols src WHERE src.rsid=@rsid AND src.rscolid=0";
            DataStoreBase.AddParameter(command2, "@rsid", rowsetID.RawValue);
            using (System.Data.IDataReader dataReader = command2.ExecuteReader())
            {
                this.hasHiddenColumn = dataReader.Read();
            }
        }
        if (this.hasHiddenColumn)
        {
            // Puts an unnamed Int column with offset -1 ahead of the queried variable columns,
            // then clears the flag. As a result HasHiddenColumn reads false and MaxBaseColumn adds
            // nothing for it. columnCount is not raised for this column either.
            variableList.Insert(0, new ColumnInfo(1, -1, 4, ColumnType.Int, null, 10, 0, 0, 1, 0, -1));
            this.hasHiddenColumn = false;
        }
        this.fixedColumns = list.ToArray();
        this.variableColumns = variableList.ToArray();
        this.sparseColumns = sparseList.ToArray();

        using (System.Data.IDbCommand command3 = sysTableStore.CreateCommand())
        {
            // Reads the first allocation unit of type 1 owned by this rowset. A missing row throws
            // ApplicationException, and any further rows are ignored.
            command3.CommandText = "SELECT pgfirstiam, auid FROM sysallocunits WHERE ownerid=@ownerID AND type=1;";
            DataStoreBase.AddParameter(command3, "@ownerID", rowsetID.RawValue);
            using (System.Data.IDataReader dataReader2 = command3.ExecuteReader())
            {
                if (!dataReader2.Read())
                {
                    throw new System.ApplicationException(string.Format("Couldn't locate entry for HoBT {0} in allocations table", rowsetID));
                }
                byte[] array = new byte[6];
                // Only the first 6 bytes of pgfirstiam are copied, and PageId is built from them.
                dataReader2.GetBytes(0, 0L, array, 0, array.Length);
                this.FirstIam = new PageId(array, 0);
                // RowsetId becomes the allocation unit's auid, not the rowsetID passed in, which
                // served only as a query key.
                this.RowsetId = new AllocationUnitId((ulong)dataReader2.GetInt64(1));
            }
        }
    }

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

    public override IColumn[] SparseColumns
    {
        get
        {
            return this.sparseColumns;
        }
    }

    public override int ColumnCount
    {
        get
        {
            return this.columnCount;
        }
    }
}
