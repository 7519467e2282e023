/*
 * Supplies the catalog queries SysIndexProvider needs for index columns and type defaults, each
 * returned as an open IDataReader over the ISysTableStore. Each method builds a command, binds the
 * rowset or object ID, and returns the reader from ExecuteReader. The caller reads the reader and
 * disposes it. GetHobtColumn turns the reader's current row into an IndexRecord.
 */
using System.Data;

internal sealed class Sql2008IndexSqlProvider : IIndexSqlProvider2008 {
    private readonly ISysTableStore sysTableStore;

    internal Sql2008IndexSqlProvider(ISysTableStore sysTableStore) {
        this.sysTableStore = sysTableStore;
    }

    public System.Data.IDataReader GetFullKeysForClusteredReader1(uint objectID) {
        using (System.Data.IDbCommand command = this.sysTableStore.CreateCommand())
        {
            // Reads the column rows of index 1 of the given object; idminor is fixed at 1.
            command.CommandText = "SELECT subid, status, tinyprop1, intprop FROM sysiscols WHERE idmajor=@idMajor AND idminor=@idMinor;";
            DataStoreBase.AddParameter(command, "@idMajor", objectID);
            DataStoreBase.AddParameter(command, "@idMinor", 1);

            return command.ExecuteReader();
        }
    }

    public System.Data.IDataReader GetBaseMaxOrdKeyReader(ulong rowsetID) {
        using (System.Data.IDbCommand dbCommand = this.sysTableStore.CreateCommand())
        {
            // Returns ordkey and hbcolid for every column of the rowset, with no ORDER BY.
            // GetBaseMaxOrdKey reads them by position in this order.
            dbCommand.CommandText = "SELECT ordkey, hbcolid FROM sysrscols WHERE rsid=@rowsetID;";
            DataStoreBase.AddParameter(dbCommand, "@rowsetID", rowsetID);

            return dbCommand.ExecuteReader();
        }
    }

    public System.Data.IDataReader GetRowsetColumnsReader(ulong rowsetID) {
        using (System.Data.IDbCommand dbCommand = this.sysTableStore.CreateCommand())
        {
            // Uses the same table as above but pairs rscolid with hbcolid.
            dbCommand.CommandText = "SELECT rscolid, hbcolid FROM sysrscols WHERE rsid=@rowsetID;";
            DataStoreBase.AddParameter(dbCommand, "@rowsetID", rowsetID);

            return dbCommand.ExecuteReader();
        }
    }

    public System.Data.IDataReader DefaultTypeInformationReader() {
        using (System.Data.IDbCommand dbCommand = this.sysTableStore.CreateCommand())
        {
            // Ordered by xtype. The caller reads the columns by position as byte, Int16, byte and
            // byte, so this column order must not change.
            dbCommand.CommandText = "SELECT xtype, length, prec, scale FROM sysscalartypes ORDER BY xtype";

            return dbCommand.ExecuteReader();
        }
    }

    public System.Data.IDataReader GetColumnsForIndexReader(ulong rowsetID) {
        using (System.Data.IDbCommand dbCommand = this.sysTableStore.CreateCommand())
        {
            // Rows come ordered by hbcolid, and GetColumnsForIndex keeps that order in its result.
            dbCommand.CommandText = "SELECT \r\n                                    src.rsid as hobtid,\r\n                                    src.hbcolid as hobtcolumnid,\r\n                                    src.status as status,\r\n                                    src.ordkey as ordkey,\r\n                                    src.offset as offset,\r\n                                    src.bitpos as bitpos,\r\n                                    src.nullbit as nullbit,\r\n                                    src.maxinrowlen as maxinrowlen,\r\n                                    src.ti as typeinfo,\r\n                                    src.cid as collationid\r\n                                FROM sysrscols AS src\r\n                                WHERE src.rsid = @rowsetID\r\n                                ORDER BY src.hbcolid";
            DataStoreBase.AddParameter(dbCommand, "@rowsetID", rowsetID);

            return dbCommand.ExecuteReader();
        }
    }

    public IndexRecord GetHobtColumn(System.Data.IDataReader reader, DefaultTypeInfo[] defaultTypeInformation) {
        // Reads only the reader's current row, so the caller must already have called Read.
        return IndexRecord.FromRowsetColumn(reader, defaultTypeInformation);
    }
}
