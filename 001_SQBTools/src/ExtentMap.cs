using System.Collections.Generic;
using System.Diagnostics;
using System;
using System.IO;

/// <summary>
/// Summary description for IncrementalDifferentialPageCache.
/// </summary>
internal class ExtentMap
{
    private BackupSet3 backup;
    // The backup the map is built from
    private OperationBase operation;
    // Status reporting
    private Dictionary<PageId, PageLocation> pageLocations;
    // File ID/page ID and the position in the backup
    private FileBitmap[] fileBitmaps = new FileBitmap[255]; // bitmap per file ID

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="backup">The backup I am tracking</param>
    internal ExtentMap(BackupSet3 backup)
    {
        this.backup = backup;
    }

    internal void Run(OperationBase operation, ref bool cancel)
    {
        this.operation = operation;
        if (backup != null)
            this.BuildMap(backup, ref cancel);

    }

    // Reads the header of every extent of the backup and records
    // the file ID/page ID with its position in the backup
    private unsafe void BuildMap(BackupSet3 set, ref bool cancel)
    {
        // Progress is reported only when the percent changes, and it restarts for each extent.
        int lastPercent = 0;
        if (set == null)
        {
            // this shouldn't really happen
            Tracer.Trace("Incremental backup - The backup to be processed does not exist!");

            return;
        }


        long total_size = 0;
        foreach (TapeExtent extent in set.Extents)
        {
            total_size += extent.Length;
        }

        // The capacity assumes one page every 4 KB of backup data; the cast overflows for very
        // large sets.
        this.pageLocations = new Dictionary<PageId, PageLocation>((int)(total_size / 0x1000));

        byte[] dat = new byte[(16 * 4)];
        for (int k = 0; k < set.Extents.Count; k++)
        {
            TapeExtent extent = set.Extents[k];

            // Division drops a partial trailing 64 KB extent, so it is never scanned.
            uint size = (uint)(extent.Length / 65536L);
            // size in full extents
            Logger2.Instance.Log("Populating extent {0}, size {1} extents", new object[] { k, size });
            for (long inner_loop = 0; inner_loop < (long)size && !cancel; inner_loop++)
            {
                if (set.MtfFile.ReadAt(extent.Offset + (inner_loop * 65536L), dat, 16 * 4) == 16 * 4)
                {
                    fixed (byte* pba = dat)
                    {
                        DataPageHeader tmpStruct = *((DataPageHeader*)pba);
                        PageId pfid = tmpStruct.PageIdC;
                        // File ID 0 and page types of 100 or more are skipped, the same as in
                        // BackupPageReader.BuildPageMap.
                        if ((pfid.GetFileId() != 0) && (tmpStruct.PageType < 100))
                        {
                            // The array has 255 slots, so a file ID of 255 or higher throws
                            // IndexOutOfRangeException.
                            if (fileBitmaps[pfid.GetFileId()] == null)
                            {
                                fileBitmaps[pfid.GetFileId()] = new FileBitmap(pfid.GetFileId());
                            }
                            // One bit is set for each extent. The index is the page number divided
                            // by 8.
                            fileBitmaps[pfid.GetFileId()].SetBit((int)(pfid.GetPageNumber() / 8), true); // mark it

                            long file_offset_01 = inner_loop * 65536L; // offset for the page
                            // The location stores the extent index k and the offset inside that
                            // extent, not an absolute file offset. Add throws on a duplicate page
                            // ID.
                            pageLocations.Add(pfid, new PageLocation(k, file_offset_01));

                        }
                    }
                }


                if (operation != null)
                {
                    if (operation.Status != null)
                    {
                        if (inner_loop % 512 == 0)
                        {
                            // size is at least 1 here, because the loop only runs when inner_loop
                            // < size.
                            int percent = (int)((inner_loop * 100) / size);
                            if (lastPercent != percent)
                            {
                                operation.Status(operation, new ProgressEventArgs(null, percent));
                                lastPercent = percent;
                            }
                        }
                    }
                }
            }

            if (cancel)
                throw new OperationCancelledException();
        }

        return;
    }

    /// <summary>
    /// Reads a page this map holds into targetArray (8192 bytes); false when the map does not
    /// hold the page or it cannot be read.
    /// </summary>
    internal bool GetPage(ushort fileId, uint pageId, byte[] targetArray)
    {
        PageLocation location;
        if (pageLocations == null || !pageLocations.TryGetValue(new PageId((pageId >> 3) << 3, fileId), out location))
        {
            return false;
        }
        long position = backup.Extents[location.ExtentIndex].Offset + location.Offset + (pageId % 8) * 0x2000L;
        if (backup.MtfFile.ReadAt(position, targetArray, 0x2000) != 0x2000)
        {
            return false;
        }
        BackupPageReader.RestoreSectorBits(targetArray);
        PageId stored = new PageId(targetArray, 32);
        return stored.GetFileId() == fileId && stored.GetPageNumber() == pageId;
    }

    #region Nested types

    // Bitmap per File ID
    private class FileBitmap
    {
        internal ushort fileId;
        /// <summary>
        /// 8000 bytes start out covering 64000 extents, 512000 pages.
        /// </summary>
        internal byte[] bits = new byte[8000];

        internal FileBitmap(ushort fileID)
        {
            this.fileId = fileID;
        }

        // index = page ID
        internal bool GetBit(int index)
        {
            // index must lie within the array; unlike SetBit, GetBit does not grow it and throws
            // past the end.
            return (this.bits[index / 8] & (1 << index % 8)) != 0;
        }

        internal void SetBit(int index, bool value)
        {
            if (index / 8 >= bits.Length)
            {
                // Grows to the next multiple of 8000 bytes that holds the index. For example,
                // index 70000 needs byte 8750, giving 16000 bytes.
                int newSize = ((index / 8) / 8000 + 1) * 8000;
                byte[] grown = new byte[newSize];
                Array.Copy(bits, grown, bits.Length); // expand
                bits = grown;
            }
            if (value)
            {
                bits[index / 8] |= (byte)(1 << index % 8);
            }
            else
            {
                bits[index / 8] &= (byte)(~(1 << index % 8));
            }

        }
    }
    #endregion
}
