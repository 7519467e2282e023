/*
 * Lets a property grid expand an object into its individual member properties.
 */
using System.ComponentModel;

internal class StyleConverter : ExpandableObjectConverter
{
	public StyleConverter()
	{
	}
}
