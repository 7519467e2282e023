using System;

/// <summary>
/// Event data for the search bar's forward and backward searches.
/// </summary>
internal class SearchEventArgs : EventArgs
{
	private string m_SearchString;
	private bool m_Found;
	/// <summary>
	/// The default of true is always overwritten by the constructor.
	/// </summary>
	private bool m_Forward = true;

	/// <summary>
	/// The string to search for.
	/// </summary>
	public string SearchString
	{
		get
		{
			return m_SearchString;
		}
	}

	/// <summary>
	/// Whether the search string was found or not.  To be set by the event handler.
	/// </summary>
	public bool Found
	{
		// Starts false, so the bar treats a search as failed unless a handler sets this to true.
		get
		{
			return m_Found;
		}
		set
		{
			m_Found = value;
		}
	}

	/// <summary>
	/// Whether we are searching backwards or forwards.
	/// </summary>
	public bool Forward
	{
		get
		{
			return m_Forward;
		}
	}

	/// <summary>
	/// Constructs a new event data object.
	/// </summary>
	/// <param name="searchString">The string to search for.</param>
	/// <param name="forward">Whether we are searching backwards or forwards.</param>
	public SearchEventArgs(string searchString, bool forward)
	{
		m_SearchString = searchString;

		// True searches toward later text, false toward earlier text.
		m_Forward = forward;
	}
}
