using System;
using System.Collections.Generic;

/// <summary>
/// Helper Class to manage temporary files on disk.
/// Allows creation of a temporary path and filename, which are added to the list of files.
/// Temporary files can be removed indiviudally @see TempFileRegistry.Remove 
/// or the list of temporary files can have Dispose invoked to remove all files.
/// <para>IDisposable allows the specific temporary files to be disposed of when no longer required.</para>
/// </summary>
[Obsolete("Please use the TemporaryFileManager class instead")]
internal class TempFileRegistry : IDisposable {
  private readonly string postFix;
  private readonly string preFix;

  /// <summary>
  /// Constructs a TempFileRegistry
  /// </summary>
  public TempFileRegistry() : this(null, null) {
  }

  /// <summary>
  /// Constructs a TempFileRegistry with a prefix defined on files created with this manager.
  /// </summary>
  /// <param name="preFix"></param>
  public TempFileRegistry(string preFix) : this(preFix, null) {
  }

  /// <summary>
  /// Constructs a TempFileRegistry with a prefix and postfix defined on files created with this manager.
  /// </summary>
  /// <param name="preFix"></param>
  /// <param name="postFix"></param>
  public TempFileRegistry(string preFix, string postFix) {
    this.preFix = preFix;
    this.postFix = postFix;
  }

  /// <summary>
  /// Keep a dictionary of filenames, with the key being the filename, and the entry being the temporary file for the item
  /// </summary>
  private IDictionary<string, TempFile> temporaryFilenames = new Dictionary<string, TempFile>();

  /// <summary>
  /// Creates a new temporary file and adds it to the list.
  /// Uses the supplied postfix for the file.
  /// Once the file has been created its name is returned.
  /// </summary>
  /// <param name="postFix">extension for the file.</param>
  /// <returns>full path and filename of the file.</returns>
  public string CreateFile(string postFix) {
    // The TempFile deletes on dispose and is created on disk. If creation failed, Filename is null
    // and Add throws ArgumentNullException. A duplicate name throws ArgumentException.
    var tempString = new TempFile(preFix, postFix);
    lock (temporaryFilenames) {
      temporaryFilenames.Add(tempString.Filename, tempString);
    }
    return tempString.Filename;
  }

  /// <summary>
  /// Creates a new temporary file and adds it to the list.
  /// Once the file has been created its name is returned.
  /// Uses the postfix defined in the constructor for the file.
  /// </summary>
  /// <returns>full path and filename of the file.</returns>
  public string CreateFile() {
    return CreateFile(postFix);
  }

  /// <summary>
  /// Creates a new temporary filename with its full long path and adds it to the list.
  /// </summary>
  /// <param name="postFix">extension for the file.</param>
  /// <returns>full path and filename of the file.</returns>
  public string CreateLongNamedFile(string postFix) {
    // With useLongFileName true only a path is built and no file is created here. Disposing it
    // later deletes nothing unless the caller has created the file.
    var tempString = new TempFile(preFix, postFix, true, true);
    lock (temporaryFilenames) {
      temporaryFilenames.Add(tempString.Filename, tempString);
    }
    return tempString.Filename;
  }

  /// <summary>
  /// Creates a new temporary filename with its full long path and adds it to the list.
  /// Uses the postfix defined in the constructor for the file.
  /// </summary>
  /// <returns>full path and filename of the file.</returns>
  public string CreateLongNamedFile() {
    return CreateLongNamedFile(postFix);
  }

  /// <summary>
  /// Removes a file from the list of Temporary files.
  /// </summary>
  /// <param name="fileName">full path and filename to remove.</param>
  public void Remove(string fileName) {
    // An unknown name is ignored. The file is deleted through Dispose before the entry leaves the
    // dictionary.
    if (temporaryFilenames.ContainsKey(fileName)) {
      TempFile tempString;
      if (temporaryFilenames.TryGetValue(fileName, out tempString)) {
        tempString.Dispose();
      }
      lock (temporaryFilenames) {
        temporaryFilenames.Remove(fileName);
      }
    }
  }

  #region IDisposable Members

  /// <summary>
  /// Disposes all files in the list of temporary files and clears the list.
  /// </summary>
  public void Dispose() {
    // Errors from one file are swallowed so the remaining files are still disposed. The dictionary
    // is cleared afterwards in every case.
    foreach (TempFile item in temporaryFilenames.Values) {
      try {
        var file = item;
        if (file != null) {
          file.Dispose();
        }
      } catch {
      }
    }
    lock (temporaryFilenames) {
      temporaryFilenames.Clear();
    }
  }

  #endregion
}
