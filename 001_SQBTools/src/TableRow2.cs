/*
 * Presents a decoded record's values in table column order by wrapping them in a ReorderedView
 * keyed by the schema's HobtColumnMap. The view is built on the first access to Values and reused
 * afterwards.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

#endregion

internal sealed class TableRow2 : TableRow
{
    private TableSchema _tableSchema;
    private Record _hobtRow;
    private IList<ColumnValue> _values = null;

    /// <summary>
    /// A null record is rejected at once with NullReferenceException; a null schema fails only
    /// later, when Values builds the view.
    /// </summary>
    public TableRow2(TableSchema schema, Record hobtRow)
    {
        if (hobtRow == null)
            throw new NullReferenceException();

        _tableSchema = schema;
        _hobtRow = hobtRow;
    }

    public IList<ColumnValue> Values
    {
        get
        {
            if (_values == null)
            {
                _values = new ReorderedView<ColumnValue>(_tableSchema.HobtColumnMap, true, _hobtRow.Values);
            }

            return _values;
        }
    }

    /// <summary>
    /// Each value is followed by " | ", so values 1 and x give "1 | x | ", ending with a separator.
    /// </summary>
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();

        foreach (ColumnValue v in Values)
        {
            sb.Append(string.Format("{0} | ", v));
        }

        return sb.ToString();
    }
}
