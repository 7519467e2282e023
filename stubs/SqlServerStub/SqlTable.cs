// A stand-in for SQL Server for this project's programs and tests: a system table the stand-in can
// query (sysdatabases, sysfiles): its columns and a function that computes its rows when the
// statement runs.
using System;
using System.Collections.Generic;

namespace SqlServerStub
{
	internal class SqlTable
	{
		public SqlTable(string name, ResultColumn[] columns, Func<List<Dictionary<string, object>>> rows)
		{
			Name = name;
			Columns = columns;
			Rows = rows;
		}

		public string Name { get; private set; }
		public ResultColumn[] Columns { get; private set; }
		public Func<List<Dictionary<string, object>>> Rows { get; private set; }

		public ResultColumn Find(string column)
		{
			return Array.Find(Columns, c => string.Equals(c.Name, column, StringComparison.OrdinalIgnoreCase));
		}
	}
}
