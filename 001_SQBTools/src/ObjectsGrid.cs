using System;
using System.Windows.Forms;

/// <summary>
/// A DataGridView in virtual mode over a GridDataSource2: one text column per source column,
/// values fetched as cells are drawn, and a click on a header sorts by that column (again to
/// reverse).
/// </summary>
internal class ObjectsGrid : DataGridView
{
	private GridDataSource2 source;
	private int sortColumn = -1;
	private bool sortAscending = true;

	public ObjectsGrid()
	{
		VirtualMode = true;
	}

	public GridDataSource2 GetDataSource()
	{
		return source;
	}

	/// <summary>
	/// A null source empties the grid.
	/// </summary>
	public void SetDataSource(GridDataSource2 value)
	{
		if (source != null)
		{
			source.DataChanged -= OnDataChanged;
		}
		source = value;
		sortColumn = -1;
		Rows.Clear();
		Columns.Clear();
		if (source == null)
		{
			return;
		}
		for (int i = 0; i < source.ColumnCount; i++)
		{
			DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
			column.HeaderText = source.GetColumnName(i);
			column.SortMode = DataGridViewColumnSortMode.Programmatic;
			Columns.Add(column);
		}
		source.DataChanged += OnDataChanged;
		RowCount = source.RowCount;
	}

	private void OnDataChanged(object sender, EventArgs e)
	{
		if (RowCount != source.RowCount)
		{
			Rows.Clear();
			RowCount = source.RowCount;
		}
		Invalidate();
	}

	protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
	{
		if (source != null)
		{
			e.Value = source.GetValueForCell(e.ColumnIndex, e.RowIndex);
		}
		base.OnCellValueNeeded(e);
	}

	protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
	{
		if (source != null && e.ColumnIndex >= 0)
		{
			sortAscending = e.ColumnIndex != sortColumn || !sortAscending;
			sortColumn = e.ColumnIndex;
			source.SetSortColumn(sortColumn, sortAscending);
			Columns[sortColumn].HeaderCell.SortGlyphDirection = sortAscending ? SortOrder.Ascending : SortOrder.Descending;
		}
		base.OnColumnHeaderMouseClick(e);
	}
}
