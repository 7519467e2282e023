/// <summary>
/// This is used to determine the position and contents of a line added to an <see cref="ExecutionBlock"/>. 
/// </summary>
internal class LineEntry
{
	private string m_Contents;
	private long m_StartIndex;

	internal LineEntry(string contents, long startIndex)
	{
		m_Contents = contents;
		m_StartIndex = startIndex;
	}

	/// <summary>
	/// Contents of a given line
	/// </summary>
	public string Contents
	{
		get
		{
			return m_Contents;
		}
	}

	/// <summary>
	/// Index of this particular line in the <see cref="ExecutionBlock"/>
	/// </summary>
	public long StartIndex
	{
		get
		{
			return m_StartIndex;
		}
	}
}
