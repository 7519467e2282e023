/*
 * Serves as the base for rowset layouts. Derived classes supply the fixed, variable and sparse
 * column arrays, and the base derives everything else from them when asked. AllColumns joins the
 * three lists. ColumnCount, FixedDataLength and MaxColumn are recomputed from them on every read.
 * MaxBaseColumn and VariableColumnOffsets are computed once and cached. Derived classes set
 * RowsetId, FirstIam and the hidden-column flag through the protected members.
 */
using System;
using System.Collections.Generic;

internal abstract class RowsetSchemaBase {
    private AllocationUnitId rowsetId;

    protected bool hasHiddenColumn;

    protected PageId firstIam = PageId.Empty;

    private bool isPopulated;

    /// <summary>
    /// -1 means not yet computed; MaxBaseColumn fills it on first read.
    /// </summary>
    private int maxBaseColumn = -1;

    private System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, int>> variableColumnOffsets;

    public abstract IColumn[] SparseColumns {
        get;
    }

    public abstract IColumn[] FixedColumns {
        get;
    }

    public abstract IColumn[] VariableColumns {
        get;
    }

    public virtual int ColumnCount
    {
        get
        {
            // CatalogRowsetSchema overrides this with its highest ColNum instead of this sum of
            // array lengths.
            return this.FixedColumns.Length + this.VariableColumns.Length + this.SparseColumns.Length;
        }
    }

    public bool HasHiddenColumn {
        get {
            return this.hasHiddenColumn;
        }
        set {
            this.hasHiddenColumn = value;
        }
    }

    /// <summary>
    /// All columns of the rowset (the catalog loaders' name for AllColumns).
    /// </summary>
    public IColumn[] Columns
    {
        get { return this.AllColumns; }
    }

    public IColumn[] AllColumns
    {
        get
        {
            IColumn[] fixedColumns = this.FixedColumns;
            IColumn[] variableColumns = this.VariableColumns;
            IColumn[] sparseColumns = this.SparseColumns;
            // The order is fixed, then variable, then sparse. A null sparse array counts as empty,
            // but the fixed and variable arrays must not be null. A new array is built on each
            // read.
            IColumn[] columns = new IColumn[fixedColumns.Length + variableColumns.Length + ((sparseColumns == null) ? 0 : sparseColumns.Length)];
            System.Array.Copy(fixedColumns, columns, fixedColumns.Length);
            Array.Copy(variableColumns, 0, columns, fixedColumns.Length, variableColumns.Length);
            if (sparseColumns != null)
            {
                Array.Copy(sparseColumns, 0, columns, fixedColumns.Length + variableColumns.Length, sparseColumns.Length);
            }
            return columns;
        }
    }

    public virtual int FixedDataLength
    {
        get
        {
            // Starts at 4 and returns the largest Xoffset plus Length, minus 4. A column with
            // Xoffset 53 and Length 4 gives 57 - 4 = 53, and no fixed columns give 0.
            int maxEnd = 4;
            IColumn[] fixedColumns = this.FixedColumns;
            for (int i = 0; i < fixedColumns.Length; i++)
            {
                IColumn column = fixedColumns[i];
                int end = column.Xoffset + column.Length;
                if (end > maxEnd)
                {
                    maxEnd = end;
                }
            }
            return maxEnd - 4;
        }
    }

    public AllocationUnitId RowsetId {
        get {
            return this.rowsetId;
        }
        protected set {
            this.rowsetId = value;
        }
    }

    public PageId FirstIam {
        get {
            return this.firstIam;
        }
        protected set {
            this.firstIam = value;
        }
    }

    public bool IsPopulated {
        get {
            return this.isPopulated;
        }
        protected set {
            this.isPopulated = value;
        }
    }

    public int MaxColumn
    {
        get
        {
            // Highest ColNum over all columns, or 0 when there are none.
            int maxColNum = 0;
            IColumn[] columns = this.AllColumns;
            for (int i = 0; i < columns.Length; i++)
            {
                IColumn column = columns[i];
                if (column.ColNum > maxColNum)
                {
                    maxColNum = column.ColNum;
                }
            }
            return maxColNum;
        }
    }

    public int MaxBaseColumn
    {
        get
        {
            // Computed once, and the hidden-column flag is read only at that moment. With
            // MaxColumn 18 and the flag set, the result is 19, and setting HasHiddenColumn later
            // does not change it.
            if (this.maxBaseColumn < 0)
            {
                this.maxBaseColumn = this.MaxColumn;
                if (this.hasHiddenColumn)
                {
                    this.maxBaseColumn++;
                }
            }
            return this.maxBaseColumn;
        }
    }

    public System.Collections.Generic.List<KeyValuePair<int, int>> VariableColumnOffsets
    {
        get
        {
            if (this.variableColumnOffsets == null)
            {
                this.variableColumnOffsets = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, int>>(this.VariableColumns.Length);
                for (int i = 0; i < this.VariableColumns.Length; i++)
                {
                    // Pairs each variable column's slot number with its array index: Xoffset -1
                    // gives slot 0 and -2 gives slot 1. The list is built on first read and is not
                    // rebuilt afterwards.
                    this.variableColumnOffsets.Add(new System.Collections.Generic.KeyValuePair<int, int>(-(1 + this.VariableColumns[i].Xoffset), i));
                }
            }
            return this.variableColumnOffsets;
        }
    }
}
