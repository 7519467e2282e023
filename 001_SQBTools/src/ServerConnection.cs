/*
 * Holds the server name and credentials for one server and opens short-lived SqlConnections to
 * read its version, its list of databases and a database's compatibility level.
 * BuildConnectionString turns the settings into a connection string with pooling off, and a null
 * username selects integrated security. GetDatabases keeps results in a static cache shared by all
 * instances and closes its connection after each read. GetCompatibilityVersion uses a connection
 * the caller has already opened and collects its answers through InfoMessage handlers that write
 * into the compatibilityVersion field, so that field is set before any command runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal class ServerConnection : ConnectionBase
{
  /// <summary>
  /// This field is written by GetCompatibilityVersion and GetDatabases and is read and updated by
  /// the two InfoMessage handlers.
  /// </summary>
  private CompatibilityVersion compatibilityVersion;
  private SqlConnection connection;
  private string server;
  private string username;
  private string password;
  private bool integratedSecurity;
  /// <summary>
  /// The cache is keyed by server, username and password hash code, and it is shared by every
  /// instance and by the static helpers.
  /// </summary>
  private static Dictionary<string, ColumnList> databaseCache = new Dictionary<string, ColumnList>();

  [System.Runtime.CompilerServices.SpecialName]
  public string Server() => this.server;

  [System.Runtime.CompilerServices.SpecialName]
  public void Server(string value) => this.server = value;

  [System.Runtime.CompilerServices.SpecialName]
  public string Username() => this.username;

  [System.Runtime.CompilerServices.SpecialName]
  public void Username(string value) => this.username = value;

  [System.Runtime.CompilerServices.SpecialName]
  public string Password() => this.password;

  [System.Runtime.CompilerServices.SpecialName]
  public void Password(string value) => this.password = value;

  [System.Runtime.CompilerServices.SpecialName]
  public bool IntegratedSecurity() => this.integratedSecurity;

  /// <summary>
  /// Setting this either way clears the username and password.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  public void IntegratedSecurity(bool value)
  {
    this.integratedSecurity = value;
    this.Username(null);
    this.Password(null);
  }

  /// <summary>
  /// The default uses integrated security and an empty server name.
  /// </summary>
  public ServerConnection()
    : this(true, "", null, null)
  {
  }

  public ServerConnection(bool integratedSecurity, string server, string username, string password)
  {
    this.integratedSecurity = integratedSecurity;
    this.server = server;
    this.username = username;
    this.password = password;
  }

  /// <summary>
  /// Doubles every double quote character. Used only when a value holds both quote kinds, e.g.
  /// a'b"c becomes a'b""c.
  /// </summary>
  private static string EscapeQuotes(string value)
  {
    StringBuilder stringBuilder = new StringBuilder(value.Length);
    foreach (char ch in value)
    {
      stringBuilder.Append(ch);
      if ('"' == ch)
        stringBuilder.Append(ch);
    }
    return stringBuilder.ToString();
  }

  /// <summary>
  /// Leaves plain values as they are, wraps a value holding a double quote or semicolon in the
  /// other quote kind, and wraps it in double quotes with those doubled when both kinds occur.
  /// </summary>
  private static string QuoteValue(string value)
  {
    bool hasSingleQuote = value.IndexOf('\'') >= 0;
    bool hasDoubleQuote = value.IndexOf('"') >= 0;
    bool hasSemicolon = value.IndexOf(';') >= 0;
    if (!hasSingleQuote && !hasDoubleQuote && !hasSemicolon)
      return value;
    if (hasSingleQuote && hasDoubleQuote)
      return "\"" + ServerConnection.EscapeQuotes(value) + "\"";
    if (hasDoubleQuote)
      return "'" + value + "'";
    // This is reached for a semicolon, a lone single quote or both, so o'ne becomes "o'ne" and a;b
    // becomes "a;b".
    return "\"" + value + "\"";
  }

  /// <summary>
  /// This overload passes " - SQL Tools" as the suffix appended to the application name.
  /// </summary>
  public static string BuildConnectionString(string server, string database, string username, string password) => ServerConnection.BuildConnectionString(server, database, username, password, " - SQL Tools");

  public static string BuildConnectionString(
    string server,
    string database,
    string username,
    string password,
    string applicationName)
  {
    StringBuilder stringBuilder = new StringBuilder();
    // A null username selects SSPI. With a username but a null password, the string gets an empty
    // "password=;".
    if (username == null)
    {
      stringBuilder.Append("integrated security=SSPI;");
    }
    else
    {
      stringBuilder.Append("user id=");
      stringBuilder.Append(ServerConnection.QuoteValue(username));
      stringBuilder.Append(";");
      stringBuilder.Append("password=");
      if (password != null)
        stringBuilder.Append(ServerConnection.QuoteValue(password));
      stringBuilder.Append(";");
    }
    stringBuilder.Append("data source=");
    // The server name is appended without quoting; a string the client rejects shows up as the
    // ArgumentException that callers wrap in ServerConnectionException2.
    stringBuilder.Append(server);
    if (database != null)
    {
      stringBuilder.Append(";initial catalog=");
      stringBuilder.Append(ServerConnection.QuoteValue(database));
    }
    stringBuilder.Append(";pooling=false;application name=ZalriLio Software " + applicationName);
    return stringBuilder.ToString();
  }

  /// <summary>
  /// Reuses the connection object or creates one, points it at the server with no database, opens
  /// it, parses its version and always closes it. The object itself is kept for later calls. An
  /// ArgumentException from building or opening the connection becomes ServerConnectionException2.
  /// </summary>
  public ServerVersion GetVersion()
  {
    try
    {
      if (this.connection == null)
        this.connection = new SqlConnection(ServerConnection.BuildConnectionString(this.server, null, this.integratedSecurity ? null : this.username, this.password));
      else
        this.connection.ConnectionString = ServerConnection.BuildConnectionString(this.server, null, this.integratedSecurity ? null : this.username, this.password);
    }
    catch (ArgumentException ex)
    {
      throw new ServerConnectionException2(string.Format("Invalid server name: '{0}'.", this.server), ex, this.server, null);
    }
    try
    {
      try
      {
        this.connection.Open();
        return this.ReadServerVersion(this.connection);
      }
      catch (ArgumentException ex)
      {
        throw new ServerConnectionException2(string.Format("Invalid server name: '{0}'.", this.server), ex, this.server, null);
      }
    }
    finally
    {
      this.connection.Close();
    }
  }

  private ServerVersion ReadServerVersion(SqlConnection conn) => ServerVersion.Parse(conn.ServerVersion);

  /// <summary>
  /// Starts from the connection's server version with a compatibility major of 0. For a named
  /// database, it runs sp_dbcmptlevel with the name's single quotes doubled, and the level arrives
  /// as an info message that OnCompatibilityLevelMessage reads. If no message set a level, 9 is
  /// used.
  /// </summary>
  public CompatibilityVersion GetCompatibilityVersion(SqlConnection conn, string database)
  {
    this.compatibilityVersion = new CompatibilityVersion(ServerVersion.Parse(conn.ServerVersion));
    if (database != null)
    {
      string cmdText = "exec sp_dbcmptlevel N'" + database.Replace("'", "''") + "'";
      using (SqlCommand sqlCommand = new SqlCommand(cmdText, conn))
      {
        SqlInfoMessageEventHandler handler = new SqlInfoMessageEventHandler(this.OnCompatibilityLevelMessage);
        conn.InfoMessage += handler;
        sqlCommand.ExecuteNonQuery();
        conn.InfoMessage -= handler;
      }
      if (this.compatibilityVersion.Major() == 0)
        this.compatibilityVersion.SetMajor(9);
    }
    // The cast reads the inherited server major, not the compatibility major, so this branch runs
    // for version 8 servers. Trace flag 3604 sends DBCC output to the client as info messages,
    // which OnDbInfoMessage scans for the family GUID. A SqlException here leaves the GUID empty.
    if (((SqlVersion) this.compatibilityVersion).Major == 8)
    {
      try
      {
        using (SqlCommand sqlCommand = new SqlCommand("DBCC TRACEON (3604)", conn))
          sqlCommand.ExecuteNonQuery();
        using (SqlCommand sqlCommand = new SqlCommand("DBCC DBINFO", conn))
        {
          SqlInfoMessageEventHandler handler = new SqlInfoMessageEventHandler(this.OnDbInfoMessage);
          conn.InfoMessage += handler;
          sqlCommand.ExecuteNonQuery();
          conn.InfoMessage -= handler;
        }
        using (SqlCommand sqlCommand = new SqlCommand("DBCC TRACEOFF (3604)", conn))
          sqlCommand.ExecuteNonQuery();
      }
      catch (SqlException)
      {
      }
    }
    return this.compatibilityVersion;
  }

  private void OnDbInfoMessage(object sender, SqlInfoMessageEventArgs e)
  {
    if (e.Message == null)
      return;
    int index = e.Message.IndexOf("dbi_familyGUID = ");
    if (index < 0)
      return;
    // The marker is 17 characters long, so the substring starts just after it.
    string str = e.Message.Substring(index + 17, 37);
    this.compatibilityVersion.FamilyGuid(new Guid(str));
  }

  private void OnCompatibilityLevelMessage(object sender, SqlInfoMessageEventArgs e)
  {
    // Only the first useful message sets the level; once Major is non-zero, later messages are
    // ignored.
    if (this.compatibilityVersion.Major() != 0 || e.Message == null || e.Message.Length <= 2)
      return;
    string message = e.Message;
    int index = message.IndexOfAny(new char[10]
    {
      '0',
      '1',
      '2',
      '3',
      '4',
      '5',
      '6',
      '7',
      '8',
      '9'
    }, 0);
    // Takes the first two digits found, e.g. "...is 80" gives "80" and level 8, or three where
    // there are three, e.g. "...is 100" gives level 10. With no digits, level 8 is assumed.
    if (index < 0 || index > message.Length - 2)
    {
      this.compatibilityVersion.SetMajor(8);
      return;
    }
    if (index <= message.Length - 3 && message[index + 2] >= '0' && message[index + 2] <= '9')
    {
      this.compatibilityVersion.SetMajor(int.Parse(message.Substring(index, 3)) / 10);
      return;
    }
    // Any other two-digit value, for example 50, falls back to level 8.
    switch (message.Substring(index, 2))
    {
      case "90":
        this.compatibilityVersion.SetMajor(9);
        break;
      case "80":
        this.compatibilityVersion.SetMajor(8);
        break;
      case "70":
        this.compatibilityVersion.SetMajor(7);
        break;
      case "65":
      case "60":
        this.compatibilityVersion.SetMajor(6);
        break;
      default:
        this.compatibilityVersion.SetMajor(8);
        break;
    }
  }

  public string[] GetDatabaseNames()
  {
    return this.GetDatabaseNames(false);
  }

  public string[] GetDatabaseNames(bool bypassCache)
  {
    return this.GetDatabases(bypassCache).GetNames();
  }

  /// <summary>
  /// The cache key joins the server, the username and the password's hash code with "_-$-_", so S
  /// with user u and no password gives "S_-$-_u". bypassCache skips the lookup, but the fresh
  /// result still replaces the cache entry.
  /// </summary>
  public ColumnList GetDatabases(bool bypassCache)
  {
    string str = this.server;
    if (this.username != null)
      str = str + "_-$-_" + this.username;
    if (this.password != null)
      str = str + "_-$-_" + this.password.GetHashCode();
    if (ServerConnection.databaseCache.ContainsKey(str) && !bypassCache)
      return ServerConnection.databaseCache[str];
    // The connection uses master, where dbo.sysdatabases is read.
    string connectionString = ServerConnection.BuildConnectionString(this.server, "master", this.integratedSecurity ? null : this.username, this.password);
    try
    {
      if (this.connection == null)
        this.connection = new SqlConnection(connectionString);
      else
        this.connection.ConnectionString = connectionString;
    }
    catch (ArgumentException ex)
    {
      throw new ServerConnectionException2(string.Format("Invalid server name: '{0}'.", this.server), ex, this.server, null);
    }
    try
    {
      this.connection.Open();
      // This version object is passed to every database entry built below.
      this.compatibilityVersion = new CompatibilityVersion(ServerVersion.Parse(this.connection.ServerVersion));
    }
    catch (ArgumentException ex)
    {
      // The message mentions the username and password only when SQL authentication is in use.
      if (this.integratedSecurity)
        throw new ServerConnectionException2(string.Format("Invalid server name: '{0}'.", this.server), ex, this.server, null);
      throw new ServerConnectionException2(string.Format("Invalid server name, '{0}', or invalid username/password.", this.server), ex, this.server, null);
    }
    ColumnList databases;
    try
    {
      // Each row of dbo.sysdatabases, ordered by name, becomes one entry. cmptlevel and status are
      // parsed from their text, and sid is taken as a byte array, or null when it is not one.
      using (SqlDataAdapter selectCommand = new SqlDataAdapter("SELECT name, cmptlevel, sid, status FROM dbo.sysdatabases ORDER BY name", this.connection))
      {
        using (DataTable dataTable = new DataTable())
        {
          selectCommand.Fill(dataTable);
          int count = dataTable.Rows.Count;
          databases = new ColumnList();
          for (int index = 0; index < count; ++index)
            databases.Add(new ColumnDefinition(dataTable.Rows[index]["name"] as string, int.Parse(dataTable.Rows[index]["cmptlevel"].ToString()), int.Parse(dataTable.Rows[index]["status"].ToString()), dataTable.Rows[index]["sid"] as byte[], this.compatibilityVersion));
        }
      }
    }
    finally
    {
      // The connection is closed, disposed and cleared even when the read fails, so the next call
      // creates a new one.
      this.CloseConnection();
    }
    // The cache is filled only after a successful read.
    ServerConnection.databaseCache[str] = databases;
    return databases;
  }

  /// <summary>
  /// The temporary instance is disposed after use; results still go through the shared static
  /// cache.
  /// </summary>
  public static string[] GetDatabaseNames(
    string server,
    bool integratedSecurity,
    string username,
    string password,
    bool bypassCache)
  {
    using (ServerConnection serverConnection = new ServerConnection(integratedSecurity, server, username, password))
      return serverConnection.GetDatabaseNames(bypassCache);
  }

  public static ColumnList LoadDatabases(
    string server,
    bool integratedSecurity,
    string username,
    string password,
    bool bypassCache)
  {
    using (ServerConnection serverConnection = new ServerConnection(integratedSecurity, server, username, password))
      return serverConnection.GetDatabases(bypassCache);
  }

  /// <summary>
  /// A SqlException from Close is ignored, Dispose always runs, and the field is always cleared.
  /// </summary>
  private void CloseConnection()
  {
    if (this.connection == null)
      return;
    try
    {
      try
      {
        try
        {
          this.connection.Close();
        }
        catch (SqlException)
        {
        }
      }
      finally
      {
        this.connection.Dispose();
      }
    }
    finally
    {
      this.connection = (SqlConnection) null;
    }
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
      this.CloseConnection();
    base.Dispose(disposing);
  }
}
