/// <summary>
/// Source of 8 KB database pages: a backup (BackupPageReader) or a live database (DbccPageProvider).
/// </summary>
internal interface IPageProvider
{
	bool GetPage(PageId pageId, byte[] targetArray);

	int DefaultCollationID { get; }
}
