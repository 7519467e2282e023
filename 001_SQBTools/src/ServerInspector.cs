/// <summary>
/// Talks to a SQL Server instance over ADO.NET: it opens a connection from ConnectionInfo, checks
/// the login's role and which objects exist in master, reads server properties and calls the
/// master..sqbutility procedure. Each query helper takes an already open connection and disposes
/// only the command it creates. The utility procedure's scalar result passes through
/// CheckForSqbError, which turns an ERRSQB marker into a BackupException before any output values
/// are read. License codes read back from the server are turned into LicenseType values by
/// ToLicenseType.
/// </summary>
internal static class ServerInspector
{
	/// <summary>
	/// Returns true only if the query runs; a closed connection or a server error surfaces as an
	/// exception, never as false.
	/// </summary>
	private static bool TestConnection(System.Data.SqlClient.SqlConnection connection)
	{
		using (System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand("SELECT @@VERSION"))
		{
			sqlCommand.Connection = connection;
			sqlCommand.ExecuteNonQuery();
		}
		return true;
	}

	/// <summary>
	/// Calls master..sqbutility with the function code and eight varchar(4000) output parameters; a
	/// reported error throws before the outputs are copied, and any output left as DBNull becomes
	/// an empty string through Convert.ToString.
	/// </summary>
	private static void RunUtility(System.Data.SqlClient.SqlConnection connection, UtilityFunction function, out string result1, out string result2, out string result3, out string result4, out string result5, out string result6, out string result7, out string result8)
	{
		using (System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand())
		{
			System.Data.SqlClient.SqlParameter functionParameter = new System.Data.SqlClient.SqlParameter("", function);
			System.Data.SqlClient.SqlParameter output1 = new System.Data.SqlClient.SqlParameter("", System.Data.SqlDbType.VarChar, 4000);
			System.Data.SqlClient.SqlParameter output2 = new System.Data.SqlClient.SqlParameter("", System.Data.SqlDbType.VarChar, 4000);
			System.Data.SqlClient.SqlParameter output3 = new System.Data.SqlClient.SqlParameter("", System.Data.SqlDbType.VarChar, 4000);
			System.Data.SqlClient.SqlParameter output4 = new System.Data.SqlClient.SqlParameter("", System.Data.SqlDbType.VarChar, 4000);
			System.Data.SqlClient.SqlParameter output5 = new System.Data.SqlClient.SqlParameter("", System.Data.SqlDbType.VarChar, 4000);
			System.Data.SqlClient.SqlParameter output6 = new System.Data.SqlClient.SqlParameter("", System.Data.SqlDbType.VarChar, 4000);
			System.Data.SqlClient.SqlParameter output7 = new System.Data.SqlClient.SqlParameter("", System.Data.SqlDbType.VarChar, 4000);
			System.Data.SqlClient.SqlParameter output8 = new System.Data.SqlClient.SqlParameter("", System.Data.SqlDbType.VarChar, 4000);
			output1.Direction = System.Data.ParameterDirection.Output;
			output2.Direction = System.Data.ParameterDirection.Output;
			output3.Direction = System.Data.ParameterDirection.Output;
			output4.Direction = System.Data.ParameterDirection.Output;
			output5.Direction = System.Data.ParameterDirection.Output;
			output6.Direction = System.Data.ParameterDirection.Output;
			output7.Direction = System.Data.ParameterDirection.Output;
			output8.Direction = System.Data.ParameterDirection.Output;
			sqlCommand.Connection = connection;
			sqlCommand.CommandType = System.Data.CommandType.StoredProcedure;
			sqlCommand.CommandText = "master..sqbutility";
			sqlCommand.Parameters.Add(functionParameter);
			sqlCommand.Parameters.Add(output1);
			sqlCommand.Parameters.Add(output2);
			sqlCommand.Parameters.Add(output3);
			sqlCommand.Parameters.Add(output4);
			sqlCommand.Parameters.Add(output5);
			sqlCommand.Parameters.Add(output6);
			sqlCommand.Parameters.Add(output7);
			sqlCommand.Parameters.Add(output8);
			CheckForSqbError(sqlCommand.ExecuteScalar(), connection);
			result1 = System.Convert.ToString(output1.Value);
			result2 = System.Convert.ToString(output2.Value);
			result3 = System.Convert.ToString(output3.Value);
			result4 = System.Convert.ToString(output4.Value);
			result5 = System.Convert.ToString(output5.Value);
			result6 = System.Convert.ToString(output6.Value);
			result7 = System.Convert.ToString(output7.Value);
			result8 = System.Convert.ToString(output8.Value);
		}
	}

	private static bool IsSqlBackupInstalled(System.Data.SqlClient.SqlConnection connection)
	{
		return ObjectExists(connection, "master..sqlbackup");
	}

	private static bool IsUtilityInstalled(System.Data.SqlClient.SqlConnection connection)
	{
		return ObjectExists(connection, "master..sqbutility");
	}

