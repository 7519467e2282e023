using System;
using System.IO;
using System.Text;
using System.IO.Compression;

class ExecutionBlock : ConnectionBase, IExecutionBlock
{
	#region Fields

		readonly Encoding m_Encoding;

		readonly string m_IndexFile;
		readonly string m_SizeFile;
		readonly string m_ContentFile;

		readonly bool m_useCompression = false;

		Stream m_ContentStream = null;
		Stream m_SizeStream = null;
		Stream m_IndexStream = null;

		BinaryWriter m_SizeWriter = null;
		BinaryWriter m_IndexWriter = null;

		BinaryReader m_IndexReader;
		BinaryReader m_SizeReader;

		long m_ScriptLength;
		long m_LineCount;
		long m_BatchCount;
		long m_LengthBeforeEmptyLine = 0;
		int m_MaxLineLength;
		bool m_BatchWritten;
		bool m_ScriptOpen;

		private readonly TempFileSet m_Cache;
		#endregion Fields 

	private void SetStreams(bool useCompression)
	{
		Stream contentStream = new FileStream(m_ContentFile, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
		Stream sizeStream = new FileStream(m_SizeFile, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
		Stream indexStream = new FileStream(m_IndexFile, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
		if (useCompression)
		{
			m_ContentStream = new CompressedStream(contentStream, CompressionMode.Compress);
			m_SizeStream = new CompressedStream(sizeStream, CompressionMode.Compress);
			m_IndexStream = new CompressedStream(indexStream, CompressionMode.Compress);
		}
		else
		{
			m_ContentStream = contentStream;
			m_SizeStream = sizeStream;
			m_IndexStream = indexStream;
		}
	}

	private void SetReadStreams(bool useCompression)
	{
		Stream contentStream = new FileStream(m_ContentFile, FileMode.Open, FileAccess.Read, FileShare.Read);
		Stream sizeStream = new FileStream(m_SizeFile, FileMode.Open, FileAccess.Read, FileShare.Read);
		Stream indexStream = new FileStream(m_IndexFile, FileMode.Open, FileAccess.Read, FileShare.Read);
		if (useCompression)
		{
			m_ContentStream = new CompressedStream(contentStream, CompressionMode.Decompress);
			m_SizeStream = new CompressedStream(sizeStream, CompressionMode.Decompress);
			m_IndexStream = new CompressedStream(indexStream, CompressionMode.Decompress);
		}
		else
		{
			m_ContentStream = contentStream;
			m_SizeStream = sizeStream;
			m_IndexStream = indexStream;
		}
	}

	#region Constructors

	/// <summary>
	/// 
	/// </summary>
	public ExecutionBlock() : this(false){}

	/// <summary>
	/// 
	/// </summary>
	/// <param name="useCompression">
	/// Use a compressed stream to save the SQL Script.
	/// </param>
	public ExecutionBlock(bool useCompression) : this(string.Empty, useCompression){}

	/// <summary>
	/// 
	/// </summary>
	/// <param name="name">The Name of the <see cref="ExecutionBlock"/></param>
	public ExecutionBlock(string name) : this(name, false) {}

	public ExecutionBlock(string name, bool useCompression) : this(name, useCompression, Encoding.UTF8) {}

	private string m_name = string.Empty;

	/// <summary>
	/// 
	/// </summary>
	/// <param name="name"></param>
	/// <param name="useCompression"></param>
	/// <param name="encoding">The encoding of all commands that will be added</param>
	public ExecutionBlock(string name, bool useCompression, Encoding encoding)
	{
		m_name = name;

		// The three temp files belong to this set. Dispose releases it after closing the streams
		// that use them.
		m_Cache = new TempFileSet("BE");

		m_ContentFile = m_Cache.GetTempFile();
		m_SizeFile = m_Cache.GetTempFile();
		m_IndexFile = m_Cache.GetTempFile();

		m_useCompression = useCompression;

		SetStreams(useCompression);

		m_SizeWriter = new BinaryWriter(m_SizeStream);
		m_IndexWriter = new BinaryWriter(m_IndexStream);

		m_Encoding = encoding;

		// The encoding preamble goes at the very start of the content file, so the first batch
		// offset is the preamble length, not zero.
		byte[] preamble = m_Encoding.GetPreamble();
		m_ContentStream.Write(preamble, 0, preamble.Length);
		m_ScriptOpen = true;
	}

	#endregion Constructors 

	#region Properties

	/// <summary>
	/// Gets the name of the <see cref="ExecutionBlock"/>
	/// </summary>
	public string Name
	{
		get { return m_name; }
	}

	/// <summary>
	/// Sets the name of the <see cref="ExecutionBlock"/>
	/// </summary>
	public void SetName(string value)
	{
		m_name = value;
	}

	/// <summary>
	/// The <see cref="Encoding"/> of the file
	/// </summary>
	public Encoding Encoding
	{
		get { return m_Encoding; }
	}

	/// <summary>
	/// The length of the script in characters.
	/// </summary>
	public long CharOffset
	{
		get { return m_ScriptLength; }
	}

	/// <summary>
	/// The number of bytes written for all batches.
	/// </summary>
	public long TotalBytes
	{
		get { return m_LengthBeforeEmptyLine; }
	}

	/// <summary>
	/// The number of the lines in the <see cref="ExecutionBlock"/>. 
	/// </summary>
	public long LineCount 
	{
		get
		{
			return m_LineCount;
		}
	}
	/// <summary>
	/// Indicates whether a batch has been written since the last <see cref="ExecutionBlock.AddBatchMarker"/>
	/// </summary>
	public bool BatchWritten
	{
		get { return m_BatchWritten; }
	}

	/// <summary>
	/// Length of the longest line in the <see cref="ExecutionBlock"/>
	/// </summary>
	public int MaxLineLength
	{
		get { return m_MaxLineLength; }
	}

	/// <summary>
	/// Amount of batches in the <see cref="ExecutionBlock"/>
	/// </summary>
	public long StatementCount
	{
		get { return m_BatchCount; }
	}

	#endregion Properties 

	#region Methods

	/// <summary>
	/// Free all resources
	/// </summary>
	/// <param name="disposing"></param>
	protected override void Dispose(bool disposing)
	{
		if ( ! disposed )
		{
            if (disposing)
            {
                if (m_SizeReader != null)
                {
                    m_SizeReader.Close();
                    m_SizeReader = null;
                }

                if (m_IndexReader != null)
                {
                    m_IndexReader.Close();
                    m_IndexReader = null;
                }

                // The readers are closed before the streams they wrap. The writers are closed
                // last, and are already null once CompleteWrite has run.
                if (m_ContentStream != null)
                {
                    m_ContentStream.Close();
                    m_ContentStream = null;
                }

                if (m_IndexStream != null)
                {
                    m_IndexStream.Close();
                    m_IndexStream = null;
                }

                if (m_SizeStream != null)
                {
                    m_SizeStream.Close();
                    m_SizeStream = null;
                }

                if (m_SizeWriter != null)
                {
                    m_SizeWriter.Close();
                    m_SizeWriter = null;
                }

                if (m_IndexWriter != null)
                {
                    m_IndexWriter.Close();
                    m_IndexWriter = null;
                }

                m_Cache.Dispose();
            }
		}

		base.Dispose (disposing);
	}

	/// <summary>
	/// Add a batch to the <see cref="ExecutionBlock"/>
	/// </summary>
	/// <param name="batch"></param>
	public void AddBatch(string batch)
	{
		AddLines(batch, false);
	}
	
	/// <summary>
	/// Add a batch to the <see cref="ExecutionBlock"/>
	/// </summary>
	/// <param name="batch"></param>
	/// <param name="repeating"></param>
	public void AddLines(string batch, bool repeating)
	{
		AddBatch(batch, repeating, false, false);
	}

    /// <summary>
    /// Add a batch to the <see cref="ExecutionBlock"/>
    /// </summary>
    /// <param name="batch"></param>
    /// <param name="repeating"></param>
    /// <param name="marker"></param>
    /// <param name="extraCRLF"></param>
    private void AddBatch(string batch, bool repeating, bool marker, bool extraCRLF)
    {
        AssertObjectNotDisposed();

        if (!m_ScriptOpen)
        {
            throw new InvalidOperationException("Not writing any more - in read mode");
        }

        string[] lines = batch.Split('\n');

        // Each batch adds one 13-byte index record: an 8-byte content offset here, then a 4-byte
        // byte length and a 1-byte flag set. GetStatement seeks to index * 13, so this layout and
        // order must not change.
        m_IndexWriter.Write(m_ContentStream.Position);

        bool CRLFFound = false;

        int lenAdded = 0;
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i];
            bool last = (i == (lines.Length - 1));
            // skip empty lines at the end.
            if (last && line == string.Empty)
            {
                continue;
            }

            byte[] outtext = m_Encoding.GetBytes(line);

            // Each line adds one 20-byte size record: 8-byte content offset, 4-byte byte length
            // and 8-byte character offset into the script. GetLine seeks to index * 20.
            m_SizeWriter.Write(m_ContentStream.Position);
            m_SizeWriter.Write(outtext.Length);
            m_SizeWriter.Write(m_ScriptLength);


            m_ContentStream.Write(outtext, 0, outtext.Length);

            if (last)
            {
                // A "\r" is appended to the last line unless that line already ends in "\r" from a
                // lone trailing "\r" in the batch. The flag records that one was added, so readers
                // can strip it again.
                if (!line.EndsWith("\r") || batch.EndsWith("\r"))
                {
                    CRLFFound = true;
                    byte[] carriageReturn = m_Encoding.GetBytes("\r");
                    m_ContentStream.Write(carriageReturn, 0, carriageReturn.Length);
                    m_ScriptLength += 1;
                    lenAdded += carriageReturn.Length;
                }
            }

            byte[] newLine = m_Encoding.GetBytes("\n");

            m_ContentStream.Write(newLine, 0, newLine.Length);

            // The line's characters plus one for the "\n" are counted. The "\r" added above was
            // counted on its own, so for "GO" the script grows by 4 characters: G, O, \r, \n.
            m_ScriptLength += line.Length + 1;
            lenAdded += outtext.Length + newLine.Length;
            m_LineCount++;
            if (line.Length > m_MaxLineLength)
                m_MaxLineLength = line.Length;
        }

        m_IndexWriter.Write(lenAdded);

        m_LengthBeforeEmptyLine += lenAdded;

        // Flag bits: 1 repeating, 2 marker, 4 CRLF appended, 8 extra CRLF. GetStatement decodes
        // them with the same masks.
        byte action = (byte)((repeating ? 0x1 : 0) + (marker ? 0x2 : 0) + (CRLFFound ? 0x4 : 0) + (extraCRLF ? 0x8 : 0));

        m_IndexWriter.Write(action);

        m_BatchCount++;
        m_BatchWritten = true;
    }

	/// <summary>
	/// Insert a marker into the batch. Use this to interleave data into a script.
	/// </summary>
	public void AddBatchMarker()
	{
		WriteBatchMarker(false);
	}

    /// <summary>
    /// Insert a marker into the batch. Use this to interleave data into a script.
    /// </summary>
    /// <param name="extraCRLF"></param>
    public void WriteBatchMarker(bool extraCRLF)
    {
        AssertObjectNotDisposed();

        // A marker is written only if a batch was added since the last one, so repeated calls
        // never produce two "GO" markers in a row.
        if (m_BatchWritten)
        {
            AddBatch("GO", false, true, extraCRLF);
        }

        m_BatchWritten = false;
    }


	/// <summary>
	/// Get a line at a particular index
	/// </summary>
	/// <param name="index">The index of the line</param>
	/// <returns>The line, or null if the index is out of range</returns>
	public LineEntry GetLine(long index)
	{
        AssertObjectNotDisposed();

		// Reading closes the write side for good. After the first GetLine or GetStatement, any
		// later AddBatch throws InvalidOperationException.
		CompleteWrite();
        // An out-of-range index returns null here. GetStatement throws instead.
        if (index < 0 || index >= m_LineCount)
		{
			return null;
		}

		m_SizeStream.Seek(index * 20, SeekOrigin.Begin);

		long sb = m_SizeReader.ReadInt64();
		int sl = m_SizeReader.ReadInt32();
		long sbo = m_SizeReader.ReadInt64();

		m_ContentStream.Seek(sb, SeekOrigin.Begin);

		byte[] sqlChunk = new byte[sl];

		// The return value of Read is not checked. Decoding assumes all sl bytes were read.
		m_ContentStream.Read(sqlChunk, 0, sl);

		string sql = m_Encoding.GetString(sqlChunk);

		return new LineEntry(sql, sbo);
	}

	/// <summary>
	/// Get a SQL batch at a particular index
	/// </summary>
	/// <param name="index">The index of the batch</param>
	/// <returns>The SQL batch</returns>
	public SqlBatch GetStatement(long index)
	{
        AssertObjectNotDisposed();

		CompleteWrite();

		if (index < 0 || index >= m_BatchCount)
		{
			throw new ArgumentOutOfRangeException("index");
		}

		m_IndexStream.Seek(index * 13, SeekOrigin.Begin);

		long sb = m_IndexReader.ReadInt64();
		int sl = m_IndexReader.ReadInt32();
		byte action = m_IndexReader.ReadByte();

		bool repeating = ((action & 1) != 0);
		bool marker = ((action & 2) != 0);
		bool hasCRLF = ((action & 4) != 0);
		bool extraCRLF = ((action & 8) != 0);

		m_ContentStream.Seek(sb, SeekOrigin.Begin);

		byte[] sqlChunk = new byte[sl];

		m_ContentStream.Read(sqlChunk, 0, sl);

		string sql = m_Encoding.GetString(sqlChunk);
		
		// The SqlBatch constructor takes its fourth argument as extraCRLF and its fifth as
		// cancelAllRepeating, so the stored bits 4 and 8 reach those parameters in this order.
		return new SqlBatch(sql, repeating, marker, hasCRLF, extraCRLF);
	}

	public Stream GetTextStream()
	{
        AssertObjectNotDisposed();
		CompleteWrite();
        // FileShare.ReadWrite is needed here because the block's own read stream on the same file
        // is still open with FileShare.Read.
        Stream strm = new FileStream(m_ContentFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
		if (!m_useCompression)
		{
			return strm;
		}
		else
			return new CompressedStream(strm, CompressionMode.Decompress);
	}

	/// <summary>
	/// Return the content of the <see cref="ExecutionBlock"/> as a <see cref="String"/>
	/// </summary>
	/// <returns>A <see cref="String"/> with the entire contents of the <see cref="ExecutionBlock"/>, or null while still writing</returns>
	public string ReadAllText()
	{
        AssertObjectNotDisposed();

		// While the block is still being written this returns null rather than completing the
		// write. Call CompleteWrite first to get text.
		if (!m_ScriptOpen)
		{
			Stream strm = GetTextStream();
			StreamReader sr = new StreamReader(strm, m_Encoding);
			string toReturn = sr.ReadToEnd();
			sr.Close();
			strm.Close();
			
			return toReturn;
		}
		else
			return null;
	}

	/// <summary>
	/// Finish up writing to the File
	/// </summary>
	public void CompleteWrite()
	{
        AssertObjectNotDisposed();

        if (!m_ScriptOpen)
            return;

        // This is cleared before the streams are replaced, so a second call returns early and does
        // not close the reader streams.
        m_ScriptOpen = false;

        m_IndexWriter.Flush();
        m_SizeWriter.Flush();
        m_ContentStream.Flush();

        m_IndexWriter.Close(); m_IndexWriter = null;
        m_SizeWriter.Close(); m_SizeWriter = null;
        m_ContentStream.Close(); m_ContentStream = null;
        m_SizeStream.Close(); m_SizeStream = null;
        m_IndexStream.Close(); m_IndexStream = null;

        // The files are reopened read-only. With compression, the content must be decompressed
        // from the start, since the data was written as one compressed stream.
        SetReadStreams(m_useCompression);

        m_SizeReader = new BinaryReader(m_SizeStream);
    	m_IndexReader = new BinaryReader(m_IndexStream);
    }

    /// <summary>
    /// Return the content of the <see cref="ExecutionBlock"/> as a <see cref="String"/>
    /// </summary>
    /// <returns>
    /// The contents of the execution block as a <see cref="string"/>
    /// </returns>
    [Obsolete("This is obsolete! Please rewrite your code to use GetString().", true)]
    public override string ToString()
    {
        return ReadAllText();
    }

	[Obsolete("Please use BlockSaver instead", false)]
	public void SaveToFileLegacy(string fileName, EncodingKind encoding)
	{
		BlockFileWriter writer = new BlockFileWriter(fileName, encoding, this);

		writer.SaveFile();   
	}

	#endregion Methods 
}
