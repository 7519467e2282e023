using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The progress dialog's bar, with a line of text under it that shows why a run was aborted.
/// </summary>
internal class ProgressBarControl : UserControl, IProgressDisplay
{
	private readonly ProgressBar progressBar;
	private readonly Label textLabel;
	private readonly ToolTip toolTip;

	public ProgressBarControl()
	{
		progressBar = new ProgressBar();
		progressBar.Location = new Point(8, 4);
		progressBar.Size = new Size(416, 18);
		progressBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		textLabel = new Label();
		textLabel.Location = new Point(8, 28);
		textLabel.Size = new Size(416, 22);
		textLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		textLabel.AutoEllipsis = true;
		toolTip = new ToolTip();
		Controls.Add(progressBar);
		Controls.Add(textLabel);
		Size = new Size(432, 53);
	}

	/// <summary>
	/// Clamped to 0..100.
	/// </summary>
	public int Percentage
	{
		get { return progressBar.Value; }
		set { progressBar.Value = System.Math.Max(0, System.Math.Min(100, value)); }
	}

	public void SetToolTip(string text)
	{
		toolTip.SetToolTip(progressBar, text);
	}

	public void SetAbortedMessage(string message)
	{
		textLabel.Text = message;
	}

	/// <summary>
	/// The details show as the message's tooltip.
	/// </summary>
	public void SetAbortedDetails(string details)
	{
		toolTip.SetToolTip(textLabel, details);
	}

	public Control Control
	{
		get { return this; }
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			toolTip.Dispose();
		}
		base.Dispose(disposing);
	}
}
