using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;

/// <summary>
/// Owner-drawn combo box whose items are ImageItems drawn with an icon followed by text.
/// </summary>
internal class ImageComboBox2 : ComboBox {
	private System.ComponentModel.IContainer components;
	private int maxDropDownWidth = 350;
	private int textPadding = 3;

	public ImageComboBox2() {
		InitializeComponent();
		DrawMode = DrawMode.OwnerDrawFixed;
		DrawItem += new DrawItemEventHandler(drawImageItem);
	}

	protected override void Dispose(bool disposing) {
		if(disposing) {
			if(components != null) {
				components.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	#region Component Designer generated code
	private void InitializeComponent()  {
		this.components = new System.ComponentModel.Container();
	}
	#endregion

	public int MaxDropDownWidth {
		get { return this.maxDropDownWidth; }
		set { this.maxDropDownWidth = value; }
	}

	public int TextPadding {
		get { return this.textPadding; }
		set { this.textPadding = value; }
	}

	/// <summary>
	/// Populates the items of the combo box
	/// </summary>
	/// <param name="values">The values that will be placed in the drop down list, this can be a list of any values or a list of ImageItems.  
	///A value that is not an ImageItem is shown with the given image</param>
	public void SetItems(object[] values, Image image)
	{
		// The width is measured from the raw values before they are wrapped.
		this.UpdateDropDownWidth(values, image);
		int previousIndex = -1;
		object selectedItem = this.SelectedItem;
		if (selectedItem != null)
		{
			// Items are always stored as ImageItem, so the cast holds. Matching uses reference
			// equality, so the previous selection is kept only if the same object is passed again.
			selectedItem = ((ImageItem)selectedItem).Value;
			for (int i = 0; i < values.Length; i++)
			{
				if (values[i] == selectedItem)
				{
					previousIndex = i;
					break;
				}
			}
		}

		this.Items.Clear();
		foreach (object value in values)
		{
			if (value is ImageItem)
			{
				this.Items.Add(value);
			}
			else
			{
				this.Items.Add(new ImageItem(value, image));
			}
		}
		// Falls back to the first item when the old selection is gone; an empty list leaves no
		// selection.
		if (previousIndex != -1)
		{
			this.SelectedIndex = previousIndex;
		}
		else if (values.Length != 0)
		{
			this.SelectedIndex = 0;
		}
	}

	/// <summary>
	/// Populates the items of the combo box
	/// </summary>
	/// <param name="values">The values that will be placed in the drop down list, this can be a list of any values or a list of ImageItems.  
	///A value that is not an ImageItem is shown with the given image</param>
	[Obsolete("Please use the generic version")]
	public void SetItems(System.Collections.ArrayList values, Image image)
	{
		this.SetItems(values.ToArray(), image);
	}

	/// <summary>
	/// Populates the items of the combo box
	/// </summary>
	/// <param name="values">The values that will be placed in the drop down list, this can be a list of any values or a list of ImageItems.  
	///A value that is not an ImageItem is shown with the given image</param>
	public void SetItems<T>(System.Collections.Generic.IList<T> values, Image image)
	{
		object[] objects = new object[values.Count];
		for (int i = 0; i < values.Count; i++)
		{
			objects[i] = values[i];
		}
		this.SetItems(objects, image);
	}

	/// <summary>
	/// Determines the width of the drop down list
	/// </summary>
	private void UpdateDropDownWidth(object[] values, Image image)
	{
		int width = 0;
		Graphics graphics = this.CreateGraphics();
		foreach (object value in values)
		{
			SizeF sizeF = graphics.MeasureString(value.ToString(), this.Font);
			int textWidth = (int)sizeF.Width;
			if (textWidth > width)
			{
				width = textWidth;
			}
		}
		// Only one image width is added, so entries carrying their own larger icons may be cut
		// off.
		width += image.Width + this.TextPadding;
		if (values.Length > this.MaxDropDownItems)
		{
			// Space for the scrollbar is added when the list holds more items than can show at
			// once.
			width += SystemInformation.VerticalScrollBarWidth;
		}
		// The width is capped at MaxDropDownWidth but is never narrower than the control itself;
		// for example, Width 200 with measured 120 gives 200.
		width = Math.Min(width, this.maxDropDownWidth);
		width = Math.Max(this.Width, width);
		this.DropDownWidth = width;
	}

	/// <summary>
	/// Custom handler for the drawing the combo box
	/// </summary>
	private void drawImageItem(object obj, DrawItemEventArgs e)
	{
		if ((e.Index != -1) && (Items.Count != 0))
		{
			StringFormat stringFormat;
			Brush backgroundBrush;
			Brush foregroundBrush;

			stringFormat = (StringFormat)StringFormat.GenericDefault.Clone();
			stringFormat.LineAlignment = StringAlignment.Near;

			backgroundBrush = SystemBrushes.Window;
			foregroundBrush = SystemBrushes.WindowText;
			ImageAttributes imageAttributes = new ImageAttributes();
			if (!Enabled)
			{
				backgroundBrush = SystemBrushes.Control;
				foregroundBrush = new SolidBrush(Color.FromKnownColor(KnownColor.GrayText));
				// A threshold of 0 turns the image to solid colors for the disabled look.
				imageAttributes.SetThreshold(0.0F);
			}

			// The selected colors take precedence over the disabled colors.
			if ((e.State & DrawItemState.Selected) != DrawItemState.None)
			{
				backgroundBrush = SystemBrushes.Highlight;
				foregroundBrush = SystemBrushes.HighlightText;
			}

			ImageItem imageComboBoxValue = (ImageItem)Items[e.Index];

			e.Graphics.FillRectangle(backgroundBrush, e.Bounds);
			e.Graphics.DrawImage(imageComboBoxValue.Icon, new Point(e.Bounds.X, e.Bounds.Y));
			e.Graphics.DrawString(imageComboBoxValue.ToString(), Font, foregroundBrush, new Point(e.Bounds.X + imageComboBoxValue.Icon.Width +
				TextPadding, e.Bounds.Y), stringFormat);
		}
	}
}
