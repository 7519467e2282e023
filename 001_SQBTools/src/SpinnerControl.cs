/*
 * Stands in for a target control while active: it takes the target's location, size, anchor and
 * dock, hides the target, and paints an AnimatedSpinner frame centred with an optional caption
 * beneath it. Turning Active off shows the target again and drops the area recorded with the
 * spinner. Painting through DrawSpinner registers this control, so each spinner step repaints it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZalriLio.Shared.Controls.Spinner;

[ToolboxBitmap(typeof(SpinnerControl), "SpinnyWidget.png")]
internal class SpinnerControl : UserControl
{
	private string caption = "";

	private bool active;

	private Control targetControl;

	private AnimatedSpinner spinner;

	private int spinnerSize = 32;

	private IContainer components;

	private int divisor = 2;

	public SpinnerControl()
	{
		active = true;
		InitializeComponent();
		base.DoubleBuffered = true;
	}

	public bool Active
	{
		get
		{
			return active;
		}
		set
		{
			active = value;
			if (!active && spinner != null)
			{
				spinner.ClearRegion(this);
			}
			UpdateTargetVisibility();
			Invalidate();
		}
	}

	public Control TargetControl
	{
		get
		{
			return targetControl;
		}
		set
		{
			targetControl = value;
			UpdateTargetVisibility();
		}
	}

	public string Caption
	{
		get
		{
			return caption;
		}
		set
		{
			caption = value;
			Invalidate();
		}
	}

	public AnimatedSpinner Spinner
	{
		get
		{
			return spinner;
		}
		set
		{
			spinner = value;
		}
	}

	public int SpinnerSize
	{
		get
		{
			return spinnerSize;
		}
		set
		{
			spinnerSize = value;
			Invalidate();
		}
	}

	public int Divisor
	{
		get
		{
			return divisor;
		}
		set
		{
			divisor = value;
		}
	}

	private void OnPaintSpinner(object sender, PaintEventArgs e)
	{
		int width = Width - Padding.Horizontal;
		int height = Height - Padding.Vertical;
		int smallest = Math.Min(height, width);
		int size = Math.Min(smallest, SpinnerSize);
		Size textSize = ((!string.IsNullOrEmpty(Caption)) ? TextRenderer.MeasureText(Caption, Font, new Size(width, height / 2), TextFormatFlags.WordBreak | TextFormatFlags.HorizontalCenter) : new Size(0, 0));
		// Divisor sets the vertical placement; at 2 the spinner and caption are centred together.
		// For height 100, size 32 and caption 20, the top is 50 - 16 - 10 = 24, so the block spans
		// 24 to 76.
		Rectangle bounds = new Rectangle(width / 2 - size / 2 + Padding.Left, height / divisor - size / divisor - textSize.Height / divisor + Padding.Top, size, size);
		if (spinner != null && active && !base.DesignMode)
		{
			spinner.DrawSpinner(this, e.Graphics, bounds);
		}
		else
		{
			// When inactive, at design time or with no spinner, a still frame is painted and
			// nothing is registered with the spinner.
			Image stoppedImage = ((spinner == null) ? SpinnerImages.Spinner0 : spinner.StoppedImage);
			e.Graphics.DrawImage(stoppedImage, bounds);
		}
		if (!string.IsNullOrEmpty(Caption))
		{
			Rectangle textBounds = new Rectangle(width / 2 - textSize.Width / 2 + Padding.Left, bounds.Bottom, textSize.Width, textSize.Height);
			TextRenderer.DrawText(e.Graphics, Caption, Font, textBounds, ForeColor, TextFormatFlags.WordBreak | TextFormatFlags.HorizontalCenter);
		}
	}

	private void OnLayoutSpinner(object sender, LayoutEventArgs e)
	{
		UpdateTargetVisibility();
		Invalidate();
	}

	private void UpdateTargetVisibility()
	{
		// Runs on every layout, so the control follows the target's bounds while active; without a
		// target nothing changes.
		if (targetControl != null && !base.DesignMode)
		{
			if (active)
			{
				Location = targetControl.Location;
				Size = targetControl.Size;
				Anchor = targetControl.Anchor;
				Dock = targetControl.Dock;
				BringToFront();
				targetControl.Visible = false;
				Visible = true;
			}
			else
			{
				Visible = false;
				targetControl.Visible = true;
			}
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		SuspendLayout();
		AutoScaleDimensions = new SizeF(6f, 13f);
		AutoScaleMode = AutoScaleMode.Font;
		BackColor = Color.Transparent;
		Name = "SpinnyWidget";
		Size = new Size(32, 32);
		Layout += OnLayoutSpinner;
		Paint += OnPaintSpinner;
		ResumeLayout(performLayout: false);
	}
}
