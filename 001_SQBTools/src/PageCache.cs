using System.Collections.Generic;

/// <summary>
/// Index pages already read while looking up keys. Every cache is emptied by Clear.
/// </summary>
internal sealed class PageCache
{
	private static readonly List<PageCache> caches = new List<PageCache>();
	private readonly Dictionary<PageId, IndexBase> pages = new Dictionary<PageId, IndexBase>();

	public PageCache()
	{
		lock(caches)
		{
			caches.Add(this);
		}
	}

	public IndexBase RetrievePage(PageId pageId)
	{
		IndexBase page;
		lock(pages)
		{
			return pages.TryGetValue(pageId, out page) ? page : null;
		}
	}

	public void AddPage(PageId pageId, IndexBase page)
	{
		lock(pages)
		{
			pages[pageId] = page;
		}
	}

	public static void Clear()
	{
		lock(caches)
		{
			foreach(PageCache cache in caches)
			{
				lock(cache.pages)
				{
					cache.pages.Clear();
				}
			}
			caches.Clear();
		}
	}
}
