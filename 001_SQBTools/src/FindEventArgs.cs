using System;

/// <summary>
/// Event data carrying a find string.
/// </summary>
internal class FindEventArgs : EventArgs
{
	private string m_FindString;

	/// <summary>
	/// Nothing in this class sets or reads this flag; it stays false unless a handler sets it.
	/// </summary>
	private bool m_FindFlag;

	/// <summary>
	/// The find string.  Set this value to change it.
	/// </summary>
	public string FindString
	{
		get
		{
			return m_FindString;
		}
		set
		{
			m_FindString = value;
		}
	}

	public bool FindFlag
	{
		get
		{
			return m_FindFlag;
		}
		set
		{
			m_FindFlag = value;
		}
	}

	/// <summary>
	/// Constructs a new event data object.
	/// </summary>
	/// <param name="findString">The text that caused the event to fire.</param>
	public FindEventArgs(string findString)
	{
		// FindString can be changed by a handler, so callers should read it again after raising
		// the event.
		m_FindString = findString;
	}
}
