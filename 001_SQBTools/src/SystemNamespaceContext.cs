/*
 * Context for the built-in components. It gives no prefixes and no local names, ignores used
 * namespaces, and always reports false for the qualified flags while ignoring assignments to them.
 * It loads every named component in ids 0 through 65535 once and caches a map from component id to
 * name reference.
 */
using System.Collections.Generic;

internal sealed class SystemNamespaceContext : NamespaceContextBase {
	IList<SchemaComponent> systemComponents;
	Dictionary<int, QualifiedNameReference> componentMap;

	internal SystemNamespaceContext(MetadataQueryer queryer) : base(queryer)
	{
	}

	internal override bool IsLocalDefined(string name)
	{
		return false;
	}

	internal override string GetNamespacePrefix(int schema, int namespaceid)
	{
		return "";
	}

	internal override void AddUsedNamespace(int schemaId, int namespaceId, bool attribute)
	{
	}

	internal override void AddLocalDefined(string name)
	{
	}

	internal override bool AttributeDefaultQualified
	{
		get
		{
			return false;
		}
		set
		{
		}
	}

	internal override bool ElementDefaultQualified
	{
		get
		{
			return false;
		}
		set
		{
		}
	}

	internal Dictionary<int, QualifiedNameReference> CreateComponentMap()
	{
		var dictionary = new Dictionary<int, QualifiedNameReference>(100);
		var components = GetSystemComponents();
		foreach (var component in components)
		{
			dictionary.Add(component.ComponentId, new QualifiedNameReference(component, this));
		}
		return dictionary;
	}

	/// <summary>
	/// The first call runs the query and closes the reader; later calls return the same list.
	/// </summary>
	internal IList<SchemaComponent> GetSystemComponents()
	{
		if (systemComponents == null)
		{
			var reader = queryer.QueryNamedComponentsInSpaces();
			systemComponents = ReadComponents(reader);
			reader.Close();
		}
		return systemComponents;
	}

	/// <summary>
	/// Built once from the cached component list. A repeated ComponentId would make the build
	/// throw.
	/// </summary>
	internal Dictionary<int, QualifiedNameReference> GetComponentMap()
	{
		if (componentMap == null)
		{
			componentMap = CreateComponentMap();
		}
		return componentMap;
	}
}
