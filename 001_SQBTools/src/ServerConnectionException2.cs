/*
 * Carries the server and database names of a failed connection alongside the message and any inner
 * exception. The constructors cover each mix of message, inner exception and names. GetObjectData
 * and the serialization constructor write and read the names under the keys "Server" and
 * "Database", so the names survive a serialization round trip.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

[Serializable]
internal class ServerConnectionException2 : Exception, ISerializable
{
  private string serverName;
  private string databaseName;

  internal ServerConnectionException2()
  {
  }

  /// <summary>
  /// This overload keeps the default Exception message and only records the names.
  /// </summary>
  internal ServerConnectionException2(string server, string database)
  {
    this.serverName = server;
    this.databaseName = database;
  }

  internal ServerConnectionException2(string message)
    : base(message)
  {
  }

  internal ServerConnectionException2(string message, string server, string database)
    : base(message)
  {
    this.serverName = server;
    this.databaseName = database;
  }

  internal ServerConnectionException2(string message, Exception innerException)
    : base(message, innerException)
  {
  }

  internal ServerConnectionException2(string message, Exception innerException, string server, string database)
    : base(message, innerException)
  {
    this.serverName = server;
    this.databaseName = database;
  }

  /// <summary>
  /// The keys read here must match those written in GetObjectData.
  /// </summary>
  protected internal ServerConnectionException2(SerializationInfo info, StreamingContext context)
    : base(info, context)
  {
    this.serverName = info.GetString("Server");
    this.databaseName = info.GetString("Database");
  }

  [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
  public override void GetObjectData(SerializationInfo info, StreamingContext context)
  {
    // The base data is written first, then the two names.
    base.GetObjectData(info, context);
    info.AddValue("Server", this.serverName);
    info.AddValue("Database", this.databaseName);
  }

  [System.Runtime.CompilerServices.SpecialName]
  public string ServerName() => this.serverName;

  [System.Runtime.CompilerServices.SpecialName]
  public string DatabaseName() => this.databaseName;
}
