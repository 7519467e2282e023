// A stand-in for SQL Server for this project's programs and tests: the state of one client session
// (login, login database, current database).
using System;
using System.Collections.Generic;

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
		public string User { get; private set; }
		public string LoginDatabase { get; private set; }
		public string Database { get; set; }
		/// <summary>SET options of the session, e.g. NOCOUNT = ON.</summary>
		public Dictionary<string, string> Options { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public bool NoCount
		{
			get
			{
				string value;
				return Options.TryGetValue("NOCOUNT", out value) && value == "ON";
			}
		}

		public void Login(string user, string database)
		{
			User = user;
			LoginDatabase = Database = database;
		}

		/// <summary>A pooled connection handed out again (RESETCONNECTION): back to the login database.</summary>
		public void Reset()
		{
			Database = LoginDatabase;
			Options.Clear();
		}
	}
}
