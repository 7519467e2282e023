using System.Windows.Forms;

/// <summary>
/// The progress part of the progress dialog: a percentage, a tooltip, and the messages shown when
/// a run is aborted.
/// </summary>
internal interface IProgressDisplay
{
	int Percentage { get; set; }

	void SetToolTip(string text);

	void SetAbortedMessage(string message);

	void SetAbortedDetails(string details);

	Control Control { get; }
}
