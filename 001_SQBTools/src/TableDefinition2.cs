using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

/// <summary>
/// a column collection associated with a table or view/proc
/// </summary>
internal sealed class TableDefinition2 : List<ColumnDefinition2> 
{
	private Dictionary <string, int> cachedOrdinal;

	internal Dictionary <string, int> ColumnIndexes {get {return this.cachedOrdinal;}}
    
	/// <summary>
	/// Only the first call builds the index; later calls with different names are ignored. A
	/// duplicate name throws ArgumentException.
	/// </summary>
	internal void BuildIndex (string [] cNames)
	{
		if (this.cachedOrdinal == null)
		{
			this.cachedOrdinal = new Dictionary <string, int> (cNames.Length);
			for (int i = 0; i < cNames.Length; i++)
			{
				this.cachedOrdinal.Add(cNames[i], i);
			}
		}
	}

	/// <summary>
	/// Like BuildIndex, this runs once per definition, so every result set read later reuses the
	/// first set's ordinals. Empty field names are skipped.
	/// </summary>
	internal void BuildIndexFromReader (AbstractDataReader dataReader) 
	{
		if (this.cachedOrdinal == null)
		{
			int numFields = dataReader.FieldCount;
			this.cachedOrdinal = new Dictionary <string, int> (numFields);
			for (int i = 0; i < numFields; i++)
			{
				string fieldName = dataReader.GetFieldName (i);

                if (!String.IsNullOrEmpty(fieldName))
                    this.cachedOrdinal.Add(fieldName, i);
			}
		}
	}

	/// <summary>
	/// The position of each column in this list becomes the ordinal ColumnTypeReader uses to find
	/// its declared type.
	/// </summary>
	internal AbstractDataReader CreateReader(ObjectSource queryer) 
	{
		IList<IndexedColumn> tdc = new List<IndexedColumn>();

        int i = 0;
	    foreach (ColumnDefinition2 myColDef in this)
		{
            tdc.Add(new IndexedColumn(i, myColDef));
            i++;
		}
		
		return ColumnTypeReader.Create (tdc, BindingDataReader.Create (queryer));
	}

	// this class is used to construct an instance of a derived IDataReader class, to update later columns
	// with their column value.  not that this code was ever a priori obvious...
	internal struct IndexedColumn
	{
		internal readonly int Index;
		internal readonly ColumnDefinition2 Column;

		internal IndexedColumn (int i, ColumnDefinition2 tabComp) 
		{this.Index = i;this.Column = tabComp;}

	}
}
