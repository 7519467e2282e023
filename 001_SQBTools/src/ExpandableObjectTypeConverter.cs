using System;
using System.ComponentModel;

/// <summary>
/// Type converter that lets a nested style object be expanded in a property grid.
/// </summary>
internal class ExpandableObjectTypeConverter : System.ComponentModel.ExpandableObjectConverter
{
}
