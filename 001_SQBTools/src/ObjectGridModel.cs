internal partial class ObjectGridModel : GridDataSource2 {
    /// <summary>
    /// Rows shown by the grid, in display order; SetObjects replaces the whole list and
    /// SetSortColumn reorders it in place.
    /// </summary>
    private System.Collections.Generic.List<DependencyReference> m_objects = new System.Collections.Generic.List<DependencyReference>();
     //==============================================================
    #region BaseDataStore Implementation
 //==============================================================
    public override int ColumnCount {
        get { return 3; }
    }
    //---------------------------------------------
    public override int RowCount {
        get { return m_objects.Count; }
    }
    //---------------------------------------------
    public override object GetValueForCell(int colInx, int rowInx) {
        // An out-of-range row yields null instead of throwing; with 3 objects, row 3 or row -1
        // both return null.
        if (rowInx >= m_objects.Count || rowInx < 0)
            return null;
        return GetColumnValue(m_objects[rowInx], colInx);
    }
 //==============================================================
    public void SetObjects(System.Collections.Generic.IList<DependencyReference> objects) {
        // Copies the caller's list, so later changes to that list do not reach the grid; a null
        // argument throws from the List constructor.
        m_objects = new System.Collections.Generic.List<DependencyReference>(objects);
        // Notify only after the new list is in place, so RowCount and cell values are read from
        // the new rows.
        FireDataChanged();
    }
 //==============================================================
    public override void SetSortColumn(int colInx, bool ascending) {
        // Rows are sorted by the displayed text of the chosen column, not by the underlying
        // values, so the Type column sorts by folder name.
        m_objects.Sort((left, right) => {
                     string leftText = GetColumnValue(left, colInx).ToString();
                     string rightText = GetColumnValue(right, colInx).ToString();
                     // string.CompareTo is a culture-sensitive comparison; in ascending order, the
                     // empty text in column 2 sorts before "Depends on other objects".
                     int result = leftText.CompareTo(rightText);
                     // Descending order negates the comparison; List.Sort is not stable, so rows
                     // with equal text may change relative order.
                     if (!ascending)
                         return -result;
                     return result;
                 });
        FireDataChanged();
    }
    #endregion
    //---------------------------------------------
    /// <summary>
    /// Column 0 is the object's qualified name, 1 its kind, 2 whether it depends on other objects.
    /// </summary>
    private static object GetColumnValue(DependencyReference obj, int colInx) {
        switch (colInx) {
            case 0:
                return obj.QualifiedName;
            case 1:
                return ImageCatalog.GetFolderName(obj.TypeInDatabase);
            case 2:
                // The flag is turned into text so that the cell and the sort both use the same
                // string.
                return obj.HasDependencies ? "Depends on other objects" : string.Empty;
        }
        return null;
    }
    //---------------------------------------------
    public override string GetColumnName(int colInx) {
        // Headers must match the column order in GetColumnValue.
        switch (colInx) {
            case 0:
                return "Object";
            case 1:
                return "Type";
            case 2:
                return "Dependencies";
        }
        return string.Empty;
    }
}
