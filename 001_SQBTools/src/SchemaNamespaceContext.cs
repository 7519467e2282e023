/*
 * Context for writing one schema collection and namespace. It records which namespaces are used
 * and gives them xmlns prefixes, keeps a set of locally defined names, and combines the two
 * qualified flags over repeated assignments. It also caches placement, facet and compositor maps
 * that are loaded through the queryer. Each Load* method queries only the ids given to it, while
 * each Get* method loads every id once and keeps the result. GetNamespaceDeclarations returns the
 * collected prefixes sorted, with the target namespace appended last.
 */
using System;
using System.Collections.Generic;
using System.Data;

internal sealed class SchemaNamespaceContext : NamespaceContextBase {
	/// <summary>
	/// These three maps stay null until GetPlacements, GetCompositors or GetFacets fills them.
	/// </summary>
	Dictionary<string, List<ComponentPlacement>> placements;
	Dictionary<int, CompositorEntry> compositors;
	Dictionary<int, FacetCollection> facets;
	bool attributeQualified;
	bool elementQualified;
	readonly Dictionary<string, int> localDefined;
	readonly int defaultNamespace;
	readonly SystemNamespaceContext systemContext;
	readonly int defaultSchema;
	NamespaceDeclaration targetNamespace;
	readonly List<NamespaceDeclaration> namespaces;

	/// <summary>
	/// A schema of 0 means the default schema. The stored prefixes include "xmlns:", for example
	/// "xmlns:t". The target namespace is not in this list, so it is never returned here.
	/// </summary>
	internal override string GetNamespacePrefix(int schema, int namespaceid)
	{
		if (schema == 0)
		{
			schema = defaultSchema;
		}
		foreach (NamespaceDeclaration item in namespaces)
		{
			if (item.namespaceId == namespaceid && item.schemaId == schema && item.prefix.StartsWith("xmlns"))
			{
				return item.prefix;
			}
		}
		return "";
	}

	internal SchemaNamespaceContext(int defaultNamespace, int defaultSchema, SystemNamespaceContext sysCache) :
		base(sysCache.GetQueryer())
	{
		localDefined = new Dictionary<string, int>();
		namespaces = new List<NamespaceDeclaration>();
		systemContext = sysCache;
		this.defaultSchema = defaultSchema;
		this.defaultNamespace = defaultNamespace;
		targetNamespace = null;
	}

	internal int GetDefaultSchema()
	{
		return defaultSchema;
	}

	internal int GetDefaultNamespace()
	{
		return defaultNamespace;
	}

	internal SystemNamespaceContext GetSystemContext()
	{
		return systemContext;
	}

	/// <summary>
	/// Does nothing when the namespace has no name or an equal declaration already exists. A
	/// counted prefix is formatted with 0 for the comparison, and only a new declaration takes the
	/// next number. Example: "xmlns:ns{0}" is compared as "xmlns:ns0"; the first new one becomes
	/// "xmlns:ns1" and the next "xmlns:ns2".
	/// </summary>
	void AddNamespaceDeclaration(bool countingNamespace, string prefix, int schema, int nsid, bool include, bool includeOnly)
	{
		string prefix2 = prefix;
		if (countingNamespace)
		{
			prefix2 = string.Format(prefix, 0);
		}
		string text = queryer.QueryNamespaceName(schema, nsid);
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		NamespaceDeclaration declaration = new NamespaceDeclaration(countingNamespace, schema, nsid, prefix2, text, include, includeOnly);
		foreach (NamespaceDeclaration item in namespaces)
		{
			if (item.Equals(declaration))
			{
				return;
			}
		}
		if (countingNamespace)
		{
			declaration.prefix = string.Format(prefix, nextNamespaceNumber++);
		}
		namespaces.Add(declaration);
	}

	internal List<NamespaceDeclaration> GetNamespaceDeclarations()
	{
		// Sorts the stored list in place. The target namespace is added only to the returned copy,
		// so it stays last.
		namespaces.Sort(new NamespaceDeclarationComparer());
		if (targetNamespace == null)
		{
			return namespaces;
		}
		return new List<NamespaceDeclaration>(namespaces) { targetNamespace };
	}

