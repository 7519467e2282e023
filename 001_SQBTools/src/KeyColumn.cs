using System;

/// <summary>
/// One column of a sort key: its name from the statement, its sort direction, and the column id
/// that PopulateColumnIDs fills in once the name is matched.
/// </summary>
internal sealed class KeyColumn
{
    public string Name;

    public bool Descending;

    public int ColumnId;

    public KeyColumn(string name, bool descending)
    {
        Name = name;
        Descending = descending;
    }
}
