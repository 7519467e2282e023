// A stand-in for SQL Server for this project's programs and tests: it speaks enough TDS for the
// System.Data.SqlClient of Mono and answers the statements the programs send, computed from the
// database files (<name>.mdf) in a data folder.
using System;
using System.Threading;

namespace SqlServerStub
{
	internal static class Program
	{
		private static int Main(string[] args)
		{
			int port = 14330;
			int delayMs = 0;
			string data = null, login = null, password = null;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--port": port = int.Parse(args[i + 1]); break;
					case "--data": data = args[i + 1]; break;
					case "--login": login = args[i + 1]; break;
					case "--password": password = args[i + 1]; break;
					case "--delay-ms": delayMs = int.Parse(args[i + 1]); break;
					default: return Usage();
				}
			}
			if (args.Length % 2 != 0 || data == null || login == null || password == null)
				return Usage();
			StubServer server = new StubServer(data, login, password);
			server.BlockDelayMs = delayMs;
			server.Port = port;
			server.Log = Console.Out;
			int listening = server.Start();
			Console.WriteLine("SQL Server stand-in listening on 127.0.0.1,{0}, data folder {1}", listening, server.DataFolder);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		private static int Usage()
		{
			Console.Error.WriteLine("usage: SqlServerStub.exe --port 14330 --data <folder> --login <name> --password <pw> [--delay-ms N]");
			return 2;
		}
	}
}
