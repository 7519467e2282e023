/// <summary>
/// MTF descriptor block ids: the four ASCII characters of the id read as a little-endian uint.
/// </summary>
internal partial struct BlockHeader
{
    internal enum BlockType : uint
    {
        Dblk_Tape = 0x45504154, // "TAPE" start of media
        Dblk_SSET = 0x54455353, // "SSET" start of a backup set
        Dblk_Volb = 0x424C4F56, // "VOLB" volume
        Dblk_LBLK = 0x42524944, // "DIRB" directory
        Dblk_Eset = 0x4943534D, // "MSCI" SQL configuration (MQCI stream)
        Dblk_DIR = 0x4144534D, // "MSDA" SQL data (APAD, then the data streams)
        Dblk_Esm = 0x54455345, // "ESET" end of a backup set
        Dblk_Vol = 0x4D544F45, // "EOTM" end of media, one whole tape block
        Dblk_FilemarkStart = 0x424D4653, // "SFMB" soft filemark
        Dblk_Msch = 0x4843534D, // "MSCH" copy of the SQL configuration
        Dblk_Fh16 = 0x5346514D, // "MQFS" FILESTREAM data
    }
}
