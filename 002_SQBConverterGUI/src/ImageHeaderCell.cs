using System;
using System.Drawing;
using System.Windows.Forms;

namespace SQBConverterGUI
{
  /// <summary>
  /// Column header cell that draws an image (the padlock) at the left of the header, over the
  /// header's own background and text.
  /// </summary>
  class ImageHeaderCell : DataGridViewColumnHeaderCell
  {
    private Image m_image;

    public ImageHeaderCell(Image image)
    {
      m_image = image;
    }

    protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates dataGridViewElementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
    {
      base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
      if (m_image != null && (paintParts & DataGridViewPaintParts.ContentForeground) != 0)
      {
        graphics.DrawImage(m_image, cellBounds.Left + 4, cellBounds.Top + (cellBounds.Height - m_image.Height) / 2, m_image.Width, m_image.Height);
      }
    }
  }
}
