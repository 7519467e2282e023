using System;
using System.Collections.Generic;

/// <summary>
/// An index allocation map page, listing the pages that belong to an allocation unit.
/// </summary>
internal sealed class IamPage : PageReaderBase
{		
    byte[] m_pageData;
    PageId m_firstChild;
    PfsPageLocator m_pageProvider;
    /// <summary>Creates an allocation map page</summary>
    public IamPage(AllocationUnitId auID, byte[] bytes, PfsPageLocator pfsProvider)
        : base()
    {
        ParseHeader(bytes);
        // Exactly 8192 bytes are copied, so bytes must hold at least a full page or BlockCopy
        // throws.
        m_pageData = new byte[8192];
        Buffer.BlockCopy(bytes, 0, m_pageData, 0, m_pageData.Length);
        m_pageProvider = pfsProvider;
    }

    /// <summary>
    /// Returns all the allocated pages listed on this allocation map page.
    /// </summary>
    public IEnumerable<PageId> EnumeratePages()
    {
        // Both slot offsets are read from the page's last four bytes, so a corrupt tail gives wild
        // offsets and the range check below is needed.
        int singleExtentOffset = BitConverter.ToUInt16(m_pageData, 8190); //use the last two bytes for the offset of the slot holding the single page allocations
        int bitmapOffset = BitConverter.ToUInt16(m_pageData, 8188); //use the 3rd-to-last two bytes for the offset of the slot holding the extent bitmap
        // The single page slot needs 46 + 8 * 6 = 94 bytes and the bitmap slot 4 + 7988 bytes; a
        // page failing either check yields nothing.
        if (singleExtentOffset + 46 + (8 * 6) > m_pageData.Length || bitmapOffset + 4 + 7988 > m_pageData.Length)
        {
            Logger2.Instance.Warn("Slot offsets outside of allocation map page {0}: {1}, {2}", header.PageIdB, singleExtentOffset, bitmapOffset);
            yield break;
        }
        // This loop must finish before the bitmap loop starts, because it sets m_firstChild, which
        // the bitmap pages are counted from.
        foreach (PageId singlePage in GetPFIDsInNextLink(m_pageData, singleExtentOffset))
        {
            // Pages listed here but not marked allocated in their PFS page are left out.
            if (m_pageProvider.GetPfsPage(singlePage).IsPageAllocated(singlePage) == false)
                continue;
            yield return singlePage;
        }

        foreach (PageId bitmapPage in FindEntryPFIDs(m_pageData, bitmapOffset))
        {
            if (m_pageProvider.GetPfsPage(bitmapPage).IsPageAllocated(bitmapPage) == false)
                continue;
            yield return bitmapPage;
        }
    }

    /// <summary>
    /// Returns the pages of all extents marked in the allocation bitmap.
    /// </summary>
    IEnumerable<PageId> FindEntryPFIDs(byte[] bytes, int offset)
    {
        for (int byteIndex = offset + 4; byteIndex < offset + 4 + 7988; byteIndex++)
        {
            if (bytes[byteIndex] <= 0)
                continue;
            for (int bitIndex = 0; bitIndex < 8; bitIndex++)
            {
                if (!((bytes[byteIndex] & (0x01 << bitIndex)) > 0))
                    continue;
                for (int bitOffset = 0; bitOffset < 8; bitOffset++)
                {
                    // Each set bit is one extent of 8 pages and each byte covers 64 pages; byte 2
                    // of the bitmap, bit 3, page 5 gives m_firstChild + 5 + 24 + 128 =
                    // m_firstChild + 157.
                    yield return new PageId((uint)(m_firstChild.FileOffset + bitOffset + (bitIndex * 8) + ((byteIndex - (offset + 4)) * 64)), m_firstChild.GetFileId());
                }
            }
        }
    }
    /// <summary>
    /// Returns the single page allocations held in the header slot, and remembers the first extent of the range.
    /// </summary>
    IEnumerable<PageId> GetPFIDsInNextLink(byte[] bytes, int offset)
    {
        m_firstChild = new PageId(bytes, 40 + offset);
        for (int slot = 0; slot < 8; slot++)
        {
            PageId pid = new PageId(bytes, 46 + (slot * 6) + offset);
            // Slots holding the empty page ID are unused and are skipped.
            if (PageId.NotEqual(pid, PageId.Empty) == false)
                continue;
            yield return pid;
        }
    }

    #region Accessors (properties start here)
    /// <summary>
    /// The page named in the header of this page.
    /// </summary>
    public PageId HeaderPage
    {
        get { return header.PageIdB; }
    } 
    #endregion
}
