/*
 * Reads the help system's own icon, image and error-message strings from its embedded resources.
 * One ResourceManager, made on first use, is shared by every accessor.
 */
using System.Drawing;
using System.Resources;

namespace ZalriLio.Shared.Controls.InteractiveHelp
{
	/// <summary>
	/// The help system's own strings and images, read from Resources.resx beside this file.
	/// </summary>
	internal class Resources
	{
		private static ResourceManager resourceManager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceManager, null))
				{
					resourceManager = new ResourceManager("ZalriLio.Shared.Controls.InteractiveHelp.Resources", typeof(Resources).Assembly);
				}
				return resourceManager;
			}
		}

		/// <summary>
		/// A missing entry gives null; an entry of another type throws InvalidCastException on the
		/// cast.
		/// </summary>
		internal static Icon HelpIcon
		{
			get { return (Icon)ResourceManager.GetObject("HelpIcon"); }
		}

		/// <summary>
		/// Looked up in the current UI culture.
		/// </summary>
		internal static string WebPageErrorFormat
		{
			get { return ResourceManager.GetString("WebPageErrorFormat"); }
		}

		internal static string WebPageErrorTitle
		{
			get { return ResourceManager.GetString("WebPageErrorTitle"); }
		}

		internal static Image GetHelpImage()
		{
			return (Image)ResourceManager.GetObject("HelpImage");
		}
	}
}
