using System;

/// <summary>
/// Event data for getting the text of a line.
/// </summary>
internal class LineTextEventArgs : EventArgs
{
	/// <summary>
	/// Stays null until a handler sets it, so a caller must expect null when no handler answered.
	/// </summary>
	private string m_Text;
	private int m_Line;

	/// <summary>
	/// The text for line <c>Line</c>.  The event consumer sets this value in the event handler.
	/// </summary>
	public string Text
	{
		get
		{
			return m_Text;
		}
		set
		{
			m_Text = value;
		}
	}

	/// <summary>
	/// The line to get the text for.
	/// </summary>
	public int Line
	{
		get
		{
			return m_Line;
		}
	}

	/// <summary>
	/// Constructs a new event data object.
	/// </summary>
	/// <param name="line">The line to get the text for.</param>
	public LineTextEventArgs(int line)
	{
		// The line number is fixed here, while Text is left for the handler to fill in.
		m_Line = line;
	}
}
