using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

internal partial class TextStyle
{
	private bool visible;

	private Color backColor;

	private Color foreColor;

	private Font font;

	private Color borderColor;

	private int borderWidth;

	private EventHandler changed;

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void AddChanged(EventHandler handler)
	{
		changed = (EventHandler)Delegate.Combine(changed, handler);
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void RemoveChanged(EventHandler handler)
	{
		changed = (EventHandler)Delegate.Remove(changed, handler);
	}

	private void OnChanged()
	{
		if (changed != null)
		{
			changed(this, EventArgs.Empty);
		}
	}

	public bool Visible
	{
		get
		{
			return visible;
		}
		set
		{
			visible = value;
			OnChanged();
		}
	}

	public Color BackColor
	{
		get
		{
			return backColor;
		}
		set
		{
			backColor = value;
			OnChanged();
		}
	}

	public Color ForeColor
	{
		get
		{
			return foreColor;
		}
		set
		{
			foreColor = value;
			OnChanged();
		}
	}

	public Font Font
	{
		get
		{
			return font;
		}
		set
		{
			font = value;
			OnChanged();
		}
	}

	public Color BorderColor
	{
		get
		{
			return borderColor;
		}
		set
		{
			borderColor = value;
			OnChanged();
		}
	}

	public int BorderWidth
	{
		get
		{
			return borderWidth;
		}
		set
		{
			borderWidth = value;
			OnChanged();
		}
	}

	public StyleAlignment Alignment
	{
		get
		{
			return alignment;
		}
		set
		{
			alignment = value;
			OnChanged();
		}
	}

	public StyleDecoration Decoration
	{
		get
		{
			return decoration;
		}
		set
		{
			decoration = value;
			OnChanged();
		}
	}

	private void Draw(PaintEventArgs e, Rectangle bounds)
	{
		DrawCore(e, bounds);
	}

	/// <summary>
	/// Each instance creates its own Font, so styles never share a font object by default.
	/// </summary>
	public TextStyle()
	{
		visible = true;
		backColor = SystemColors.Control;
		foreColor = SystemColors.ControlText;
		font = new Font("Tahoma", 8.25f);
		borderColor = SystemColors.ControlText;
		borderWidth = 1;
		alignment = StyleAlignment.Center;
		decoration = StyleDecoration.Flat;
	}
}
