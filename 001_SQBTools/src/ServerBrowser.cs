/*
 * Finds SQL Server instances by broadcasting a UDP query to port 1434 and merging the replies with
 * names gathered from the network enumeration, the registry and saved registered-server lists. The
 * static constructor starts Discover on a background thread the first time the class is touched.
 * Replies arrive through the OnReceive callback into the shared servers set while Discover waits
 * out the listen window. Discover then adds the gathered names, closes the socket, copies the set
 * into serverNames and signals discoveryDone. GetServerNames waits on that event, can run
 * discovery again, and hands back a copy of the names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml;
using Microsoft.Win32;

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal static class ServerBrowser
{
  /// <summary>
  /// These names are filled from the receive callback thread and from Discover, and every add
  /// happens under a lock on this set.
  /// </summary>
  private static OrderedSet<string> servers;
  /// <summary>
  /// This event is unsignalled while a discovery runs and is set when serverNames holds the result;
  /// GetServerNames waits on it.
  /// </summary>
  private static ManualResetEvent discoveryDone;
  /// <summary>
  /// This flag lets a receive callback that fires after CloseSocket return without touching the
  /// nulled socket or buffer.
  /// </summary>
  private static bool socketClosed;
  /// <summary>
  /// This is the snapshot handed out by GetServerNames. It stays null until a discovery finds at
  /// least one name, and a later discovery that finds none keeps the earlier snapshot.
  /// </summary>
  private static string[] serverNames;
  private static Socket socket;
  private static byte[] receiveBuffer;
  private static EndPoint receiveEndPoint;
  /// <summary>
  /// Together with localHostName, this flag makes broadcast replies add "(local)" at most once per
  /// discovery.
  /// </summary>
  private static bool localServerFound;
  private static string localHostName;
  private static UIntPtr localMachineKey;

  [DllImport("advapi32.dll", EntryPoint = "RegOpenKeyEx", CharSet = CharSet.Unicode)]
  private static extern int RegOpenKeyEx(UIntPtr hKey, string subKey, uint options, int samDesired, out IntPtr phkResult);

  [DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx", SetLastError = true)]
  private static extern int RegQueryValueEx(IntPtr hKey, string valueName, int reserved, out uint type, IntPtr data, ref uint dataSize);

  static ServerBrowser()
  {
    ServerBrowser.servers = new OrderedSet<string>();
    ServerBrowser.serverNames = (string[]) null;
    ServerBrowser.socket = (Socket) null;
    ServerBrowser.receiveBuffer = (byte[]) null;
    ServerBrowser.receiveEndPoint = (EndPoint) new IPEndPoint(0L, 1434);
    ServerBrowser.localMachineKey = new UIntPtr(2147483650U);
    ServerBrowser.discoveryDone = new ManualResetEvent(false);
    Thread thread = new Thread(new ThreadStart(ServerBrowser.Discover));
    thread.Name = "SQLServerInstances";
    // The thread runs one step above the default priority, which is Normal, so the discovery
    // starts promptly.
    thread.Priority = thread.Priority + 1;
    thread.Start();
  }

  /// <summary>
  /// The body is empty: calling it only makes sure the static constructor, and with it the first
  /// discovery, has run.
  /// </summary>
  public static void EnsureStarted()
  {
  }

  /// <summary>
  /// Clears the per-run flags, caches the uppercase host name and allocates a new 128000-byte
  /// receive buffer, because CloseSocket drops the previous one. Errors here are swallowed.
  /// </summary>
  private static void ResetState()
  {
    try
    {
      ServerBrowser.localServerFound = false;
      ServerBrowser.socketClosed = false;
      ServerBrowser.localHostName = Dns.GetHostName().ToUpper();
      ServerBrowser.socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
      ServerBrowser.receiveBuffer = new byte[128000];
    }
    catch
    {
    }
  }

  /// <summary>
  /// The finally block clears the socket and buffer and sets socketClosed even if Close throws;
  /// that exception still reaches the caller.
  /// </summary>
  private static void CloseSocket()
  {
    try
    {
      ServerBrowser.socket.Close();
    }
    finally
    {
      ServerBrowser.socket = (Socket) null;
      ServerBrowser.receiveBuffer = (byte[]) null;
      ServerBrowser.socketClosed = true;
    }
  }

  [System.Diagnostics.DebuggerHidden]
  private static void OnReceive(IAsyncResult ar)
  {
    if (ServerBrowser.socketClosed)
      return;
    try
    {
      EndPoint remoteEP = (EndPoint) new IPEndPoint(0L, 1434);
      // The first three bytes of each reply are skipped. The rest is read as ASCII text split on
      // semicolons, and ";;" is collapsed first so that back-to-back records do not leave empty
      // parts. For example, the parts ServerName;HOST;InstanceName;SQLEXPRESS become
      // HOST\SQLEXPRESS.
      string[] parts = Encoding.ASCII.GetString(ServerBrowser.receiveBuffer, 3, ServerBrowser.socket.EndReceiveFrom(ar, ref remoteEP) - 3).Replace(";;", ";").Split(';');
      for (int index = 0; index < parts.Length; ++index)
      {
        if (parts[index] == "ServerName")
        {
          string serverName = parts[index + 1];
          // A default instance, MSSQLSERVER, keeps the bare host name.
          if (parts[index + 2].ToUpper() == "INSTANCENAME" && parts[index + 3].ToUpper() != "MSSQLSERVER")
            serverName = serverName + "\\" + parts[index + 3];
          // Only a bare host name can match, so only a reply for this machine's default instance
          // adds "(local)".
          if (!ServerBrowser.localServerFound && ServerBrowser.localHostName == serverName.ToUpper())
          {
            ServerBrowser.localServerFound = true;
            lock (ServerBrowser.servers)
              ServerBrowser.servers.Add("(local)");
          }
          lock (ServerBrowser.servers)
            ServerBrowser.servers.Add(serverName);
        }
      }
      // The receive is posted again so that later replies are caught. Once the socket is closed,
      // the next callback returns early or its exception is swallowed, so the chain ends.
      ServerBrowser.socket.BeginReceiveFrom(ServerBrowser.receiveBuffer, 0, ServerBrowser.receiveBuffer.Length, SocketFlags.None, ref ServerBrowser.receiveEndPoint, new AsyncCallback(ServerBrowser.OnReceive), null);
    }
    catch
    {
    }
  }

  /// <summary>
  /// This overload fits ThreadStart. The startup run listens for 1500 ms, while a forced refresh
  /// from GetServerNames listens for 500 ms.
  /// </summary>
  private static void Discover()
  {
    ServerBrowser.Discover(1500);
  }

  private static void Discover(int listenTimeoutMS)
  {
    // If the send fails, Discover skips the wait and uses only the locally gathered names.
    bool broadcastSent = true;
    // Resetting the event marks a discovery as running, so GetServerNames callers wait instead of
    // reading a half-built list.
    ServerBrowser.discoveryDone.Reset();
    ServerBrowser.ResetState();
    byte[] request = new byte[1]{ (byte) 2 };
    ServerBrowser.servers.Clear();
    ServerBrowser.socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
    // The Broadcast option is needed before sending to 255.255.255.255.
    ServerBrowser.socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
    IPEndPoint localEP = new IPEndPoint(IPAddress.Any, 0);
    // Binding to port 0 on all interfaces takes a free local port, and replies come back to that
    // port.
    ServerBrowser.socket.Bind((EndPoint) localEP);
    // The setting ServerBrowserAddress can point the query at one machine instead of the whole
    // network.
    IPEndPoint remoteEP = new IPEndPoint(IPAddress.Parse(System.Configuration.ConfigurationManager.AppSettings["ServerBrowserAddress"] ?? "255.255.255.255"), 1434);
    // The receive is posted before the send, so a listener exists before any reply can arrive.
    ServerBrowser.socket.BeginReceiveFrom(ServerBrowser.receiveBuffer, 0, ServerBrowser.receiveBuffer.Length, SocketFlags.None, ref ServerBrowser.receiveEndPoint, new AsyncCallback(ServerBrowser.OnReceive), null);
    try
    {
      ServerBrowser.socket.SendTo(request, (EndPoint) remoteEP);
    }
    catch
    {
      broadcastSent = false;
    }
    // The timer starts after the send, so time spent gathering known servers counts against the
    // listen window. With 1500 ms and 400 ms of gathering, the sleep is 1100 ms; with 2000 ms of
    // gathering, there is no sleep.
    DateTime started = DateTime.Now;
    // These names go into a separate set and join servers only after the wait, so replies that
    // arrive during the window are added first.
    OrderedSet<string> knownServers = new OrderedSet<string>(NetworkServerEnum.GetNetworkServers());
    ServerBrowser.AddKnownServers(knownServers);
    if (broadcastSent)
    {
      double timeout = (double) listenTimeoutMS;
      DateTime now = DateTime.Now;
      TimeSpan elapsed = now.Subtract(started);
      double elapsedMilliseconds = elapsed.TotalMilliseconds;
      double remaining = timeout - elapsedMilliseconds;
      if (remaining > 0.0)
        Thread.Sleep((int) remaining);
    }
    foreach (string server in knownServers)
    {
      lock (ServerBrowser.servers)
        ServerBrowser.servers.Add(server);
    }
    // The socket closes only after the wait and the merge; replies arriving later are ignored.
    ServerBrowser.CloseSocket();
    lock (ServerBrowser.servers)
    {
      // The snapshot is replaced only when there are names, and it is built under the same lock
      // that callback adds use.
      if (ServerBrowser.servers.Count > 0)
      {
        ServerBrowser.serverNames = new string[ServerBrowser.servers.Count];
        ServerBrowser.servers.CopyTo(ServerBrowser.serverNames, 0);
      }
    }
    // Signalling wakes any GetServerNames caller blocked on the event.
    ServerBrowser.discoveryDone.Set();
  }

  /// <summary>
  /// The calls run in this order, so names are added in this order of sources.
  /// </summary>
  private static void AddKnownServers(OrderedSet<string> knownServers)
  {
    ServerBrowser.AddLocalInstances(knownServers);
    ServerBrowser.AddSql2000RegisteredServers(knownServers);
    ServerBrowser.AddSql2005RegisteredServers(knownServers);
    ServerBrowser.AddSql2008RegisteredServers(knownServers);
    ServerBrowser.AddSharedServers(knownServers);
  }

  /// <summary>
  /// Each value name under this key is taken as a server name; the values themselves are not read.
  /// </summary>
  private static void AddSharedServers(OrderedSet<string> knownServers)
  {
    RegistrySettings settings = new RegistrySettings("Software\\ZalriLio\\Shared\\Servers");
    foreach (string valueName in settings.GetValueNames())
      knownServers.Add(valueName);
  }

  /// <summary>
  /// Returns null when the folder does not exist, which makes the caller skip the file.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  private static string Sql2005ShellFolder()
  {
    string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
    string folder = Path.Combine(path, "Microsoft\\Microsoft SQL Server\\90\\Tools\\Shell");
    if (!Directory.Exists(folder))
      folder = null;
    return folder;
  }

  private static void AddSql2005RegisteredServers(OrderedSet<string> knownServers)
  {
    string folder = ServerBrowser.Sql2005ShellFolder();
    if (folder == null)
      return;
    string filename = Path.Combine(folder, "RegSrvr.xml");
    ServerBrowser.AddServersFromFile(filename, knownServers);
  }

  /// <summary>
  /// Returns null when the folder does not exist, which makes the caller skip the file.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  private static string Sql2008ShellFolder()
  {
    string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
    string folder = Path.Combine(path, "Microsoft\\Microsoft SQL Server\\100\\Tools\\Shell");
    if (!Directory.Exists(folder))
      folder = null;
    return folder;
  }

  private static void AddSql2008RegisteredServers(OrderedSet<string> knownServers)
  {
    string folder = ServerBrowser.Sql2008ShellFolder();
    if (folder == null)
      return;
    string filename = Path.Combine(folder, "RegSrvr.xml");
    ServerBrowser.AddServersFromFile(filename, knownServers);
  }

  /// <summary>
  /// Reads the text right after each ServerName element, uppercases it, and drops "(LOCAL)" and "."
  /// entries. A missing file or bad XML stops reading quietly, and names read before the error are
  /// kept.
  /// </summary>
  private static void AddServersFromFile(string filename, OrderedSet<string> knownServers)
  {
    XmlTextReader reader = (XmlTextReader) null;
    try
    {
      reader = new XmlTextReader(filename);
      // The DTD is skipped rather than processed, so a DOCTYPE in the file does not stop the read.
      reader.DtdProcessing = DtdProcessing.Ignore;
      reader.WhitespaceHandling = WhitespaceHandling.None;
      while (reader.Read())
      {
        if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "ServerName")
        {
          // This moves onto the element's content; an empty element or one whose first child is an
          // element gives no name.
          reader.Read();
          if (reader.NodeType == XmlNodeType.Text)
          {
            string upper = reader.Value.ToUpper();
            if (upper != "(LOCAL)" && upper != ".")
              knownServers.Add(upper);
          }
        }
      }
    }
    catch
    {
    }
    finally
    {
      reader?.Close();
    }
  }

  /// <summary>
  /// On a 64-bit system the key is opened twice, with 256 and then 512 added to the access mask;
  /// otherwise it is opened once with no extra flags.
  /// </summary>
  private static void AddLocalInstances(OrderedSet<string> knownServers)
  {
    if (PlatformInfo.Is64BitOperatingSystem())
    {
      ServerBrowser.AddLocalInstances(256, knownServers);
      ServerBrowser.AddLocalInstances(512, knownServers);
    }
    else
      ServerBrowser.AddLocalInstances(0, knownServers);
  }

  private static void AddLocalInstances(int extraKeys, OrderedSet<string> knownServers)
  {
    List<string> instances = new List<string>();
    try
    {
      IntPtr keyHandle;
      // The access mask is 1 combined with extraKeys, and a result of 0 means the key was opened.
      int result = ServerBrowser.RegOpenKeyEx(ServerBrowser.localMachineKey, "SOFTWARE\\Microsoft\\Microsoft SQL Server", 0U, 1 | extraKeys, out keyHandle);
      if (result == 0)
      {
        uint dataSize = 0;
        uint valueType;
        // The first query passes no buffer and only fills dataSize with the size the value needs.
        ServerBrowser.RegQueryValueEx(keyHandle, "InstalledInstances", 0, out valueType, IntPtr.Zero, ref dataSize);
        byte[] data = new byte[dataSize];
        byte[] current = new byte[dataSize];
        List<string> found = new List<string>();
        // The array is pinned so the native call can write into it through a fixed address; the
        // handle is freed even if the call throws.
        GCHandle gcHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
        try
        {
          ServerBrowser.RegQueryValueEx(keyHandle, "InstalledInstances", 0, out valueType, gcHandle.AddrOfPinnedObject(), ref dataSize);
        }
        finally
        {
          gcHandle.Free();
        }
        // The loop splits the value on zero bytes. Bytes between zeros build up in current, and
        // each zero decodes them with the system default code page. Trim with a one-element char
        // array strips the NUL padding of the fixed-size buffer. For example, A\0B\0\0 gives A and
        // B, and the empty run is dropped.
        int index = 0;
        int length = 0;
        while (index < data.Length)
        {
          if (data[index] == (byte) 0)
          {
            length = 0;
            string name = Encoding.Default.GetString(current).Trim(new char[1]);
            if (!string.IsNullOrEmpty(name))
              found.Add(name);
            current = new byte[dataSize];
          }
          else
            current[length++] = data[index];
          ++index;
        }
        // instances is replaced only after the whole value is parsed; any exception leaves it
        // empty.
        instances = found;
      }
    }
    catch (Exception)
    {
    }
    foreach (string instance in instances)
    {
      // The default instance adds "(local)" and the machine name. A named instance X adds
      // "(local)\X" and "MACHINE\X".
      if (instance == "MSSQLSERVER")
      {
        knownServers.Add("(local)");
        knownServers.Add(Environment.MachineName);
      }
      else
      {
        knownServers.Add("(local)\\" + instance);
        knownServers.Add(Environment.MachineName + "\\" + instance);
      }
    }
  }

  /// <summary>
  /// Forces a fresh discovery, then drops names that refer to this machine: the exact machine name,
  /// machine name followed by a backslash, "." and "(local)". Comparisons are exact and
  /// case-sensitive.
  /// </summary>
  internal static string[] GetRemoteServerNames()
  {
    int localCount = 0;
    string[] servers = ServerBrowser.GetServerNames(true);
    if (servers == null)
      servers = new string[0];
    foreach (string server in servers)
    {
      if (server == Environment.MachineName)
        ++localCount;
      else if (server.StartsWith(Environment.MachineName + "\\"))
        ++localCount;
      else if (server == ".")
        ++localCount;
      else if (server == "(local)")
        ++localCount;
    }
    // A first pass counts the names to drop, and a second pass copies the rest, shifted left by
    // the number skipped so far. With MACHINE as the machine name, [(local), MACHINE, A] gives a
    // count of 2 and the result [A].
    if (localCount > 0)
    {
      string[] remoteServers = new string[servers.Length - localCount];
      int length = 0;
      for (int index = 0; index < servers.Length; ++index)
      {
        string server = servers[index];
        if (server == Environment.MachineName || server.StartsWith(Environment.MachineName + "\\") || (server == "." || server == "(local)"))
          ++length;
        else
          remoteServers[index - length] = server;
      }
      return remoteServers;
    }
    return servers;
  }

  /// <summary>
  /// Takes the value names of the client LastConnect key and filters out this machine the same way
  /// GetRemoteServerNames does. If the key is missing, OpenSubKey returns null, the following call
  /// throws, and an empty array comes back.
  /// </summary>
  internal static string[] GetRecentRemoteServers()
  {
    try
    {
      RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\MSSQLServer\\Client\\SuperSocketNetLib\\LastConnect", RegistryKeyPermissionCheck.ReadSubTree);
      int localCount = 0;
      string[] valueNames = registryKey.GetValueNames();
      foreach (string name in valueNames)
      {
        if (name == Environment.MachineName)
          ++localCount;
        else if (name.StartsWith(Environment.MachineName + "\\"))
          ++localCount;
        else if (name == ".")
          ++localCount;
        else if (name == "(local)")
          ++localCount;
      }
      if (localCount > 0)
      {
        string[] candidateArray = new string[valueNames.Length - localCount];
        int length = 0;
        for (int index = 0; index < valueNames.Length; ++index)
        {
          string name = valueNames[index];
          if (name == Environment.MachineName || name.StartsWith(Environment.MachineName + "\\") || (name == "." || name == "(local)"))
            ++length;
          else
            candidateArray[index - length] = name;
        }
        return candidateArray;
      }
      return valueNames;
    }
    catch
    {
      return new string[0];
    }
  }

  /// <summary>
  /// Each subkey under this key is a group, and each value name in a group is a server. Names are
  /// uppercased, and "(local)" and "." are skipped.
  /// </summary>
  private static void AddSql2000RegisteredServers(OrderedSet<string> knownServers)
  {
    RegistryKey serversKey = (RegistryKey) null;
    RegistryKey groupKey = (RegistryKey) null;
    try
    {
      string keyPath = "Software\\Microsoft\\Microsoft SQL Server\\80\\Tools\\SQLEW\\Registered Servers X";
      serversKey = Registry.CurrentUser.OpenSubKey(keyPath, false);
      if (serversKey == null)
        return;
      string[] subKeyNames = serversKey.GetSubKeyNames();
      foreach (string name in subKeyNames)
      {
        groupKey = serversKey.OpenSubKey(name, false);
        if (groupKey != null)
        {
          string[] valueNames = groupKey.GetValueNames();
          foreach (string valueName in valueNames)
          {
            if (valueName != "(local)" && valueName != ".")
              knownServers.Add(valueName.ToUpper());
          }
          groupKey.Close();
        }
        // groupKey is cleared after each Close, so the finally block closes only a group key left
        // open by an exception.
        groupKey = (RegistryKey) null;
      }
    }
    catch
    {
    }
    finally
    {
      serversKey?.Close();
      groupKey?.Close();
    }
  }

  /// <summary>
  /// While the first discovery is still running, the caller waits up to 5000 ms, and forceRefresh
  /// is ignored. Once discovery is done, forceRefresh reruns it on the caller's thread with a 500
  /// ms window. The caller gets a copy of the snapshot, or ["(local)"] when there is none.
  /// </summary>
  public static string[] GetServerNames(bool forceRefresh)
  {
    if (!ServerBrowser.discoveryDone.WaitOne(0, false))
    {
      ServerBrowser.discoveryDone.WaitOne(5000, false);
    }
    else if (forceRefresh)
      ServerBrowser.Discover(500);
    lock (ServerBrowser.servers)
    {
      string[] result;
      if (ServerBrowser.serverNames != null && ServerBrowser.serverNames.Length > 0)
      {
        result = new string[ServerBrowser.serverNames.Length];
        ServerBrowser.serverNames.CopyTo((Array) result, 0);
      }
      else
        result = new string[1]{ "(local)" };
      return result;
    }
  }
}
