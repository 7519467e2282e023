/*
 * ColumnList is a list of ColumnDefinition entries that adds an array of names and a lookup by
 * name. Each ColumnDefinition keeps a name, a number, a ColumnSource built from status and sid,
 * and a server version, and exposes them through read-only properties.
 */
using System;
using System.Collections.Generic;

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
class ColumnList : List<ColumnDefinition>
{
	public string[] GetNames()
	{
		string[] names = new string[Count];
		int offset = 0;
		foreach (ColumnDefinition dsE in this)
		{
			names[offset++] = dsE.Name;
		}
		return names;
	}

	/// <summary>
	/// This is a linear scan using exact, case-sensitive string equality. It returns the first
	/// match when names repeat, and null when nothing matches or the list is empty.
	/// </summary>
	public ColumnDefinition FindByName(string name)
	{
		foreach (ColumnDefinition dsE in this)
		{
			if (dsE.Name == name)
				return dsE;
		}
		return null;
	}
}

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
partial class ColumnDefinition
{

    private readonly string m_name;
	private readonly int m_id;

    private ServerVersion m_Version;
	private readonly ColumnSource m_Source;

	/// <summary>
	/// One row of sysdatabases: its name, compatibility level, status bits and owner sid, and the
	/// version of the server it was read from.
	/// </summary>
	public ColumnDefinition(string name, int compatibilityLevel, int status, byte[] sid, ServerVersion version)
	{
		m_name = name;
		// The compatibility level is stored here and is what the Index property returns.
		m_id = compatibilityLevel;
		m_Source = new ColumnSource(status, sid);
		m_Version = version;
	}

    public string Name
    {
        get { return m_name; }
	}

    public int Index
	{
		get { return m_id;}
	}

    public ColumnSource Source
    {
        get { return m_Source; }
    }

    public ServerVersion Version
    {
        get { return m_Version; }
    }

	public override string ToString()
	{
		return Name;
	}
}
