/*
 * Lists machines that announce the SQL Server type through the Windows NetServerEnum call in
 * netapi32. GetServers asks for level-101 records and walks the returned unmanaged buffer record
 * by record with Marshal.PtrToStructure into ServerInfo. It collects each name and frees the
 * buffer after each pass. When a record names this machine, "(local)" is added right after that
 * name. GetNetworkServers is the entry point and returns an empty list where netapi32 cannot be
 * loaded.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal static class NetworkServerEnum
{
  [DllImport("netapi32.dll", ExactSpelling = true)]
  internal static extern int NetServerEnum([MarshalAs(UnmanagedType.LPWStr)] string servername, int level, out IntPtr bufptr, int prefmaxlen, ref int entriesread, ref int totalentries, NetworkServerEnum.ServerTypeFlags servertype, [MarshalAs(UnmanagedType.LPWStr)] string domain, int resumehandle);

  [DllImport("netapi32.dll", ExactSpelling = true)]
  internal static extern int NetApiBufferFree(IntPtr buffer);

  private static List<string> GetServers(NetworkServerEnum.ServerTypeFlags serverType)
  {
    int entriesread = 0;
    int totalentries = 0;
    List<string> servers = new List<string>();
    do
    {
      IntPtr bufptr;
      // A null server name and a null domain query the local computer and its primary domain. A
      // preferred maximum length of -1 lets the API allocate whatever buffer the whole list needs.
      // Level 101 is the record layout that ServerInfo mirrors.
      int result = NetworkServerEnum.NetServerEnum(null, 101, out bufptr, -1, ref entriesread, ref totalentries, serverType, null, 0);
      // The host name is uppercased so that the comparison below ignores case on both sides.
      string hostName = Dns.GetHostName().ToUpper();
      // Records are read on success, on result 234, or whenever the call still reports entries
      // read.
      if (result == 0 || result == 234 || entriesread > 0)
      {
        // The offset is held as a 64-bit integer so the walk works in both 32-bit and 64-bit
        // processes.
        long ptr = bufptr.ToInt64();
        for (int index = 0; index < entriesread; ++index)
        {
          // Any exception while reading or adding a record is swallowed, and the loop carries on
          // with the next index.
          try
          {
            NetworkServerEnum.ServerInfo serverInfo = (NetworkServerEnum.ServerInfo) Marshal.PtrToStructure(new IntPtr(ptr), typeof (NetworkServerEnum.ServerInfo));
            // Each step advances by the marshalled size of one ServerInfo, so the records are read
            // as lying back to back in the buffer.
            ptr += (long) Marshal.SizeOf((object) serverInfo);
            servers.Add(serverInfo.Name);
            // A match adds "(local)" after the real name, so this machine then appears under both.
            if (hostName == serverInfo.Name.ToUpper())
              servers.Add("(local)");
          }
          catch
          {
          }
        }
      }
      // The buffer is released on every pass, whatever the result code was.
      NetworkServerEnum.NetApiBufferFree(bufptr);
    }
    while (entriesread < totalentries && entriesread != 0);
    return servers;
  }

  /// <summary>
  /// Any exception from GetServers other than DllNotFoundException reaches the caller.
  /// </summary>
  internal static List<string> GetNetworkServers()
  {
    try
    {
      return NetworkServerEnum.GetServers(NetworkServerEnum.ServerTypeFlags.SqlServer);
    }
    catch (DllNotFoundException)
    {
      // netapi32 exists only on Windows; elsewhere this source lists no servers.
      return new List<string>();
    }
  }

  internal enum ServerTypeFlags : uint
  {
    SqlServer = 4,
  }

  /// <summary>
  /// PtrToStructure maps fields in declaration order, so the order and marshalling here must match
  /// the level-101 record. Both strings are read as pointers to UTF-16 text.
  /// </summary>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  internal struct ServerInfo
  {
    [MarshalAs(UnmanagedType.U4)]
    public uint PlatformId;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string Name;
    [MarshalAs(UnmanagedType.U4)]
    public uint VersionMajor;
    [MarshalAs(UnmanagedType.U4)]
    public uint VersionMinor;
    [MarshalAs(UnmanagedType.U4)]
    public uint ServerType;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string Comment;
  }
}
