using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using ZalriLio.BackupReader;

/// <summary>
/// SQL Backup Command class, including functionality shared between its subclasses
/// </summary>
internal abstract class BackupCommandBase : IDbCommand
{
    /// <summary>
    /// Text is the only command type that ExecuteReader accepts; any other value is rejected there,
    /// before CommandText is parsed.
    /// </summary>
    internal CommandType CommandKind = CommandType.Text;
    internal IDbConnection ActiveConnection;
    /// <summary>
    /// Whether to allow reading from systems table even without indexes (legacy method)
    /// </summary>
    protected bool AllowNoIndex;
    private string commandText = "";

    /// <summary>
    /// Create a new BackupCommand object with the specified flag allowing index-less systems table queries to continue
    /// </summary>
    protected BackupCommandBase(bool allowNoIndex)
    {
        this.AllowNoIndex = allowNoIndex;
    }


    #region Protected methods (subclasses should implement these)

    /// <summary>
    /// Check that the access rights are sufficient to continue reading
    /// </summary>
    internal abstract void CheckAccessRights();

    /// <summary>
    /// Find the ID of the object with the specified name
    /// </summary>
    internal abstract UInt32 GetObjectID(string schema, string table);

    /// <summary>
    /// Gets an index appropriate for querying the table with the Object ID (with possible extra
    /// specified key column)
    /// </summary>
    internal abstract IndexBase2 GetIndex(UInt32 objectID, KeyColumn[] keyColumns);

    /// <summary>
    /// Gets a data reader for all of the rows in the table ordered by the Index.
    /// If the columns list is null, all should be read
    /// If the columns list contains any "*" values then all should be read
    /// </summary>
    internal abstract IDataReader GetDataReader(IndexBase2 index, UInt32 objectID,
        List<string> columns, List<string> statementColumns);

    /// <summary>
    /// Gets a data reader for all of the rows in the table with no index
    /// </summary>
    internal abstract IDataReader GetDataReaderNoIndex(UInt32 objectID, List<string> statementColumns);

    /// <summary>
    /// Is this connection valid/compatible with this command?
    /// </summary>
    internal abstract bool CheckConnection(IDbConnection conn);

    #endregion

    #region IDBCommand Members

    public BackupDataReader ExecuteBackupReader()
    {
        // Access rights are checked here and again inside ExecuteReader, so a direct call through
        // IDbCommand is still checked.
        CheckAccessRights();
        // The "as" cast yields null, not an exception, if a subclass returns a reader that is not
        // a BackupDataReader, such as an index-less reader from another implementation.
        return ((IDbCommand)this).ExecuteReader() as BackupDataReader;
    }

    IDataReader IDbCommand.ExecuteReader()
    {
        CheckAccessRights();

        try
        {
            // The command type is checked before CommandText is parsed, so a wrong type is
            // reported even when the text is also invalid.
            if (this.CommandType != CommandType.Text)
            {
                throw new ArgumentException("Only Text CommandType is supported");
            }

            // Find SQL for what tables and columns we are looking for
            SelectStatement statement = new SelectStatement(CommandText);

            // Get object ID of object
            UInt32 objectID = GetObjectID(statement.SchemaName, statement.TableName);

            // An object ID of zero means the name was not found. The message shows "schema.table",
            // or just "table" when no schema was given. For example, "dbo" and "Orders" give
            // 'dbo.Orders', while "" and "Orders" give 'Orders'.
            if (objectID == 0)
            {
                string objectName = statement.SchemaName;
                if (objectName.Length > 0)
                    objectName += ".";

                objectName += statement.TableName;

                throw new BackupReaderException(string.Format("No object found with name '{0}'", objectName));
            }

            // Get index of object (which should sort by object's id)
            IndexBase2 ii = GetIndex(objectID, statement.OrderBy.ToArray());
            // A null index means no index matches the ORDER BY key columns. Without AllowNoIndex
            // this is an error. With it, rows are read straight from allocation without index
            // order.
            if (ii == null)
            {
                if (AllowNoIndex)
                {
                    return GetDataReaderNoIndex(objectID, statement.ColumnNames);
                }
                else
                {
                    // Cannot just open user tables with no indexes. They can contain junk left
                    // over from old DELETEs
                    throw new BackupReaderException(string.Format(ZalriLio.BackupReader.Strings.ErrorNoMatchingIndex(), statement.TableName));
                }
            }

            // Get indexes only of appropriate columns (or empty set = all columns) to return data reader
            List<string> columns = statement.ColumnNames.Contains("*") ? null : statement.ColumnNames;

            // Passing null as columns asks for every column whenever "*" appears anywhere in the
            // select list. The original list is still passed so the reader can expand "*" in place
            // and keep the requested output order.
            IDataReader iReader = GetDataReader(ii, objectID, columns, statement.ColumnNames);

            return iReader;
        }
        catch (Exception ex)
        {
            // Every failure is logged once here, and the bare throw preserves the original stack
            // trace for the caller.
            Logger2.Instance.LogError(ex);
            throw;
        }
    }

    public void Cancel()
    {
    }

    public string CommandText
    {
        get { return this.commandText; }
        set { this.commandText = value; }
    }

    public CommandType CommandType
    {
        get { return this.CommandKind; }
        set { this.CommandKind = value; }
    }

    public IDbConnection GetActiveConnection()
    {
        return this.ActiveConnection;
    }

    public void SetActiveConnection(IDbConnection connection)
    {
        this.ActiveConnection = connection;
    }

    IDbConnection IDbCommand.Connection
    {
        get { return this.ActiveConnection; }
        set
        {
            // Only the interface setter validates the connection type. SetActiveConnection assigns
            // any connection unchecked.
            if (!CheckConnection(value))
            {
                throw new ArgumentException("Wrong connection type!");
            }
            this.ActiveConnection = value;
        }
    }

    public void Prepare() { }

    #endregion

    #region IDbCommand Members not (necessarily) supported for SQL Backup

    public void Dispose() { }

    public int ExecuteNonQuery()
    {
        throw new Exception("The method or operation is not implemented.");
    }

    public IDataReader ExecuteReader(CommandBehavior behavior)
    {
        throw new Exception("The method or operation is not implemented.");
    }

    public object ExecuteScalar()
    {
        throw new Exception("The method or operation is not implemented.");
    }

    public IDataParameterCollection Parameters
    {
        get { throw new Exception("The method or operation is not implemented."); }
    }

    public IDbTransaction Transaction
    {
        get
        {
            throw new Exception("The method or operation is not implemented.");
        }
        set
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }

    public UpdateRowSource UpdatedRowSource
    {
        get
        {
            throw new Exception("The method or operation is not implemented.");
        }
        set
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }

    /// <summary>
    /// Not supported
    /// </summary>
    public int CommandTimeout { get { return 0; } set { } }

    public IDbDataParameter CreateParameter()
    {
        throw new Exception("The method or operation is not implemented.");
    }

    #endregion
}
