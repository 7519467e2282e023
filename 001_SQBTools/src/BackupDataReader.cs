/*
 * Presents the rows of one table through IDataReader. The constructor resolves the requested
 * column names into a map from output field position to a zero-based slot in each row's Values,
 * where '*' expands to every schema column with a positive ColNum. Read advances the row
 * enumerator and records which mapped values are null, and the typed getters look up the slot for
 * a field index and convert the stored ColumnValue. The Sql-typed getters and several others
 * consult those null flags. Plain getters such as GetInt32 call straight into the value, so a null
 * value cannot be read through them.
 */
#region using statements

using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using System.Security.Permissions;
using ZalriLio.BackupReader;

#endregion

/// <summary>
/// This class implements an IDataReader to present rows from a SQL Server table.
/// The blank methods are stubs that have not yet been implemented designed to be compatible with third-party tools.
/// </summary>
[StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey = "0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9")]
internal sealed class BackupDataReader : DataReaderBase, IDataReader
{
    /// <summary>
    /// Obtained once in the constructor, so the reader moves forward only and cannot restart.
    /// </summary>
    private readonly IEnumerator<TableRow> rowEnumerator;
    /// <summary>
    /// The row that Read last moved to. Every getter reads from it.
    /// </summary>
    private TableRow currentRow;
    /// <summary>
    /// One flag per output field, rebuilt on each successful Read. It is unset until the first
    /// Read, so the null-checking getters need Read to have been called first.
    /// </summary>
    private bool[] nullFlags;
    /// <summary>
    /// Output field position to column definition, used for names and types.
    /// </summary>
    private readonly Dictionary<int, ColumnBase2> fieldColumns;
    /// <summary>
    /// Output field position to zero-based index into a row's Values, taken as ColNum minus one.
    /// </summary>
    private readonly Dictionary<int, int> valueIndexes;
    /// <summary>
    /// The schema's own name map object, used to validate names and by the string indexer.
    /// </summary>
    private readonly Dictionary<string, ColumnBase2> columnsByName;

    /// <summary>
    /// Constructs a BackupDataReader class from the Backup class supplied
    /// </summary>
    internal BackupDataReader(IEnumerable<TableRow> rows, TableDefinitionBase schema, IList<string> columns)
    {
        // The enumerator is created before schema is checked, so a null rows argument fails before
        // the schema message is logged.
        this.rowEnumerator = rows.GetEnumerator();

        if (schema == null)
        {
            Logger2.Instance.Log("Null schema passed to BackupDataReader ctor");
            throw new System.ArgumentException("Schema cannot be null");
        }

        columnsByName = schema.ColumnNameMap;

        fieldColumns = new Dictionary<int, ColumnBase2>(columns.Count);
        valueIndexes = new Dictionary<int, int>(columns.Count);

        // j counts output fields separately from i, because a '*' entry adds several fields.
        // Example: columns {"id", "*"} on a schema whose columns have ColNum 1 and 2 maps field 0
        // to slot 0, then fields 1 and 2 to slots 0 and 1.
        int j = 0;
        for (int i = 0; i < columns.Count; i++)
        {
            if (columns[i] == "*")
            {
                foreach (ColumnBase2 column in schema.Columns)
                {
                    // Null entries and columns with ColNum 0 or less are skipped, since ColNum
                    // minus one would not be a valid slot.
                    if (column != null && column.ColNum > 0)
                    {
                        valueIndexes.Add(j, column.ColNum - 1);
                        fieldColumns.Add(j, column);
                        j++;
                    }
                }
            }
            else
            {
                // Names are looked up as given, using the schema map's comparer. An unknown name
                // fails the whole construction.
                if (!columnsByName.ContainsKey(columns[i]))
                {
                    throw new BackupReaderException(string.Format("Column name '{0}' not found", columns[i]));
                }
                ColumnBase2 columnName = columnsByName[columns[i]];
                valueIndexes.Add(j, columnName.ColNum - 1);
                fieldColumns.Add(j, columnName);
                j++;
            }
        }
    }

    #region Functional methods/properties

