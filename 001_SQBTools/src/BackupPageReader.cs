using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Data.SQLite;

/// <summary>
/// Summary description for BackupListFile.
/// </summary>
internal class BackupPageReader : IPageProvider, IDisposable
{
    /// <summary>
    /// Set from outside this class; nothing in it reads this field.
    /// </summary>
    public System.Guid BackupGuid;

    /// <summary>
    /// Owned by this reader: Dispose disposes it, and its own Dispose closes the stripe files too.
    /// </summary>
    private BackupSet3 backup;                  // base backup
    private MultiFileStream fileStream;         // SQLFileStreams
    private BackupSet3 differentialBackup;      // differential backup
    private ExtentMap[] differentialMaps;       // page maps of the differential backup

    /// <summary>
    /// Keyed by the PageId of the first page of each extent (page number a multiple of 8), with the
    /// BackupOffset where that extent starts.
    /// </summary>
    private Hashtable pageMap;                  // extent map of the base backup

    /// <summary>
    /// Holds at most about 513 pages of 8 KB each; CachePage evicts in insertion order, and cache
    /// hits do not refresh a page's place.
    /// </summary>
    private readonly Dictionary<PageId, byte[]> pageCache = new Dictionary<PageId, byte[]>(512);
    // DB Pages cache (FileID:PageID => Array of bytes)
    private readonly LinkedList<PageId> cacheOrder = new LinkedList<PageId>();	// FIFO cache


    // Backup reader function initiation
    public BackupPageReader(BackupSet3 dbBackupInstance)
    {
        this.backup = dbBackupInstance;
    }

    /// <summary>
    /// Items of the base backup
    /// </summary>
    public ItemList Items
    {
        get { return this.backup.Items; }
    }

    /// <summary>
    /// IsFullBackup property
    /// </summary>
    public bool IsFullBackup
    {
        // Only type 0 is taken as a full backup; any other value, differential included, gives
        // false.
        get { return this.backup.DataSource.BackupType == 0; }
    }

    /// <summary>
    /// Differential backup property
    /// </summary>
    public BackupSet3 DifferentialBackup
    {
        get { return this.differentialBackup; }
    }

    // build replay file map from the other stripes of a striped backup
    private void MapRaidMembers(BackupSet3 set, ProgressTracker3 progress, OperationBase operation, ref bool cancel)
    {
        // Stripe 1 is the base set itself, so only FamilyCount - 1 other members are mapped. Each
        // must already be added with AddRaidMember, or GetRaidMember returns null here.
        if (this.backup.HasMediaFamily)
            for (int i = 0; i < backup.MediaInfo.FamilyCount - 1; i++)
            {
                // This overwrites the caller's argument; set is used only as a loop variable.
                set = this.backup.GetRaidMember(i);
                this.MapAllPages(set, progress, operation, ref cancel);
            }

        return;
    }

    /// <summary>
    /// Full Replayer - Build File Map 
    /// </summary>
    public void LoadAll(ProgressTracker3 progress, OperationBase operation, ref bool cancel)
    {
        // The capacity guesses one entry per 85 bytes of TotalSize; the cast to int overflows if
        // TotalSize / 85 is above int.MaxValue.
        this.pageMap = new Hashtable((int)(progress.TotalSize / 85));
        BackupSet3 set = backup;
        // A full backup is scanned only up to the extent that holds page 1:9. The other stripes
        // are then scanned in full.
        this.MapFullBackup(set, progress, operation, ref cancel);
        MapRaidMembers(set, progress, operation, ref cancel);
    }

    /// <summary>
    ///  Incremental Replayer - Build File Map
    ///  build replay file map from every extent of the backup
    /// </summary>
    public void LoadIncremental(ProgressTracker3 progress, OperationBase operation, ref bool cancel)
    {
        // A second load replaces the map with a new one, so pages from an earlier load are
        // dropped.
        this.pageMap = new Hashtable((int)(progress.TotalSize / 85));
        BackupSet3 set = backup;
        this.MapAllPages(set, progress, operation, ref cancel);
        this.MapRaidMembers(set, progress, operation, ref cancel);
    }

    /// <summary>
    /// Base backup property
    /// </summary>
    public BackupSet3 BaseBackup
    {
        get { return this.backup; }
    }

    // build replay file map from full backups
    private void MapFullBackup(BackupSet3 set, ProgressTracker3 progress, OperationBase operation, ref bool cancel)
    {
        // PageId takes the page number first and the file ID second, so this is page 9 of file 1.
        // That is extent 1:8.
        this.BuildPageMap(set, progress, operation, ref cancel, new PageId(9, 1));
    }

