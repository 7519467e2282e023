using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Owner-drawn combo box whose items are arranged under group headings (AddGroup). Each group's
/// items are replaced as a whole (m_AddComboItem); an ImageListItem is drawn with its image from
/// m_ImageList. Headings are drawn in bold and cannot be selected.
/// </summary>
internal class ImageComboBox : ComboBox
{
	private readonly List<DelayLoadInfo> groups = new List<DelayLoadInfo>();
	private readonly Dictionary<string, IList<object>> groupItems = new Dictionary<string, IList<object>>();
	private int textPadding = 3;
	public ImageList m_ImageList;

	public ImageComboBox()
	{
		DrawMode = DrawMode.OwnerDrawVariable;
	}

	public void AddGroup(DelayLoadInfo group)
	{
		groups.Add(group);
		groupItems[group.Name] = new List<object>();
		RebuildItems();
	}

	/// <summary>
	/// Replaces the items of the named group, keeping the selection or the typed text.
	/// </summary>
	public void m_AddComboItem(string groupName, IList<object> items)
	{
		groupItems[groupName] = new List<object>(items);
		RebuildItems();
	}

	private void RebuildItems()
	{
		object selected = SelectedItem;
		string text = Text;
		BeginUpdate();
		Items.Clear();
		foreach (DelayLoadInfo group in groups)
		{
			Items.Add(group);
			foreach (object item in groupItems[group.Name])
			{
				Items.Add(item);
			}
		}
		EndUpdate();
		if (selected != null && !(selected is DelayLoadInfo) && Items.Contains(selected))
		{
			SelectedItem = selected;
		}
		else if (Text != text)
		{
			Text = text;
		}
	}

	/// <summary>
	/// A heading cannot be chosen: choosing one moves to the first item under it, or clears the
	/// choice when the group is empty.
	/// </summary>
	protected override void OnSelectedIndexChanged(System.EventArgs e)
	{
		int index = SelectedIndex;
		if (index >= 0 && Items[index] is DelayLoadInfo)
		{
			SelectedIndex = (index + 1 < Items.Count && !(Items[index + 1] is DelayLoadInfo)) ? index + 1 : -1;
			return;
		}
		base.OnSelectedIndexChanged(e);
	}

	protected override void OnMeasureItem(MeasureItemEventArgs e)
	{
		e.ItemHeight = System.Math.Max(16, Font.Height) + 2;
		base.OnMeasureItem(e);
	}

	protected override void OnDrawItem(DrawItemEventArgs e)
	{
		e.DrawBackground();
		if (e.Index >= 0 && e.Index < Items.Count)
		{
			object item = Items[e.Index];
			bool inEdit = (e.State & DrawItemState.ComboBoxEdit) != 0;
			int x = e.Bounds.Left + textPadding;
			DelayLoadInfo heading = item as DelayLoadInfo;
			if (heading != null)
			{
				using (Font bold = new Font(Font, FontStyle.Bold))
				{
					TextRenderer.DrawText(e.Graphics, heading.Name, bold, new Point(x, e.Bounds.Top + 1), SystemColors.GrayText);
				}
			}
			else
			{
				if (!inEdit)
				{
					x += 16;
				}
				ImageListItem imageItem = item as ImageListItem;
				if (imageItem != null && m_ImageList != null && imageItem.ImageIndex >= 0 && imageItem.ImageIndex < m_ImageList.Images.Count)
				{
					e.Graphics.DrawImage(m_ImageList.Images[imageItem.ImageIndex], x, e.Bounds.Top + (e.Bounds.Height - 16) / 2, 16, 16);
				}
				x += 16 + textPadding;
				TextRenderer.DrawText(e.Graphics, item.ToString(), Font, new Point(x, e.Bounds.Top + 1), e.ForeColor);
				// A database that is not simply online shows its state after its name.
				DatabaseInfo database = imageItem == null ? null : imageItem.Tag as DatabaseInfo;
				if (database != null && database.GetStatus() != DatabaseStatus.Normal && !inEdit)
				{
					x += TextRenderer.MeasureText(e.Graphics, item.ToString(), Font).Width;
					TextRenderer.DrawText(e.Graphics, "(" + database.GetStatus() + ")", Font, new Point(x, e.Bounds.Top + 1), SystemColors.GrayText);
				}
			}
		}
		e.DrawFocusRectangle();
		base.OnDrawItem(e);
	}
}