    /// <summary>
    /// Does nothing; rows stay available through the enumerator.
    /// </summary>
    public void Close() { }

    public int Depth
    {
        get { return 0; }
    }

    public bool IsClosed
    {
        get { throw new System.Exception("The method or operation is not implemented."); }
    }

    public bool Read()
    {
        try
        {
            bool didRead = this.rowEnumerator.MoveNext();
            // Current is read even when MoveNext returns false, and in that case the null flags
            // keep the previous row's values.
            currentRow = this.rowEnumerator.Current;

            if (didRead)
            {
                // Flags are indexed the same way as valueIndexes, one per output field.
                nullFlags = new bool[valueIndexes.Count];
                for (int i = 0; i < nullFlags.Length; i++)
                {
                    nullFlags[i] = currentRow.Values[valueIndexes[i]] == null;
                }
            }

            return didRead;
        }
        catch (System.Exception ex)
        {
            Logger2.Instance.LogError(ex);
            throw;
        }
    }


    #endregion

    #region General methods - not implemented

    public void Dispose() { }

    #endregion

    #region Column IDataReader methods

    public int FieldCount
    {
        get { return fieldColumns.Count; }
    }

    public bool GetBoolean(int i)
    {
        // Plain getters skip the null flags and call the stored value directly.
        return currentRow.Values[valueIndexes[i]].GetBooleanValue();
    }

    public SqlBoolean GetSqlBoolean(int i)
    {
        if (!nullFlags[i])
        {
            return new System.Data.SqlTypes.SqlBoolean(currentRow.Values[valueIndexes[i]].GetBooleanValue());
        }
        return System.Data.SqlTypes.SqlBoolean.Null;
    }

    public byte GetByte(int i)
    {
        return currentRow.Values[valueIndexes[i]].GetByteValue();
    }

    public System.Data.SqlTypes.SqlByte GetSqlByte(int i)
    {
        if (!nullFlags[i])
        {
            return new System.Data.SqlTypes.SqlByte(currentRow.Values[valueIndexes[i]].GetByteValue());
        }
        return System.Data.SqlTypes.SqlByte.Null;
    }

    public long GetBytes(int i, long fieldOffset, byte[] buffer,
        int bufferoffset, int length)
    {
        // Returns -1 for a null value instead of a byte count.
        if (nullFlags[i])
        {
            return -1;
        }
        return currentRow.Values[valueIndexes[i]].GetBytes(fieldOffset, buffer, bufferoffset, length);
    }

    public System.Data.SqlTypes.SqlBytes GetSqlBytes(int i)
    {
        if (!nullFlags[i])
        {
            return new System.Data.SqlTypes.SqlBytes(currentRow.Values[valueIndexes[i]].GetBinaryValue());
        }
        return System.Data.SqlTypes.SqlBytes.Null;
    }
    public System.Data.SqlTypes.SqlBinary GetSqlBinary(int i)
    {
        if (!nullFlags[i])
        {
            return new System.Data.SqlTypes.SqlBinary(currentRow.Values[valueIndexes[i]].GetBinaryValue());
        }
        return System.Data.SqlTypes.SqlBinary.Null;
    }

    public char GetChar(int i)
    {
        return currentRow.Values[valueIndexes[i]].GetCharValue();
    }

    public long GetChars(int i, long fieldOffset, char[] buffer,
        int bufferoffset, int length)
    {
        if (nullFlags[i])
        {
            return -1;
        }
        return currentRow.Values[valueIndexes[i]].GetChars(fieldOffset, buffer, bufferoffset, length);
    }

    public SqlChars GetSqlChars(int i)
    {
        if (!nullFlags[i])
        {
            return new System.Data.SqlTypes.SqlChars(currentRow.Values[valueIndexes[i]].GetStringValue());
        }
        return System.Data.SqlTypes.SqlChars.Null;
    }

    public string GetDataTypeName(int i)
    {
        throw new System.Exception("The method or operation is not implemented.");
    }

