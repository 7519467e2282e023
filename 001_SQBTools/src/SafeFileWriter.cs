using System;
using System.IO;
using System.Text;

/// <summary>
/// A MirrorFile allows a file to be overwriten by taking account of the following issues:
/// * If a file to be overwitten is currently open for read, the overwritting will have no affect.
/// All reading must be completed before the file is overwritten.
/// * If the file currently open for overwrite can never be overwritten.
/// (A file is only opened for overwrite one at a time in the scope of mirage).
/// * If a file becomes corrupt after it has been closed, it may not be possible to read the contents.
/// </summary>
internal class SafeFileWriter: ConnectionBase
{
    /// <summary>
    /// Normal constructor
    /// </summary>
    /// <param name="filename">The filename to use</param>
    public SafeFileWriter(string filename) 
        : this(filename, Encoding.UTF8)
    {
    }
    private object syncObject = new Object();
    /// <summary>
    /// Specifies encoding constructor
    /// </summary>
    /// <param name="filename">The filename to use</param>
    /// <param name="encoding">The encoding to use when reading and writing.
    /// If an specified encoding is inconsistent with the actual encoding of the
    /// file the encoding the file uses will be used instead.</param>
    public SafeFileWriter(string filename, Encoding encoding)
    {
        // Only null or empty is rejected; the path is not otherwise checked here.
        if (string.IsNullOrEmpty(filename))
        {
            throw new System.ArgumentException("The filename cannot be empty", "filename");
        }
        
        _filename = filename;
        _mirageFilename = string.Empty;
        _encoding = encoding;
    }

    /// <summary>
    /// Gets a stream used to write <b>only</b> to the file
    /// </summary>
    public StreamWriter Writer
    {
        get
        {
            this.AssertObjectNotDisposed();

            if (!_isOpenedForWrite)
                throw new InvalidOperationException("The file has not been opened for writing");

            object local;
            System.Threading.Monitor.Enter(local = this.syncObject);
            try
            {
                // Only open one file at a time, clean it up when the file is finished
                // so not to conflict with Mirage file names
                if (_filestream == null)
                {
                    // Only reached when no existing file was backed up in Open2; appends when a
                    // backup name was set, else creates or overwrites with the chosen encoding.
                    _filestream = new StreamWriter(_filename, _mirageFilename != string.Empty, _encoding);
                }

                return _filestream;
            }
            finally
            {
                System.Threading.Monitor.Exit(local);
            }
        }
    }

    [Obsolete("Please use the MirrorFile constructor, then call Open()", true)]
    public StreamWriter OpenLegacy(string filename, Encoding encoding)
    {
        throw new InvalidOperationException();
    }

    /// <summary>
    /// Opens a file that can be used to overwrite an existing file.
    /// </summary>
    /// <remarks>
    /// Use Writer to obtain a stream object that can be used to write to the mirage file.
    /// </remarks>
    public StreamWriter Open2()
    {
        AssertObjectNotDisposed();

        // User is overwriting an existing file
        if (File.Exists(_filename))
        {
            if ((File.GetAttributes(_filename) &  FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                throw new ApplicationException(
                    string.Format("Cannot save file {0} as it is read only", _filename));
            }

            // backup the current file
            _mirageFilename = _filename + ".backup";

            object local;
            System.Threading.Monitor.Enter(local = this.syncObject);
            try
            {
                // a previous exception might have prevented removing this file
                if (File.Exists(_mirageFilename))
                {
                    // A backup left by an earlier run is removed, since File.Copy would throw if
                    // the target existed.
                    File.Delete(_mirageFilename);
                }

                // The copy must be complete before truncation below, or the old content would be
                // lost.
                File.Copy(_filename, _mirageFilename);

                // Clear the contents of the file before writing out new content
                FileStream filestream = File.OpenWrite(_filename);
                filestream.SetLength(0);
                filestream.Seek(0, SeekOrigin.Begin);
                // This writer uses the encoding given to the constructor.
                _filestream = new StreamWriter(filestream, _encoding);
            }
            finally
            {
                System.Threading.Monitor.Exit(local);
            }
        }

        _isOpenedForWrite = true;

        return Writer;
    }

    /// <summary>
    /// Closes the file the the outcome specified.
    /// </summary>
    /// <remarks>
    /// Closes the file written, including ensuring that the actual file
    /// written to disk has the writen contents specified. Also if successful an applicable
    /// .backup file might be removed if one previously existed.
    /// </remarks>
    /// <param name="IsSuccessful">Whether to include the file written in the output file</param>.
    public void Commit(bool IsSuccessful)
    {
        AssertObjectNotDisposed();

        if (!_isOpenedForWrite)
            throw new InvalidOperationException("The file has not been opened for writing");

        // First close write stream as it contains a buffer
        Writer.Close();
        
        // Cleared so a later Writer call would open a new stream and Dispose will not commit
        // again.
        _filestream = null;

        if (_mirageFilename != string.Empty)
        {
            if (IsSuccessful)
            {
                // Remove backup
                File.Delete(_mirageFilename);
            }
            else
            {                
                // Restore the original file from the backup
                File.Delete(_filename);
                File.Move(_mirageFilename, _filename);
            }
        }
    }


    /// <summary>
    /// An undisposed writer that still holds a stream is committed as a success, keeping the new
    /// content.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // Flush/close file handle in case the client doesn't
        // call close as if this occurs we'll have file handle leakage
         if (!base.IsDisposed && _filestream != null)
         {
            Commit(true);
         }
         base.Dispose(disposing);
    }

    #region Variables

    /// <summary>
    /// Get/set filename
    /// </summary>
    private string _filename;
    /// <summary>
    /// The mirage file
    /// </summary>
    private string _mirageFilename;
    /// <summary>
    /// The output file object that we use to write to the file.
    /// </summary>
    private StreamWriter _filestream;
    /// <summary>
    /// The encode to use
    /// </summary>
    private Encoding _encoding;
    /// <summary>
    /// Boolean variable to indicate whether the file should be opened for write or not
    /// The actual WRITE operation is blocked until the file has been opened for write
    /// </summary>
    private bool _isOpenedForWrite = false;

    #endregion Variables
}
