/*
 * Binds the shared query steps of BackupCommandBase to a BackupConnection2, so that each lookup
 * goes through the connection's backup session and its database for object IDs, indexes, table
 * schemas and rows. The constructor takes the connection's AllowNoIndex choice for the base class
 * and checks the caller's assembly key before it stores the connection, so the connection must
 * already be set up when a command is built. Readers are BackupDataReader objects. They are fed
 * either by the rows of a chosen index or, when no index exists, by rows walked from the table's
 * IAM.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalriLio.BackupReader;

/// <summary>
/// Command encapsulating a specific SQL Server query
/// </summary>
internal sealed class BackupCommand : BackupCommandBase
{
    /// <summary>
    /// Create a new BackupCommand for the specified connection and with the specified text
    /// </summary>
    internal BackupCommand(BackupConnection2 connection)
        : base(connection.IsAllowingNoIndex())
    {
        // The key check runs before ActiveConnection is assigned, so if the check throws, no
        // command is left holding the connection.
        SqlCollationCatalog.VerifyAssemblyKey(connection.GetAssembly());
        ActiveConnection = connection;
    }

    internal override UInt32 GetObjectID(string schema, string table)
    {
        return ((BackupConnection2)this.GetActiveConnection()).GetBackupSession().GetDatabase().GetObjectID(schema, table);
    }

    // nulls are passed in for the column names when we want to return all of them
    internal override IndexBase2 GetIndex(UInt32 objectID, KeyColumn[] keyColumns)
    {
        return ((BackupConnection2)this.GetActiveConnection()).GetBackupSession().GetDatabase().IndexProvider.FindIndex(objectID, keyColumns);
    }

    internal override IDataReader GetDataReader(IndexBase2 index, UInt32 objectID,
        List<string> columns, List<string> statementColumns)
    {
        // Rows come from the chosen index using the session's read context and settings, and the
        // column layout comes from the table schema. statementColumns, not columns, decides which
        // fields the reader exposes, so a '*' is still expanded there.
        return new BackupDataReader(index.GetRows(columns, ((BackupConnection2)
                                              this.GetActiveConnection()).GetBackupSession().GetReadContext(), ((BackupConnection2)
                                                                  this.GetActiveConnection()).GetBackupSession().GetReadSettings()),
            ((BackupConnection2)this.GetActiveConnection()).GetBackupSession().GetDatabase().GetTableSchema(objectID).GetDefinition(),
            statementColumns);
    }

    internal override IDataReader GetDataReaderNoIndex(UInt32 objectID, List<string> statementColumns)
    {
        BackupSession serverDatabase = ((BackupConnection2)this.GetActiveConnection()).GetBackupSession();
        // The no-index path passes null as the third argument to GetTableRowsFromIAM. The same
        // schema definition is used both to decode rows and to build the reader.
        return new BackupDataReader(serverDatabase.GetDatabase().GetTableRowsFromIAM(
            serverDatabase.GetDatabase().GetAllocUnitID(objectID),
            serverDatabase.GetDatabase().GetTableSchema(objectID).GetDefinition(),
            null),
            serverDatabase.GetDatabase().GetTableSchema(objectID).GetDefinition(),
            statementColumns);
    }

    internal override void CheckAccessRights()
    {
        // Repeats the constructor's key check on each execute, against whatever connection is
        // current at that moment.
        SqlCollationCatalog.VerifyAssemblyKey(((BackupConnection2)ActiveConnection).GetAssembly());
    }

    internal override bool CheckConnection(IDbConnection conn)
    {
        // Used by the IDbCommand.Connection setter to reject any other connection type.
        return conn is BackupConnection2;
    }
}
