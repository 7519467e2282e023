namespace ZalriLio.Shared.Controls.InteractiveHelp
{
	/// <summary>
	/// Asks its sources in order and returns the first answer.
	/// </summary>
	internal class CompositeHelpSource : HelpResources
	{
		private readonly HelpResources[] sources;

		public CompositeHelpSource(HelpResources[] sources)
		{
			this.sources = sources;
		}

		public T GetObject<T>(string resourceId) where T : class
		{
			foreach (HelpResources source in sources)
			{
				T value = source.GetObject<T>(resourceId);
				if (value != null)
				{
					return value;
				}
			}
			return null;
		}
	}
}
