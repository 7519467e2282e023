/*
 * Static helpers shared by the UI. TestConnection checks a server and, only when the check passes,
 * stores the server, credentials and connection string in static fields. PopulateDatabaseList,
 * CancelTest and GetDatabaseSize all connect with that stored string, so they depend on an earlier
 * successful TestConnection; until then the string is empty. CancelTest and GetDatabaseSize report
 * failures in message boxes instead of throwing. FormatBytes turns byte counts into the labels the
 * results control shows.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Text;


namespace CompressionAnalyzer
{
	/// <summary>
	/// Various common utility functions.
	/// </summary>
	public class Helper
	{
		/// <summary>
		/// These fields are set together, and only by TestConnection when its check passes;
		/// m_connectionString is the one the query methods connect with.
		/// </summary>
		private static string m_server = "";
		private static string m_userName = "";
		private static string m_password = "";
		private static string m_connectionString = "";

		public Helper()
		{
		}
		/// <summary>
		/// Replaces the list's contents with database names from master..sysdatabases, sorted by
		/// name, keeping only rows with none of the status bits in 1568 set. Exceptions are not
		/// caught here and reach the caller.
		/// </summary>
		public static void PopulateDatabaseList(System.Windows.Forms.ComboBox.ObjectCollection dbList)
		{
			const string strSQL = @"SELECT name FROM master..sysdatabases WHERE status & 1568 = 0 ORDER BY name";

			SqlConnection cnNorthwind = new SqlConnection(m_connectionString);
			SqlCommand cmdSelect = new SqlCommand(strSQL, cnNorthwind);

			cnNorthwind.Open();

			SqlDataReader readerSelect = cmdSelect.ExecuteReader();
			// The list is cleared only after the query has run, so a failure to open or execute
			// leaves the previous entries in place.
			dbList.Clear();

			while(readerSelect.Read())
			{
				dbList.Add(readerSelect["name"]); 
			}
			cnNorthwind.Close();

			// tempdb is removed only when it is found after the first position; a tempdb at index
			// 0 would stay in the list.
			int index = dbList.IndexOf("tempdb");
			if (index > 0)
			    dbList.RemoveAt(index);
		}

		/// <summary>
		/// Doubles each single quote so the value can sit inside a T-SQL quoted literal, for
		/// example it's becomes it''s.
		/// </summary>
		public static string LitString(string value)
		{
			return value.Replace("'", "''");
		}

		public static string Server              {get { return m_server; }} 
		public static string ConnectionString    {get { return m_connectionString; }} 

		/// <summary>
		/// An empty userName selects Windows integrated security; any other value selects a SQL
		/// login with the given user and password. Both forms target master and carry the same
		/// application name.
		/// </summary>
		public static string BuildConnectionString(string server, string userName, string password)
		{
			string sAppName = @"Application Name=""SQL Backup Compression Analyzer"";";
			string strConnection = "";

			if (userName.Length == 0)
			{
				strConnection = sAppName + @"Data Source=" + server + @";Initial Catalog=master;Integrated Security=True";
			}
			else
			{
				strConnection = sAppName + @"Data Source=" + server + @";Initial Catalog=master;Integrated Security=False;User ID=" + userName + @";Password=" + password;
			}

			return strConnection;
		}

		/// <summary>
		/// Runs master..sqbtestcancel with the database name as a quoted Unicode literal, treating
		/// a null name as empty. It returns true only if the command executes without error. The
		/// outer catch covers a failed Open, the inner catch covers a failed execution, and both
		/// show a message box.
		/// </summary>
		public static bool CancelTest(string databaseName)
		{
			bool bRetVal = false;
			SqlConnection cn         = new SqlConnection(m_connectionString);

			SqlCommand cmd  = new SqlCommand("master..sqbtestcancel N'" + LitString(databaseName ?? "") + "'", cn);
			// CommandTimeout is measured in seconds, so this allows the cancel call a long time to
			// finish.
			cmd.CommandTimeout = 30000;
			try
			{
				cn.Open();
				try
				{
					cmd.ExecuteNonQuery();
					bRetVal = true;
				}
				catch (Exception ex)
				{
					System.Windows.Forms.MessageBox.Show(String.Format("Failed to cancel test.  Error: {0}", ex.Message),
						"Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				}
				finally
				{
					cn.Close();
				}
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(String.Format("Failed to connect to SQL Server to cancel test.  Error: {0}",ex.Message),
					"Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
			return bRetVal;
		}

		/// <summary>
		/// Switches to the named database and sums the sizes in sysfiles. Those sizes are 8 KB
		/// pages, and multiplying by 8192 turns them into bytes; for example 128000 pages gives
		/// 1,048,576,000 bytes. The CAST to BIGINT keeps the product from overflowing int. The
		/// method returns 0 when there are no rows or when a SqlException occurs; other exceptions
		/// propagate.
		/// </summary>
		public static long GetDatabaseSize(string databaseName)
		{
			long dbSize = 0;

			SqlConnection cn         = new SqlConnection(m_connectionString);
			// Each ] is doubled so that a name containing ] stays inside the square-bracket
			// identifier.
			SqlCommand cmd  = new SqlCommand("USE [" + (databaseName ?? "").Replace("]", "]]") + "] SELECT SUM(CAST(size AS BIGINT) * 8192) size FROM sysfiles", cn);
		
			try
			{
				cn.Open();
				try
				{
					SqlDataReader dr = cmd.ExecuteReader();
					if (dr.HasRows)
					{
						dr.Read();
						dbSize = dr.GetInt64(0);
					}
				}
				finally
				{
					cn.Close();
				}				
			}
			catch (System.Data.SqlClient.SqlException se)
			{
				System.Windows.Forms.MessageBox.Show("Error retrieving database size: " + se.Message, "SQL error",
					System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
			return dbSize;
		}

		/// <summary>
		/// Passes only if the connection opens and OBJECT_ID finds all three sqb objects in master;
		/// OBJECT_ID returns NULL for a missing object. On success the connection is remembered for
		/// the other helpers. error receives either the exception message or an installation hint,
		/// and is empty on success.
		/// </summary>
		public static bool TestConnection(string server, string userName, string password, out string error)
		{
			bool bContinue = false;		
			bool bError    = false;

			StringBuilder sbErrors = new StringBuilder();

			string sqlConnection = "SELECT OBJECT_ID('sqbtest') sqbtest, OBJECT_ID('sqbteststatus') sqbteststatus, OBJECT_ID('sqbtestcancel') sqbtestcancel";			

			string strConnection = BuildConnectionString(server, userName, password);
			SqlConnection cn = null;

			try
			{
				cn = new SqlConnection(strConnection);
			}
			catch (Exception e)
			{
				sbErrors.Append("Error forming the connection string: " + e.Message);
				bError = true;
			}

			if (bError == false)
			{
				try
				{
					cn.Open();
					SqlCommand cmd = new SqlCommand(sqlConnection, cn);
					SqlDataReader myReader = cmd.ExecuteReader();

					myReader.Read();

					// The three columns follow the order of the SELECT: sqbtest, sqbteststatus,
					// sqbtestcancel.
					bContinue = ((myReader.IsDBNull(0) == false) && (myReader.IsDBNull(1) == false) && (myReader.IsDBNull(2) == false));


					if (bContinue)
					{
						m_server   = server;
						m_userName = userName;
						m_password = password;
					    m_connectionString = strConnection;
					}
					else
					{
						//Test if the SQL Backup component has been installed:
						if ((myReader.IsDBNull(0) == true) || (myReader.IsDBNull(1) == true) || (myReader.IsDBNull(2) == true))
						{
							sbErrors.Append("The SQL Backup server components are required to be installed in order to use the Compression Analyzer. " +
								"See the help file for details of installing SQL Backup on a SQL Server Instance");
						}
					}
					
				}
				catch (System.Data.SqlClient.SqlException sqlEx)
				{
					sbErrors.Append(sqlEx.Message);
				}
				catch (Exception e)
				{
					sbErrors.Append(e.Message);
				}
				finally
				{
					if (cn != null)
					{
						cn.Close();
					}
				}
			}

			error = sbErrors.ToString();			
			return bContinue;
		}
		private const long VALGIGABYTES = 1073741824;
		private const long VALMEGABYTES = 1048576;
		private const long VALKILOBYTES = 1024;
		/// <summary>
		/// Thresholds are strict, so exactly 1024 prints as "1024 bytes". As an example, 1572864
		/// gives "1.500 MB". Negative values, such as the -1 Level4Size, fall through to the bytes
		/// format.
		/// </summary>
		public static string FormatBytes(double value)
		{
			if (value > VALGIGABYTES)
				return String.Format("{0:#.000} GB", value / VALGIGABYTES);

			if (value > VALMEGABYTES)
				return String.Format("{0:#.000} MB", value / VALMEGABYTES);

			if (value > VALKILOBYTES)
				return String.Format("{0:#.000} KB", value / VALKILOBYTES);

			return String.Format("{0} bytes", value);
		}

	}
}