	private static bool ObjectExists(System.Data.SqlClient.SqlConnection connection, string objectName)
	{
		using (System.Data.SqlClient.SqlCommand sqlCommand = connection.CreateCommand())
		{
			// OBJECT_ID yields NULL for a missing object; ISNULL turns that into 0 so the int cast
			// below has a value to unbox.
			string text = "SELECT ISNULL(OBJECT_ID (@objectName), 0)";
			sqlCommand.CommandText = text;
			sqlCommand.Parameters.AddWithValue("@objectName", objectName);
			int objectId = (int)sqlCommand.ExecuteScalar();
			return objectId != 0;
		}
	}

	private static bool IsSysAdmin(System.Data.SqlClient.SqlConnection connection)
	{
		// IS_SRVROLEMEMBER returns 1, 0 or NULL; a NULL arrives as DBNull, whose conversion throws
		// and is reported as false.
		using (System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand("SELECT IS_SRVROLEMEMBER(N'sysadmin')", connection))
		{
			object value = sqlCommand.ExecuteScalar();
			try
			{
				return System.Convert.ToInt32(value) == 1;
			}
			catch (System.Exception)
			{
				return false;
			}
		}
	}

	/// <summary>
	/// Uses Windows credentials when UseIntegratedSecurity is set, otherwise the stored user name
	/// and password; the returned connection is already open and the caller must dispose it.
	/// </summary>
	private static System.Data.SqlClient.SqlConnection OpenConnection(ConnectionInfo connectionInfo)
	{
		System.Data.SqlClient.SqlConnectionStringBuilder sqlConnectionStringBuilder = new System.Data.SqlClient.SqlConnectionStringBuilder();
		sqlConnectionStringBuilder.ApplicationName = Launcher.ApplicationName;
		sqlConnectionStringBuilder.DataSource = connectionInfo.ServerName;
		sqlConnectionStringBuilder.IntegratedSecurity = connectionInfo.UseIntegratedSecurity;
		if (!connectionInfo.UseIntegratedSecurity)
		{
			sqlConnectionStringBuilder.UserID = connectionInfo.UserName;
			sqlConnectionStringBuilder.Password = connectionInfo.Password;
		}
		System.Data.SqlClient.SqlConnection sqlConnection = new System.Data.SqlClient.SqlConnection(sqlConnectionStringBuilder.ConnectionString);
		sqlConnection.Open();
		return sqlConnection;
	}

	/// <summary>
	/// Any result containing ERRSQB: is an error. Text such as "ERRSQB: 123 (bad option)" matches
	/// the pattern and throws a BackupException with message "bad option"; a result without the
	/// marker returns normally.
	/// </summary>
	private static void CheckForSqbError(object result, System.Data.SqlClient.SqlConnection connection)
	{
		string text = System.Convert.ToString(result);
		if (!string.IsNullOrEmpty(text) && text.IndexOf("ERRSQB:") >= 0)
		{
			System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("ERRSQB:\\s*(?<number>[0-9]+)\\s*\\((?<text>[^\\)]*)\\)");
			System.Text.RegularExpressions.Match match = regex.Match(text);
			if (match.Success)
			{
				int errorNumber = System.Convert.ToInt32(match.Groups["number"].Value);
				int number = errorNumber;
				string message;
				// Error 5145 gets a fixed message about the Agent service in place of the server's
				// text.
				if (number == 5145)
				{
					message = "The SQL Backup Agent service cannot start, or is taking too long to start up.";
				}
				else
				{
					message = System.Convert.ToString(match.Groups["text"].Value);
				}
				throw new BackupException(message);
			}
			// The marker is present but not in the number-and-parentheses form, so the whole
			// result becomes the message.
			throw new BackupException(text);
		}
	}

	/// <summary>
	/// A ProductVersion of "10.50.1600.1" gives Version(10, 50, 0, 1600): the third part goes into
	/// the revision slot and the build slot is 0. The value needs at least three dot-separated
	/// numeric parts.
	/// </summary>
	private static System.Version GetServerVersion(System.Data.SqlClient.SqlConnection connection)
	{
		string value;
		GetServerProperty(connection, "ProductVersion", out value);
		string[] array = value.Split(new char[]
		{
			'.'
		});
		int major = int.Parse(array[0]);
		int minor = int.Parse(array[1]);
		int build = int.Parse(array[2]);
		return new System.Version(major, minor, 0, build);
	}

	private static void GetServerProperty(System.Data.SqlClient.SqlConnection connection, string propertyName, out string value)
	{
		using (System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand("SELECT SERVERPROPERTY(@propertyName)", connection))
		{
			sqlCommand.Parameters.AddWithValue("@propertyName", propertyName);
			// SERVERPROPERTY returns sql_variant; the as-cast leaves null for NULL or any
			// non-string value.
			value = (sqlCommand.ExecuteScalar() as string);
		}
	}

	/// <summary>
	/// Codes 0 to 4 and 6 have their own license types; 5, negatives and anything larger map to
	/// Unknown.
	/// </summary>
	private static LicenseType ToLicenseType(int value)
	{
		int code = value;
		switch (code)
		{
		case 0:
			return LicenseType.Unlicensed;
		case 1:
			return LicenseType.Trial;
		case 2:
			return LicenseType.TrialExpired;
		case 3:
			return LicenseType.Standard;
		case 4:
			return LicenseType.Professional;
		default:
			if (code != 6)
			{
				return LicenseType.Unknown;
			}
			return LicenseType.Lite;
		}
	}
}
