using System;

/// <summary>
/// Event data carrying an integer value.
/// </summary>
internal class IntValueEventArgs : EventArgs
{
	/// <summary>
	/// Starts at zero, so a caller cannot tell an unanswered event from a handler that set zero.
	/// </summary>
	private int m_Value;

	/// <summary>
	/// The value.  The event consumer sets this value in their event handler.
	/// </summary>
	public int Value
	{
		get
		{
			return m_Value;
		}

		set
		{
			m_Value = value;
		}
	}
}
