using System;


internal sealed class QualifiedNameReference
{
	private readonly SchemaComponent component;
	private readonly NamespaceContextBase context;
	
	internal QualifiedNameReference(SchemaComponent component, NamespaceContextBase cache)
	{
		this.component = component;
		context = cache;
		// Building a reference always records its namespace as used, so that the schema element
		// declares it.
		context.AddUsedNamespace(component.BaseId, component.ScopeId, false);
	}
	
	internal SchemaComponent Component
	{
		get { return component; }
	}

	internal string GetQualifiedName()
	{
		// Ids below 65536 always get the prefix for their scope id.
		if (this.Component.Id < 65536) 
			return NamespaceContextBase.GetSchemaPrefixWithColon(component.ScopeId) + this.Component.Name;

		if (component.SubType && context.IsLocalDefined(this.Component.Name))
		{
			string nsPrefix = context.GetNamespacePrefix(this.Component.Name, this.Component.ScopeId);
			if (!String.IsNullOrEmpty(nsPrefix))
			{
				int splitted;
				// Only the part after the first colon of the stored prefix is kept. With no colon,
				// the bare name is returned.
				if ((splitted = nsPrefix.IndexOf(':')) != -1)
					return nsPrefix.Substring(splitted + 1) + ":" + this.Component.Name;
			}
			return this.Component.Name;
		}

		return this.Component.Name;
	}
}
