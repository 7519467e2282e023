/*
 * Holds the visual attributes of one text element and raises Changed with itself as sender after
 * every property assignment, even when the value is the same. StyleSet matches that sender by
 * reference to forward the change. The constructor sets system control colours, a default font, a
 * one-pixel border, centred alignment and flat decoration. DrawCore paints a rectangle from these
 * attributes.
 */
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

	private TextAlignment alignment;

	private TextDecoration decoration;

	/// <summary>
	/// Subscribers, changed only under the instance lock by AddChanged and RemoveChanged.
	/// </summary>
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

	/// <summary>
	/// With no subscribers, raising the event does nothing.
	/// </summary>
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

	public TextAlignment Alignment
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

	public TextDecoration Decoration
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
	/// Fills the bounds with the back colour and draws the edge the decoration names.
	/// </summary>
	private void DrawCore(PaintEventArgs e, Rectangle bounds)
	{
		// An invisible style paints nothing, not even its background.
		if (!visible)
		{
			return;
		}
		using (Brush brush = new SolidBrush(backColor))
		{
			e.Graphics.FillRectangle(brush, bounds);
		}
		// Raised, sunken, etched and grayed edges are system borders that ignore borderColor and
		// borderWidth; only the default case, which also takes Flat, uses them on all four sides.
		switch (decoration)
		{
		case TextDecoration.Raised:
			ControlPaint.DrawBorder3D(e.Graphics, bounds, Border3DStyle.Raised);
			break;
		case TextDecoration.Sunken:
			ControlPaint.DrawBorder3D(e.Graphics, bounds, Border3DStyle.Sunken);
			break;
		case TextDecoration.Etched:
			ControlPaint.DrawBorder3D(e.Graphics, bounds, Border3DStyle.Etched);
			break;
		case TextDecoration.Grayed:
			ControlPaint.DrawBorder(e.Graphics, bounds, SystemColors.GrayText, ButtonBorderStyle.Solid);
			break;
		default:
			ControlPaint.DrawBorder(e.Graphics, bounds, borderColor, borderWidth, ButtonBorderStyle.Solid, borderColor, borderWidth, ButtonBorderStyle.Solid, borderColor, borderWidth, ButtonBorderStyle.Solid, borderColor, borderWidth, ButtonBorderStyle.Solid);
			break;
		}
	}

	public TextStyle()
	{
		visible = true;
		backColor = SystemColors.Control;
		foreColor = SystemColors.ControlText;
		// Each instance creates its own Font object.
		font = new Font("Tahoma", 8.25f);
		borderColor = SystemColors.ControlText;
		borderWidth = 1;
		alignment = TextAlignment.Center;
		decoration = TextDecoration.Flat;
	}
}
