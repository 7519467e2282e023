using System.Globalization;

/// <summary>
/// The ALTER TABLE statement that adds the constraint.
/// </summary>
internal sealed partial class TableConstraint
{
	private SqlDataType dataType;
	private readonly System.Collections.Generic.List<string> keyColumns = new System.Collections.Generic.List<string>();

	/// <summary>
	/// The key constraint's columns in key order, each as "[name]" or "[name] DESC".
	/// </summary>
	internal System.Collections.Generic.List<string> KeyColumns
	{
		get { return keyColumns; }
	}

	/// <summary>
	/// A constraint with an expression on a column is a DEFAULT, one with an expression alone a
	/// CHECK; one without is the key constraint of its index (PRIMARY KEY, or UNIQUE).
	/// </summary>
	private void WriteScript(IExecutionBlock writer, DbVersion version)
	{
		string target = Table == null ? "" : Table.QualifiedName;
		string name = "[" + Name.Replace("]", "]]") + "]";
		string body;
		if (!string.IsNullOrEmpty(Expression) && ParentColumnId > 0 && Table != null)
		{
			// the parent column id is the column's 1-based position in the table
			string column = ParentColumnId <= Table.Columns.Count ? Table.Columns[ParentColumnId - 1].Name : ParentColumnId.ToString(CultureInfo.InvariantCulture);
			body = string.Format(CultureInfo.InvariantCulture, "DEFAULT {0} FOR [{1}]", Expression, column);
		}
		else if (!string.IsNullOrEmpty(Expression))
		{
			body = "CHECK " + Expression;
		}
		else
		{
			body = (IsUnique ? "UNIQUE" : "PRIMARY KEY") + (IsClustered ? " CLUSTERED" : " NONCLUSTERED") + " (" + string.Join(", ", keyColumns.ToArray()) + ")";
			if (FillFactor > 0)
			{
				body += string.Format(CultureInfo.InvariantCulture, " WITH FILLFACTOR = {0}", FillFactor);
			}
		}
		writer.AddBatch(string.Format(CultureInfo.InvariantCulture, "ALTER TABLE {0} ADD CONSTRAINT {1} {2}", target, name, body));
		writer.AddBatchMarker();
	}
}
