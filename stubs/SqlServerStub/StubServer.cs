// A stand-in for SQL Server for this project's programs and tests: it listens on 127.0.0.1, accepts
// one SQL login, and serves the databases found as <name>.mdf files in its data folder (beside
// master, model, msdb and tempdb). Tests start it in-process: new StubServer(folder, login, pw).Start().
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStub
{
	internal class StubServer
	{
		internal static readonly string[] SystemDatabases = { "master", "model", "msdb", "tempdb" };

		private readonly Dictionary<string, CompressionTest> tests = new Dictionary<string, CompressionTest>(StringComparer.OrdinalIgnoreCase);
		private readonly List<TdsConnection> connections = new List<TdsConnection>();
		private TcpListener listener;
		private Thread acceptThread;
		private int nextSpid = 51;

		public StubServer(string dataFolder, string login, string password)
		{
			DataFolder = Path.GetFullPath(dataFolder);
			Login = login;
			Password = password;
		}

		public string DataFolder { get; private set; }
		public string Login { get; private set; }
		public string Password { get; private set; }
		/// <summary>0 picks a free port.</summary>
		public int Port { get; set; }
		/// <summary>Pause after each block of the compression test, so progress and cancel can be seen.</summary>
		public int BlockDelayMs { get; set; }
		public TextWriter Log { get; set; }

		/// <summary>Starts listening and returns the port.</summary>
		public int Start()
		{
			Directory.CreateDirectory(DataFolder);
			listener = new TcpListener(IPAddress.Loopback, Port);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "SqlServerStub accept" };
			acceptThread.Start();
			return Port;
		}

		public void Stop()
		{
			if (listener == null)
				return;
			listener.Stop();
			listener = null;
			TdsConnection[] open;
			lock (connections)
				open = connections.ToArray();
			foreach (TdsConnection connection in open)
				connection.Close();
		}

		private void AcceptLoop()
		{
			TcpListener current = listener;
			while (true)
			{
				Socket socket;
				try
				{
					socket = current.AcceptSocket();
				}
				catch (Exception)
				{
					return;
				}
				TdsConnection connection = new TdsConnection(this, socket, Interlocked.Increment(ref nextSpid));
				lock (connections)
					connections.Add(connection);
				new Thread(connection.Run) { IsBackground = true, Name = "SqlServerStub spid " + connection.Spid }.Start();
			}
		}

		internal void Closed(TdsConnection connection)
		{
			lock (connections)
				connections.Remove(connection);
		}

		internal void WriteLog(string format, params object[] args)
		{
			TextWriter log = Log;
			if (log != null)
				lock (log)
					log.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + string.Format(format, args));
		}

		/// <summary>The system databases and one database per .mdf file in the data folder, by name.</summary>
		internal List<string> DatabaseNames()
		{
			List<string> names = new List<string>(SystemDatabases);
			foreach (string file in Directory.GetFiles(DataFolder, "*.mdf"))
			{
				string name = Path.GetFileNameWithoutExtension(file);
				if (FindName(names, name) == null)
					names.Add(name);
			}
			names.Sort(StringComparer.OrdinalIgnoreCase);
			return names;
		}

		/// <summary>The database's name as stored, or null if there is no such database.</summary>
		internal string FindDatabase(string name)
		{
			return name == null ? null : FindName(DatabaseNames(), name);
		}

		private static string FindName(List<string> names, string name)
		{
			foreach (string candidate in names)
				if (string.Equals(candidate, name, StringComparison.OrdinalIgnoreCase))
					return candidate;
			return null;
		}

		internal static bool IsSystemDatabase(string name)
		{
			return Array.FindIndex(SystemDatabases, s => string.Equals(s, name, StringComparison.OrdinalIgnoreCase)) >= 0;
		}

		internal string DataFile(string database)
		{
			return Path.Combine(DataFolder, database + ".mdf");
		}

		/// <summary>The log file of a database, where executed script batches are appended.</summary>
		internal string LogFile(string database)
		{
			return Path.Combine(DataFolder, database + ".log");
		}

		/// <summary>A database is read-only when its file cannot be written.</summary>
		internal bool IsReadOnly(string database)
		{
			string file = DataFile(database);
			return File.Exists(file) && (File.GetAttributes(file) & FileAttributes.ReadOnly) != 0;
		}

		/// <summary>The rows of the database's sysfiles, each with its size: its data file and, if present, its log file.</summary>
		internal List<Dictionary<string, object>> Files(string database)
		{
			List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
			string[] paths = { DataFile(database), Path.Combine(DataFolder, database + "_log.ldf") };
			for (int i = 0; i < paths.Length; i++)
			{
				bool exists = File.Exists(paths[i]);
				if (i > 0 && !exists)
					continue;
				long length = exists ? new FileInfo(paths[i]).Length : 0;
				Dictionary<string, object> row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
				row["size"] = (int)((length + 8191) / 8192);
				rows.Add(row);
			}
			return rows;
		}

		/// <summary>The compression test of a database, created on first use.</summary>
		internal CompressionTest Test(string database)
		{
			lock (tests)
			{
				CompressionTest test;
				if (!tests.TryGetValue(database, out test))
					tests[database] = test = new CompressionTest();
				return test;
			}
		}
	}
}