	/// <summary>
	/// Schema 0 is ignored. Schemas below 65536 use the fixed prefix for namespaceId and are looked
	/// up under collection 1 through schema -1; include is false only for namespace 1. The default
	/// schema and namespace become the targetNamespace plus "xmlns:t". Any other pair gets a
	/// counted "ns" prefix, with includeOnly taken from attribute.
	/// </summary>
	internal override void AddUsedNamespace(int schemaId, int namespaceId, bool attribute)
	{
		if (schemaId == 0)
		{
			return;
		}
		if (schemaId < 65536)
		{
			AddNamespaceDeclaration(false, "xmlns:" + GetSchemaPrefix(namespaceId), -1, namespaceId, namespaceId != 1, attribute);
			return;
		}
		if (schemaId == GetDefaultSchema() && namespaceId == GetDefaultNamespace())
		{
			string text = queryer.QueryNamespaceName(schemaId, namespaceId);
			if (!string.IsNullOrEmpty(text))
			{
				targetNamespace = new NamespaceDeclaration(countingNamespace: false, schemaId, namespaceId, "targetNamespace", text, include: false, includeOnly: false);
			}
			AddNamespaceDeclaration(false, "xmlns:t", schemaId, namespaceId, include: false, includeOnly: false);
		}
		else
		{
			AddNamespaceDeclaration(prefix: "xmlns:ns{0}", schema: schemaId, nsid: namespaceId, countingNamespace: true, include: true, includeOnly: attribute);
		}
	}

	internal override bool IsLocalDefined(string name)
	{
		if (name == null)
		{
			return false;
		}
		int value;
		return localDefined.TryGetValue(name, out value);
	}

	internal override void AddLocalDefined(string name)
	{
		// The dictionary is used as a set, and every stored value is 1.
		if (!localDefined.TryGetValue(name, out int _))
		{
			localDefined.Add(name, 1);
		}
	}

	/// <summary>
	/// Groups placement rows under "component:placed", for example "70000:12". Several rows for the
	/// same pair share one list, and rows with a missing id are skipped.
	/// </summary>
	static Dictionary<string, List<ComponentPlacement>> ReadPlacements(AbstractDataReader reader)
	{
		var dictionary = new Dictionary<string, List<ComponentPlacement>>(100);
		while (reader.Read())
		{
			var componentId = AbstractDataReader.GetInt32(reader, "xml_component_id", true, -1);
			var placedId = AbstractDataReader.GetInt32(reader, "placed_xml_component_id", true, -1);
			if (componentId != -1 && placedId != -1)
			{
				var text = componentId + ":" + placedId;
				if (!dictionary.TryGetValue(text, out var value))
				{
					dictionary.Add(text, value = new List<ComponentPlacement>(2));
				}
				value.Add(new ComponentPlacement(reader));
			}
		}
		return dictionary;
	}

	internal Dictionary<string, List<ComponentPlacement>> LoadAttributeGroups(IList<int> schemaids)
	{
		var reader = queryer.QueryGroupsByIds(schemaids);
		var result = ReadPlacements(reader);
		reader.Close();
		return result;
	}

	internal Dictionary<string, List<ComponentPlacement>> GetPlacements()
	{
		if (placements == null)
		{
			var reader = queryer.QueryAllGroups();
			placements = ReadPlacements(reader);
			reader.Close();
		}
		return placements;
	}

	static Dictionary<int, FacetCollection> ReadFacets(AbstractDataReader reader)
	{
		var dictionary = new Dictionary<int, FacetCollection>(100);
		while (reader.Read())
		{
			// Groups facet rows by ComplexTypeId, creating the group on its first row.
			var entry = new FacetEntry(reader);
			if (dictionary.TryGetValue(entry.ComplexTypeId, out var value))
			{
				value.AddFacet(entry);
				continue;
			}
			value = new FacetCollection(entry.ComplexTypeId);
			value.AddFacet(entry);
			dictionary.Add(entry.ComplexTypeId, value);
		}
		return dictionary;
	}

	internal Dictionary<int, FacetCollection> LoadComponentGroups(IList<int> schemaids)
	{
		var reader = queryer.QueryComponentsByIds(schemaids);
		var result = ReadFacets(reader);
		reader.Close();
		return result;
	}

	internal Dictionary<int, FacetCollection> GetFacets()
	{
		if (facets == null)
		{
			var reader = queryer.QueryAllComponents();
			facets = ReadFacets(reader);
			reader.Close();
		}
		return facets;
	}

	static Dictionary<int, CompositorEntry> ReadCompositors(AbstractDataReader reader)
	{
		var dictionary = new Dictionary<int, CompositorEntry>(10);
		while (reader.Read())
		{
			var componentId = AbstractDataReader.GetInt32(reader, "xml_component_id", true, -1);
			if (componentId != -1)
			{
				// Dictionary.Add throws if the same component id appears twice in the reader.
				dictionary.Add(componentId, new CompositorEntry(reader));
			}
		}
		return dictionary;
	}

