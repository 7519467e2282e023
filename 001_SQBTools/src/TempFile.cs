using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Class to hold a filename of a temporary file and delete the file on Dispose.
/// The temporary file exists until Dispose is called.
/// <para>TempFile uses GetTempDirectory to get the directory where the file is placed.</para>
/// </summary>
[Obsolete("Please use the TemporaryFileManager class instead")]
internal class TempFile : IDisposable {
  /// <summary>
  /// Set once by the static constructor. BuildPath places every file here, so changing RGTEMP later
  /// has no effect in this process.
  /// </summary>
  private static string baseTemporaryPath;
  private static ISet<string> emptyTemporaryFilenames;
  private string filename;
  private bool deleteFileWhenDisposed;
  private bool disposed;

  #region Constructors

  static TempFile() {
    emptyTemporaryFilenames = new DictionarySet<string>();
    FindTemporaryWorkingDirectory();
  }

  /// <summary>
  /// Creates a TempFile with the supplied preFix and postFix
  /// </summary>
  /// <param name="preFix">File prefix</param>
  /// <param name="postFix">extention for the file.</param>
  public TempFile(string preFix, string postFix) : this(preFix, postFix, true) {
  }

  public TempFile(string preFix, string postFix, bool deleteFileOnDispose) : this(preFix, postFix,
                                                                                  deleteFileOnDispose, false) {
  }

  /// <summary>
  /// Creates a TempFile with supplied preFix and postFix
  /// </summary>
  /// <param name="preFix">File prefix</param>
  /// <param name="postFix">File extension</param>
  /// <param name="deleteFileOnDispose"></param>
  /// <param name="useLongFileName"></param>
  public TempFile(string preFix, string postFix, bool deleteFileOnDispose, bool useLongFileName) {
    // When useLongFileName is false, the file is created on disk and its short path name may be
    // returned. When true, only a path is built and no file is created.
    if (!useLongFileName) {
      filename = GetTemporaryFilenameLongFileName(preFix, postFix);
    } else {
      filename = BuildPath(preFix, postFix);
    }

    // Filename is null when the file could not be created, and null is kept out of the set.
    if (filename != null) {
      emptyTemporaryFilenames.Add(filename);
    }

    SetDeleteOnDispose(deleteFileOnDispose);
  }

  /// <summary>
  /// Finalizer
  /// </summary>
  ~TempFile() {
    Release(false);
  }

  #endregion

  #region Properties

  public bool GetDeleteOnDispose() {
    return deleteFileWhenDisposed;
  }

  public void SetDeleteOnDispose(bool value) {
    deleteFileWhenDisposed = value;
  }

  /// <summary>
  /// Filename for the temporary file.
  /// </summary>
  public string Filename {
    get { return filename; }
  }

  public static string BuildPath(string prefix, string suffix) {
    // 266 is only a starting capacity. Prefix "ab" and suffix "tmp" give "ab", a 36-character GUID
    // and ".tmp", 42 characters in all. A null suffix adds no dot.
    var temporaryString = new StringBuilder(266);
    if (prefix != null) {
      temporaryString.Append(prefix);
    }

    temporaryString.Append(Guid.NewGuid().ToString());
    if (suffix != null) {
      temporaryString.Append(".");
      temporaryString.Append(suffix);
    }

    var retVal = Path.Combine(baseTemporaryPath, temporaryString.ToString());
    return retVal;
  }

  /// <summary>
  /// Creates a temporary file in the working directory and returns its short path name where available.
  /// </summary>
  /// <param name="prefix"></param>
  /// <param name="postFix"></param>
  /// <returns></returns>
  private static string GetTemporaryFilenameLongFileName(string prefix, string postFix) {
    var retVal = BuildPath(prefix, postFix);
    if (retVal != null) {
      try {
        // GetShortPathName needs an existing file, so an empty one is created and its handle
        // released at once.
        using (var file = File.Create(retVal)) {
          file.Close();
        }

        var longPathName = new StringBuilder(1024);
        var pathSize = (uint) longPathName.Capacity;
        try {
          if (GetShortPathName(retVal, longPathName, pathSize) > 0) {
            retVal = longPathName.ToString();
          }
        } catch (DllNotFoundException) {
          // No kernel32 (Mono): the long name is kept.
        } catch (EntryPointNotFoundException) {
        }
      } catch {
        // Any failure creating the file yields a null name instead of an exception.
        retVal = null;
      }
    }

    return retVal;
  }

