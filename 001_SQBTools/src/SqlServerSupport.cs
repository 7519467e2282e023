/*
 * Finds SQL Server instances and lists their databases for the picker. Local instances are read
 * from the InstalledInstances registry value through advapi32, using both registry views when a
 * 32-bit process runs on 64-bit Windows, and turned into MACHINE or MACHINE\INSTANCE names.
 * Network instances come from ServerBrowser, with local names filtered out. GetDatabases queries
 * sysdatabases in master and maps each row to a DatabaseInfo whose status GetCurrentStatus
 * derives. An ArgumentException while connecting becomes a ServerConnectionException.
 */
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Data.SqlClient;

    internal class ServerDiscovery
    {
        #region Check for 64 Bit
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegOpenKeyEx")]
        private static extern int RegOpenKeyEx(
            [In] UIntPtr hKey,
            [In] string subKey,
            uint options,
            int sam,
            out IntPtr phkResult);

        /// <summary>
        /// With no CharSet given, the ANSI form of this function is used, so the multi-string value
        /// comes back as single-byte characters separated by zero bytes, which the parser in
        /// QueryRegistryForInstances relies on.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx", SetLastError = true)]
        private static extern int RegQueryValueEx(
            IntPtr hKey, string lpValueName, int lpReserved,
            out uint lpType, IntPtr lpData, ref uint lpcbData);

        private static UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002u);


        /// <summary>
        /// Under WOW64 both views are read and joined, 32-bit instances first; otherwise the
        /// process's default view is read.
        /// </summary>
        internal static string[] GetServers()
        {
            if (IsRunningWow64)
            {
                // 0x100: 64-bit registry view, 0x200: 32-bit registry view
                string[] instances64 = QueryRegistryForInstances(0x0100);
                string[] instances32 = QueryRegistryForInstances(0x0200);
                string[] allInstances = new string[instances32.Length + instances64.Length];
                instances32.CopyTo(allInstances, 0);
                instances64.CopyTo(allInstances, instances32.Length);
                return allInstances;
            }


            return QueryRegistryForInstances(0);
        }


        // Returns true if this is a 32-bit process running on 64-bit Windows
        public static bool IsRunningWow64
        {
            get
            {
                try
                {
                    // This variable exists only for a 32-bit process on 64-bit Windows. Only the
                    // value 'AMD64' counts; any other value, or no variable, gives false.
                    string architecture = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432");
                    if (architecture != null && architecture == "AMD64") return true;
                }
                catch (Exception)
                {
                }
                return false;
            }
        }

        #endregion Check for 64 bit
        #region SQL direct
        /// <summary>
        /// Returns an empty array when the key cannot be opened or anything throws, so callers
        /// always get an array.
        /// </summary>
        private static string[] QueryRegistryForInstances(int requiredPermissions)
        {
            string[] instanceNames = new string[0];
            try
            {
                const string microsoftSqlServer = "SOFTWARE\\Microsoft\\Microsoft SQL Server";
                IntPtr lmKey;
                // 0x0001: query value access
                int errNo = RegOpenKeyEx(HKEY_LOCAL_MACHINE, microsoftSqlServer, 0, 0x0001 | requiredPermissions, out lmKey);
                if (errNo == 0)
                {
                    uint bufferSize = 0u;
                    uint nRegType;
                    const string installedInstances = "InstalledInstances";
                    // The first call, with a null buffer, only reports the size in bytes. The
                    // second call fills a buffer of that size, which is pinned so the native code
                    // can write into it.
                    RegQueryValueEx(lmKey, installedInstances, 0, out nRegType, IntPtr.Zero, ref bufferSize);
                    byte[] stringBuffer = new byte[bufferSize];
                    byte[] bytes = new byte[bufferSize];
                    List<string> instances = new List<string>();

                    GCHandle pBuffer = GCHandle.Alloc(stringBuffer, GCHandleType.Pinned);
                    try
                    {
                        RegQueryValueEx(lmKey, installedInstances, 0, out nRegType, pBuffer.AddrOfPinnedObject(), ref bufferSize);
                    }
                    finally
                    {
                        pBuffer.Free();
                    }

                    int index = 0;
                    int bytesIndex = 0;
                    // Splits the value at zero bytes: bytes are copied until a zero ends a name,
                    // which is then decoded with Encoding.Default. Empty pieces, such as the one
                    // produced by the double zero that ends a multi-string, are skipped.
                    while (index < stringBuffer.Length)
                    {
                        if (stringBuffer[index] == 0)
                        {
                            bytesIndex = 0;
                            string instance = Encoding.Default.GetString(bytes).Trim('\0');
                            if (!String.IsNullOrEmpty(instance))
                            {
                                instances.Add(instance);
                            }
                            // A fresh zeroed array is used for each name; Trim('\0') removes its
                            // unused tail, since the array is as long as the whole value.
                            bytes = new byte[bufferSize];
                        }
                        else
                        {
                            bytes[bytesIndex++] = stringBuffer[index];
                        }
                        index++;
                    }
                    instanceNames = new string[instances.Count];
                    instances.CopyTo(instanceNames);
                }

            }
            catch (Exception)
            {
            }
            // The default instance 'MSSQLSERVER' becomes the bare machine name, and others become
            // MACHINE\NAME; for example, SQLEXPRESS on HOST gives 'HOST\SQLEXPRESS'.
            for (int i = 0; i < instanceNames.Length; ++i)
            {
                if (instanceNames[i] == "MSSQLSERVER")
                {
                    instanceNames[i] = Environment.MachineName;
                }
                else
                {
                    instanceNames[i] = Environment.MachineName + "\\" + instanceNames[i];
                }
            }
            return instanceNames;
        }
        #endregion

        /// <summary>
        /// Drops entries naming this machine: its name, any MACHINE\instance, '.' and '(local)'.
        /// Matching is ordinal and case-sensitive, and a null result from ServerBrowser becomes an
        /// empty array.
        /// </summary>
        internal static string[] GetNonLocalServers()
        {
            int offset = 0;
            string[] names = ServerBrowser.GetServerNames(true);
            if (names == null)
            {
                names = new string[] { };
            }
            foreach(string name in names)
            {
                if (name == Environment.MachineName)
                {
                    offset++;
                }
                else if (name.StartsWith(Environment.MachineName + "\\"))
                {
                    offset++;
                }
                else if (name == ".")
                {
                    offset++;
                }
                else if (name == "(local)")
                {
                    offset++;
                }
            }

            // The first loop counts exactly the names the second loop skips, so i - pos stays
            // inside newNames. Example: with machine HOST and names ['HOST', 'HOST\SQL', 'OTHER'],
            // the count is 2 and the new array has length 1, so 'OTHER' at i = 2 with pos = 2
            // lands at index 0.
            if (offset > 0)
            {
                string[] newNames = new string[names.Length - offset];

                int pos = 0;
                for (int i = 0; i < names.Length; i++)
                {
                    string name = names[i];
                    if (name != Environment.MachineName &&
                        !name.StartsWith(Environment.MachineName + "\\") &&
                        name != "." &&
                        name != "(local)")
                    {
                        newNames[i - pos] = name;
                    }
                    else
                    {
                        pos++;
                    }
                }
                return newNames;
            }

            return names;
        }

        /// <summary>
        /// Connects to master and returns one DatabaseInfo per sysdatabases row, ordered by name.
        /// Only an ArgumentException from creating or opening the connection is turned into a
        /// ServerConnectionException; other failures, such as a SqlException from Open or the
        /// query, reach the caller unchanged.
        /// </summary>
        public static IList<DatabaseInfo> GetDatabases(string server, bool useInteratedAuth, string user, string pass, bool reserved)
        {
            const string selectDatabases =
                "select name, DATABASEPROPERTYEX(name, 'Status') stat,\r\n" +
                "                    DATABASEPROPERTY(name, 'IsInStandby') as [standby],\r\n" +
                "\t                DATABASEPROPERTY(name, 'IsReadOnly') AS [readonly]\r\n" +
                "                    from dbo.sysdatabases ORDER BY name";

            // A null user is passed when integrated authentication is chosen; the password is
            // passed either way.
            string connString = ServerConnection.BuildConnectionString(server, "master", useInteratedAuth ? null : user, pass);

            SqlConnection conn;
            try
            {
                conn = new SqlConnection(connString);
            }
            catch (ArgumentException)
            {
                throw new ServerConnectionException(string.Format("Invalid server name: '{0}'.", server));
            }

            try
            {
                conn.Open();
            }
            catch (ArgumentException)
            {
                if (useInteratedAuth)
                {
                    throw new ServerConnectionException( string.Format( "Invalid server name: '{0}'.", server ));
                }
                else
                {
                    throw new ServerConnectionException( string.Format( "Invalid server name, '{0}', or invalid username/password.", server ));
                }
            }
            try
            {
                using (SqlDataAdapter command = new SqlDataAdapter(selectDatabases, conn))
                using (System.Data.DataTable dataTable = new System.Data.DataTable())
                {
                    command.Fill(dataTable);

                    int rows = dataTable.Rows.Count;
                    List<DatabaseInfo> databases = new List<DatabaseInfo>(rows);
                    for (int i = 0; i < rows; i++)
                    {
                        string dbName = dataTable.Rows[i]["name"] as string;

                        // The status comes from DATABASEPROPERTYEX as sql_variant; a value that is
                        // not a string becomes null and falls through to the standby and read-only
                        // checks.
                        string stat = dataTable.Rows[i]["stat"] as string;
                        // DATABASEPROPERTY returns int here, or NULL when the database is not
                        // accessible.
                        bool isInStandBy = 0 != ((dataTable.Rows[i]["standby"] as int?) ?? 0);
                        bool isReadOnly = 0 != ((dataTable.Rows[i]["readonly"] as int?) ?? 0);
                        databases.Add(new DatabaseInfo(dbName, GetCurrentStatus(stat, isInStandBy, isReadOnly)));
                    }
                    return databases;
                }
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Explicit states take precedence over the flags, and standby over read-only: an ONLINE
        /// database that is both in standby and read-only gives Standby. RESTORING and RECOVERING
        /// both map to Restoring, and any other or null status with no flags gives Normal.
        /// </summary>
        private static DatabaseStatus GetCurrentStatus(string status, bool isInStandBy, bool isReadOnly)
        {
            switch (status)
            {
                case "OFFLINE": return DatabaseStatus.Offline;
                case "RESTORING":
                case "RECOVERING": return DatabaseStatus.Restoring;
                case "SUSPECT": return DatabaseStatus.Suspect;
                case "EMERGENCY": return DatabaseStatus.Emergency;
            }
            if (isInStandBy) return DatabaseStatus.Standby;
            if (isReadOnly) return DatabaseStatus.ReadOnly;
            return DatabaseStatus.Normal;
        }
    }

    /// <summary>
    /// Thrown by GetDatabases with a message naming the server; ThreadClbck catches it like any
    /// other exception and passes it to the databases-refreshed listeners.
    /// </summary>
    internal class ServerConnectionException : Exception
    {
        public ServerConnectionException(string message) 
            : base(message)
        {
        }
    }
