using System;
using System.Drawing;
using System.Windows.Forms;

namespace SQBConverterGUI
{
  /// <summary>
  /// Text cell for TableColumnType.IconText columns: the model's image for the cell is drawn at
  /// the left edge and the text is moved to the right of it.
  /// </summary>
  class TableIconTextBoxCell : DataGridViewTextBoxCell
  {
    private ITableModel m_model;
    private int m_column;

    public TableIconTextBoxCell(ITableModel model, int column)
    {
      m_model = model;
      m_column = column;
    }

    /// <summary>
    /// The grid clones the column's template for each row; the base Clone needs a default
    /// constructor, which this cell has not.
    /// </summary>
    public override object Clone()
    {
      TableIconTextBoxCell cell = new TableIconTextBoxCell(m_model, m_column);
      cell.Style = Style;
      cell.Tag = Tag;
      cell.ValueType = ValueType;
      return cell;
    }

    protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
    {
      Image image = rowIndex < 0 ? null : m_model.GetImageForCell(m_column, rowIndex);
      if (image != null)
      {
        cellStyle = new DataGridViewCellStyle(cellStyle);
        Padding padding = cellStyle.Padding;
        cellStyle.Padding = new Padding(padding.Left + image.Width + 4, padding.Top, padding.Right, padding.Bottom);
      }
      base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
      if (image != null && (paintParts & DataGridViewPaintParts.ContentForeground) != 0)
      {
        graphics.DrawImage(image, cellBounds.Left + 2, cellBounds.Top + (cellBounds.Height - image.Height) / 2, image.Width, image.Height);
      }
    }
  }
}
