/*
 * Wraps a component for writing as a type or base reference. Constructing it registers the
 * component's namespace with the given context, and GetQualifiedName later chooses between a
 * prefixed and a bare name.
 */
using System;


internal sealed class QualifiedNameReference
{
	private readonly SchemaComponent component;
	private readonly NamespaceContextBase context;
	
	internal QualifiedNameReference(SchemaComponent component, NamespaceContextBase cache)
	{
		this.component = component;
		context = cache;
		context.AddUsedNamespace(component.CollectionId, component.NamespaceId, false);
	}
	
	internal SchemaComponent Component
	{
		get { return component; }
	}

	internal string GetQualifiedName()
	{
		// Ids below 65536 always get the prefix for their namespace id.
		if (this.Component.ComponentId < 65536) 
			return NamespaceContextBase.GetSchemaPrefixWithColon(component.NamespaceId) + this.Component.Name;

		// A qualified, locally defined name keeps only the part after the first colon of its
		// prefix: "x:y" gives "y:Name", and a prefix without a colon gives the bare name.
		if (component.IsQualified && context.IsLocalDefined(this.Component.Name))
		{
			string nsPrefix = context.GetNamespacePrefix(this.Component.CollectionId, this.Component.NamespaceId);
			if (!String.IsNullOrEmpty(nsPrefix))
			{
				int splitted;
				if ((splitted = nsPrefix.IndexOf(':')) != -1)
					return nsPrefix.Substring(splitted + 1) + ":" + this.Component.Name;
			}
			return this.Component.Name;
		}

		return this.Component.Name;
	}
}
