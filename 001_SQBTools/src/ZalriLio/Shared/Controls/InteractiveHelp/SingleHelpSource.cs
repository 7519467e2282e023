namespace ZalriLio.Shared.Controls.InteractiveHelp
{
	/// <summary>
	/// One piece of help content that answers every resource id; its title is its first line.
	/// </summary>
	internal class SingleHelpSource<TContent> : HelpResources where TContent : class
	{
		private readonly TContent content;

		public SingleHelpSource(TContent content)
		{
			this.content = content;
		}

		public string GetTitle()
		{
			string text = content as string;
			if (text == null)
			{
				return string.Empty;
			}
			int end = text.IndexOfAny(new char[] { '\r', '\n' });
			return end < 0 ? text : text.Substring(0, end);
		}

		public T GetObject<T>(string resourceId) where T : class
		{
			return content as T;
		}
	}
}