    // build replay file map from all pages of a backup
    private void MapAllPages(BackupSet3 set, ProgressTracker3 progress, OperationBase operation, ref bool cancel)
    {
        // File 65535 is never reached, so the scan runs through every extent of the set.
        this.BuildPageMap(set, progress, operation, ref cancel, new PageId(65535, 65535));
    }

    public MultiFileStream SQLFileStream
    {
        get
        {
            if (this.fileStream == null)
            {
                // The list holds the base stream first, then the stripes in member order. It is
                // built once on first access and kept after that.
                List<FileStreamPart> allFiles = new List<FileStreamPart>(1);
                allFiles.Add(this.backup.MtfFile.CurrentItem);

                for (int i = 0; i < backup.MediaInfo.FamilyCount - 1; i++)
                {
                    allFiles.Add(this.backup.GetRaidMember(i).MtfFile.CurrentItem);
                }
                this.fileStream = new MultiFileStream(allFiles);
            }
            return this.fileStream;
        }
    }

    // Replayer - Build replay file map until the extent of the given page is found
    private unsafe void BuildPageMap(BackupSet3 set, ProgressTracker3 progress, OperationBase operation, ref bool cancel, PageId stopPage)
    {
        byte[] header = new byte[512];
        // stop when the extent of this page has been added
        PageId stopExtent = new PageId((stopPage.GetPageNumber() / 8) * 8, stopPage.GetFileId());

        foreach (TapeExtent extent in set.Extents)
        {
            long position = extent.Offset;
            // last is the offset of the final 64 KB extent that fits completely; a partly written
            // tail extent is skipped.
            long last = extent.Length + position - 16 * 4096;

            int counter = 0;
            StatusHandler status = operation.Status;
            while (position <= last)
            {
                // Only the first 64 bytes of the page header are read, which is enough for the
                // page ID and page type.
                if (set.MtfFile.ReadAt(position, header, 16 * 4) != 16 * 4)
                    break;
                fixed (byte* headerPtr = header)
                {
                    DataPageHeader pageHeader = *((DataPageHeader*)headerPtr);

                    // File ID 0 and page types of 100 or more are not data pages, so they are left
                    // out of the map.
                    if ((pageHeader.PageIdC.GetFileId() != 0) && (pageHeader.PageType < 100))
                    {
                        // Hashtable.Add throws if the same extent ID turns up twice, for example
                        // in a second stripe.
                        pageMap.Add(pageHeader.PageIdC, new BackupOffset(set, position));

                        // return when the dictionary contains the calling page    
                        if (PageId.IsEqual(pageHeader.PageIdC, stopExtent))
                            return;
                    }
                }
                position += 16 * 4096;
                // The progress count grows by 80 for each 64 KB extent, not by the bytes read.
                progress.Completed = progress.Completed + 80;

                // Progress is reported once every 100 extents to keep events few.
                if (++counter == 100)
                {
                    if (status != null)
                    {
                        status(this, new ProgressEventArgs(progress.Description, progress.Percentage));
                    }
                    counter = 0;
                }

                if (cancel)
                    throw new OperationCancelledException();
            }
        }
    }

    /// <summary>
    /// Opens a differential backup and builds the page maps of all its stripes
    /// </summary>
    public void Open(BackupSet3 differential, OperationBase operation, ref bool cancel)
    {
        this.differentialBackup = differential;
        if (differential.HasMediaFamily)
        {
            // Slot 0 is the differential set itself and slots 1 to FamilyCount-1 are its stripes.
            // After a cancel some slots can stay null.
            this.differentialMaps = new ExtentMap[(int)differential.MediaInfo.FamilyCount];
            this.differentialMaps[0] = new ExtentMap(differential);
            for (int i = 0; i < differential.MediaInfo.FamilyCount - 1 && !cancel; i++)
            {
                this.differentialMaps[i + 1] = new ExtentMap(differential.GetRaidMember(i));
            }
        }
        else
        {
            this.differentialMaps = new ExtentMap[] { new ExtentMap(differential) };
        }

        if (cancel)
            throw new OperationCancelledException();

        foreach (ExtentMap map in this.differentialMaps)
        {
            // With a null operation, cancel does not stop the loop here. Each map's Run checks
            // cancel itself.
            if (cancel && operation != null)
                break;
            map.Run(operation, ref cancel);
        }
    }

