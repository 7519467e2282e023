/*
 * Help display style; Default is its only value.
 */
namespace ZalriLio.Shared.Controls.InteractiveHelp
{
	internal enum HelpStyle
	{
		Default
	}
}
