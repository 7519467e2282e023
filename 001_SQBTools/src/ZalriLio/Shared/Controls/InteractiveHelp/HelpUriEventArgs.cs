using System;

namespace ZalriLio.Shared.Controls.InteractiveHelp
{
	/// <summary>
	/// A link followed in a help window; set Handled when the link has been dealt with.
	/// </summary>
	internal class HelpUriEventArgs : EventArgs
	{
		private readonly Uri uri;
		private bool handled;

		public HelpUriEventArgs(Uri uri)
		{
			this.uri = uri;
		}

		public Uri Uri
		{
			get { return uri; }
		}

		public bool Handled
		{
			get { return handled; }
			set { handled = value; }
		}
	}
}
