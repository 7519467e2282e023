using System;
using System.IO;
using System.Text;

/// <summary>
/// This class is used to save a SQL Script to a file. 
/// <seealso cref="ExecutionBlock" />
/// </summary>
partial class BlockFileWriter : OperationBase
{
	#region Fields

	StatusHandler m_StatusChangeEvent;
	long written = 0;
	bool _stopWorking;
	string _filename;
	Encoding m_Encoding;
	ExecutionBlock m_ExecutionBlock;
	bool filenameSet;
	bool encodingSet;
	bool executionBlockSet;
	bool _append;

	#endregion Fields 

	#region Constructors

	/// <summary>
	/// Creates a BlockFileWriter without encoding or actual execution block. 
	/// </summary>
	public BlockFileWriter()
	{
		
	}

	/// <summary>
	/// 
	/// </summary>
	/// <param name="fileName">Name of the output file</param>
	/// <param name="encoding">Encoding of the output file</param>
	/// <param name="block">The actual execution block with SQL</param>
	public BlockFileWriter (string fileName, EncodingKind encoding, ExecutionBlock block) : this(fileName, encoding, block, false )
	{
	}

	/// <summary>
	/// 
	/// </summary>
	/// <param name="fileName">Name of the output file</param>
	/// <param name="encoding">Encoding of the output file</param>
	/// <param name="block">The actual execution block with SQL</param>
	/// <param name="appendToFile">Indicates whether to append to a file (true) or overwrite the file (false)</param>
	public BlockFileWriter (string fileName, EncodingKind encoding, ExecutionBlock block, bool appendToFile)
	{
		SetExecutionBlock(block);
		SetFileName(fileName);
		SetEncoding(encoding);
		SetAppendToFile(appendToFile);
	}

    public BlockFileWriter(string fileName, Encoding encoding, ExecutionBlock block, bool appendToFile)
    {
        SetExecutionBlock(block);
        SetFileName(fileName);
        // The EncodingKind is set to Custom only to mark the kind. The actual Encoding passed in
        // replaces m_Encoding right after.
        SetEncoding(EncodingKind.Custom);
        m_Encoding = encoding;

        encodingSet = true;
        SetAppendToFile(appendToFile);
    }

    #endregion Constructors 

    #region Properties

	/// <summary>
	/// Actual execution block with the SQL
	/// </summary>
	public void SetExecutionBlock(ExecutionBlock value)
	{
		// The block and the file name may each be set once. A second call throws
		// ArgumentException.
		if (!executionBlockSet)
		{
			m_ExecutionBlock = value;
			executionBlockSet = true;
		}
		else
		{
			throw new ArgumentException("ExecutionBlock has already been set");
		}
	}

	public ExecutionBlock ExecutionBlock
	{
		get
		{
			if (!executionBlockSet)
				throw new ArgumentException("ExecutionBlock has not been set");
			return m_ExecutionBlock;
		}
	}

	/// <summary>
	/// Determines the encoding, see <see cref="EncodingKind"/>
	/// </summary>
	public EncodingKind Encoding
	{
		get
		{
			if (!encodingSet)
				throw new ArgumentException("Encoding has not been set");
			return m_FileEncoding;
		}
	}

	/// <summary>
	/// Determines whether to append to a file (true) or overwrite the file (false).
	/// </summary>
	public bool AppendToFile
	{
		get
		{
			return _append;
		}
	}

	public void SetAppendToFile(bool value)
	{
		this._append = value;
	}

	/// <summary>
	/// Name of the output file with full Path.
	/// </summary>
	public void SetFileName(string value)
	{
		if (!filenameSet)
		{
			this._filename = value;
			filenameSet = true;
		}
		else
		{
			throw new ArgumentException("FileName already set");
		}
	}

	public string  FileName
	{
		get
		{
			if (!filenameSet)
				throw new ArgumentException("FileName not set");
			return _filename;
		}
	}

    #endregion Properties 

