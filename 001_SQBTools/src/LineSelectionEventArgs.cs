using System;

/// <summary>
/// Event data for moving to a line and selecting part of it.
/// </summary>
internal class LineSelectionEventArgs : EventArgs
{
	/// <summary>
	/// Left null by the constructor; a handler assigns a formatter here for the caller to read back
	/// after the event.
	/// </summary>
	private FormatEnumeratorBase m_Format;
	private readonly int m_LineIndex;
	private readonly int m_SelectionStart;
	private readonly int m_SelectionEnd;

	/// <summary>
	/// The line index to move to.
	/// </summary>
	public int LineIndex
	{
		// Read-only: the line, start and end are fixed at construction, and only Format can change
		// afterwards.
		get
		{
			return m_LineIndex;
		}
	}

	/// <summary>
	/// The character index in the stopping line to start the selection on.
	/// </summary>
	public int SelectionStart
	{
		get
		{
			return m_SelectionStart;
		}
	}

	/// <summary>
	/// The character index in the stopping line to end the selection on.
	/// </summary>
	public int SelectionEnd
	{
		get
		{
			return m_SelectionEnd;
		}
	}

	/// <summary>
	/// The formatting object; this gets loaded with our formatting results.
	/// </summary>
	public FormatEnumeratorBase Format
	{
		get
		{
			return m_Format;
		}
		set
		{
			m_Format = value;
		}
	}

	/// <summary>
	/// Constructs a new event data object.
	/// </summary>
	/// <param name="lineIndex">The line index to move to.</param>
	/// <param name="selectionStart">The character index in the stopping line to start the selection on.</param>
	/// <param name="selectionEnd">The character index in the stopping line to end the selection on.</param>
	public LineSelectionEventArgs(int lineIndex, int selectionStart, int selectionEnd)
	{
		// No range check is made, so an end index before the start index is stored as given.
		m_LineIndex = lineIndex;
		m_SelectionStart = selectionStart;
		m_SelectionEnd = selectionEnd;
	}
}
