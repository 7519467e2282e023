using System.Collections.Generic;

/// <summary>
///   Structure to hold a complex types facet state.
/// </summary>
internal sealed class FacetCollection : List<FacetEntry>
{
	private readonly int facetId;

	internal FacetCollection(int facetId)
	{
		this.facetId = facetId;
	}

	/// <summary>
	/// Adds the specified facet.
	/// </summary>
	/// <param name="facet">The facet.</param>
	internal void AddFacet(FacetEntry facet)
	{
		this.Add(facet);
	}

	/// <summary>
	/// Gets the id.
	/// </summary>
	/// <value>The id.</value>
	internal int FacetId 
	{
		get { return facetId; }
	}

	/// <summary>
	/// Writes the facets.
	/// </summary>
	/// <param name="appendTo">The write context.</param>
	internal void WriteFacets(WriteContext appendTo)
	{
		// Facets are written in the order they were added. An empty collection writes nothing.
		foreach(FacetEntry append in this)
		{
			append.WriteFacet(appendTo);
		}
	}
}
