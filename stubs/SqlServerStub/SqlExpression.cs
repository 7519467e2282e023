// A stand-in for SQL Server for this project's programs and tests: a compiled T-SQL expression with
// its result type. Eval gets the current row and, for aggregates, the rows of the group.
using System;
using System.Collections.Generic;

namespace SqlServerStub
{
	internal class SqlExpression
	{
		public SqlExpression(SqlType type, int length, Func<Dictionary<string, object>, List<Dictionary<string, object>>, object> eval)
		{
			Type = type;
			Length = length;
			Eval = eval;
		}

		public SqlType Type { get; set; }
		/// <summary>Characters for NVarChar, bytes for VarBinary.</summary>
		public int Length { get; set; }
		public Func<Dictionary<string, object>, List<Dictionary<string, object>>, object> Eval { get; private set; }
		/// <summary>The column name a select item gets without an alias (a column's own name).</summary>
		public string Name { get; set; }
		/// <summary>Holds SUM, so it is evaluated over the group.</summary>
		public bool Aggregate { get; set; }
	}
}
