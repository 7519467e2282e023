using System;

/// <summary>
/// Event data describing a span of text.
/// </summary>
internal class TextSpanEventArgs : EventArgs
{
	private readonly int m_StartLine;
	private readonly int m_StartCharIndex;
	private readonly int m_EndLine;
	private readonly int m_EndCharIndex;

	/// <summary>
	/// The selection start line.
	/// </summary>
	public int StartLine
	{
		get
		{
			return m_StartLine;
		}
	}

	/// <summary>
	/// The selection start character index.
	/// </summary>
	public int StartCharIndex
	{
		get
		{
			return m_StartCharIndex;
		}
	}

	/// <summary>
	/// The selection end line.
	/// </summary>
	public int EndLine
	{
		get
		{
			return m_EndLine;
		}
	}

	/// <summary>
	/// The selection end character index.
	/// </summary>
	public int EndCharIndex
	{
		get
		{
			return m_EndCharIndex;
		}
	}

	/// <summary>
	/// The values are stored as given; a span running backward is not reordered.
	/// </summary>
	public TextSpanEventArgs(int startLine, int startCharIndex, int endLine, int endCharIndex)
	{
		m_StartLine = startLine;
		m_StartCharIndex = startCharIndex;
		m_EndLine = endLine;
		m_EndCharIndex = endCharIndex;
	}
}
