using System;

/// <summary>
/// Event data for a change of the scroll state.
/// </summary>
internal class ScrollStateEventArgs : EventArgs
{
	/// <summary>
	/// The canvas size and both scroll bars' settings are sent in one event so that a handler
	/// applies them all together.
	/// </summary>
	private int m_VirtualCanvasWidth;
	private int m_VirtualCanvasHeight;
	/// <summary>
	/// When a bar is disabled its range and change values still hold whatever the sender passed in.
	/// </summary>
	private bool m_HScrollBarEnabled;
	/// <summary>
	/// No check is made that minimum does not exceed maximum, or that the change values are
	/// positive.
	/// </summary>
	private int m_HScrollBarMinimum;
	private int m_HScrollBarMaximum;
	/// <summary>
	/// SmallChange and LargeChange are the step sizes a scroll bar uses for arrow clicks and for
	/// page clicks.
	/// </summary>
	private int m_HScrollBarSmallChange;
	private int m_HScrollBarLargeChange;
	private bool m_VScrollBarEnabled;
	private int m_VScrollBarMinimum;
	private int m_VScrollBarMaximum;
	private int m_VScrollBarSmallChange;
	private int m_VScrollBarLargeChange;

	/// <summary>
	/// The new width of the virtual canvas.
	/// </summary>
	public int VirtualCanvasWidth
	{
		get
		{
			return m_VirtualCanvasWidth;
		}
	}

	/// <summary>
	/// The new height of the virtual canvas.
	/// </summary>
	public int VirtualCanvasHeight
	{
		get
		{
			return m_VirtualCanvasHeight;
		}
	}

	/// <summary>
	/// Whether the horizontal scroll bar is enabled.
	/// </summary>
	public bool HScrollBarEnabled
	{
		get
		{
			return m_HScrollBarEnabled;
		}
	}

	/// <summary>
	/// The new horizontal scroll bar's minimum value.
	/// </summary>
	public int HScrollBarMinimum
	{
		get
		{
			return m_HScrollBarMinimum;
		}
	}

	/// <summary>
	/// The new horizontal scroll bar's maximum value.
	/// </summary>
	public int HScrollBarMaximum
	{
		get
		{
			return m_HScrollBarMaximum;
		}
	}

	/// <summary>
	/// The horizontal scroll bar's new small change value.
	/// </summary>
	public int HScrollBarSmallChange
	{
		get
		{
			return m_HScrollBarSmallChange;
		}
	}

	/// <summary>
	/// The horizontal scroll bar's new large change value.
	/// </summary>
	public int HScrollBarLargeChange
	{
		get
		{
			return m_HScrollBarLargeChange;
		}
	}

	/// <summary>
	/// Whether the vertical scroll bar is enabled.
	/// </summary>
	public bool VScrollBarEnabled
	{
		get
		{
			return m_VScrollBarEnabled;
		}
	}

	/// <summary>
	/// The vertical scroll bar's new minimum value.
	/// </summary>
	public int VScrollBarMinimum
	{
		get
		{
			return m_VScrollBarMinimum;
		}
	}

	/// <summary>
	/// The vertical scroll bar's new maximum value.
	/// </summary>
	public int VScrollBarMaximum
	{
		get
		{
			return m_VScrollBarMaximum;
		}
	}

	/// <summary>
	/// The vertical scroll bar's new small change value.
	/// </summary>
	public int VScrollBarSmallChange
	{
		get
		{
			return m_VScrollBarSmallChange;
		}
	}

	/// <summary>
	/// The vertical scroll bar's new large change value.
	/// </summary>
	public int VScrollBarLargeChange
	{
		get
		{
			return m_VScrollBarLargeChange;
		}
	}

	/// <summary>
	/// Constructs a new event data object.
	/// </summary>
	/// <param name="virtualCanvasWidth">The new width of the virtual canvas.</param>
	/// <param name="virtualCanvasHeight">The new height of the virtual canvas.</param>
	/// <param name="hScrollBarEnabled">Whether the horizontal scroll bar is enabled.</param>
	/// <param name="hScrollBarMinimum">The horizontal scroll bar's minimum value.</param>
	/// <param name="hScrollBarMaximum">The horizontal scroll bar's maximum value.</param>
	/// <param name="hScrollBarSmallChange">The horizontal scroll bar's small change value.</param>
	/// <param name="hScrollBarLargeChange">The horizontal scroll bar's large change value.</param>
	/// <param name="vScrollBarEnabled">Whether the vertical scroll bar is enabled.</param>
	/// <param name="vScrollBarMinimum">The vertical scroll bar's minimum value.</param>
	/// <param name="vScrollBarMaximum">The vertical scroll bar's maximum value.</param>
	/// <param name="vScrollBarSmallChange">The vertical scroll bar's small change value.</param>
	/// <param name="vScrollBarLargeChange">The vertical scroll bar's large change value.</param>
	public ScrollStateEventArgs(	int virtualCanvasWidth, int virtualCanvasHeight,
				bool hScrollBarEnabled, int hScrollBarMinimum, int hScrollBarMaximum, int hScrollBarSmallChange, int hScrollBarLargeChange,
				bool vScrollBarEnabled, int vScrollBarMinimum, int vScrollBarMaximum, int vScrollBarSmallChange, int vScrollBarLargeChange )
	{
		// All twelve values are fixed here and only readable afterwards, so the event reports one
		// consistent scroll state.
		m_VirtualCanvasWidth = virtualCanvasWidth;
		m_VirtualCanvasHeight = virtualCanvasHeight;
		
		// The horizontal values are grouped first and then the vertical ones, in the same order as
		// the constructor's parameters.
		m_HScrollBarEnabled = hScrollBarEnabled;
		m_HScrollBarMinimum = hScrollBarMinimum;
		m_HScrollBarMaximum = hScrollBarMaximum;
		m_HScrollBarSmallChange = hScrollBarSmallChange;
		m_HScrollBarLargeChange = hScrollBarLargeChange;

		m_VScrollBarEnabled = vScrollBarEnabled;
		m_VScrollBarMinimum = vScrollBarMinimum;
		m_VScrollBarMaximum = vScrollBarMaximum;
		m_VScrollBarSmallChange = vScrollBarSmallChange;
		m_VScrollBarLargeChange = vScrollBarLargeChange;
	}
}
