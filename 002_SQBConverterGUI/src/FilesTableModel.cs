/*
 * Feeds the file grid four columns (encryption padlock, conversion status, file name, converted
 * name) over a list of FileRow objects. Adding, replacing, removing and clearing rows all go
 * through the overridden FireRowCountChanged. That method first re-applies the last sort stored by
 * SetSortColumn and then raises RowCountChanged. Cell text and icons come from each row's
 * Encrypted and Status values, and callers can enumerate the rows directly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace SQBConverterGUI
{
    class FilesTableModel : AbstractTableModel, IEnumerable<FileRow>
    {
        #region constants

        const int c_colPadlock = 0;
        const int c_colStatus = 1;
        const int c_colName = 2;
        const int c_colNewName = 3;
        /// <summary>
        /// This is the column count, so it must stay one above the highest column index.
        /// </summary>
        const int c_colmax = 4;

        /// <summary>
        /// Loaded once from the project resources and shared by all instances.
        /// </summary>
        static Image s_padlock = global::SQBConverterGUI.Properties.Resources.Padlock16;
        static Image s_pending = global::SQBConverterGUI.Properties.Resources.Pending16;
        static Image s_empty = global::SQBConverterGUI.Properties.Resources.Empty16;
        static Image s_error = global::SQBConverterGUI.Properties.Resources.Error16;
        static Image s_success = global::SQBConverterGUI.Properties.Resources.Check16;

        #endregion

        #region AbstractTableModel members

        public override int GetColumnCount()
        {
            return c_colmax;
        }

        public override string GetColumnDescription(int colInx, ref TableColumnDescription type)
        {
            // Every column gets automatic sorting; an index outside 0 to 3 still gets this setting
            // but returns an empty header.
            type.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            switch (colInx)
            {
                case c_colPadlock:
                    type.Type = TableColumnType.IconText;
                    type.Image = s_padlock;
                    return " ";

                case c_colStatus:
                    type.Type = TableColumnType.IconText;
                    return "Conversion status";

                case c_colName:
                    return "File name";

                case c_colNewName:
                    return "Converted file name";
            }
            return string.Empty;
        }

        public override int GetRowCount()
        {
            return m_files.Count;
        }

        public override object GetValueForCell(int col, int row)
        {
            // A row past the end yields null instead of throwing.
            if (row >= m_files.Count) return null;

            FileRow fileRow = m_files[row];
            switch (col)
            {
                case c_colPadlock:
                    // The padlock column has no text; its content comes from GetImageForCell.
                    return string.Empty;

                case c_colStatus:
                    switch (fileRow.Status)
                    {
                        case FileStatus.Pending:
                            return "Pending";
                        case FileStatus.Success:
                            return "Successful";
                        case FileStatus.Invalid:
                        // Invalid and Error both show as "Error"; any other status gives an empty
                        // string.
                        case FileStatus.Error:
                            return "Error";
                    }
                    return string.Empty;

                case c_colName:
                    return fileRow.FileName;

                case c_colNewName:
                    return fileRow.NewName;
            }

            return string.Empty;
        }

        public override Image GetImageForCell(int col, int row)
        {
            if (row >= m_files.Count) return null;
                
            FileRow fileRow = m_files[row];

            // Only the padlock column reads Encrypted; every other column gets the status icon,
            // for example the check icon for Success.
            if (col == c_colPadlock) return fileRow.Encrypted ? s_padlock : s_empty;

            switch(fileRow.Status)
            {
                case FileStatus.Pending:
                    return s_pending;
                case FileStatus.Success:
                    return s_success;
                case FileStatus.Invalid:
                case FileStatus.Error:
                    return s_error;
            }

            return null;
        }

        #endregion

        #region adding and removing rows
        /// <summary>
        /// A file already in the list is replaced in place; a new file is appended. Either way the
        /// row count event fires, after a re-sort.
        /// </summary>
        public void AddFile(FileRow row)
        {
            for (int i = 0; i < m_files.Count; ++i)
            {
                // Names match by exact, case-sensitive string equality.
                if(m_files[i].FileName == row.FileName)
                {
                    m_files[i] = row;
                    // The count is unchanged on replacement, but the event still fires so the sort
                    // and view refresh.
                    FireRowCountChanged();
                    return; 
                }
            }

            m_files.Add(row);
            FireRowCountChanged();
        }
        #endregion

        #region sorting
        List<FileRow> m_files = new List<FileRow>();
        /// <summary>
        /// -1 means no sort chosen yet; SetSortColumn then returns at the default case and rows
        /// stay in the order added.
        /// </summary>
        int m_sortCol = -1;
        bool m_sortAsc = true;

        public override void SetSortColumn(int col, bool ascending)
        {
            // Stored before the column is checked, so an unknown column still replaces the stored
            // sort and later re-sorts do nothing.
            m_sortCol = col;
            m_sortAsc = ascending;

            Comparison<FileRow> comparer;

            // With ascending true the comparers put l before r, and with ascending false they put
            // r before l.
            if (ascending)
            {
                switch (col)
                {
                    case c_colPadlock:
                        // false compares below true, so ascending puts unencrypted rows first.
                        comparer = delegate(FileRow l, FileRow r) { return l.Encrypted.CompareTo(r.Encrypted); };
                        break;
                    case c_colStatus:
                        // Status compares by FileStatus's underlying enum values.
                        comparer = delegate(FileRow l, FileRow r) { return l.Status.CompareTo(r.Status); };
                        break;
                    case c_colName:
                        comparer = delegate(FileRow l, FileRow r) { return l.FileName.CompareTo(r.FileName); };
                        break;
                    case c_colNewName:
                        comparer = delegate(FileRow l, FileRow r) { return l.NewName.CompareTo(r.NewName); };
                        break;
                    default:
                        return;
                }
            }
            else
            {
                switch (col)
                {
                    case c_colPadlock:
                        comparer = delegate(FileRow l, FileRow r) { return r.Encrypted.CompareTo(l.Encrypted); };
                        break;
                    case c_colStatus:
                        comparer = delegate(FileRow l, FileRow r) { return r.Status.CompareTo(l.Status); };
                        break;
                    case c_colName:
                        comparer = delegate(FileRow l, FileRow r) { return r.FileName.CompareTo(l.FileName); };
                        break;
                    case c_colNewName:
                        comparer = delegate(FileRow l, FileRow r) { return r.NewName.CompareTo(l.NewName); };
                        break;
                    default:
                        return;
                }
            }

            // List.Sort is not stable, so rows with equal keys may change order on each re-sort.
            m_files.Sort(comparer);
        }
        #endregion 

        #region IEnumerable<FileRow> Members

        public IEnumerator<FileRow> GetEnumerator()
        {
 	        return m_files.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
 	        return m_files.GetEnumerator();
        }

        #endregion

        public FileRow GetRow(int inx)
        {
            // An index at or past the end gives null.
            if (inx < m_files.Count) return m_files[inx];
            return null;
        }

        public void RemoveRows(IList<FileRow> rows)
        {
            // Only the keys are used; Dictionary.Add throws ArgumentException if rows holds two
            // entries with the same FileName.
            Dictionary<String, String> togo = new Dictionary<string, string>();
            foreach (FileRow row in rows)
            {
                togo.Add(row.FileName, row.FileName); 
            }

            // Removal is by name, so every row whose FileName matches is removed, not only the
            // objects passed in.
            m_files.RemoveAll(delegate(FileRow row) { return togo.ContainsKey(row.FileName); });
            FireRowCountChanged();
        }

        public void RemoveAll()
        {
            m_files.Clear();
            FireRowCountChanged();
        }

        public override void FireRowCountChanged()
        {
            // Re-sorting here keeps the list in the current order after each add, replace, remove
            // and clear, before listeners read rows.
            SetSortColumn(m_sortCol, m_sortAsc);
            base.FireRowCountChanged();
        }

    }
}
