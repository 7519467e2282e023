using System.Drawing;

/// <summary>
/// Formats a line so that only the selected characters are highlighted.
/// </summary>
internal class SelectionFormatEnumerator : FormatEnumeratorBase
{
	/// <summary>
	/// One ColorRange object is reused and changed on each call, so a caller must copy any values
	/// it wants to keep.
	/// </summary>
	private ColorRange m_Format;
	private int m_Position;
	/// <summary>
	/// The selection is half-open: start is included and end is excluded.
	/// </summary>
	private readonly int m_SelectionStart;
	private readonly int m_SelectionEnd;

	/// <summary>
	/// Everything's the same except for highlighting.
	/// </summary>
	public ColorRange CurrentFormat
	{
		get
		{
			return m_Format;
		}
	}

	/// <summary>
	/// Creates a new selection-only formatter.
	/// </summary>
	/// <param name="selectionStart">The index of the first character to highlight.</param>
	/// <param name="selectionEnd">The index of the character directly after the last character to highlight.</param>
	public SelectionFormatEnumerator(int selectionStart, int selectionEnd)
	{
		m_Format = new ColorRange(0, Color.Black, Color.Transparent, false);
		
		m_SelectionStart = selectionStart;
		m_SelectionEnd = selectionEnd;
	}

	/// <summary>
	/// Moves to a specific index in the text.
	/// </summary>
	/// <param name="charIndex">The index to move to.</param>
	public void MoveTo(int charIndex)
	{
		m_Position = charIndex;
	}

	/// <summary>
	/// Gets the next format change, or returns false if there isn't one.
	/// </summary>
	/// <param name="maxChar">The last character in the line we are formatting.</param>
	/// <returns>Whether we returned a valid format change or not.</returns>
	public bool GetNextFormat(int maxChar)
	{
		// already returned all of our data?
		if (m_Position >= maxChar)
		{
			return false;
		}

		// fill in our format details
		m_Format.Start = m_Position;
		// Example: for selection 3 to 6 with maxChar 10, the calls give start 0 not selected, then
		// 3 selected, then 6 not selected, then false.
		m_Format.Selected = m_Position >= m_SelectionStart && m_Position < m_SelectionEnd;

		// now work out when we next need to change the format
		// i.e. the selection
		if (m_Position < m_SelectionStart && m_SelectionStart < maxChar)
		{
			// the selection hasn't started yet
			m_Position = m_SelectionStart;
		}
		else if (m_Position < m_SelectionEnd && m_SelectionEnd < maxChar)
		{
			// the selection started but not finished yet
			m_Position = m_SelectionEnd;
		}
		else
		{
			// we're finished
			m_Position = maxChar;
		}

		// Each call returns a new span boundary until the position reaches maxChar.
		return true;
	}
}
