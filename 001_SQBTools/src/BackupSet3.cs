using System.Collections.Generic;
/// <summary>
/// Summary description for BackupListInstance.
/// </summary>
internal class BackupSet3 : System.IDisposable, FileStreamPart
{
    private readonly MtfReader mtfFile;	// MTF file
    private LogBlock[] entries;	// bunch of backup sets
    private int entryCount;		// # backup sets
    private readonly System.Guid backupFileId; // different set -> different id
    private SqlConfigInfo dataSource;
    private readonly ItemList items;
    private long position; // File offset in Backup File

    private MediaFamily mediaFamily;		// Media Family Set
    private ExtentMap pageLocator;		// page map of a differential backup
    private BackupSet3[] raidMembers;		// the other stripes of a striped backup
    private string name;
    private string description;
    private string path;

    public string Name
    {
        get { return this.name; }
        set { this.name = value; }
    }

    public string Description
    {
        get { return this.description; }
        set { this.description = value; }
    }

    public string Path
    {
        get { return this.path; }
        set { this.path = value; }
    }

    // database and server names from the SQL configuration block
    public string DatabaseName { get; set; }

    public string ServerName { get; set; }
    private readonly List<TapeExtent> extents = new List<TapeExtent>();

    // Initilize SQL Backup for decoding
    public BackupSet3(MtfReader mtfFile, System.Guid bindingGuid)
    {
        this.mtfFile = mtfFile;
        backupFileId = bindingGuid;
        // The array grows by 5 in AddEntry, so this is only the starting capacity.
        entries = new LogBlock[5]; // figure 5 is about the most we ever need
        items = new ItemList();
    }


    /// <summary>
    /// BackupFileId property
    /// </summary>
    public System.Guid BackupFileId
    {
        get { return backupFileId; }
    }

    // adds an entry, kept sorted by position
    public void AddEntry(LogBlock entry)
    {
        LogBlock[] grown;
        if (this.entryCount == this.entries.Length)
        {
            grown = new LogBlock[this.entryCount + 5];
            System.Array.Copy(entries, grown, entries.Length);
            entries = grown;
        }
        if (entryCount == 0)
        {
            entries[this.entryCount++] = entry;
            return;
        }
        int index = 0;
        // Stops at the first entry that starts later, so an entry equal to an existing position
        // goes after it and the order stays stable.
        while (index < entryCount)
        {
            if (entries[index].StartPosition > entry.StartPosition)
                break;
            index++;
        }
        for (int i = this.entryCount; i >= index + 1; i--)
            this.entries[i] = this.entries[i - 1];
        this.entries[index] = entry;
        this.entryCount++;
    }

    public SqlConfigInfo DataSource
    {
        get { return this.dataSource; }
        set { this.dataSource = value; }
    }

    /// <summary>
    /// Accessor for enclosing MTF container
    /// </summary>
    public MtfReader MtfFile
    {
        get { return this.mtfFile; }
    }

    /// <summary>
    /// Starting virtual byte position in backup file
    /// </summary>
    public long Position
    {
        get { return this.position; }
        set { this.position = value; }
    }

    /// <summary>
    /// Return a virtual backup set at the provided position
    /// </summary>
    public LogBlock GetEntry(int index)
    {
        return this.entries[index];
    }

    /// <summary>
    /// Get the number of virtual backup sets
    /// </summary>
    public int EntryCount
    {
        get { return this.entryCount; }
    }

    public List<TapeExtent> Extents
    {
        get { return this.extents; }
    }

    public ItemList Items
    {
        get { return items; }
    }

    // Returns true for a valid (non-empty) Media Family Set block
    public bool HasMediaFamily
    {
        // mediaFamily is a struct, so an unset family has sequence 0 and reads as not striped.
        get { return (mediaFamily.SequenceNumber > 0); }
    }

    /// <summary>
    /// Media family set
    /// </summary>
    public MediaFamily MediaInfo
    {
        get { return mediaFamily; }
        set
        {
            // only accepted for a striped backup
            if ((value.FamilyCount > 0) && (value.Signature == 0xF00000AD))
            {
                mediaFamily = value;
                // Slots hold members 2 to FamilyCount, indexed by SequenceNumber - 2.
                raidMembers = new BackupSet3[mediaFamily.FamilyCount - 1];
            }
        }
    }

    public void AddRaidMember(BackupSet3 member)
    {
        if ((member == null) || (raidMembers == null))
        {
            Tracer.Trace("DBBackup - Bad raid dependance conditions!");
            return;
        }
        MediaFamily family = member.MediaInfo;
        // A member whose SequenceNumber is below 2 or above FamilyCount throws
        // IndexOutOfRangeException.
        raidMembers[family.SequenceNumber - 2] = member;
    }

    public BackupSet3 GetRaidMember(int index)
    {
        if (raidMembers == null)
        {
            Tracer.Trace("DBBackup - Raid dependant requseted, but there aren't any!");
            return null;
        }
        return raidMembers[index];
    }

    public bool AreRaidMembersPresent()
    {
        // not a RAID?
        if (((!HasMediaFamily)) || (MediaInfo.FamilyCount < 2))
            return true;
        // check the member array first
        if ((raidMembers == null) || (raidMembers.Length < 1))
            return false;
        // check all members are present
        for (int i = 0; i < raidMembers.Length; i++)
        {
            if (raidMembers[i] == null)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Differential page map - File ID/Page ID
    /// </summary>
    public ExtentMap PageLocator
    {
        get { return this.pageLocator; }
        set { this.pageLocator = value; }
    }

    // Get total size for the backup set
    public ulong ComputeSize()
    {
        ulong total = 0;
        for (int i = (this.EntryCount - 1); i >= 0; i--)
        {
            LogBlock entry = this.GetEntry(i);
            if ((entry != null) && (entry.Blocks != null))
            {
                for (int j = entry.Blocks.Length - 1; j >= 0; j--)
                    total += entry.Blocks[j].Size;
            }
        }
        return total;
    }

    public void Dispose()
    {
        if (this.MtfFile != null)
            this.MtfFile.Close();
        // For raids - success or failure
        if (this.raidMembers != null)
        {
            foreach (BackupSet3 member in raidMembers)
            {
                if (member != null)
                    member.Dispose();
            }
        }
    }
}
