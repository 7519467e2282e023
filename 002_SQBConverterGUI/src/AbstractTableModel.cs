/*
 * Defines how a grid reads its data: column count and headers, row count, cell values and icons,
 * sorting, and a RowCountChanged event that tells the view to reload. AbstractTableModel leaves
 * the data methods abstract and by default gives no icons and no sorting.
 */
using System;

namespace SQBConverterGUI
{
    interface ITableModel
    {
        int GetColumnCount();

        string GetColumnDescription(int colInx, ref TableColumnDescription type);

        int GetRowCount();

        Object GetValueForCell(int col, int row);

        System.Drawing.Image GetImageForCell(int col, int row);

        event RowCountChangedHandler RowCountChanged;

        void SetSortColumn(int col, bool ascending); 
    }

    abstract class AbstractTableModel : ITableModel
    {
        #region ITableModel Members

        public abstract int GetColumnCount();

        public abstract string GetColumnDescription(int colInx, ref TableColumnDescription type);

        public abstract int GetRowCount();

        public abstract object GetValueForCell(int col, int row);

        /// <summary>
        /// By default no cell shows an icon.
        /// </summary>
        public virtual System.Drawing.Image GetImageForCell(int col, int row)
        {
            return null;
        }

        public virtual void SetSortColumn(int col, bool ascending)
        {
        }


        public event RowCountChangedHandler RowCountChanged;

        /// <summary>
        /// Virtual so a subclass can do work, such as re-sorting, before listeners hear; the null
        /// test skips raising when nobody has subscribed.
        /// </summary>
        public virtual void FireRowCountChanged()
        {
            if (this.RowCountChanged != null) this.RowCountChanged();
        }

        #endregion
    }
}
