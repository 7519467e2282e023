using System;

/// <summary>
/// Where a database row of sysdatabases comes from: its status bits and the sid of its owner.
/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal class ColumnSource
{
	private readonly int m_status;
	private readonly byte[] m_sid;

	public ColumnSource(int status, byte[] sid)
	{
		m_status = status;
		m_sid = sid;
	}

	public int Status
	{
		get { return m_status; }
	}

	public byte[] Sid
	{
		get { return m_sid; }
	}
}