    /// <summary>
    /// Gets a SQL Server datetime from the column
    /// </summary>
    /// <param name="i">column index</param>
    /// <returns>SQL Server datetime</returns>
    public System.DateTime GetDateTime(int i)
    {
        return currentRow.Values[valueIndexes[i]].GetDateTimeValue();
    }

    public decimal GetDecimal(int i)
    {
        // Takes Value of the SqlDecimal, which throws when the decimal is SQL null.
        return currentRow.Values[valueIndexes[i]].GetDecimalValue().Value;
    }

    public System.Data.SqlTypes.SqlDecimal GetSqlDecimal(int i)
    {
        if (!nullFlags[i])
        {
            return currentRow.Values[valueIndexes[i]].GetDecimalValue();
        }
        return System.Data.SqlTypes.SqlDecimal.Null;
    }

    public double GetDouble(int i)
    {
        return currentRow.Values[valueIndexes[i]].GetDoubleValue();
    }

    public System.Data.SqlTypes.SqlDouble GetSqlDouble(int i)
    {
        if (!nullFlags[i])
        {
            return new System.Data.SqlTypes.SqlDouble(currentRow.Values[valueIndexes[i]].GetDoubleValue());
        }
        return System.Data.SqlTypes.SqlDouble.Null;
    }

    public System.Type GetFieldType(int i)
    {
        // The column's Xtype is cast to int and mapped to a CLR type, so no current row is needed.
        return new SqlClrTypeMapper().GetType((int)fieldColumns[i].Xtype);
    }

    public float GetFloat(int i)
    {
        return currentRow.Values[valueIndexes[i]].GetSingleValue();
    }

    public System.Data.SqlTypes.SqlSingle GetSqlSingle(int i)
    {
        if (!nullFlags[i])
        {
            return new System.Data.SqlTypes.SqlSingle(currentRow.Values[valueIndexes[i]].GetSingleValue());
        }
        return System.Data.SqlTypes.SqlSingle.Null;
    }

    public System.Guid GetGuid(int i)
    {
        if (!nullFlags[i])
        {
            // A null column gives Guid.Empty rather than an exception.
            return new System.Guid(currentRow.Values[valueIndexes[i]].GetBinaryValue());
        }
        return System.Guid.Empty;
    }

    public System.Data.SqlTypes.SqlGuid GetSqlGuid(int i)
    {
        if (!nullFlags[i])
        {
            return new System.Data.SqlTypes.SqlGuid(currentRow.Values[valueIndexes[i]].GetBinaryValue());
        }
        return System.Data.SqlTypes.SqlGuid.Null;
    }

    public short GetInt16(int i)
    {
        return currentRow.Values[valueIndexes[i]].GetInt16Value();
    }

    public System.Data.SqlTypes.SqlInt16 GetSqlInt16(int i)
    {
        if (!nullFlags[i])
        {
            return new System.Data.SqlTypes.SqlInt16(currentRow.Values[valueIndexes[i]].GetInt16Value());
        }
        return System.Data.SqlTypes.SqlInt16.Null;
    }

    public int GetInt32(int i)
    {
        return currentRow.Values[valueIndexes[i]].GetInt32Value();
    }

    public System.Data.SqlTypes.SqlInt32 GetSqlInt32(int i)
    {
        if (!nullFlags[i])
        {
            return new System.Data.SqlTypes.SqlInt32(currentRow.Values[valueIndexes[i]].GetInt32Value());
        }
        return System.Data.SqlTypes.SqlInt32.Null;
    }

    public long GetInt64(int i)
    {
        return currentRow.Values[valueIndexes[i]].GetInt64Value();
    }

    public System.Data.SqlTypes.SqlInt64 GetSqlInt64(int i)
    {
        if (!nullFlags[i])
        {
            return new System.Data.SqlTypes.SqlInt64(currentRow.Values[valueIndexes[i]].GetInt64Value());
        }
        return System.Data.SqlTypes.SqlInt64.Null;
    }

    public string GetName(int i)
    {
        // Names come from the column definitions, so a '*' expansion yields the schema's own
        // names.
        return fieldColumns[i].Name;
    }