	internal Dictionary<int, CompositorEntry> LoadComponentAttributes(IList<int> schemaids)
	{
		var reader = queryer.QueryAttributesByIds(schemaids);
		var result = ReadCompositors(reader);
		reader.Close();
		return result;
	}

	internal Dictionary<int, CompositorEntry> GetCompositors()
	{
		if (compositors == null)
		{
			var reader = queryer.QueryAllAttributes();
			compositors = ReadCompositors(reader);
			reader.Close();
		}
		return compositors;
	}

	/// <summary>
	/// Reads false until the first assignment. After that, each assignment ANDs the new value in.
	/// Example: true, true, false gives false, and any later true keeps it false.
	/// </summary>
	internal override bool AttributeDefaultQualified
	{
		get
		{
			if (attributeQualifiedUnset)
			{
				return false;
			}
			return attributeQualified;
		}
		set
		{
			if (attributeQualifiedUnset)
			{
				attributeQualifiedUnset = false;
				attributeQualified = value;
			}
			else
			{
				attributeQualified = attributeQualified != false && value;
			}
		}
	}

	internal override bool ElementDefaultQualified
	{
		get
		{
			if (elementQualifiedUnset)
			{
				return false;
			}
			return elementQualified;
		}
		set
		{
			if (elementQualifiedUnset)
			{
				elementQualifiedUnset = false;
				elementQualified = value;
			}
			else
			{
				elementQualified = elementQualified != false && value;
			}
		}
	}

	/// <summary>
	/// Both flags start out unset, and counted prefixes start at 1.
	/// </summary>
	bool elementQualifiedUnset = true;
	bool attributeQualifiedUnset = true;
	int nextNamespaceNumber = 1;

	/// <summary>
	/// Equals compares URI, include, namespace id, counting mode and prefix, but not schemaId or
	/// includeOnly.
	/// </summary>
	internal class NamespaceDeclaration {
		internal int namespaceId;
		internal int schemaId;
		internal string prefix;
		internal string namespaceUri;
		internal bool include;
		internal bool includeOnly;
		internal bool isCountingNamespace;

		internal NamespaceDeclaration(bool countingNamespace, int schema, int nsid, string prefix, string ns, bool include, bool includeOnly)
		{
			schemaId = schema;
			namespaceId = nsid;
			this.prefix = prefix;
			namespaceUri = ns;
			this.include = include;
			this.includeOnly = includeOnly;
			isCountingNamespace = countingNamespace;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is NamespaceDeclaration))
			{
				return false;
			}
			NamespaceDeclaration other = (NamespaceDeclaration)obj;
			if (namespaceUri == other.namespaceUri && include == other.include && namespaceId == other.namespaceId && isCountingNamespace == other.isCountingNamespace)
			{
				return PrefixMatches(other.prefix);
			}
			return false;
		}

		/// <summary>
		/// Counted prefixes match when they differ only in digits, and comparison stops at the end
		/// of this prefix. Example: "xmlns:ns0" matches "xmlns:ns12". Other prefixes must match
		/// exactly.
		/// </summary>
		bool PrefixMatches(string other)
		{
			if (isCountingNamespace)
			{
				for (int i = 0; i < prefix.Length; i++)
				{
					if (i >= other.Length || prefix[i] != other[i])
					{
						if (char.IsDigit(prefix[i]) && (i >= other.Length || char.IsDigit(other[i])))
						{
							continue;
						}
						return false;
					}
				}
				return true;
			}
			return prefix == other;
		}

		public override int GetHashCode()
		{
			return prefix.GetHashCode() ^ namespaceUri.GetHashCode() ^ include.GetHashCode() ^ namespaceId.GetHashCode();
		}
	}

	/// <summary>
	/// Declarations with schema ids up to 65535 sort before larger ones; ties are ordered by
	/// ascending namespace id.
	/// </summary>
	class NamespaceDeclarationComparer : IComparer<NamespaceDeclaration> {
		int System.Collections.Generic.IComparer<SchemaNamespaceContext.NamespaceDeclaration>.Compare(SchemaNamespaceContext.NamespaceDeclaration itm1, SchemaNamespaceContext.NamespaceDeclaration itm2)
		{
			if (itm1.schemaId > 65535 && itm2.schemaId <= 65535)
			{
				return 1;
			}
			if (itm2.schemaId > 65535 && itm1.schemaId <= 65535)
			{
				return -1;
			}
			return itm1.namespaceId - itm2.namespaceId;
		}
	}
}
