using System;

/// <summary>
/// Event data for a change of selection.
/// </summary>
internal class SelectionChangeEventArgs : EventArgs
{
	/// <summary>
	/// The old selection is kept together with the new one, so a handler can repaint only the lines
	/// that changed.
	/// </summary>
	private int m_OldSelectionStartLine;
	private int m_OldSelectionStartCharIndex;
	private int m_OldSelectionEndLine;
	private int m_OldSelectionEndCharIndex;
	/// <summary>
	/// No ordering is enforced, so a start position may come after its end position.
	/// </summary>
	private int m_SelectionStartLine;
	private int m_SelectionStartCharIndex;
	private int m_SelectionEndLine;
	private int m_SelectionEndCharIndex;

	/// <summary>
	/// The old selection start line.
	/// </summary>
	public int OldSelectionStartLine
	{
		get
		{
			return m_OldSelectionStartLine;
		}
	}

	/// <summary>
	/// The old selection start character index.
	/// </summary>
	public int OldSelectionStartCharIndex
	{
		get
		{
			return m_OldSelectionStartCharIndex;
		}
	}

	/// <summary>
	/// The old selection end line.
	/// </summary>
	public int OldSelectionEndLine
	{
		get
		{
			return m_OldSelectionEndLine;
		}
	}

	/// <summary>
	/// The old selection end character index.
	/// </summary>
	public int OldSelectionEndCharIndex
	{
		get
		{
			return m_OldSelectionEndCharIndex;
		}
	}

	/// <summary>
	/// The new selection start line.
	/// </summary>
	public int SelectionStartLine
	{
		get
		{
			return m_SelectionStartLine;
		}
	}

	/// <summary>
	/// The new selection start character index.
	/// </summary>
	public int SelectionStartCharIndex
	{
		get
		{
			return m_SelectionStartCharIndex;
		}
	}

	/// <summary>
	/// The new selection end line.
	/// </summary>
	public int SelectionEndLine
	{
		get
		{
			return m_SelectionEndLine;
		}
	}

	/// <summary>
	/// The new selection end character index.
	/// </summary>
	public int SelectionEndCharIndex
	{
		get
		{
			return m_SelectionEndCharIndex;
		}
	}

	/// <summary>
	/// Gets whether the new selection's start differs from its end.
	/// </summary>
	public bool SelectionChanged
	{
		// Despite its name, this only tells whether the new selection is non-empty; the old
		// selection is not compared at all.
		get
		{
			// Example: start and end both at line 3, char 5, gives false, while line 3 char 5 to
			// line 3 char 6 gives true.
			return m_SelectionStartLine != m_SelectionEndLine || m_SelectionStartCharIndex != m_SelectionEndCharIndex;
		}
	}

	/// <summary>
	/// Constructs a new event data object.
	/// </summary>
	/// <param name="oldSelectionStartLine">The old selection start line.</param>
	/// <param name="oldSelectionStartCharIndex">The old selection start character index.</param>
	/// <param name="oldSelectionEndLine">The old selection end line.</param>
	/// <param name="oldSelectionEndCharIndex">The old selection end character index.</param>
	/// <param name="selectionStartLine">The new selection start line.</param>
	/// <param name="selectionStartCharIndex">The new selection start character index.</param>
	/// <param name="selectionEndLine">The new selection end line.</param>
	/// <param name="selectionEndCharIndex">The new selection end character index.</param>
	public SelectionChangeEventArgs(	int oldSelectionStartLine, int oldSelectionStartCharIndex,
				int oldSelectionEndLine, int oldSelectionEndCharIndex,
				int selectionStartLine, int selectionStartCharIndex,
				int selectionEndLine, int selectionEndCharIndex )
	{
		// Values are stored as given; indices are neither checked nor normalised.
		m_OldSelectionStartLine = oldSelectionStartLine;
		m_OldSelectionStartCharIndex = oldSelectionStartCharIndex;
		m_OldSelectionEndLine = oldSelectionEndLine;
		m_OldSelectionEndCharIndex = oldSelectionEndCharIndex;
		m_SelectionStartLine = selectionStartLine;
		m_SelectionStartCharIndex = selectionStartCharIndex;
		m_SelectionEndLine = selectionEndLine;
		m_SelectionEndCharIndex = selectionEndCharIndex;
	}
}