  /// <summary>
  /// Deletes the temporary file.
  /// </summary>
  /// <returns></returns>
  public bool Delete2() {
    var retVal = false;
    if (filename != null) {
      try {
        // Clears a read-only attribute that would make File.Delete fail. For a file that was never
        // created this call throws, so false is returned and the name is kept for a retry.
        File.SetAttributes(filename, FileAttributes.Normal);
        File.Delete(filename);
        emptyTemporaryFilenames.Remove(filename);
        // so that we don't set attributes on or delete the file twice.
        filename = null;
        retVal = true;
      } catch {
      }
    }

    return retVal;
  }

  [Obsolete("Please use Delete() instead")]
  public bool DeleteLegacy() {
    return Delete2();
  }

  #endregion

  #region Methods

  static void FindTemporaryWorkingDirectory() {
    baseTemporaryPath = GetTempDirectory();
  }

  /// <summary>
  /// Obtain a preferred "temporary" directory used
  /// to store "working" data that can be deleted after data recovery has completed.
  /// <para>GetTempDirectory uses an enviroment variable of RGTEMP.</para> 
  /// If the directory doesn't exit, it is created.
  /// If the directory can't be created, or can't be written to, use the system temporary directory.
  /// </summary>
  /// <returns></returns>
  public static string GetTempDirectory() {
    var systemTempPath = Environment.GetEnvironmentVariable("RGTEMP");
    if (systemTempPath == null) {
      systemTempPath = Path.Combine(Path.GetTempPath(), "Example Vendor\\");
    }

    if (!Directory.Exists(systemTempPath)) {
  // the directory doesn't exist, so create it
      try {
        Directory.CreateDirectory(systemTempPath);
      } catch {
        systemTempPath = Path.GetTempPath();
      }
    }

    // Creates and deletes a GUID-named probe file to prove the directory is writable. On any
    // failure the system temporary directory is used, and that directory is not probed.
    try {
      string tempfile;
      var tempString = systemTempPath;
      var guid = Guid.NewGuid();
      tempfile = Path.Combine(tempString, guid.ToString());
      FileStream temporaryFile = null;
      try {
        temporaryFile = File.Create(tempfile);
      } finally {
        if (temporaryFile != null) {
          temporaryFile.Close();
          File.Delete(tempfile);
        }
      }
    } catch {
      systemTempPath = Path.GetTempPath();
    }

    return systemTempPath;
  }

  /// <summary>
  /// Deletes the file if required and takes this object off the finalization queue.
  /// </summary>
  public void Dispose() {
    Release(true);
    // Take this object off the finalization queue since we've now manually disposed it.
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Deletes at most once, whether reached from Dispose or the finalizer. Only the Dispose path
  /// clears filename, even when deletion failed or was not requested.
  /// </summary>
  protected void Release(bool disposing) {
    if (!disposed) {
      if (deleteFileWhenDisposed) {
        Delete2();
      }

      if (disposing) {
        filename = null;
      }
    }

    disposed = true;
  }

  public override string ToString() {
    return filename;
  }


  #endregion

  #region Interop

  #region Unmanaged Methods

  /// <summary>
  /// Obtains the short pathname of the supplied long pathname, if
  /// short names are enabled.
  /// </summary>
  /// <param name="lpszLongPath">the long path + filename to find the short form of.</param>
  /// <param name="lpszShortPath">a buffer to hold the short path + filename.</param>
  /// <param name="cchBuffer">maximum size in chars including space for the nul terminator.</param>
  /// <returns>the number of chars put in to the buffer or 0 for failure.</returns>
  [DllImport("kernel32.dll", EntryPoint = "GetShortPathName")]
  private static extern uint GetShortPathName(string lpszLongPath, [Out] StringBuilder lpszShortPath, uint cchBuffer);
  #endregion

  #endregion
}
