/*
 * Holds a start position, foreground and background colors, and a selection flag for one span.
 */
using System.Drawing;

internal struct ColorRange
{
	public int Start;
	public Color ForeColor;
	public Color BackColor;
	public bool Selected;

	public ColorRange(int start, Color foreColor, Color backColor, bool selected)
	{
		this.Start = start;
		this.ForeColor = foreColor;
		this.BackColor = backColor;
		this.Selected = selected;
	}
}
