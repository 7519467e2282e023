/*
 * Captures a module's file name, folder and product version, and classifies the file as native or
 * .NET by opening it with PeImageReader. The two constructors fill the same fields, one from a
 * loaded ProcessModule and one from a file path. The runtime version text comes from the reader
 * only for .NET images and is "NA" otherwise.
 */
using System.Diagnostics;

internal class ModuleInfo
{
    private readonly string m_ModuleName;
    private readonly string m_DirectoryName;
    private readonly string m_ProductVersion;
    private readonly bool m_IsNative;
    private readonly string m_RuntimeVersion;

    public ModuleInfo(ProcessModule processModule)
    {
        // Stays "NA" whenever the reader does not report a .NET image. This includes files it
        // could not open or parse, which are also counted as native.
        m_RuntimeVersion = "NA";
        m_ModuleName = processModule.ModuleName;
        m_DirectoryName = System.IO.Path.GetDirectoryName(processModule.FileName);
        m_ProductVersion = processModule.FileVersionInfo.ProductVersion;

        // The reader opens and parses the file during construction, so each ModuleInfo reads its
        // module's file from disk once.
        PeImageReader reader = new PeImageReader(processModule.FileName);
        m_IsNative = !reader.IsDotNet;
        if (reader.IsDotNet)
            m_RuntimeVersion = reader.RuntimeVersion.ToString();
    }

    /// <summary>
    /// A loaded assembly's file, for where the process's module list names none (under Mono every
    /// module names the runtime's executable and has no version).
    /// </summary>
    public ModuleInfo(string fileName)
    {
        m_RuntimeVersion = "NA";
        m_ModuleName = System.IO.Path.GetFileName(fileName);
        m_DirectoryName = System.IO.Path.GetDirectoryName(fileName);
        m_ProductVersion = FileVersionInfo.GetVersionInfo(fileName).ProductVersion;
        PeImageReader reader = new PeImageReader(fileName);
        m_IsNative = !reader.IsDotNet;
        if (reader.IsDotNet)
            m_RuntimeVersion = reader.RuntimeVersion.ToString();
    }

    public string ModuleName
    {
        get { return m_ModuleName; }
    }

    public string DirectoryName
    {
        get { return m_DirectoryName; }
    }

    public string ProductVersion
    {
        get { return m_ProductVersion; }
    }

    public bool IsNative
    {
        get { return m_IsNative; }
    }

    public string RuntimeVersion
    {
        get { return m_RuntimeVersion; }
    }
}