	#region Methods

    /// <summary>
    /// Indicates whether a cancel operation has been issued to this instance
    /// </summary>
    /// <returns>True if CancelOperation() has been called, false otherwise</returns>
	private bool stopWorking()
	{
		return _stopWorking;
	}

	/// <summary>
	/// 
	/// </summary>
	/// <param name="writeBOM">Determines whether calling <c>Encoding.GetPreamble()</c> should write to the file</param>
	private void SaveScriptAODB(bool writeBOM)
	{
		Stream strSQLP = null;
		FileStream strFile = null;
		StreamWriter strWriter = null;
		StreamReader strReader = null;
		bool ReverseWork = false;
		long originalLength = -1;
		try
		{
			if (this.AppendToFile && File.Exists(_filename))
			{
				originalLength = new FileInfo(_filename).Length;
			}
			strSQLP = m_ExecutionBlock.GetTextStream();
			// In append mode OpenOrCreate keeps the existing bytes and the seek moves to the end.
			// Create truncates the file instead.
			strFile = new FileStream(_filename, (this.AppendToFile == true) ? FileMode.OpenOrCreate : FileMode.Create);
			if (this.AppendToFile)
			{
				strFile.Seek(0, SeekOrigin.End);
			}
            
			// write the byte order encoding stuff to the file
			if (writeBOM)
			{
				byte[] B0M = m_Encoding.GetPreamble();
				if (B0M != null && B0M.Length > 0)
				{
					strFile.Write(B0M, 0, B0M.Length);
				}
			}

			// The StreamWriter may write its own preamble as well. The writeBOM choice only
			// controls the explicit write above.
			strWriter = new StreamWriter(strFile, m_Encoding);
			strReader = new StreamReader(strSQLP, m_ExecutionBlock.Encoding);
			char[] buf = new char[524288]; // 512K
			int len;
			do
			{
				if (stopWorking())
				{
					throw new OperationCancelledException();
				}

				len = strReader.Read(buf, 0, 524288);

				if (stopWorking())
				{
					throw new OperationCancelledException();
				}
				if (len != 0)
				{
					strWriter.Write(buf, 0, len);
				}
				written += len;
				// This divides by the input stream's Length. With a compressed block the stream
				// may not support Length.
				double percent = 100d * written / strSQLP.Length;
				OnStatus(new ProgressEventArgs((int)percent));
			} while (len > 0);
		}
		catch
		{
			// indicate that the work on the file should be reversed
			ReverseWork = true;
			throw;
		}
		finally
		{
			if (strReader != null)
			{
				strReader.Close();
			}
			if (strWriter != null)
			{
				strWriter.Close();
			}
			if (strSQLP != null)
			{
				strSQLP.Close();
			}
			if (strFile != null)
			{
				strFile.Close();
			}
			// On any failure, including cancellation, the output file is deleted, or in append
			// mode over an existing file it is cut back to its earlier length.
			if (ReverseWork) // the operation failed, so lets erase any data that we have written
			{
				if (originalLength >= 0)
				{
					using (FileStream restore = new FileStream(_filename, FileMode.Open))
					{
						restore.SetLength(originalLength);
					}
				}
				else
				{
					File.Delete(_filename);
				}
			}
		}
	}

	/// <summary>
	/// This event is raised to indicate progress of the saving operation.
	/// </summary>
	public StatusHandler Status
	{
		set
		{
			m_StatusChangeEvent = value;
		}
		get
		{
			return m_StatusChangeEvent;
		}
	}

	/// <summary>
	/// Call this method to cancel anytime a file is saved. 
	/// </summary>
	public void CancelOperation()
	{
		_stopWorking = true;
	}

	protected void OnStatus(ProgressEventArgs statusChangeHandlerArgs)
	{
		if (m_StatusChangeEvent != null)
		{
			m_StatusChangeEvent(this, statusChangeHandlerArgs);
		}
		return;
	}

	#endregion Methods 
}