    public int GetOrdinal(string name)
    {
        throw new System.NotImplementedException("The method or operation is not implemented.");
    }

    public string GetString(int i)
    {
        if (!nullFlags[i])
        {
            return currentRow.Values[valueIndexes[i]].GetStringValue();
        }
        return null;
    }

    public System.Data.SqlTypes.SqlXml GetSqlXml(int i)
    {
        if (!nullFlags[i])
        {
            return currentRow.Values[valueIndexes[i]].GetXmlValue();
        }
        else
        {
            return SqlXml.Null;
        }
    }

    public ColumnMetadataBase GetSqlVariant(int i)
    {
        if (!nullFlags[i])
        {
            return currentRow.Values[valueIndexes[i]].GetVariantValue();
        }
        return null;
    }

    public string GetSqlTime(int i)
    {
        if (!this.nullFlags[i])
        {
            return currentRow.Values[valueIndexes[i]].GetTimeString();
        }
        return null;
    }

    public string GetSqlDate(int i)
    {
        if (!nullFlags[i])
        {
            return currentRow.Values[valueIndexes[i]].GetDateString();
        }
        return null;
    }

    public string GetSqlDateTime2(int i)
    {
        if (!nullFlags[i])
        {
            return currentRow.Values[valueIndexes[i]].GetDateTime2String();
        }
        return null;
    }

    public string GetSqlDateTimeOffset(int i)
    {
        if (!nullFlags[i])
        {
            return currentRow.Values[valueIndexes[i]].GetDateTimeOffsetString();
        }
        return null ;
    }

    public object GetValue(int i)
    {
        // A null field returns null rather than DBNull.Value.
        if (nullFlags[i])
        {
            return null;
        }
        if (!valueIndexes.ContainsKey(i))
        {
            throw new BackupReaderException(string.Format("Column number {0} not found", i));
        }
        return currentRow.Values[valueIndexes[i]].GetValue();
    }

    public int GetValues(object[] values)
    {
        // Fills at most as many values as the array holds. For example, 5 fields into a 3-slot
        // array copies 3 and returns 3. Nulls are tested on the row values rather than on
        // nullFlags.
        int count = System.Math.Min(valueIndexes.Count, values.Length);
        for (int i = 0; i < count; i++)
        {
            values[i] = currentRow.Values[valueIndexes[i]] == null ? null : currentRow.Values[valueIndexes[i]].GetValue();
        }
        return count;
    }

    public Stream GetDataStream(int i)
    {
        if (!nullFlags[i])
        {
            return currentRow.Values[valueIndexes[i]].GetDataStream();
        }
        return null;
    }

    public bool IsDBNull(int i)
    {
        // Tests the row value directly rather than the flag cached by Read.
        return currentRow.Values[valueIndexes[i]] == null;
    }

    public object this[string name]
    {
        get
        {
            if (!columnsByName.ContainsKey(name))
            {
                throw new BackupReaderException("Unknown column name in indexer");
            }

            ColumnBase2 cd = columnsByName[name];

            // The name indexer works from the schema, not the selected fields, so it reaches any
            // schema column through ColNum minus one.
            ColumnValue sq = currentRow.Values[cd.ColNum - 1];

            if (sq != null)
            {
                return sq.GetValue();
            }

            return null;
        }
    }

    public object this[int i]
    {
        get
        {
            return GetValue(i);
        }
    }

    public string CollationNameFromId(int id)
    {
        // Needs no current row and only looks the name up by collation id.
        return CollationCatalog.GetCollationName(id);
    }

    #endregion

    #region Interface methods not implemented, but required by functionality

    public System.Data.IDataReader GetData(int i)
    {
        throw new System.Exception("The method or operation is not implemented.");
    }

    public int RecordsAffected
    {
        get { throw new System.Exception("The method or operation is not implemented."); }
    }

    public System.Data.DataTable GetSchemaTable()
    {
        throw new System.Exception("The method or operation is not implemented.");
    }

    public bool NextResult()
    {
        throw new System.Exception("The method or operation is not implemented.");
    }

    #endregion
}
