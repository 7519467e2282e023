/*
 * Shows a help request's text read-only in a sizable tool window beside its owner. The user's
 * resizes are written back to the request, so a later LoadRequest of the same request reuses that
 * size.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalriLio.Shared.Controls.InteractiveHelp
{
	/// <summary>
	/// A small window showing the text of one help request. Links in it go to
	/// HelpSystem.ForwardHelpUri first and, if not handled there, to the browser.
	/// </summary>
	internal class HelpViewerForm : Form
	{
		private readonly RichTextBox textBox;
		private HelpRequest request;

		public HelpViewerForm()
		{
			textBox = new RichTextBox();
			textBox.Dock = DockStyle.Fill;
			textBox.ReadOnly = true;
			textBox.BorderStyle = BorderStyle.None;
			textBox.DetectUrls = true;
			textBox.LinkClicked += OnLinkClicked;
			Controls.Add(textBox);
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			// Manual makes the form use the Location set in LoadRequest instead of a default
			// position.
			StartPosition = FormStartPosition.Manual;
			ShowInTaskbar = false;
		}

		public void LoadRequest(HelpRequest helpRequest)
		{
			request = helpRequest;
			Text = request.Title;
			if (request.Icon != null)
			{
				Icon = request.Icon;
			}
			if (request.Font != null)
			{
				textBox.Font = request.Font;
			}
			textBox.BackColor = request.BackColor;
			Size = ((IHelpRequestLayout)request).Size;
			Control owner = request.GetOwner();
			// PointToScreen needs the owner's handle on this thread; for example, an owner 200
			// wide at screen (100, 50) puts the window at (300, 50), its top-right corner.
			if (owner != null && owner.IsHandleCreated && !owner.InvokeRequired)
			{
				Point at = owner.PointToScreen(new Point(owner.Width, 0));
				Location = at;
			}
			textBox.Text = request.GetText() ?? string.Empty;
		}

		protected override void OnResizeEnd(EventArgs e)
		{
			base.OnResizeEnd(e);
			if (request != null)
			{
				((IHelpRequestLayout)request).SetWindowSize(Size);
			}
		}

		private void OnLinkClicked(object sender, LinkClickedEventArgs e)
		{
			try
			{
				// A link text that is not an absolute URI throws here, and the exception goes to
				// the request's error handlers.
				HelpUriEventArgs args = new HelpUriEventArgs(new Uri(e.LinkText));
				HelpSystem.ForwardHelpUri(this, args);
				if (!args.Handled)
				{
					BrowserLauncher.Open(e.LinkText);
				}
			}
			catch (Exception ex)
			{
				if (request != null)
				{
					request.OnError(ex);
				}
			}
		}
	}
}
