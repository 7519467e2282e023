/*
 * Collects one row per schema collection, or one per collection and namespace, as EnumObjects adds
 * them. entryIndexes records the list positions of the entries for each collection id, and
 * MergeDuplicateEntries uses it to fold later namespace entries into the first one as children.
 * The indexer loads each entry the first time it is read and passes this collection in. All
 * SchemaNamespaceContext instances share the one SystemNamespaceContext created here and are
 * cached by schema and namespace.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class SchemaComponentCollection : ObjectCollectionBase, IEnumerable<IRowBinder> {
	List<SchemaCollectionInfo> entries;
	readonly MetadataQueryer queryer;
	readonly SystemNamespaceContext systemContext;
	readonly Dictionary<string, SchemaNamespaceContext> schemaContexts;
	readonly Dictionary<int, List<int>> entryIndexes;

	internal SchemaComponentCollection(MetadataQueryer queryer)
	{
		entries = new List<SchemaCollectionInfo>();
		this.queryer = queryer;
		systemContext = new SystemNamespaceContext(this.queryer);
		schemaContexts = new Dictionary<string, SchemaNamespaceContext>(2);
		entryIndexes = new Dictionary<int, List<int>>(10);
	}

	public IEnumerator<IRowBinder> GetEnumerator()
	{
		return new ObjectListEnumerator(this);
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return new ObjectListEnumerator(this);
	}

	public int Count
	{
		get
		{
			return entries.Count;
		}
	}

	/// <summary>
	/// Key is "schema:namespace", for example 65536 and 2 give "65536:2", so each pair gets one
	/// shared context.
	/// </summary>
	internal SchemaNamespaceContext GetOrAddSchema(int schema, int namespaceid)
	{
		if (!schemaContexts.TryGetValue(schema + ":" + namespaceid, out var value))
		{
			value = new SchemaNamespaceContext(namespaceid, schema, systemContext);
			schemaContexts.Add(schema + ":" + namespaceid, value);
		}
		return value;
	}

	internal MetadataQueryer GetQueryer()
	{
		return queryer;
	}

	internal void AddEntry(int parentID, string objName)
	{
		entries.Add(new SchemaCollectionInfo(parentID, objName));
	}

	internal void AddIndexedEntry(int objID, int namespaceID, string objName)
	{
		if (!entryIndexes.TryGetValue(objID, out var value))
		{
			value = new List<int>(5);
			entryIndexes.Add(objID, value);
		}
		// The position is recorded before Add, so it equals the new entry's index.
		value.Add(entries.Count);
		entries.Add(new SchemaCollectionInfo(objID, namespaceID, objName));
	}

	internal SchemaCollectionInfo FindEntry(int objID)
	{
		foreach (var entry in entries)
		{
			if (entry != null && entry.SchemaId == objID && !entry.IsScrubbed)
			{
				return entry;
			}
		}
		return null;
	}

	/// <summary>
	/// Example: collection 5 with namespaces 1, 2 and 3 at positions 0, 1 and 2 makes entries 1 and
	/// 2 children of entry 0. Those slots are set to null and the list is rebuilt with one entry.
	/// The stored positions are no longer valid after this runs.
	/// </summary>
	internal void MergeDuplicateEntries()
	{
		int mergedCount = 0;
		foreach (int key in entryIndexes.Keys)
		{
			if (!entryIndexes.TryGetValue(key, out var value) || value.Count <= 1)
			{
				continue;
			}
			// FindEntry returns the first non-null, non-scrubbed entry with that id, which is the
			// one added first.
			SchemaCollectionInfo first = FindEntry(key);
			for (int i = 1; i < value.Count; i++)
			{
				first.AddChild(entries[value[i]]);
				entries[value[i]] = null;
				mergedCount++;
			}
		}
		if (mergedCount > 0)
		{
			List<SchemaCollectionInfo> list = new List<SchemaCollectionInfo>(entries.Count - mergedCount);
			for (int j = 0; j < entries.Count; j++)
			{
				if (entries[j] != null)
				{
					list.Add(entries[j]);
				}
			}
			entries = list;
		}
	}

	/// <summary>
	/// Calls Load on first access whenever IsConverted is false, so rows are filled in only when
	/// read.
	/// </summary>
	public IRowBinder this[int i]
	{
		get
		{
			if (!entries[i].IsConverted)
			{
				entries[i].Load(this);
			}
			return entries[i];
		}
	}
}
