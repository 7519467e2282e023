// A stand-in for SQL Server for this project's programs and tests: an error that goes back to the
// client as an ERROR token with SQL Server's number, severity and message.
using System;

namespace SqlServerStub
{
	internal class SqlErrorException : Exception
	{
		public SqlErrorException(int number, int severity, int state, string message)
			: base(message)
		{
			Number = number;
			Severity = severity;
			State = state;
		}

		public int Number { get; private set; }
		public int Severity { get; private set; }
		public int State { get; private set; }

		public static SqlErrorException Syntax(string near)
		{
			return new SqlErrorException(102, 15, 1, string.Format("Incorrect syntax near '{0}'.", near));
		}

		public static SqlErrorException NoDatabase(string name)
		{
			return new SqlErrorException(911, 16, 1, string.Format("Database '{0}' does not exist. Make sure that the name is entered correctly.", name));
		}
	}
}
