using System;
using System.IO;
using System.Text;

/// <summary>
/// The file encoding of a BlockFileWriter and the save itself.
/// </summary>
partial class BlockFileWriter
{
	EncodingKind m_FileEncoding;

	/// <summary>
	/// Sets the encoding by kind; Custom keeps the Encoding given to the constructor.
	/// </summary>
	public void SetEncoding(EncodingKind encoding)
	{
		m_FileEncoding = encoding;
		switch (encoding)
		{
			case EncodingKind.UTF8:
				m_Encoding = new UTF8Encoding(false);
				break;
			case EncodingKind.UTF8WithPreamble:
				m_Encoding = new UTF8Encoding(true);
				break;
			case EncodingKind.Unicode:
				m_Encoding = System.Text.Encoding.Unicode;
				break;
			case EncodingKind.ASCII:
				m_Encoding = System.Text.Encoding.ASCII;
				break;
		}
		encodingSet = true;
	}

	/// <summary>
	/// Writes the execution block's script to the file; the byte order mark is written only at the
	/// start of a file.
	/// </summary>
	public void SaveFile()
	{
		if (!executionBlockSet || !filenameSet || !encodingSet)
		{
			throw new ArgumentException("File name, encoding and execution block must be set before saving");
		}
		bool atStart = !AppendToFile || !File.Exists(_filename) || new FileInfo(_filename).Length == 0;
		SaveScriptAODB(atStart);
	}
}
