/// <summary>
/// A table scripted from its list of Column objects. Each column's definition is joined, one per
/// line, inside parentheses, either as a CREATE TABLE statement for the qualified name or as a bare
/// TABLE body. Sql wraps the CREATE TABLE text in a single BatchScriptWriter batch.
/// </summary>
internal sealed class Table : SqlObject
{
	private System.Collections.Generic.List<Column> columns = new System.Collections.Generic.List<Column>();
	internal Table(string owner, string name, int sysobjectID)
	{
		this.Name = name;
		this.Owner = owner;
		ObjectId = sysobjectID;
	}

	internal System.Collections.Generic.List<Column> Columns
	{
		get
		{
			return columns;
		}
		set
		{
			columns = value;
		}
	}

	public bool HasMaxColumns
	{
		get
		{
			// Reads each column's scripted definition, which includes its data type.
			foreach (Column current in Columns)
			{
				// Always asks for the Sql2008 form, whatever version the table is later scripted
				// for.
				string definition = current.GetDefinition(DbVersion.Sql2008);
				if (definition != null && definition.Contains("(max)"))
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Uses the Sql2008 column layout regardless of target; the output is TABLE, then an opening
	/// parenthesis, the column lines and a closing parenthesis, each on its own line.
	/// </summary>
	public string BuildTableBody()
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		stringBuilder.Length = 0;
		stringBuilder.Append("TABLE");
		stringBuilder.Append("\r\n(\r\n");
		foreach (Column current in columns)
		{
			stringBuilder.Append(current.GetDefinition(DbVersion.Sql2008));
			stringBuilder.Append(",\r\n");
		}
		// With at least one column, this drops the comma and CRLF after the last definition before
		// the closing parenthesis.
		stringBuilder.Length -= 3;
		stringBuilder.Append("\r\n)");
		return stringBuilder.ToString();
	}

	internal string BuildCreateTableScript(DbVersion version)
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		stringBuilder.Length = 0;
		// The resource text comes first, on its own line, ahead of the CREATE TABLE statement.
		stringBuilder.Append(ZalriLio.ObjectLevelRecovery.Properties.Resources.TableSqlMayOmitSomeArgs);
		stringBuilder.Append("\r\n");
		stringBuilder.Append("CREATE TABLE ");
		stringBuilder.Append(QualifiedName);
		stringBuilder.Append("\r\n(\r\n");
		foreach (Column current in columns)
		{
			stringBuilder.Append(current.GetDefinition(version));
			stringBuilder.Append(",\r\n");
		}
		stringBuilder.Length -= 3;
		stringBuilder.Append("\r\n)");
		return stringBuilder.ToString();
	}

	public override string Sql(DbVersion version)
	{
		BatchScriptWriter writer = new BatchScriptWriter();
		Options.SetOption(writer, "QUOTED_IDENTIFIER", true);
		Options.SetOption(writer, "ANSI_NULLS", true);
		writer.AddBatch(BuildCreateTableScript(version));
		return writer.ToString();
	}
}
