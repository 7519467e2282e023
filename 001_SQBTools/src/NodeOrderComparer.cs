using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
///   Compares two schema nodes and determines the sorting position of their components.
/// </summary>
internal sealed class NodeOrderComparer : IComparer<SchemaNode>
{
	/// <summary>
	/// Lower ranks sort first: attributes 10, qualified-element types 20, elements 30, attribute
	/// groups 40, attribute-only types 50, model groups 60, list/other/union types 70/71/72,
	/// wildcards 80, everything else 90.
	/// </summary>
	private static int GetSortRank(SchemaComponent component)
	{
		if (component.GetType() == typeof (SchemaAttribute))
			return 10; // Attribute
		
		if (component.GetType() == typeof (SchemaType))
		{
			SchemaType complexType = (SchemaType) component;
			// The flags are checked in this order, so a type with both flags set gets rank 20, not
			// 50.
			if (complexType.AttributeFormQualified && !complexType.ElementFormQualified)
				return 50;
			
			if (complexType.ElementFormQualified)
				return 20;

			// Here we define the order of the list and union types
			if (complexType.Kind == 'L') // List
				return 70;

			if (complexType.Kind == 'U') // Union
				return 72;

			return 71;
		}
		
		if (component.GetType() == typeof (SchemaElement))
			return 30; // Element
		
		if (component.GetType() == typeof (ModelGroup))
			return 60; // Model Group
		
		if (component.GetType() == typeof (Wildcard))
			return 80; // Wildcard
		
		if (component.GetType() == typeof (AttributeGroup))
			return 40; // Attribute Group
		
		// Pad all other object types to the end of the list.
		return 90; // Other
	}
	
	/// <summary>
	///   Compares two schema nodes and returns a value indicating whether one object is less than, equal to, or greater than the other.
	/// </summary>
	/// <param name="node1">The first object to compare.</param>
	/// <param name="node2">The second object to compare.</param>
	/// <returns>A signed number indicating the relative values of x and y.</returns>
	int IComparer<SchemaNode>.Compare(SchemaNode node1, SchemaNode node2)
	{
		// Return Empty for identical objects
		if (node1.Component.ComponentId == node2.Component.ComponentId)
			return 0;

		// Render by component kind first.
		if (GetSortRank(node1.Component) != GetSortRank(node2.Component))
			return GetSortRank(node1.Component) - GetSortRank(node2.Component);

		// Among elements with named types, those whose scope is below 65536 sort ahead of those at
		// 65536 or above. Only ScopeId decides here.
		if (node1.Component.GetType() == typeof(SchemaElement)) {
			SchemaElement ln1 = (SchemaElement) node1.Component;
			SchemaElement ln2 = (SchemaElement) node2.Component;
			if (ln1.TypeDefinition != null &&
			    ((SchemaComponent)ln1.TypeDefinition).Name != null && ((SchemaComponent)ln1).ScopeId < 65536 &&
			    ln2.TypeDefinition != null &&
			    ((SchemaComponent)ln2.TypeDefinition).Name != null && ((SchemaComponent)ln2).ScopeId >= 65536)
				return -1;
			if (ln2.TypeDefinition != null &&
			    ((SchemaComponent)ln2.TypeDefinition).Name != null && ((SchemaComponent)ln2).ScopeId < 65536 &&
			    ln1.TypeDefinition != null &&
			    ((SchemaComponent)ln1.TypeDefinition).Name != null && ((SchemaComponent)ln1).ScopeId >= 65536)
				return 1;
		}
		
		// Render them alphabetically.
		CompareInfo compareInfo = CultureInfo.InvariantCulture.CompareInfo;
		// Names are compared ordinally, so case and culture do not affect the order. A null name
		// sorts before any other name.
		int nameComparison = compareInfo.Compare(
			node1.Component.Name,
			node2.Component.Name,
			CompareOptions.Ordinal);
		// Equal names fall back to the reference id, which keeps copies of one component in a
		// stable order.
		if (nameComparison == 0)
			return node1.ComponentRef.ComponentId - node2.ComponentRef.ComponentId;
		return nameComparison;
	}
}
