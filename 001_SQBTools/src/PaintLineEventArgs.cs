using System;
using System.Drawing;

/// <summary>
/// Event data for painting a line.
/// </summary>
internal class PaintLineEventArgs : EventArgs
{
	/// <summary>
	/// All fields are set only in the constructor, so a handler gets a read-only snapshot.
	/// </summary>
	private int m_LineIndex;
	/// <summary>
	/// The Graphics is supplied by the caller, so a handler may draw with it but does not own it.
	/// </summary>
	private System.Drawing.Graphics m_Graphics;
	/// <summary>
	/// Painting should stay within these bounds, since the line gets no clipping of its own here.
	/// </summary>
	private System.Drawing.Rectangle m_Bounds;

	/// <summary>
	/// The line to draw.
	/// </summary>
	public int LineIndex
	{
		get
		{
			return m_LineIndex;
		}
	}

	/// <summary>
	/// The graphics to use when drawing the line.
	/// </summary>
	public System.Drawing.Graphics Graphics
	{
		get
		{
			return m_Graphics;
		}
	}

	/// <summary>
	/// The bounds to draw in.
	/// </summary>
	public Rectangle Bounds
	{
		get
		{
			return m_Bounds;
		}
	}

	/// <summary>
	/// Constructs a new event data object.
	/// </summary>
	/// <param name="line">The line to draw.</param>
	/// <param name="graphics">The graphics to use when drawing the line.</param>
	/// <param name="bounds">The bounds to draw in.</param>
	public PaintLineEventArgs(int line, System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds)
	{
		m_LineIndex = line;
		m_Graphics = graphics;
		m_Bounds = bounds;
	}
}
