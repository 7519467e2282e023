using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Text;

/// <summary>
/// Creates a system table in the SQLite store and fills it with rows read from the backup.
/// </summary>
internal abstract partial class DataStoreBase
{
	/// <summary>
	/// Creates the table with one column per catalog column (SQLite affinity from the SQL Server
	/// type) and inserts the rows, if any, in one transaction. Row values are taken by column
	/// number (ColNum 1 is Values[0]).
	/// </summary>
	protected void CreateSysTable(string tableName, IEnumerable<IColumnInfo> columns, IEnumerable<TableRow> rows)
	{
		List<IColumnInfo> columnList = new List<IColumnInfo>();
		foreach (IColumnInfo column in columns)
		{
			// Null or unnamed columns are dropped, so @p numbering follows columnList and not
			// ColNum.
			if (column != null && !string.IsNullOrEmpty(column.Name))
			{
				columnList.Add(column);
			}
		}
		StringBuilder create = new StringBuilder();
		StringBuilder insert = new StringBuilder();
		create.AppendFormat("CREATE TABLE [{0}] (", tableName);
		insert.AppendFormat("INSERT INTO [{0}] VALUES (", tableName);
		for (int i = 0; i < columnList.Count; i++)
		{
			if (i > 0)
			{
				create.Append(", ");
				insert.Append(", ");
			}
			create.AppendFormat("[{0}] {1}", columnList[i].Name, GetStoreType(columnList[i].Xtype));
			insert.AppendFormat("@p{0}", i);
		}
		create.Append(");");
		insert.Append(");");
		// The table is created outside the insert transaction, so it exists even when there are no
		// rows or the inserts fail.
		using (IDbCommand command = sqLiteConnection.CreateCommand())
		{
			command.CommandText = create.ToString();
			command.ExecuteNonQuery();
		}
		// A null row set leaves an empty table.
		if (rows == null)
		{
			return;
		}
		using (SQLiteTransaction transaction = sqLiteConnection.BeginTransaction())
		{
			using (SQLiteCommand command = sqLiteConnection.CreateCommand())
			{
				command.Transaction = transaction;
				command.CommandText = insert.ToString();
				foreach (TableRow row in rows)
				{
					// Rows without values are skipped, not stored as all-NULL rows.
					if (row == null || row.Values == null)
					{
						continue;
					}
					command.Parameters.Clear();
					for (int i = 0; i < columnList.Count; i++)
					{
						// ColNum counts from 1: ColNum 3 reads Values[2]. ColNum 0, or one past
						// Values.Count, stores NULL.
						int index = columnList[i].ColNum - 1;
						ColumnValue value = index >= 0 && index < row.Values.Count ? row.Values[index] : null;
						command.Parameters.AddWithValue("@p" + i, ToStoreValue(value));
					}
					command.ExecuteNonQuery();
				}
			}
			// Commit comes only after every row. An exception disposes the transaction uncommitted
			// and rolls all rows back.
			transaction.Commit();
		}
	}

	private static string GetStoreType(ColumnType xtype)
	{
		switch (xtype)
		{
			case ColumnType.TinyInt:
			case ColumnType.SmallInt:
			case ColumnType.Int:
			case ColumnType.BigInt:
			case ColumnType.Bit:
				return "INTEGER";
			case ColumnType.Real:
			case ColumnType.Float:
				return "REAL";
			case ColumnType.Decimal:
			case ColumnType.Numeric:
			case ColumnType.Money:
			case ColumnType.SmallMoney:
				return "NUMERIC";
			case ColumnType.Char:
			case ColumnType.VarChar:
			case ColumnType.Text:
			case ColumnType.NChar:
			case ColumnType.NVarChar:
			case ColumnType.NText:
			case ColumnType.Xml:
			case ColumnType.DateTime:
			case ColumnType.SmallDateTime:
			case ColumnType.Date:
			case ColumnType.Time:
			case ColumnType.DateTime2:
			case ColumnType.DateTimeOffset:
				return "TEXT";
			// Types not listed above are stored as BLOB.
			default:
				return "BLOB";
		}
	}

	private static object ToStoreValue(ColumnValue value)
	{
		if (value == null)
		{
			return DBNull.Value;
		}
		object result = value.GetValue();
		if (result == null)
		{
			return DBNull.Value;
		}
		if (result is Guid)
		{
			// A Guid is stored as its 16 bytes in ToByteArray order.
			return ((Guid)result).ToByteArray();
		}
		if (result is bool)
		{
			return (bool)result ? 1 : 0;
		}
		if (result is DateTime)
		{
			// A fixed-width invariant format with milliseconds, so text order is time order.
			return ((DateTime)result).ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
		}
		if (result is TimeSpan || result is DateTimeOffset)
		{
			// These use their own ToString. DateTimeOffset's text follows the current culture.
			return result.ToString();
		}
		return result;
	}
}
