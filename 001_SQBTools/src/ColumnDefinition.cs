using System.Globalization;
using System.Text;

/// <summary>
/// The column's type and its line in a CREATE TABLE script.
/// </summary>
internal sealed partial class Column
{
	private SqlDataType dataType;
	private bool allowNulls;

	public bool AllowNulls
	{
		get { return allowNulls; }
		internal set { allowNulls = value; }
	}

	/// <summary>
	/// [name] type[(length|precision, scale)] [COLLATE c] [IDENTITY(seed, increment)] NULL|NOT NULL [DEFAULT d];
	/// a computed column is [name] AS formula. A length of -1 is max.
	/// </summary>
	internal string GetDefinition(DbVersion version)
	{
		StringBuilder definition = new StringBuilder();
		definition.Append('[').Append(Name.Replace("]", "]]")).Append("] ");
		if (!string.IsNullOrEmpty(Formula))
		{
			definition.Append("AS ").Append(Formula);
			return definition.ToString();
		}
		string typeName = dataType.ToString().ToLowerInvariant();
		switch (dataType)
		{
			case SqlDataType.UniqueIdentifier:
				typeName = "uniqueidentifier";
				break;
			case SqlDataType.SqlVariant:
				typeName = "sql_variant";
				break;
		}
		definition.Append('[').Append(typeName).Append(']');
		switch (dataType)
		{
			case SqlDataType.Char:
			case SqlDataType.VarChar:
			case SqlDataType.NChar:
			case SqlDataType.NVarChar:
			case SqlDataType.Binary:
			case SqlDataType.VarBinary:
				definition.Append('(').Append(Length < 0 ? "max" : Length.ToString(CultureInfo.InvariantCulture)).Append(')');
				break;
			case SqlDataType.Decimal:
			case SqlDataType.Numeric:
				definition.AppendFormat(CultureInfo.InvariantCulture, "({0}, {1})", Precision, Scale);
				break;
			case SqlDataType.Time:
			case SqlDataType.DateTime2:
			case SqlDataType.DateTimeOffset:
				if (version >= DbVersion.Sql2008)
				{
					definition.AppendFormat(CultureInfo.InvariantCulture, "({0})", Scale);
				}
				break;
		}
		if (XmlSchema != null && dataType == SqlDataType.Xml)
		{
			definition.Append('(').Append(XmlSchema.QualifiedName).Append(')');
		}
		if (!string.IsNullOrEmpty(Collation))
		{
			definition.Append(" COLLATE ").Append(Collation);
		}
		if (IdentityIncrement != 0)
		{
			definition.AppendFormat(CultureInfo.InvariantCulture, " IDENTITY({0}, {1})", IdentitySeed, IdentityIncrement);
		}
		definition.Append(allowNulls ? " NULL" : " NOT NULL");
		if (!string.IsNullOrEmpty(DefaultValue))
		{
			definition.Append(" DEFAULT ").Append(DefaultValue);
		}
		return definition.ToString();
	}
}
