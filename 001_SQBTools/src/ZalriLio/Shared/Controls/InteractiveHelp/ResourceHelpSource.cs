using System.Resources;

namespace ZalriLio.Shared.Controls.InteractiveHelp
{
	/// <summary>
	/// Help content held in a ResourceManager; a missing resource set or entry gives null.
	/// </summary>
	internal class ResourceHelpSource : HelpResources
	{
		private readonly ResourceManager resourceManager;

		public ResourceHelpSource(ResourceManager resourceManager)
		{
			this.resourceManager = resourceManager;
		}

		public T GetObject<T>(string resourceId) where T : class
		{
			try
			{
				return resourceManager.GetObject(resourceId) as T;
			}
			catch (MissingManifestResourceException)
			{
				return null;
			}
		}
	}
}
