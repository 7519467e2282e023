/*
 * Holds the server, database and login choice for one connection. One constructor selects
 * integrated security and the other a user name and password, and every field is readonly, so an
 * instance cannot change after it is built.
 */
using System;

[Serializable()]
sealed class ConnectionInfo
{
	public ConnectionInfo(string serverName, string databaseName)
	{
		m_server = serverName;
		m_database = databaseName;
		m_integratedSecurity = true;
	}

	public ConnectionInfo(string serverName, string databaseName, string userName, string password)
	{
		m_server = serverName;
		m_database = databaseName;
		m_integratedSecurity = false;
		m_userName = userName;
		m_password = password;
	}

	/// <summary>
	/// With integrated security these stay empty strings, since only the second constructor assigns
	/// them.
	/// </summary>
	private readonly string m_userName = String.Empty;
	private readonly string m_password = String.Empty;

	private readonly bool m_integratedSecurity;

	public bool UseIntegratedSecurity
	{
		get { return m_integratedSecurity; }
	}

	public string UserName
	{
		get { return m_userName; }
	}

	public string Password
	{
		get { return m_password; }
	}


	public string ServerName
	{
		get { return m_server; }
	}

	public string DatabaseName
	{
		get { return m_database; }
	}

	#region Fields

	private readonly string m_server;
	private readonly string m_database;

	#endregion Fields 
}
