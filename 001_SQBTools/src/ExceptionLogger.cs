/*
 * Writes exception reports as text files in a folder under the user's temp path. The static
 * constructor runs once before first use. It caches the entry assembly's name, version and process
 * id, picks the report folder, deletes old reports, and reads a default level from default.ini in
 * that folder. LogException then reads a per-assembly level, falling back to that default, and
 * adds more detailed sections as the level rises from 1 to 3; at 0 nothing is written. Nearly
 * every step catches and discards its own exceptions, so a failed report is silently lost.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// All state is static and set up by the type initializer, so the first access to any member
/// triggers folder creation and cleanup.
/// </summary>
[Obsolete("Use the .NET 2 logging classes instead. See System.Diagnostics.EventLog.")]
internal class ExceptionLogger
{
    /// <summary>
    /// Folder for reports and ini files, ending in a backslash so that file names can be appended
    /// directly. If the subfolders cannot be created, it falls back to the bare temp path.
    /// </summary>
    private static string m_DiagPath;
    /// <summary>
    /// Entry assembly name, defaulting to "Assembly"; used both in report file names and in the
    /// per-assembly ini file name.
    /// </summary>
    private static string m_Name;
    private static string m_Version;
    private static string m_ProcessID;
    /// <summary>
    /// Level read from default.ini, used when the per-assembly ini has no Exception/Level entry; it
    /// is 0 if the file or key is missing.
    /// </summary>
    private static int m_INI_LogLevel;
    private static readonly string m_Ext;
    /// <summary>
    /// Retention period in days for report files; older files are deleted when the type
    /// initializes.
    /// </summary>
    private static readonly double m_Save_days;

    static ExceptionLogger()
    {
        m_Ext = "txt";
        m_Save_days = 10;
        try
        {
            // Order matters: m_Name must be set before any ini lookup, and m_DiagPath before the
            // cleanup and the default.ini read. If a step throws, the later ones are skipped and
            // their fields keep their defaults, so m_INI_LogLevel stays 0.
            setVersionDetails();
            createDiagPath();
            deleteOldCrashDetailsFiles();
            string ini_file = String.Format("{0}default.ini", m_DiagPath);
            m_INI_LogLevel = (int)GetPrivateProfileInt("Default", "Value", 0, ini_file);
        }
        catch
        {
        }
    }

    [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileInt")]
    private static extern uint GetPrivateProfileInt(
        string lpApplicationName,
        string lpKeyName,
        int nDefault,
        string lpFileName
    );

    private static void deleteOldCrashDetailsFiles()
    {
        // Only files with the report extension are matched, so the .ini files in the same folder
        // are left alone.
        String[] names = Directory.GetFiles(m_DiagPath, "*." + m_Ext);
        DateTime dnow = DateTime.Now;

        // Example: running at noon on day 20 with 10 days of retention gives a cutoff of noon on
        // day 10. Only files created before that cutoff are deleted.
        DateTime dsave = dnow.AddDays(-1 * m_Save_days);
        foreach (String s in names)
        {
            if (File.GetCreationTime(s) < dsave)
            {
                File.Delete(s);
            }
        }
    }

    private static void setVersionDetails()
    {
        m_Name = "Assembly";
        m_Version = "??.??.??";

        try
        {
            // If the id cannot be read it stays null, and the report file name gets an empty
            // segment in its place.
            m_ProcessID = (Process.GetCurrentProcess().Id).ToString();
        }
        catch
        {
        }

        try
        {
            // GetEntryAssembly can return null, in which case the "Assembly" and "??.??.??"
            // defaults remain.
            Assembly asm = Assembly.GetEntryAssembly();

            if (asm != null)
            {
                AssemblyName asmName = asm.GetName();
                if (asmName != null)
                {
                    System.Version v = asmName.Version;
                    m_Name = asmName.Name;

                    if (v != null)
                    {
                        m_Version = v.ToString();
                    }
                }
            }
        }
        catch
        {
        }
    }


    private static void createDiagPath()
    {
        // Tries the temp path, then a fixed subfolder, then a nested Exception folder. Each level
        // is adopted only if it exists or could be created, so the deepest usable folder wins.
        m_DiagPath = Path.GetTempPath();

        string diag = m_DiagPath + "Contoso\\";
        if (createDirectory(diag))
        {
            m_DiagPath = diag;
            diag = diag + "Exception\\";
            if (createDirectory(diag))
            {
                m_DiagPath = diag;
            }
        }
    }

    /// <summary>
    /// Returns true if the folder already exists or was created, and false if creation threw.
    /// </summary>
    private static bool createDirectory(string path)
    {
        bool bSuccess = true;
        if (!Directory.Exists(path))
        {
            bSuccess = false;
            try
            {
                Directory.CreateDirectory(path);
                bSuccess = true;
            }
            catch
            {
            }
        }

        return bSuccess;
    }

    public static string LogDirectory
    {
        get { return m_DiagPath; }
    }

    /// <summary>
    /// Looks up the key in &lt;assembly name&gt;.ini within the report folder; a missing file or
    /// key yields the level read from default.ini.
    /// </summary>
    private static uint GetPrivateProfileInt(string sectionName, string keyName)
    {
        string ini_file = String.Format("{0}{1}.ini", m_DiagPath, m_Name);
        return GetPrivateProfileInt(sectionName, keyName, m_INI_LogLevel, ini_file);
    }

    /// <summary>
    /// Builds &lt;name&gt;.&lt;pid&gt;.&lt;seconds since midnight&gt;.txt, for example
    /// App.1234.45296.5.txt for pid 1234 at 12:34:56.5. A name clash makes the CreateNew open in
    /// LogException fail, and that report is dropped.
    /// </summary>
    private static String getCrashDetailsFilename()
    {
        // Firstly obtain required parameters.
        string filename = String.Format("{0}.{1}.{2}.{3}", m_Name, m_ProcessID, DateTime.Now.TimeOfDay.TotalSeconds, m_Ext);

        // Concatenate filename to executing user's Exception folder.
        return m_DiagPath + filename;
    }

    /// <summary>
    /// Level 2 section. It writes version info for every module loaded in the process, the cached
    /// entry name and version, then the executing assembly's name, folder, modules and references.
    /// It has no catch of its own, so an exception here ends the report, though LogException's
    /// using block still closes the writer.
    /// </summary>
    private static void logAssemblyDetails(StreamWriter f)
    {
        // Obtain assembly/process info
        Assembly asm = Assembly.GetExecutingAssembly();
        Process currentProcess = Process.GetCurrentProcess();
        foreach (ProcessModule mm in currentProcess.Modules)
        {
            f.WriteLine(String.Format("{0}", mm.FileVersionInfo));
        }

        // Write assembly/process info to file
        f.WriteLine("Assembly");
        f.WriteLine(String.Format("Name '{0}.exe'", m_Name));
        f.WriteLine(String.Format("Version '{0}'", m_Version));

        if (asm == null)
        {
            f.WriteLine("Assembly is null.");
        }
        else
        {
            f.WriteLine(String.Format("Name '{0}'", asm.GetName()));
            f.WriteLine(String.Format("Path = {0}", Path.GetDirectoryName(asm.GetName().CodeBase)));

            writeSeparater(f);

            // write modules
            logAssemblyModuleDetails(asm, f);

            foreach (AssemblyName rhs in asm.GetReferencedAssemblies())
            {
                f.WriteLine(String.Format("Ref: assembly '{0}' V{1}", rhs.Name, rhs.Version.ToString()));
            }
        }

        writeSeparater(f);
    }

    /// <summary>
    /// Writes a count header, one line per module, then a separator.
    /// </summary>
    private static void logAssemblyModuleDetails(Assembly asm, StreamWriter f)
    {
        Module[] modules = asm.GetModules();
        f.WriteLine(String.Format("Modules ({0})", modules.Length));

        for (int i = 0; i < modules.Length; i++)
        {
            Module mod = modules[i];
            logModuleDetails(mod, f);
        }

        writeSeparater(f);
    }

    /// <summary>
    /// Whatever part of "name  version" was built before a failure is still written, and a failed
    /// write is ignored, so one bad module does not stop the list.
    /// </summary>
    private static void logModuleDetails(Module mod, StreamWriter f)
    {
        StringBuilder sb = new StringBuilder("");

        try
        {
            sb.Append(mod.Name);
            sb.Append("  ");
            sb.Append(mod.Assembly.GetName().Version);
        }
        catch
        {
        }
        finally
        {
            try
            {
                f.WriteLine(sb.ToString());
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Formats each frame as Type.Method(ParamType name, ...). When file information exists, it
    /// adds an indented "file:line (folder)" line, e.g. Parser.Read(String path, Int32 count) then
    /// a tab and Parser.cs:42. Frames without a method are skipped.
    /// </summary>
    private static string stackTrace(StackTrace st)
    {
        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < st.FrameCount; i++)
        {
            StackFrame sf = st.GetFrame(i);
            MethodBase mb = sf.GetMethod();
            if (mb != null)
            {
                sb.AppendFormat("{0}.{1}(", mb.ReflectedType.Name, mb.Name);
                ParameterInfo[] parInfo = mb.GetParameters();
                for (int j = 0; j < parInfo.Length; j++)
                {
                    ParameterInfo pt = parInfo[j];
                    sb.AppendFormat("{0} {1}", pt.ParameterType.Name, pt.Name);
                    if (j != parInfo.Length - 1)
                    {
                        sb.Append(", ");
                    }
                }
                sb.AppendFormat(")\r\n");

                if (sf.GetFileName() != null)
                {
                    sb.Append("\t");
                    int lineNum = sf.GetFileLineNumber();
                    string lineStr = lineNum.ToString(CultureInfo.InvariantCulture);
                    StringBuilder lineFileDir = new StringBuilder();
                    string fullpath = sf.GetFileName();
                    lineFileDir.AppendFormat("{0}:{1} ({2})", Path.GetFileName(fullpath), lineStr, Path.GetDirectoryName(fullpath));
                    sb.Append(lineFileDir.ToString());

                    sb.Append("\r\n");
                }
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Level 1 section: message, source, target site, the runtime's stack trace, a frame-by-frame
    /// trace, then id, priority and state of each process thread. A failure part way truncates only
    /// this section; later sections still run.
    /// </summary>
    private static void logExceptionDetails(StreamWriter f, Exception e)
    {
        try
        {
            f.WriteLine("Exception");
            f.WriteLine(String.Format("Exception '{0}'", e.Message));
            f.WriteLine(String.Format("Source '{0}", e.Source));
            f.WriteLine(String.Format("TargetSite '{0}'", e.TargetSite));
            f.WriteLine("StackTrace ");
            f.WriteLine(e.StackTrace);
            writeSeparater(f);
            // Passing true requests file names and line numbers, which appear only when debug
            // symbols are available.
            StackTrace st = new StackTrace(e, true);
            f.WriteLine("StackTrace-->");
            f.WriteLine(stackTrace(st));

            f.WriteLine("Threads");
            Process currentProcess = Process.GetCurrentProcess();
            foreach (ProcessThread pt in currentProcess.Threads)
            {
                f.WriteLine(String.Format("Thread Id : {0}", pt.Id));
                f.WriteLine(String.Format("Priority : {0}", pt.PriorityLevel));
                f.WriteLine(String.Format("State : {0}", pt.ThreadState));
                writeSeparater(f);
            }
        }
        catch (Exception)
        {
        }
    }

    private static void writeSeparater(StreamWriter f)
    {
        f.WriteLine("==============================================");
    }

    /// <summary>
    /// Level 3 section; writes only a header and a separator.
    /// </summary>
    private static void logSystemInformation(StreamWriter f)
    {
        try
        {
            f.WriteLine("PC Environment");
            writeSeparater(f);
        }
        catch
        {
        }
    }


    /// <summary>
    /// Writes one report per call when the configured level is above 0. Level 1 adds the exception
    /// and thread details, 2 adds the assembly and module details, and 3 adds the system section.
    /// </summary>
    public static void LogException(Exception e)
    {
        uint nOption = GetPrivateProfileInt("Exception", "Level");
        if (nOption > 0)
        {
            try
            {
                string filepath = getCrashDetailsFilename();
                // CreateNew throws if the file already exists; the catch below turns that into a
                // silently skipped report.
                FileStream fs = new FileStream(filepath, FileMode.CreateNew, FileAccess.Write, FileShare.None);

                using (StreamWriter f = new StreamWriter(fs))
                {
                    f.WriteLine(String.Format("Date: {0}", DateTime.Now.ToLongDateString()));
                    f.WriteLine(String.Format("Time: {0}", DateTime.Now.ToShortTimeString()));

                    logExceptionDetails(f, e);

                    if (nOption > 1)
                    {
                        logAssemblyDetails(f);
                        if (nOption > 2)
                        {
                            logSystemInformation(f);
                        }
                    }
                    f.Flush();
                    f.Close();
                }

                fs.Close();
            }
            catch
            {
            }
        }
    }
}
