using System;

/// <summary>
/// The rows and columns a virtual-mode ObjectsGrid shows: cell values by position, sorting by a
/// column, and a DataChanged event when the rows change.
/// </summary>
internal abstract class GridDataSource2
{
	public event EventHandler DataChanged;

	public abstract int ColumnCount { get; }

	public abstract int RowCount { get; }

	public abstract object GetValueForCell(int colInx, int rowInx);

	public abstract void SetSortColumn(int colInx, bool ascending);

	public virtual string GetColumnName(int colInx)
	{
		return string.Empty;
	}

	protected void FireDataChanged()
	{
		EventHandler handler = DataChanged;
		if (handler != null)
		{
			handler(this, EventArgs.Empty);
		}
	}
}
