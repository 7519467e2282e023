using System;

internal class SqlBatch
{
	private string m_Contents;
	private bool m_Repeating;
	private bool m_Marker;
	private bool m_ExtraCRLF;
	private bool m_CancelAllRepeating;

    internal SqlBatch(string contents, bool repeating, bool marker, bool extraCRLF, bool cancelAllRepeating)
    {
		m_Contents = contents;
        m_Repeating = repeating;
        m_Marker = marker;
		m_ExtraCRLF = extraCRLF;
		m_CancelAllRepeating = cancelAllRepeating;
    }

	public bool ExtraCRLF
	{
		get
		{
			return m_ExtraCRLF;
		}
	}

    /// <summary>
    /// Is this line of the execution block a marker. 
    /// </summary>
    public bool IsMarker
    {
        get
        {
            return m_Marker;
        }
    }

    /// <summary>
    /// These setters change only this in-memory copy, not the stored block it was read from.
    /// </summary>
    internal void SetMarker(bool marker)
    {
        m_Marker = marker;
    }

    /// <summary>
    /// Determines, if this line of the execution block will be repeated until all repeating lines are cancelled.
    /// </summary>
    public bool IsRepeating
    {
        get
        {
            return m_Repeating;
        }
    }

    internal void SetRepeating(bool repeating)
    {
        m_Repeating = repeating;
    }

    /// <summary>
    /// Returns if this line will cancel a repeating. 
    /// </summary>
    public bool CancelsAllRepeating
    {
        get
        {
            return m_CancelAllRepeating;
        }
    }

    internal void SetCancelAllRepeating(bool cancelAllRepeating)
    {
        m_CancelAllRepeating = cancelAllRepeating;
    }

    /// <summary>
    /// Contents of the line. This is the string that is executed. 
    /// </summary>
	public string Contents
	{
		get
		{
			return m_Contents;
		}
	}

	internal void SetContents(string contents)
	{
		m_Contents = contents;
	}

    /// <summary>
    /// Is this line a marker. 
    /// </summary>
    /// <param name="marker"></param>
    [Obsolete("Please use the Marker property instead")]
    internal void SetMarkerLegacy(bool marker)
    {
        m_Marker = marker;
    }

    /// <summary>
    /// Determines, if this line will be repeated until all repeating lines are cancelled.
    /// </summary>
    /// <param name="repeating"></param>
    [Obsolete("Please use the Repeating property instead")]
    internal void SetRepeatingLegacy(bool repeating)
    {
        m_Repeating = repeating;
    }

    [Obsolete("Please use the CancelAllRepeating property instead")]
    internal void SetCancelAllRepeatingLegacy(bool cancelAllRepeating)
    {
        m_CancelAllRepeating = cancelAllRepeating;
    }

    /// <summary>
    /// Contents of the line. This is the string that is executed. 
    /// </summary>
    [Obsolete( "Please use the Contents property instead" )]
    internal void SetContentsLegacy(string contents)
    {
        m_Contents = contents;
    }
}
