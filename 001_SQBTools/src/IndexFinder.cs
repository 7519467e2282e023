using System.Collections.Generic;

/// <summary>
/// Finds the index of a table whose keys give the order asked for.
/// </summary>
internal abstract class IndexFinder
{
	protected IPageProvider context;
	protected ISchemaProvider schemaProvider;

	protected ISchemaProvider doc
	{
		get { return schemaProvider; }
		set { schemaProvider = value; }
	}

	public abstract IndexBase2 GetIndex(uint objectID, ushort indexID);

	protected abstract ColumnBase[] GetKeys(uint objectID, ushort indexID);

	protected abstract ushort[] GetIndexIDs(uint objectID);

	protected abstract void PopulateColumnIDs(uint objectID, KeyColumn[] keyCols);

	/// <summary>
	/// With no key columns the base rowset (clustered index or heap) is returned; otherwise the
	/// first index whose leading keys are the columns asked for, in the same directions. Null when
	/// none matches.
	/// </summary>
	public IndexBase2 FindIndex(uint objectID, KeyColumn[] keyColumns)
	{
		ushort[] indexIDs = GetIndexIDs(objectID);
		if (keyColumns == null || keyColumns.Length == 0)
		{
			foreach (ushort indexID in indexIDs)
			{
				if (indexID <= 1)
				{
					return GetIndex(objectID, indexID);
				}
			}
			return null;
		}
		PopulateColumnIDs(objectID, keyColumns);
		foreach (ushort indexID in indexIDs)
		{
			ColumnBase[] keys = GetKeys(objectID, indexID);
			if (keys == null || keys.Length < keyColumns.Length)
			{
				continue;
			}
			bool matches = true;
			for (int i = 0; i < keyColumns.Length && matches; i++)
			{
				matches = keys[i].BaseColNum == keyColumns[i].ColumnId && keys[i].Descending == keyColumns[i].Descending;
			}
			if (matches)
			{
				return GetIndex(objectID, indexID);
			}
		}
		return null;
	}
}
