/*
 * Shared base for namespace contexts. It holds the MetadataQueryer, maps the fixed schema numbers
 * to prefixes, and loads schema components into lists or id-keyed maps. Subclasses decide
 * prefixes, local names, used namespaces and the qualified flags.
 */
using System.Collections.Generic;

internal abstract class NamespaceContextBase {
	protected readonly MetadataQueryer queryer;

	internal abstract bool AttributeDefaultQualified { get; set; }

	internal abstract bool ElementDefaultQualified { get; set; }

	internal NamespaceContextBase(MetadataQueryer queryer)
	{
		this.queryer = queryer;
	}

	internal MetadataQueryer GetQueryer()
	{
		return queryer;
	}

	internal string GetDependencyNames(int schema)
	{
		return queryer.QueryDependencies(schema);
	}

	/// <summary>
	/// Only 1, 2 and 3 have prefixes; any other number gives "".
	/// </summary>
	protected static string GetSchemaPrefix(int schema)
	{
		switch (schema)
		{
			case 1:
				return "xsd";
			case 2:
				return "sqlt";
			case 3:
				return "xml";
			default:
				return "";
		}
	}

	/// <summary>
	/// An unknown schema number returns just ":".
	/// </summary>
	internal static string GetSchemaPrefixWithColon(int schema)
	{
		return GetSchemaPrefix(schema) + ":";
	}

	internal abstract string GetNamespacePrefix(int schema, int namespaceid);
	/// <summary>
	/// Keys each component by ComponentId. Dictionary.Add throws if LoadComponentList returns the
	/// same id twice, for example a component that is both requested and placed.
	/// </summary>
	internal Dictionary<int, QualifiedNameReference> BuildComponentMap(int id, int namespaceid, IList<int> schemaids)
	{
		var dictionary = new Dictionary<int, QualifiedNameReference>(100);
		var components = LoadComponentList(id, namespaceid, schemaids);
		foreach (var component in components)
		{
			dictionary.Add(component.ComponentId, new QualifiedNameReference(component, this));
		}
		return dictionary;
	}

	protected IList<SchemaComponent> ReadComponents(AbstractDataReader reader)
	{
		var list = new List<SchemaComponent>(10);
		while (reader.Read())
		{
			list.Add(SchemaComponent.ReadComponent(reader, this));
		}
		return list;
	}

	/// <summary>
	/// Reads the named components for schemaids first, then appends the components they place. Both
	/// readers are closed here.
	/// </summary>
	internal IList<SchemaComponent> LoadComponentList(int id, int namespaceid, IList<int> schemaids)
	{
		var schemaReader = queryer.QueryNamedComponentsByIds(schemaids);
		var list = ReadComponents(schemaReader);
		schemaReader.Close();
		var reader = queryer.QueryPlacedComponents(id, namespaceid, schemaids);
		if (reader != null)
		{
			var placed = ReadComponents(reader);
			reader.Close();
			if (placed.Count > 0)
			{
				foreach (var item in placed)
				{
					list.Add(item);
				}
			}
		}
		return list;
	}

	internal abstract bool IsLocalDefined(string name);

	internal abstract void AddLocalDefined(string name);

	internal abstract void AddUsedNamespace(int schemaId, int namespaceId, bool attribute);
}
