using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Shown at start while the product has no licence: the product's slogan, a link to find out
/// more, and the choice to go on with the trial or to stop (Cancel).
/// </summary>
internal class TrialForm : Form
{
	private readonly Label m_sloganLabel;
	private readonly Label m_trialLabel;
	private readonly LinkLabel m_findOutMoreLink;
	private readonly Button m_continueButton;
	private readonly Button m_cancelButton;
	private string findOutMoreUrl;
	private Licence licence;

	public TrialForm()
	{
		m_sloganLabel = new Label();
		m_sloganLabel.Font = new Font(Font.FontFamily, 11f, FontStyle.Bold);
		m_sloganLabel.Location = new Point(16, 16);
		m_sloganLabel.Size = new Size(408, 44);
		m_trialLabel = new Label();
		m_trialLabel.Location = new Point(16, 68);
		m_trialLabel.Size = new Size(408, 36);
		m_trialLabel.Text = "This product is not activated. You can evaluate it as a trial version.";
		m_findOutMoreLink = new LinkLabel();
		m_findOutMoreLink.Location = new Point(16, 108);
		m_findOutMoreLink.AutoSize = true;
		m_findOutMoreLink.Text = "Find out more";
		m_findOutMoreLink.LinkClicked += FindOutMoreClicked;
		m_continueButton = new Button();
		m_continueButton.Text = "&Continue Trial";
		m_continueButton.Location = new Point(238, 144);
		m_continueButton.Size = new Size(100, 23);
		m_continueButton.DialogResult = DialogResult.OK;
		m_cancelButton = new Button();
		m_cancelButton.Text = "Cancel";
		m_cancelButton.Location = new Point(346, 144);
		m_cancelButton.Size = new Size(78, 23);
		m_cancelButton.DialogResult = DialogResult.Cancel;
		Controls.AddRange(new Control[] { m_sloganLabel, m_trialLabel, m_findOutMoreLink, m_continueButton, m_cancelButton });
		AcceptButton = m_continueButton;
		CancelButton = m_cancelButton;
		ClientSize = new Size(440, 180);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterScreen;
	}

	public string WindowTitle
	{
		get { return Text; }
		set { Text = value; }
	}

	public string Slogan
	{
		get { return m_sloganLabel.Text; }
		set { m_sloganLabel.Text = value; }
	}

	public string FindOutMoreUrl
	{
		get { return findOutMoreUrl; }
		set { findOutMoreUrl = value; }
	}

	/// <summary>
	/// The licence record the trial stands in for; an activated product does not show this form.
	/// </summary>
	public Licence Licence
	{
		get { return licence; }
		set { licence = value; }
	}

	private void FindOutMoreClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
		try
		{
			BrowserLauncher.Open(findOutMoreUrl);
		}
		catch (ArgumentOutOfRangeException ex)
		{
			MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}
	}
}
