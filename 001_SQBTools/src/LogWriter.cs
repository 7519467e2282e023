using System;
using System.IO;
using System.Diagnostics;

/// <summary>
/// Summary description for LogFile.
/// </summary>
internal static class LogWriter
{
    /// <summary>
    /// Write information to log file, if available
    /// </summary>
    /// <param name="format">Text information to log</param>
    /// <param name="args">Arguments for formatting</param>
    public static void Write(string format, params object[] args)
    {
        WriteEntry(format, args);
    }

    private static readonly object syncRoot = new object();

    /// <summary>
    /// Write information to log file, if the log folder exists
    /// </summary>
    /// <param name="format">Text information to log</param>
    /// <param name="args">Arguments for formatting</param>
    public static void WriteEntry(string format, params object[] args)
    {
        // Logging is on only while a logs folder exists next to the executable; this is checked on
        // every call.
        if (!LogEnabled)
            return;
        if (m_tw == null)
            InitLog();
        if (m_tw == null)
            return;

        // Writes are not locked, so calls from several threads can overlap.
        m_tw.WriteLine("{0}" + "\t" + "{1}", DateTime.Now, string.Format(format, args));
    }

    private static void InitLog()
    {
        lock (syncRoot)
        {
            // The process ID plus a counter makes the file name unique for each run. For example,
            // BackupReader-1234-0.txt, then -1, and so on.
            int processId = Process.GetCurrentProcess().Id;
            string logName = "BackupReader";

            try
            {
                // search for unique log file name
                int index = 0;
                string filename;
                do
                {
                    filename = Path.Combine(LogFolder, string.Format("{0}-{1}-{2}.txt", logName, processId, index++));
                } while (File.Exists(filename));

                // AutoFlush keeps entries on disk if the process ends without calling CloseLog.
                m_tw = new StreamWriter(filename);
                m_tw.AutoFlush = true;
            }
            catch (Exception)
            {
                // logging stays off when the log file cannot be created
            }
            if (m_tw == null)
                return;

            // m_tw is set by now, so WriteEntry does not call InitLog again.
            WriteEntry("{0} initialized", logName);
            WriteEntry("PID = {0}", processId);
            WriteEntry("Log file name = {0}{1}.txt", logName, processId);
            WriteEntry("OS version = {0}", Environment.OSVersion);
            WriteEntry("Machine name = {0}", Environment.MachineName);
            WriteEntry("User name = {0}", Environment.UserName);
        }
    }

    public static void CloseLog()
    {
        // m_tw is not cleared after Close, so a later write throws ObjectDisposedException instead
        // of opening a new file.
        if (m_tw != null)
        {
            try
            {
                m_tw.Close();
            }
            catch
            {
            }
        }
    }

    static private StreamWriter m_tw;

    private static bool LogEnabled
    {
        get { return Directory.Exists(LogFolder); }
    }

    private static string LogFolder
    {
        get { return Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "logs"); }
    }
}
