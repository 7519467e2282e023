// A stand-in for SQL Server for this project's programs and tests: the state of one client session
// (login database, current database).
using System;

namespace SqlServerStub
{
	internal class Session
	{
		public Session(StubServer server, int spid)
		{
			Server = server;
			Spid = spid;
			ServerName = Environment.MachineName;
		}

		public StubServer Server { get; private set; }
		public int Spid { get; private set; }
		public string ServerName { get; private set; }
		public string LoginDatabase { get; private set; }
		public string Database { get; set; }

		public void Login(string database)
		{
			LoginDatabase = Database = database;
		}

		/// <summary>A pooled connection handed out again (RESETCONNECTION): back to the login database.</summary>
		public void Reset()
		{
			Database = LoginDatabase;
		}
	}
}