    /// <summary>
    /// Reads an 8K page into the target array
    /// </summary>
    public unsafe bool GetPage(PageId pfid, byte[] targetArray)
    {
        uint pageID = pfid.GetPageNumber();
        ushort fileID = pfid.GetFileId();

        // Only 8192-byte buffers are accepted, and the base map must be loaded first.
        if ((targetArray == null) || (targetArray.Length != 0x2000) || (pageMap == null))  // page size
            return false;

        byte[] resultArray;
        // if it's in the cache - get it from there
        if (pageCache.ContainsKey(pfid))
        {
            resultArray = pageCache[pfid];
            System.Buffer.BlockCopy(resultArray, 0, targetArray, 0, 0x2000);
            return true;
        }


        // FIRST: Check if it's a Differential page
        if (this.differentialBackup != null)
        {
            // Differential pages are newer, so they are looked up before the base backup.
            if (differentialMaps != null)
            {
                foreach (ExtentMap map in differentialMaps)
                {
                    if (map == null) continue;
                    if (map.GetPage(fileID, pageID, targetArray))
                    {
                        CachePage(pfid, targetArray);
                        return true;
                    }
                }
            }
        }


        // SECOND: Look in the full/non-differential backup
        PageId extentId = new PageId((pageID >> 3) << 3, fileID);


        BackupOffset location = pageMap[extentId] as BackupOffset;
        if (location == null)
            return false;


        // found it!
        long filePosition = location.FileOffset + (pageID % 8) * 0x2000;

        if (location.Backup.MtfFile.ReadAt(filePosition, targetArray, 0x2000) != 0x2000)
            return false;
        // Sector bits must be restored before the header is read, because the header lies in the
        // first sector.
        RestoreSectorBits(targetArray);
        fixed (byte* pba = targetArray)
        {
            DataPageHeader tmpStruct = *((DataPageHeader*)pba);
            // A page whose header does not carry the page ID that was asked for is rejected and
            // not cached.
            if ((tmpStruct.PageIdC.GetFileId() != fileID) || (tmpStruct.PageIdC.GetPageNumber() != pageID))
            {
                return false;
            }
        }

        CachePage(pfid, targetArray);
        return true;
    }
    public class BackupOffset
    {
        public BackupSet3 Backup;
        public long FileOffset;

        public BackupOffset(BackupSet3 dbbackup, long offset)
        {
            this.Backup = dbbackup;
            this.FileOffset = offset;
        }
    }
    // Cache an 8K page
    private void CachePage(PageId pageId, byte[] page)
    {
        PageId oldest;
        byte[] buffer;

        // Eviction starts only when more than 512 pages are held, so the cache holds at most 513.
        if (this.pageCache.Count > 512)
        {
            // remove first
            oldest = this.cacheOrder.First.Value;
            this.cacheOrder.RemoveFirst();
            // The array of the evicted page is reused for the new page, so no new allocation is
            // made.
            buffer = this.pageCache[oldest]; // reuse the array
            this.pageCache.Remove(oldest);
        }
        else
        {
            buffer = new byte[0x2000];
        }
        Buffer.BlockCopy(page, 0, buffer, 0, 0x2000);
        // Dictionary.Add throws if the page is already cached; callers only cache after a cache
        // miss.
        this.pageCache.Add(pageId, buffer);
        this.cacheOrder.AddLast(pageId);
    }

    // Put back the low bits of each sector that were saved in the page checksum field
    public static unsafe void RestoreSectorBits(byte[] page)
    {
        DataPageHeader header;

        fixed (byte* pagePtr = page)
        {
            header = *((DataPageHeader*)pagePtr);
        }
        {
            uint bits = header.PageChecksum; // save page checksum
            if ((header.FlagBits & 256) == 256)
            {
                for (int sector = 0; sector < 15; ++sector)
                {
                    // Takes the top two bits of bits into the low two bits of the sector's last
                    // byte. For sector index 0 that is byte 16*512-1 = 8191.
                    page[((16 - sector) * 512) - 1] = (byte)((page[((16 - sector) * 512) - 1] & 0xfc) | ((3221225472 & bits) >> 30));
                    bits = bits << 2;
                }
            }
        }
    }

    public void Dispose()
    {
        // The differential backup is disposed as well, but the cache and the stream list are not
        // cleared.
        if (this.backup != null)
            this.backup.Dispose();
        this.backup = null;

        if (this.differentialBackup != null)
            differentialBackup.Dispose();
        this.differentialBackup = null;
    }

    public int DefaultCollationID
    {
        get
        {
            PackedKey name = this.BaseBackup.DataSource.Extra;
            return name.Value;
        }
    }
}
