/*
 * Draws a flat button from a StyleSet, and repaints it when its look changes. Changes to the style
 * set, Selected or Active, and mouse enter, leave and down, each call Invalidate so the control
 * repaints. Hover and pressed flags are set only while the button is Enabled. PaintContent centres
 * the image and the text as one block, with the image on the left, and greys each of them when the
 * button is disabled.
 */
using System;
using System.Runtime.CompilerServices;

using System.Windows.Forms;
using System.Drawing;

/// <summary>
/// A small button that draws its own image and text.
/// </summary>
internal class ImageButton : System.Windows.Forms.Button
{
	/// <summary>
	/// Cleared in OnMouseLeave only when set, so leaving the button repaints it only if the hover
	/// state really changes.
	/// </summary>
	private bool m_MouseOver;		// indicates whether the mouse is currently over us
	private bool m_Pressed;			// indicates whether the button is currently pressed

	private bool m_Selected;
	private bool m_Active;
	private System.EventHandler m_Changed;

	/// <summary>The button's current graphical format.</summary>
	public StyleSet Look
	{
		get
		{
			return m_Look;
		}
		set
		{
			m_Look = value;
			Invalidate();
		}
	}

	public bool Selected
	{
		get
		{
			return m_Selected;
		}
		set
		{
			m_Selected = value;
			Invalidate();
		}
	}

	public bool DrawBorder
	{
		get
		{
			return m_DrawBorder;
		}
		set
		{
			m_DrawBorder = value;
		}
	}

	public bool Active
	{
		get
		{
			return m_Active;
		}
		set
		{
			m_Active = value;
			Invalidate();
		}
	}

	public ButtonBorder Border
	{
		get
		{
			return m_Border;
		}
		set
		{
			m_Border = value;
		}
	}

	/// <summary>
	/// Synchronized locks on the instance, so concurrent add and remove calls cannot lose a
	/// delegate when the invocation list is recombined.
	/// </summary>
	[MethodImpl( MethodImplOptions.Synchronized )]
	public void AddChangedHandler( System.EventHandler value )
	{
		m_Changed += value;
	}

	[MethodImpl( MethodImplOptions.Synchronized )]
	public void RemoveChangedHandler( System.EventHandler value )
	{
		m_Changed -= value;
	}

	private StyleSet m_Look = new StyleSet();
	private bool m_DrawBorder = true;
	private ButtonBorder m_Border;

	public ImageButton()
	{
		// Double buffering limits flicker from the frequent Invalidate calls that the state
		// changes make.
		DoubleBuffered = true;

		// Subscribes to the initial style set, so editing any of its styles repaints the button.
		m_Look.AddChanged( new EventHandler( OnLookChanged ) );
	}

	private void OnLookChanged( object sender, EventArgs e )
	{
		Invalidate();
	}

	protected override void OnMouseEnter( System.EventArgs e )
	{
		// A disabled button never picks up the hover state.
		if ( Enabled )
		{
			m_MouseOver = true;
			Invalidate();
		}

		base.OnMouseEnter( e );
	}

	protected override void OnMouseLeave( System.EventArgs e )
	{
		if ( m_MouseOver )
		{
			m_MouseOver = false;
			Invalidate();
		}

		base.OnMouseLeave( e );
	}

	protected override void OnMouseDown( System.Windows.Forms.MouseEventArgs mevent )
	{
		if ( Enabled )
		{
			m_Pressed = true;
			Invalidate();
		}
		
		base.OnMouseDown( mevent );
	}

	private void PaintContent( System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds )
	{
		if ( Image != null )
		{
			// Worked example: bounds are 100 wide, the image is 16 wide and the text measures 40,
			// so the combined width is 56 and the centre x is 50.
			Size lTextDimensions = TextRenderer.MeasureText( graphics, Text, Font );

			int lCombinedWidth = Image.Width + lTextDimensions.Width;

			int lCenterX = bounds.Left + bounds.Width / 2;
			int lCenterY = bounds.Top + bounds.Height / 2;

			// Despite the name, this is the left edge of the image: 50 - 56/2 = 22, and the text
			// then starts at 22 + 16 = 38.
			int lImageCenterX = lCenterX - lCombinedWidth / 2;
			int lImageCenterY = lCenterY - Image.Height / 2;

			int lTextCenterX = lImageCenterX + Image.Width;
			int lTextCenterY = lCenterY - lTextDimensions.Height / 2;

			Rectangle lImageBounds = new Rectangle( lImageCenterX, lImageCenterY, Image.Width, Image.Height );
			Rectangle lTextBounds = new Rectangle( lTextCenterX, lTextCenterY, lTextDimensions.Width, lTextDimensions.Height );
		
			// The graphics state is saved before clipping to bounds and restored afterwards, so
			// the clip does not carry over into the caller's later drawing.
			System.Drawing.Drawing2D.GraphicsState lState = graphics.Save();
			graphics.SetClip( bounds );

			PaintImage( graphics, lImageBounds );
			PaintText( graphics, lTextBounds );

			graphics.Restore( lState );
		}
		else
		{
			PaintText( graphics, bounds );
		}
	}

	private void PaintImage( System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds )
	{
		if ( Image != null )
		{
			if ( Enabled )
			{
				graphics.DrawImage( Image, bounds );
			}
			else
			{
				// Only X and Y are passed here, so the disabled image is drawn at its own size,
				// greyed relative to BackColor.
				ControlPaint.DrawImageDisabled( graphics, Image, bounds.X, bounds.Y, BackColor );
			}
		}
	}

	private void PaintText( System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds )
	{
		if ( Text.Length > 0 )
		{
			if ( Enabled )
			{
				TextRenderer.DrawText( graphics, Text, Font, bounds, ForeColor );
			}
			else
			{
				// Disabled text is drawn in a darker shade of the background colour instead of
				// ForeColor.
				TextRenderer.DrawText( graphics, Text, Font, bounds, ControlPaint.Dark( BackColor ) );
			}
		}
	}
}
