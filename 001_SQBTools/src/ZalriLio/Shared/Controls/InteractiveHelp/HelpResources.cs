namespace ZalriLio.Shared.Controls.InteractiveHelp
{
	/// <summary>
	/// A source of help content, looked up by resource id; null when the source has no such entry.
	/// </summary>
	internal interface HelpResources
	{
		T GetObject<T>(string resourceId) where T : class;
	}
}
