/*
 * Turns one schema collection namespace, plus any child entries added to it, into XSD text. Load
 * runs ConvertSchema, which fetches component ids through the collection's queryer and places the
 * components into a SchemaNode tree over several passes. It then resolves references between the
 * placed components, adds base-type and sequence information, and sorts the tree; only after all
 * of that is the entry marked converted. Document writes this entry's tree and then each child's
 * tree into one SchemaTextWriter. SchemaName and SchemaNamespace need a successful Load first, and
 * GetTheValue exposes these properties by name.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Timers;


internal sealed class SchemaCollectionInfo : ValueProvider
{
	/// <summary>
	/// Set only at the end of a successful ConvertSchema; it gates both writing and the lazy name
	/// lookups.
	/// </summary>
	private bool converted;
	
	private readonly int schemaId;
	private readonly int namespaceId;
	private readonly string name;
	private readonly bool isScrubbed;
	
	private string schemaNamespace;
	private string schemaName;
		
	private SchemaNode rootNode;
	private SchemaComponentCollection cache;
	
	/// <summary>
	/// Filled by the queryer in ConvertSchema, then used to load components, attribute groups,
	/// facets and compositors for this namespace.
	/// </summary>
	private readonly IList<int> componentIds;
	
	/// <summary>
	/// Children are converted by Load and written after this entry by Document, sharing its writer.
	/// </summary>
	private readonly IList<SchemaCollectionInfo> childSchemas;

	/// <summary>
	/// Regular entry; componentIds starts with room for 100 ids.
	/// </summary>
	internal SchemaCollectionInfo(int schemaId, int namespaceId, string name)
	{
		this.schemaId = schemaId;
		this.namespaceId = namespaceId;
		this.name = name;
		converted = false;
		childSchemas = new List<SchemaCollectionInfo>(2);
		componentIds = new List<int>(100);
		isScrubbed = false;
	}

	/// <summary>
	/// Scrubbed entry: namespaceId keeps its default of zero and Document returns an empty string
	/// for it.
	/// </summary>
	internal SchemaCollectionInfo(int schemaId, string name)
	{
		this.schemaId = schemaId;
		this.name = name;
		converted = false;
		childSchemas = new List<SchemaCollectionInfo>(2);
		componentIds = new List<int>(0);
		isScrubbed = true;
	}

	internal int NamespaceId
	{
		get { return namespaceId; }
	}

	internal bool IsConverted
	{
		get { return converted; }
	}

	/// <summary>
	/// A scrubbed entry (made without a namespace) is never written and takes no child schemas.
	/// </summary>
	internal bool IsScrubbed
	{
		get { return isScrubbed; }
	}

	/// <summary>
	/// Maps a property name to its value; saveMe is always set to true, "Owner" yields the same
	/// SchemaId as "SchemaId", and any other name throws ArgumentException. Asking for "Document"
	/// rebuilds the full text on each call.
	/// </summary>
	public override object GetTheValue(string propertyName, out bool saveMe)
	{
		saveMe = true;
		switch (propertyName)
		{
			case "SchemaId" :
				return this.SchemaId;
			case "SchemaName" :
				return this.SchemaName;
			case "Name" :
				return this.Name;
			case "Document" :
				return this.Document;
			case "Owner" :
				return this.SchemaId;
		}
		throw new ArgumentException("Property " + propertyName + 
			" not valid!");
	}

	internal string Name
	{
		get { return name; }
	}

	internal int SchemaId
	{
		get { return schemaId; }
	}

	/// <summary>
	/// Both name properties fill both cached fields with one queryer call, so reading either one
	/// first also loads the other; before a successful Load they throw InvalidOperationException.
	/// </summary>
	internal string SchemaNamespace
	{
		get 
		{ 
			if (schemaNamespace == null) 
			{
				if (cache == null || !converted) 
					throw new InvalidOperationException();

				// Load them  the first time they are accessed.
				cache.GetQueryer().GetSchemaAndPrincipalNames(this.SchemaId, out schemaName, out schemaNamespace);
			}
			
			if (schemaNamespace == null)
				return null;

			return schemaNamespace;
		}
	}

	internal string SchemaName
	{
		get 
		{ 
			// If the queryer leaves the name null, the field stays null and the next read queries
			// again.
			if (schemaName == null) 
			{
				if (cache == null || !converted) 
					throw new InvalidOperationException();

				// Load them  the first time they are accessed.
				cache.GetQueryer().GetSchemaAndPrincipalNames(this.SchemaId, 
					out schemaName, out schemaNamespace);
			}
			
			return schemaName;
		}
	}

	/// <summary>
	/// Children are converted and written in the order they are added here.
	/// </summary>
	internal void AddChild(SchemaCollectionInfo schema)
	{
		childSchemas.Add(schema);
	}

	internal string Document
	{
		get 
		{
			// A scrubbed schema has an empty document.
			if (isScrubbed)
				return "";

			// Assemble the document
			SchemaTextWriter writeInformation = new SchemaTextWriter();
			// This entry's tree is written first, then each child's, into the same writer, so line
			// breaking carries on across them.
			this.WriteDocument(writeInformation);

			if (childSchemas.Count == 0)
				return writeInformation.GetText();

			foreach (SchemaCollectionInfo writeSchema in childSchemas)
			{
				writeSchema.WriteDocument(writeInformation);					
			}

			return writeInformation.GetText();
		}
	}

	/// <summary>
	/// Writes only this entry's tree; children are handled by Document, and each unconverted child
	/// writes its own failure text.
	/// </summary>
	private void WriteDocument(SchemaTextWriter writeInformation)
	{
		// A schema that could not be converted cannot be written.
		if (!converted)
		{
			writeInformation.AppendText("CANNOT READ XML SCHEMA COLLECTION");
			return;
		}
		
		// Write the document
		if (rootNode != null)
			rootNode.ApplyVisitor(writeInformation);
	}

	/// <summary>
	/// Converts this entry and then each direct child against the same collection; children of
	/// children are not converted by this call. It must run before Document, SchemaName or
	/// SchemaNamespace give real results.
	/// </summary>
	internal void Load(SchemaComponentCollection collection)	
	{
		// Convert the schema
		this.ConvertSchema(collection);
		
		// Step through the children
		if (childSchemas.Count == 0)
			return;

		foreach (SchemaCollectionInfo convertChildrenSchema in childSchemas)
		{
			convertChildrenSchema.ConvertSchema(collection);
		}			
	}

	/// <summary>
	/// Builds rootNode for this entry. The order matters: components are placed in passes,
	/// references are resolved on the placed tree, base types and sequences are added, and sorting
	/// comes last. If the ids cannot be loaded, or placement never settles, converted stays or
	/// becomes false and the entry is written as unreadable.
	/// </summary>
	private void ConvertSchema(SchemaComponentCollection collection)
	{				
		// Step 1:  Set the cache environment variables.
		cache = collection;

		// Step 2: Retrieve the set of Xml Schema object I am interested in.
		if (!cache.GetQueryer().TryLoadComponentIds(this.SchemaId, namespaceId, componentIds)) 
			return;

		// No schema components in this namespace
		if (componentIds.Count == 0)
		{
			// An empty namespace still counts as converted, but rootNode stays null, so
			// WriteDocument writes nothing for it.
			converted = true;
			return;
		}

		// Get the complete namespace (all namespaces can reference other namespaces).
		SchemaNamespaceContext cachedNamespaces = cache.GetOrAddSchema(this.SchemaId, namespaceId);
		// System components are searched later for base types, and they are indexed as types
		// during reference resolution.
		IList<SchemaComponent> allComponents = cachedNamespaces.GetSystemContext().GetSystemComponents();

		// Retrieve the components
		IList<SchemaComponent> loadComponents = cachedNamespaces.LoadComponentList(
			this.SchemaId, namespaceId, componentIds);

		// Merge complete namespace
		Dictionary<string, List<ComponentPlacement>> mergedComponents = cachedNamespaces.LoadAttributeGroups(componentIds);

		// Keys in mergedComponents have the form "parentId:placedId", the same format PlaceNode
		// builds. schema stays null unless components were loaded, which later separates an empty
		// load from a built tree.
		SchemaRootNode schema = null;
		// It is possible we don't have the component we thought... can happen in CLR variations primarily.
		if (loadComponents.Count > 0)
		{
			// Create base nodes
			rootNode = new SchemaNode(null, schema = new SchemaRootNode(cachedNamespaces));

			// Setup Basic Namespace Style
			cachedNamespaces.AddUsedNamespace(this.SchemaId, namespaceId, false);
			// Pre-load the Xsd namespace
			cachedNamespaces.AddUsedNamespace(1, 1, false);
			
			// Counts the clean components tried in the current pass. It starts at -1 so the first
			// pass runs, and the loop ends once a pass finds nothing clean, or after 10 passes.
			int circularReferenceTrapping = -1;
			// Holds clones that must appear again under another parent; ConvertComponent appends
			// to it while it is being walked.
			List<SchemaComponent> circularRefrenceBuffer = new List<SchemaComponent>(10);
			foreach (SchemaComponent node in allComponents)
			{
				// Seeds the buffer with a referenced, clean clone of each system component for
				// every merge placement that names it, scoped to that placement's parent.
				CircularCheck(node, mergedComponents, circularRefrenceBuffer);
			}

			// Circular reference handling.
			for (int circularLoop = 0; circularLoop < 10 && circularReferenceTrapping != 0; circularLoop++)
			{
				// Even passes walk both lists forward and odd passes backward. A forward pass
				// rereads the buffer's Count at each step, so clones appended during the pass are
				// placed in that same pass; a backward pass starts from the Count the buffer had
				// on entry.
				bool ltrAlternative = (circularLoop%2 == 0); // Tries to even out any recursive patterns.
				circularReferenceTrapping = 0;
				if (ltrAlternative)
				{
					for (int ltr = 0; ltr < loadComponents.Count; ltr++)
					{
						// Placed components are dirty and skipped, so later passes only retry
						// components whose scope parent was not yet in the tree.
						if (!loadComponents[ltr].IsDirty)
						{
							ConvertComponent(
								cachedNamespaces,
								rootNode,
								loadComponents[ltr], 
								cachedNamespaces.GetPlacements(), 
								mergedComponents, 	
								circularRefrenceBuffer);
							// The count grows for every clean component tried, whether or not it
							// was placed. Example: with list [A, B] and A scoped to B, the forward
							// pass misses A and places B (count 2), the backward pass places A
							// (1), and the next pass finds nothing (0).
							circularReferenceTrapping++;
						}
					}

					for (int ltr = 0; ltr < circularRefrenceBuffer.Count; ltr++)
					{
						if (!circularRefrenceBuffer[ltr].IsDirty)
						{
							ConvertComponent(
								cachedNamespaces,
								rootNode,
								circularRefrenceBuffer[ltr], 
								cachedNamespaces.GetPlacements(), 
								mergedComponents, 	
								circularRefrenceBuffer);
							circularReferenceTrapping++;
						}
					}
				}
				else 
				{
					for (int ltr = loadComponents.Count - 1; ltr >= 0; ltr--)
					{
						if (!loadComponents[ltr].IsDirty)
						{
							ConvertComponent(
								cachedNamespaces,
								rootNode,
								loadComponents[ltr], 
								cachedNamespaces.GetPlacements(), 
								mergedComponents, 	
								circularRefrenceBuffer);
							circularReferenceTrapping++;
						}
					}

					for (int ltr = circularRefrenceBuffer.Count - 1 ; ltr >= 0; ltr--)
					{
						if (!circularRefrenceBuffer[ltr].IsDirty)
						{
							ConvertComponent(
								cachedNamespaces,
								rootNode,
								circularRefrenceBuffer[ltr], 
								cachedNamespaces.GetPlacements(), 
								mergedComponents, 	
								circularRefrenceBuffer);
							circularReferenceTrapping++;
						}
					}
				}
			}

			// A nonzero count after the loop means the tenth pass still found clean components,
			// for example one whose scope parent never enters the tree, so the entry is treated as
			// unconvertible.
			if (circularReferenceTrapping > 0)
			{
				converted = false;
				return;
			}
		}

		// Nothing was loaded, so there is no tree to resolve or sort.
		if (schema == null)
		{
			converted = true;
			return;
		}

		// REFERENCES
		this.ResolveComponentReferences(
			cachedNamespaces, 
			mergedComponents,
			componentIds);

		// ADD USED NAMESPACES.
		AddUsedNamespaces(
			rootNode, 
			allComponents, 
			rootNode, 
			cachedNamespaces);

		// The root writes these as attributeFormDefault and elementFormDefault in its opening tag.
		schema.AttributeFormQualified = cachedNamespaces.AttributeDefaultQualified;
		schema.ElementFormQualified = cachedNamespaces.ElementDefaultQualified;

		// SORT THE NODES BY LEVEL (FLATTENED ALPHABETICAL)
		rootNode.SortChildren(new NodeOrderComparer(), false);
		
		// Proceeds with the rendering of the Xml Schema
		converted = true;
	}


	/// <summary>
	/// Walks the tree post-order, so every child is processed before its parent gets its own
	/// base-type pass. forcedNamespace is true unless the node is a SchemaType with attribute form
	/// qualified and element form unqualified; even then, a ModelGroup child or having no children
	/// forces it. A forced node never gets a sequence inserted by the overload below.
	/// </summary>
	private static void AddUsedNamespaces(SchemaNode writeParent, 
		IEnumerable<SchemaComponent> allComponents, 
		SchemaNode rootNode,
		NamespaceContextBase xsdRenderCache)
	{
		// Recursively search the tree.
		bool forcedNamespace = (writeParent.Component.GetType() != typeof(SchemaType) || 
			!((SchemaType)writeParent.Component).AttributeFormQualified  ||
			((SchemaType)writeParent.Component).ElementFormQualified);
		// Once forced, the flag stays true for the remaining children.
		foreach (SchemaNode addNamespaces in writeParent.ChildNodes)
		{
			if (!forcedNamespace)
				forcedNamespace = (addNamespaces.Component.GetType() == typeof(ModelGroup));

			AddUsedNamespaces(addNamespaces, allComponents, rootNode, xsdRenderCache);
		}
		// With no children the sequence branch below is skipped, which also keeps that overload
		// from reading writeParent[0] on an empty node.
		if (writeParent.ChildNodes.Count == 0)
			forcedNamespace = true;

		AddUsedNamespaces(writeParent, allComponents, rootNode, xsdRenderCache, forcedNamespace);
	}

	/// <summary>
	/// Gives a node that has a BaseId its TypeInfo reference. For unforced nodes whose ComponentRef
	/// is a SchemaType derived by 'R' or 'X', with attribute form qualified and element form
	/// unqualified, it also inserts an empty sequence ModelGroup as the first child. Nodes with
	/// BaseId 0 are left untouched.
	/// </summary>
	private static void AddUsedNamespaces(SchemaNode writeParent, 
		IEnumerable<SchemaComponent> allComponents, 
		SchemaNode rootNode,
		NamespaceContextBase xsdRenderCache, bool forcedNamespace)
	{
		// Check to see if this is a derived complex type.
		bool isXmlComplexType = (writeParent.ComponentRef != null && 
			writeParent.ComponentRef.GetType() == typeof(SchemaType) &&
			((SchemaType)writeParent.ComponentRef).AttributeFormQualified && 
			!((SchemaType) writeParent.ComponentRef).ElementFormQualified && 
			(((SchemaType) writeParent.ComponentRef).Derivation == 'R' ||
			((SchemaType) writeParent.ComponentRef).Derivation == 'X'));
		bool isExtension = isXmlComplexType && 
			((SchemaType) writeParent.ComponentRef).Derivation == 'X';

		SchemaNode joinSubstitution;
		// Base ids above 65535 are looked up in the built tree; smaller nonzero ids are looked up
		// among the system components further down.
		if (writeParent.Component.BaseId > 65535)
		{
			// Ref to Extension Components
			joinSubstitution = GetReferenceNode(rootNode, 
				writeParent.Component.BaseId);
			// If the base is not in the tree, the node keeps no TypeInfo and gets no sequence.
			if (joinSubstitution == null)
				return;

			writeParent.Component.TypeInfo = 
				new QualifiedNameReference(
				joinSubstitution.Component, 
				xsdRenderCache);
			// An 'X' derivation at Level 0 is excluded, so at the top level only 'R' derivations
			// get a sequence, while deeper nodes get one for either.
			if (!forcedNamespace && 
				isXmlComplexType && 
				writeParent.Component.ComponentId > 65535 &&
				(!isExtension || writeParent.Level != 0))
			{
				writeParent.AddChildFirst(
					new SchemaNode( 
					writeParent, 
					ModelGroup.CreateSequence(xsdRenderCache)));
			}
			return;
		}

		// Element and Type not extensions
		if (writeParent.Component.BaseId != 0)
		{
			// Only the first system component with the matching id is used.
			foreach(SchemaComponent addNamespace in allComponents)
			{
				if (addNamespace.ComponentId == writeParent.Component.BaseId) 
				{
					writeParent.Component.TypeInfo = 
						new QualifiedNameReference(
						addNamespace, 
						xsdRenderCache);
					if (!forcedNamespace && 
						isXmlComplexType && 
						writeParent.Component.ComponentId > 65535)
					{
						// Below level 0 the first child must have a non-negative id, so a node
						// whose first slot is still a PlaceNode placeholder (id -1) gets no
						// sequence.
						if ((writeParent.Level == 0 || 
							(writeParent.Level > 0 && writeParent[0].Component.ComponentId >= 0)) &&
							(!isExtension || writeParent.Level != 0))
						{
							writeParent.AddChildFirst(
								new SchemaNode(
								writeParent, 
								ModelGroup.CreateSequence(xsdRenderCache)));
						}
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Searches depth-first, parent before children, and returns the first node with that id whose
	/// component is not IsReferenced, so referenced clones are never chosen as targets; returns
	/// null when none matches.
	/// </summary>
	private static SchemaNode GetReferenceNode(SchemaNode node, int referenceId)
	{
		if (node.Component.ComponentId == referenceId && !node.Component.IsReferenced)
			return node;

		foreach (SchemaNode child in node.ChildNodes)
		{
			SchemaNode isFound = GetReferenceNode(child, referenceId);
			if (isFound != null)
				return isFound;
		}
		return null;
	}

	/// <summary>
	/// Puts node under parent. If a placement list exists for the key "parentId:nodeId"
	/// (mergedComponents is checked before referencesResolved), the node goes into each listed
	/// 1-based slot: the first slot gets the node itself and each further slot an IsMarked copy.
	/// Otherwise the node is appended. Every placed node is marked dirty.
	/// </summary>
	private static void PlaceNode(SchemaNode parent, SchemaNode node,
		IDictionary<string, List<ComponentPlacement>> referencesResolved,
		IDictionary<string, List<ComponentPlacement>> mergedComponents)
	{
		string placementKey = parent.Component.ComponentId + ":" + node.Component.ComponentId;
		List<ComponentPlacement> placements;
		if (mergedComponents.TryGetValue(placementKey, out placements) || 
			referencesResolved.TryGetValue(placementKey, out placements))
		{
			for (int placement = 0; placement < placements.Count; placement++)
			{
				SchemaNode placeNode;
				if (placement == 0)
					placeNode = node;
				else
				{
					placeNode = SchemaNode.CreateCopy(node);
					placeNode.Component.IsMarked = true;
				}

				// The component's Order is set to its slot number; reference resolution later
				// matches Order against placement ids.
				int position = placements[placement].GetPlacementId();
				placeNode.Component.Order = position;
				IList<SchemaNode> children = parent.ChildNodes;
				// A slot inside the list overwrites what is there, such as a placeholder. Example:
				// with 1 child and position 4, two placeholders fill slots 2 and 3 and the node is
				// appended as slot 4.
				if (position <= children.Count)
					children[position - 1] = placeNode;
				else
				{
					// Pad the gap with empty placeholders.
					for (int fill = children.Count; fill < position - 1; fill++)
						children.Add(new SchemaNode(null, new SchemaComponent(-1)));
					children.Add(placeNode);
				}
				placeNode.Component.IsDirty = true;
			}
			return;
		}

		parent.AddChild(node);
		node.Component.IsDirty = true;
	}

	/// <summary>
	/// Indexes only SchemaType components by id; on a duplicate id, Add throws ArgumentException,
	/// which is caught, so the first one seen is kept.
	/// </summary>
	private static void IndexNodes(IEnumerable<SchemaComponent> components, 
		IDictionary<int, SchemaType> indexedTypes)
	{
		foreach (SchemaComponent component in components)
		{
			Type componentType = component.GetType();
			try
			{
				if (componentType == typeof(SchemaType))
					indexedTypes.Add(component.ComponentId, (SchemaType) component);
			}
			catch (ArgumentException){}
		}
	}

	/// <summary>
	/// Links the placed tree together. It indexes tree components by id, assigns facet collections
	/// to complex types, and applies each placement to attributes, model groups, complex types,
	/// elements and wildcards. Model group compositors are set last. Wherever both are used, tree
	/// types are searched before system types.
	/// </summary>
	private void ResolveComponentReferences(SchemaNamespaceContext rendered, 
		IDictionary<string, List<ComponentPlacement>> addReferences, 
		IList<int> localReferences)
	{
		// A bit of an expensive operation but needed.
		Dictionary<int, List<SchemaElement>> elementReferences =
			new Dictionary<int, List<SchemaElement>>(10);
		Dictionary<int, SchemaType> complexTypes =
			new Dictionary<int, SchemaType>(10);
		Dictionary<int, SchemaType> indexedTypes =
			new Dictionary<int, SchemaType>(10);
		Dictionary<int, List<ModelGroup>> modelGroups  =
			new Dictionary<int, List<ModelGroup>>(10);
		Dictionary<int, List<SchemaAttribute>> attributes =
			new Dictionary<int, List<SchemaAttribute>>(10);
		Dictionary<int, List<Wildcard>> wildcards =
			new Dictionary<int, List<Wildcard>>(10);

		IndexTypes(
			rootNode, 
			elementReferences, 
			complexTypes, 
			modelGroups, 
			attributes, 
			wildcards);

		// System types are indexed separately so base-type and attribute-type lookups can reach
		// types that are not in this tree.
		IndexNodes(rendered.GetSystemContext().GetSystemComponents(), indexedTypes);

		// Get State Information
		Dictionary<int, FacetCollection> resolvedState = rendered.LoadComponentGroups(localReferences);
		Dictionary<int, FacetCollection> localState = rendered.GetFacets();

		// Resolve State
		foreach (int resolveState in complexTypes.Keys)
		{
			FacetCollection resolvesTo;
			// Facets from the context take precedence over those loaded for the local ids; the
			// SchemaType's Particle receives the whole collection.
			if (localState.TryGetValue(resolveState, out resolvesTo) || 
				resolvedState.TryGetValue(resolveState, out resolvesTo))
			{
				SchemaType resolveMe;
				if (complexTypes.TryGetValue(resolveState, out resolveMe))
					resolveMe.Particle = resolvesTo;
			}

		}

		// Resolve References
		foreach (string resolveType in rendered.GetPlacements().Keys)
		{
			List<ComponentPlacement> resolveReferences;
			// Only the first placement of each context list is applied here, and no base-type
			// links are made from these lists.
			if (rendered.GetPlacements().TryGetValue(resolveType, out resolveReferences))
			{					
				ConvertAttributeReference(resolveReferences[0], rendered, attributes, complexTypes, indexedTypes);
				ConvertModelGroupReference(rendered, resolveReferences[0], modelGroups);
				ConvertToComplexTypesReference(rendered, resolveReferences[0], complexTypes, elementReferences);
				ConvertElementReference(rendered, resolveReferences[0], elementReferences);
				ConvertWildcardReference(resolveReferences[0], wildcards);
			}
		}
		foreach (string resolveType in addReferences.Keys)
		{
			List<ComponentPlacement> resolveReferences;
			if (addReferences.TryGetValue(resolveType, out resolveReferences))
			{
				// Every placement of the merged lists is applied, including base-type links and
				// complex-type links against system types.
				foreach(ComponentPlacement resolveMe in resolveReferences) 
				{
					ConvertAttributeReference(resolveMe, rendered, attributes, complexTypes, indexedTypes);
					ConvertModelGroupReference(rendered, resolveMe, modelGroups);						
					ConvertBaseTypeReference(rendered, resolveMe, complexTypes, indexedTypes);
					ConvertToComplexTypesReference(rendered, resolveMe, complexTypes, elementReferences);
					ConvertToComplexTypesReference(rendered, resolveMe, indexedTypes, elementReferences);
					ConvertElementReference(rendered, resolveMe, elementReferences);
					ConvertWildcardReference(resolveMe, wildcards);
				}
			}
		}

		// Resolve Model Group Compositors
		Dictionary<int, CompositorEntry> elementAttributes = rendered.LoadComponentAttributes(localReferences);
		foreach (int resolveRef in modelGroups.Keys)
		{
			CompositorEntry resolveAttributes;
			// Compositors from the context win over those loaded for the local ids, and every
			// model group copy that shares the id gets the same kind.
			if (rendered.GetCompositors().TryGetValue(resolveRef, out resolveAttributes) || 
				elementAttributes.TryGetValue(resolveRef, out resolveAttributes))
			{
				List<ModelGroup> modelGroupReference;
				if (modelGroups.TryGetValue(resolveRef, out modelGroupReference))
					foreach (ModelGroup resolveMe in modelGroupReference)
					{
						resolveMe.GroupKind = resolveAttributes.Compositor;
					}
			}
		}
	}

	/// <summary>
	/// Sets Scope on each wildcard with the placed id whose Order equals the placement's slot.
	/// </summary>
	private static void ConvertWildcardReference(ComponentPlacement convertReference, 
		IDictionary<int, List<Wildcard>> wildcards) 
	{
		List<Wildcard> assignedWildcards;
		if (wildcards.TryGetValue(convertReference.GetPlacedComponentId(), out assignedWildcards))
			foreach (Wildcard assign in assignedWildcards)
			{
				if (((SchemaComponent)assign).Order == convertReference.GetPlacementId()) 
				{
					assign.Scope = convertReference;
				}
			}
	}

	/// <summary>
	/// Copies of an element share its id, so ScopeId and Order together pick out the one copy this
	/// placement describes.
	/// </summary>
	private static void ConvertElementReference(NamespaceContextBase rendered, 
		ComponentPlacement addReference, 
		IDictionary<int, List<SchemaElement>> elementReferences)
	{
		List<SchemaElement> assignElements;
		if (elementReferences.TryGetValue(addReference.GetPlacedComponentId(), out assignElements))
			foreach (SchemaElement convertRef in assignElements)
			{
				// In a placement, GetComponentId holds the parent id and GetPlacementId holds the
				// 1-based order that must match.
				if (((SchemaComponent)convertRef).ScopeId == addReference.GetComponentId() && 
					((SchemaComponent)convertRef).Order == addReference.GetPlacementId()) 
				{
					convertRef.Scope = addReference;
					rendered.AddUsedNamespace(((SchemaComponent)convertRef).CollectionId, ((SchemaComponent)convertRef).NamespaceId, false);
				}
			}
	}

	/// <summary>
	/// Handles two shapes of placement. When both the parent id and the placed id are complex types
	/// in the given index, the placed type is added once as a child of the parent and nothing else
	/// happens. Otherwise, when the placed id is a type and the parent id is an element, each
	/// element with that id gets the type as TypeDefinition if the type's Order equals the slot.
	/// Because that check is on the type, either all of those elements get it or none do.
	/// </summary>
	private static void ConvertToComplexTypesReference(NamespaceContextBase rendered,
		ComponentPlacement addReference,
		IDictionary<int, SchemaType> complexTypes,
		IDictionary<int, List<SchemaElement>> elementReferences)
	{
		SchemaType fromComplexType;
		SchemaType toComplexType;
		if (complexTypes.TryGetValue(addReference.GetComponentId(), out fromComplexType) && 
			complexTypes.TryGetValue(addReference.GetPlacedComponentId(), out toComplexType))
		{
			fromComplexType.AddChildIfAbsent(toComplexType);
			return;
		}

		List<SchemaElement> assignAddressable;
		if (complexTypes.TryGetValue(addReference.GetPlacedComponentId(), out fromComplexType) &&
			elementReferences.TryGetValue(addReference.GetComponentId(), out assignAddressable))
		{
			foreach(SchemaElement assign in assignAddressable)
			{
				if (((SchemaComponent)fromComplexType).Order == addReference.GetPlacementId()) 
				{
					assign.TypeDefinition = fromComplexType;
					rendered.AddUsedNamespace(((SchemaComponent)fromComplexType).CollectionId, ((SchemaComponent)fromComplexType).NamespaceId, false);
				}
			}
		}
	}

	/// <summary>
	/// Links a type to its base: the parent and placed ids are each looked up in tree types first,
	/// then in system types, and both namespaces are registered.
	/// </summary>
	private static void ConvertBaseTypeReference(NamespaceContextBase rendered,
		ComponentPlacement addReference,
		IDictionary<int, SchemaType> complexTypes,
		IDictionary<int, SchemaType> indexedTypes)
	{
		SchemaType convertTo;
		if (complexTypes.TryGetValue(addReference.GetComponentId(), out convertTo) || 
			indexedTypes.TryGetValue(addReference.GetComponentId(), out convertTo)) 
		{
			SchemaType convertMe;
			if (complexTypes.TryGetValue(addReference.GetPlacedComponentId(), out convertMe) || 
				indexedTypes.TryGetValue(addReference.GetPlacedComponentId(), out convertMe)) 
			{
				convertTo.AddChildIfAbsent(convertMe);
				rendered.AddUsedNamespace(((SchemaComponent)convertTo).CollectionId, ((SchemaComponent)convertTo).NamespaceId, false);
				rendered.AddUsedNamespace(((SchemaComponent)convertMe).CollectionId, ((SchemaComponent)convertMe).NamespaceId, false);
			}
		}
	}

	/// <summary>
	/// Model groups are matched by scope only, with no Order check, so every copy scoped to the
	/// placement's parent receives it.
	/// </summary>
	private static void ConvertModelGroupReference(NamespaceContextBase rendered, 
		ComponentPlacement convertReference, 
		IDictionary<int, List<ModelGroup>> modelGroups) 
	{
		List<ModelGroup> assignGroup;
		if (modelGroups.TryGetValue(convertReference.GetPlacedComponentId(), out assignGroup))
			foreach (ModelGroup assign in assignGroup)
			{
				if (((SchemaComponent)assign).ScopeId == convertReference.GetComponentId()) 
				{
					assign.Scope = convertReference;
					rendered.AddUsedNamespace(((SchemaComponent)assign).CollectionId, ((SchemaComponent)assign).NamespaceId, false);
				}
			}
	}

	/// <summary>
	/// Makes two independent matches. Attributes whose id is the placement's parent id get a
	/// qualified-name reference to the placed type when the type's Order equals the slot, and their
	/// namespace is registered with the flag set to true, as for attributes. Attributes whose id is
	/// the placed id get Scope when both ScopeId and Order match.
	/// </summary>
	private static void ConvertAttributeReference(ComponentPlacement addReference, 
		NamespaceContextBase rendered, 
		IDictionary<int, List<SchemaAttribute>> attributes,
		IDictionary<int, SchemaType> complexTypes,
		IDictionary<int, SchemaType> indexedTypes)			
	{
		List<SchemaAttribute> assignAttributes;
		if (attributes.TryGetValue(addReference.GetComponentId(), out assignAttributes))
		{
			// To Indexed Schema
			SchemaType toIndexed;
			if (complexTypes.TryGetValue(addReference.GetPlacedComponentId(), out toIndexed) || 
				indexedTypes.TryGetValue(addReference.GetPlacedComponentId(), out toIndexed))
			{
				foreach(SchemaAttribute assign in assignAttributes)
				{
					if (((SchemaComponent)toIndexed).Order == addReference.GetPlacementId())
					{
						assign.TypeInfo = new QualifiedNameReference(toIndexed, rendered);
						rendered.AddUsedNamespace(((SchemaComponent)assign).CollectionId, ((SchemaComponent)assign).NamespaceId, true);
					}
				}
			}
		}

		if (attributes.TryGetValue(addReference.GetPlacedComponentId(), out assignAttributes))
			foreach (SchemaAttribute assign in assignAttributes)
			{
				if (((SchemaComponent)assign).ScopeId == addReference.GetComponentId() && 
					((SchemaComponent)assign).Order == addReference.GetPlacementId()) 
				{
					assign.Scope = addReference;
				}
			}			
	}

	/// <summary>
	/// Post-order walk that groups tree components by id. Elements, wildcards, model groups and
	/// attributes go into lists, because copies share an id; complex types are kept as a single
	/// first-seen entry. Any other component type, including the root, is ignored.
	/// </summary>
	private static void IndexTypes(SchemaNode rootNode, 
		IDictionary<int, List<SchemaElement>> elementReferences, 
		IDictionary<int, SchemaType> complexTypes, 
		IDictionary<int, List<ModelGroup>> modelGroups, 
		IDictionary<int, List<SchemaAttribute>> attributes, 
		IDictionary<int, List<Wildcard>> wildcards)
	{
		// Recursively search the tree.
		foreach (SchemaNode findComponents in rootNode.ChildNodes)
			IndexTypes(findComponents, elementReferences, complexTypes, modelGroups, attributes, wildcards);
		
		if (rootNode.Component != null)
		{
			Type componentType = rootNode.Component.GetType();
			try
			{
				if (componentType == typeof(SchemaElement))
				{
					// Element
					List<SchemaElement> references;
					if (elementReferences.TryGetValue(rootNode.Component.ComponentId, out references))
						references.Add((SchemaElement) rootNode.Component);
					else
					{
						references = new List<SchemaElement>(2);
						references.Add((SchemaElement) rootNode.Component);
						elementReferences.Add(rootNode.Component.ComponentId, references);
					}
				}
				else if (componentType == typeof(Wildcard))
				{
					// Wildcard
					List<Wildcard> componentList;
					if (wildcards.TryGetValue(rootNode.Component.ComponentId, out componentList))
						componentList.Add((Wildcard) rootNode.Component);
					else
					{
						componentList = new List<Wildcard>(2);
						componentList.Add((Wildcard) rootNode.Component);
						wildcards.Add(rootNode.Component.ComponentId, componentList);
					}
				}
				else if (componentType == typeof(SchemaType))
				{
					// Complex Type
					if (!complexTypes.ContainsKey(rootNode.Component.ComponentId))
						complexTypes.Add(rootNode.Component.ComponentId, (SchemaType) rootNode.Component); 
				}
				else if (componentType == typeof(ModelGroup))
				{
					// Model Group
					List<ModelGroup> references;
					if (modelGroups.TryGetValue(rootNode.Component.ComponentId, out references))
						references.Add((ModelGroup) rootNode.Component);
					else
					{
						references = new List<ModelGroup>(2);
						references.Add((ModelGroup) rootNode.Component);
						modelGroups.Add(rootNode.Component.ComponentId, references);
					}
				}
				else if (componentType == typeof(SchemaAttribute))
				{
					// Attribute
					List<SchemaAttribute> assignAttribute;
					if (attributes.TryGetValue(rootNode.Component.ComponentId, out assignAttribute))
						assignAttribute.Add((SchemaAttribute) rootNode.Component);
					else
					{
						assignAttribute = new List<SchemaAttribute>(2);
						assignAttribute.Add((SchemaAttribute) rootNode.Component);
						attributes.Add(rootNode.Component.ComponentId, assignAttribute);
					}
				}
			}
			catch (ArgumentException){}
		}
	}


	/// <summary>
	/// For every merge placement whose placed id is this component, adds a clone scoped to that
	/// placement's parent and marked IsReferenced and clean. Example: two placements under parents
	/// 70001 and 70002 that both name the component yield two clones, with ScopeId 70001 and 70002.
	/// </summary>
	private static void CircularCheck(SchemaComponent node,
		IDictionary<string, List<ComponentPlacement>> mergedComponents,
		ICollection<SchemaComponent> circularred)
	{
		foreach(string cKey in mergedComponents.Keys)
		{
			List<ComponentPlacement> resolver;
			if (mergedComponents.TryGetValue(cKey, out resolver))
			{
				foreach (ComponentPlacement addCircularRef in resolver)
				{
					if (addCircularRef.GetPlacedComponentId() == node.ComponentId)
					{
						SchemaComponent mergedRef = SchemaComponent.CloneByType(node);
						mergedRef.ScopeId = addCircularRef.GetComponentId();
						mergedRef.IsReferenced = true;
						mergedRef.IsDirty = false;
						circularred.Add(mergedRef);
					}
				}
			}
		}
	}

	/// <summary>
	/// Places one component and marks it dirty once it is handled, so later passes skip it.
	/// Components from another collection are marked referenced and their namespace is registered.
	/// A top-level, non-type, unreferenced component queues one referenced clone per merge
	/// placement into orphans and, if it belongs to the default schema and namespace, goes straight
	/// under writeParent. Unreferenced components from another namespace are marked dirty without
	/// being placed. Scoped components go under their scope node, or stay clean for a later pass if
	/// that node is not in the tree yet.
	/// </summary>
	private static void ConvertComponent(SchemaNamespaceContext rendered,
		SchemaNode writeParent, 
		SchemaComponent writeComponent,
		IDictionary<string, List<ComponentPlacement>> referencesResolved, 
		IDictionary<string, List<ComponentPlacement>> mergedComponents,
		ICollection<SchemaComponent> orphans)
	{
		if (writeComponent.CollectionId != rendered.GetDefaultSchema())
		{
			writeComponent.IsReferenced = true;
			rendered.AddUsedNamespace(
				    writeComponent.CollectionId,
				    writeComponent.NamespaceId,
				    writeComponent is SchemaAttribute);
		}

		// Find merges
		if (writeComponent.IsTopLevel && 
			writeComponent.GetType() != typeof (SchemaType) &&
			!writeComponent.IsReferenced)
		{
			foreach(string mergeKey in mergedComponents.Keys)
			{
				List<ComponentPlacement> resolver;
				if (mergedComponents.TryGetValue(mergeKey, out resolver))
				{
					foreach (ComponentPlacement addOrphan in resolver)
					{
						if (addOrphan.GetPlacedComponentId() == writeComponent.ComponentId)
						{
							SchemaComponent copyNode = SchemaComponent.CloneByType(writeComponent);
							copyNode.ScopeId = addOrphan.GetComponentId();
							copyNode.IsReferenced = true;
							copyNode.IsDirty = false;
							orphans.Add(copyNode);
						}
					}
				}
			}

			// A top-level component outside the default schema or namespace falls through to the
			// checks below.
			if (writeComponent.CollectionId == rendered.GetDefaultSchema() && 
				writeComponent.NamespaceId == rendered.GetDefaultNamespace())
			{
				PlaceNode(writeParent, new SchemaNode(writeParent, writeComponent), referencesResolved, mergedComponents);
				writeComponent.IsDirty = true;
				return;
			}				
		}

		// Continue with write but stop components that should not be referenced.
		if (writeComponent.NamespaceId != rendered.GetDefaultNamespace() && 
			!writeComponent.IsReferenced)
		{
			writeComponent.IsDirty = true;
			return;
		}

		// Trim for circular references
		SchemaNode thisParent = writeParent;
		// A ScopeId above 65535 names a parent component in the tree; smaller scopes place the
		// component directly under writeParent.
		if (writeComponent.ScopeId > 65535)
		{
			thisParent = GetReferenceNode(writeParent, 
				writeComponent.ScopeId);
			if (thisParent == null)
				return;
		}

		SchemaNode writeNode = new SchemaNode(thisParent, writeComponent);
		PlaceNode(thisParent, writeNode, referencesResolved, mergedComponents);
		writeComponent.IsDirty = true;
	}
}
