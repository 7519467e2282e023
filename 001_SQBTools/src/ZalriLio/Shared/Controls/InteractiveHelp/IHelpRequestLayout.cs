using System.Drawing;

namespace ZalriLio.Shared.Controls.InteractiveHelp
{
	/// <summary>
	/// The window size a help request asks for.
	/// </summary>
	internal interface IHelpRequestLayout
	{
		Size Size { get; set; }
		void SetWindowSize(Size size);
	}
}
