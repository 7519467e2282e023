/*
 * A read-only DataGridView in virtual mode that stores no data of its own: its columns, row count,
 * cell values and sorting all come from an ITableModel. Assigning Model rebuilds the columns from
 * the model's column descriptions and then subscribes to RowCountChanged, so the row count follows
 * the model. Cell values are fetched from the model only when the grid paints a cell. Clicking a
 * header flips or resets the sort direction, updates the header glyph and passes the sort to the
 * model.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SQBConverterGUI
{
  class Table : DataGridView
  {
    private ITableModel m_model;
    /// <summary>
    /// -1 means no column is sorted, and it is set back to -1 whenever the columns are rebuilt.
    /// </summary>
    private int m_sortCol = -1;
    private bool m_sortAscending = true;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    public Table()
    {
      InitializeComponent();
      // Event handlers are attached only after the designer setup has run.
      PostInit();
    }
    /// <summary>
    /// Double buffering is turned off while a mouse button is held down and turned back on when it
    /// is released.
    /// </summary>
    void Table_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      DoubleBuffered = true;
    }

    void Table_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      DoubleBuffered = false;
    }

    void PostInit()
    {
      DoubleBuffered = true;
      CellValueNeeded += new DataGridViewCellValueEventHandler(Table_CellValueNeeded);
      ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(Table_ColumnHeaderMouseClick);
      MouseDown +=new MouseEventHandler(Table_MouseDown);
      MouseUp += new MouseEventHandler(Table_MouseUp);
    }

    public ITableModel Model
    {
      get
      {
        return m_model;
      }
      set
      {
        // Unsubscribing the old model first stops it from resizing this grid after the swap,
        // because a new delegate for the same target and method removes the existing one.
        if (m_model != null)
          m_model.RowCountChanged -= new RowCountChangedHandler(m_model_RowCountChanged);
        m_model = value;
        // The columns are rebuilt before subscribing, and the rebuild already sets the first row
        // count.
        TableStructureChanged();
        if (m_model != null)
          m_model.RowCountChanged += new RowCountChangedHandler(m_model_RowCountChanged);
      }
    }

    void Table_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
    {
      // Only columns whose sort mode is Automatic respond to header clicks.
      if (Columns[e.ColumnIndex].SortMode != DataGridViewColumnSortMode.Automatic)
        return;
      // For example, clicking column 2 twice sorts it ascending and then descending. Clicking
      // column 3 after that clears the glyph on column 2 and starts again at ascending.
      if (e.ColumnIndex == m_sortCol)
      {
        m_sortAscending = !m_sortAscending;
      }
      else
      {
        m_sortAscending = true;
        if (m_sortCol != -1)
        {
          Columns[m_sortCol].HeaderCell.SortGlyphDirection = SortOrder.None;
        }
      }
      m_sortCol = e.ColumnIndex;
      if (m_sortAscending)
      {
        Columns[m_sortCol].HeaderCell.SortGlyphDirection = SortOrder.Ascending;
      }
      else
      {
        Columns[m_sortCol].HeaderCell.SortGlyphDirection = SortOrder.Descending;
      }
      m_model.SetSortColumn(m_sortCol, m_sortAscending);
      // The repaint raises CellValueNeeded again, so the cells show the model's new order.
      Invalidate();
    }

    void m_model_RowCountChanged()
    {
      // The event carries no count, so the count is read back from the model.
      RowCount = m_model.GetRowCount();
      Invalidate();
    }

    private void TableStructureChanged()
    {
      // Clearing the columns also clears the rows, and the old sort column no longer exists.
      ColumnCount = 0;
      RowCount = 0;
      m_sortCol = -1;
      if (m_model == null)
        return;
      int cols = m_model.GetColumnCount();
      for (int i = 0; i < cols; i++)
      {
        // Each column starts from Default (Text, not sortable, no image). The model may change it
        // through ref and returns the column name.
        TableColumnDescription desc = TableColumnDescription.Default;
        string name = m_model.GetColumnDescription(i, ref desc);
        DataGridViewColumn column;

        switch (desc.Type)
        {
          case TableColumnType.Text:
            column = new DataGridViewTextBoxColumn();
            break;
          case TableColumnType.IconText:
            column = new DataGridViewTextBoxColumn();
            // The cell template is given the model and the column index.
            column.CellTemplate = new TableIconTextBoxCell(m_model,i);
            break;
          case TableColumnType.Image:
            column = new DataGridViewImageColumn();
            column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            break;
          case TableColumnType.CheckBox:
            column = new DataGridViewCheckBoxColumn();
            break;
          case TableColumnType.Button:
            column = new DataGridViewButtonColumn();
            break;
          case TableColumnType.ComboBox:
            column = new DataGridViewComboBoxColumn();
            break;
          case TableColumnType.HyperLink:
            column = new DataGridViewLinkColumn();
            break;
          case TableColumnType.Custom:
            column = new DataGridViewTextBoxColumn();
            break;
          default:
            // A TableColumnType value outside the listed cases throws.
            throw new ArgumentOutOfRangeException();
        }
        if (desc.Image != null)
          column.HeaderCell = new ImageHeaderCell(desc.Image);
        column.SortMode = desc.SortMode;
        column.Name = name;
        Columns.Add(column);
      }
      // The row count is set only after every column has been added.
      m_model_RowCountChanged();
    }

    void Table_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
    {
      // With no model, every cell is left without a value.
      if (m_model == null)
        return;
      e.Value = m_model.GetValueForCell(e.ColumnIndex, e.RowIndex);
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing && components != null )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      this.SuspendLayout();
      // 
      // Table
      // 
      this.AllowUserToAddRows = false;
      this.AllowUserToDeleteRows = false;
      this.AllowUserToResizeRows = false;
      this.BackgroundColor = System.Drawing.SystemColors.Window;
      this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
      this.RowHeadersVisible = false;
      this.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
      this.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.VirtualMode = true;
      this.ReadOnly = true;
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion
  }
  struct TableColumnDescription
  {
    TableColumnType m_type;
    DataGridViewColumnSortMode m_sortMode;
    Image m_image;

    public TableColumnDescription(TableColumnType type,DataGridViewColumnSortMode sortMode,Image image)
    {
      // The struct is zeroed first, and then each field is assigned.
      this = new TableColumnDescription();
      m_type = type;
      m_sortMode = sortMode;
      m_image = image;
    }

    /// <summary>
    /// The fallback description used for every column before the model fills it in.
    /// </summary>
    public static readonly TableColumnDescription Default = new TableColumnDescription(TableColumnType.Text, DataGridViewColumnSortMode.NotSortable,null);

    public TableColumnType Type
    {
      get { return m_type; }
      set { m_type = value; }
    }
    public DataGridViewColumnSortMode SortMode
    {
      get { return m_sortMode; }
      set { m_sortMode = value; }
    }

    public Image Image
    {
      get { return m_image; }
      set { m_image = value; }
    }
  }

  enum FileStatus { Pending, Success, Invalid, Error };

  /// <summary>
  /// The handler takes no arguments, so listeners must ask the model for the new row count.
  /// </summary>
  delegate void RowCountChangedHandler();

  enum TableColumnType { Text, IconText, Image, CheckBox, Button, ComboBox, HyperLink, Custom}
}
