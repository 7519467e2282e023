using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace ZalriLio.Shared.Controls.Spinner
{
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
	[DebuggerNonUserCode]
	internal class SpinnerImages
	{
		private static ResourceManager resourceManager;

		private static CultureInfo culture;

		internal SpinnerImages()
		{
		}

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceManager, null))
				{
					resourceManager = new ResourceManager("ZalriLio.Shared.Controls.Spinner.SpinnerImages", typeof(SpinnerImages).Assembly);
				}
				return resourceManager;
			}
		}

		internal static CultureInfo Culture
		{
			get
			{
				return culture;
			}
			set
			{
				culture = value;
			}
		}

		internal static Bitmap Spinner0
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject("Spinner0", culture);
			}
		}

		internal static Bitmap Spinner1
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject("Spinner1", culture);
			}
		}

		internal static Bitmap Spinner10
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject("Spinner10", culture);
			}
		}

		internal static Bitmap Spinner11
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject("Spinner11", culture);
			}
		}

		internal static Bitmap Spinner2
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject("Spinner2", culture);
			}
		}

		internal static Bitmap Spinner3
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject("Spinner3", culture);
			}
		}

		internal static Bitmap Spinner4
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject("Spinner4", culture);
			}
		}

		internal static Bitmap Spinner5
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject("Spinner5", culture);
			}
		}

		internal static Bitmap Spinner6
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject("Spinner6", culture);
			}
		}

		internal static Bitmap Spinner7
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject("Spinner7", culture);
			}
		}

		internal static Bitmap Spinner8
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject("Spinner8", culture);
			}
		}

		internal static Bitmap Spinner9
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject("Spinner9", culture);
			}
		}
	}
}
