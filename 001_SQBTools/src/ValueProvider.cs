/*
 * Adapts a simpler GetTheValue(propertyName, out save) to ValueBinder.GetValue, ignoring the table
 * definition and turning a refused value into null with saveMe false.
 */
using System;

internal abstract class ValueProvider : ValueBinder, IValueSource
{
	public abstract object GetTheValue(string propertyName, out bool save);

	public override object GetValue(string propertyName, TableDefinition2 tblDefn, out bool saveMe)
	{
		saveMe = true;
		try
		{
			bool save;
			object theValue = this.GetTheValue(propertyName, out save);
			if (!save)
			{
				saveMe = false;
				return null;
			}
			return theValue;
		}
		catch (Exception ex)
		{
			if (ex is OutOfMemoryException)
			{
				throw;
			}
		}
		return null;
	}

	protected ValueProvider()
	{
	}
}
