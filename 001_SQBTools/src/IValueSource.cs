/// <summary>
/// Gives the value of a named property; save is false when the object has no row to give.
/// </summary>
internal interface IValueSource
{
	object GetTheValue(string propertyName, out bool save);
}
