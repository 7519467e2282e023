/// <summary>
/// MTF stream ids: the four ASCII characters of the id read as a little-endian int.
/// </summary>
internal partial struct StreamHeader
{
    internal enum StreamType
    {
        SFS_END = 0x44415053, // "SPAD" pad stream that ends a block's stream list
        SFS_VERIFY_NTFS = 0x4D555343, // "CSUM" checksum
        SFS_MQCI = 0x4943514D, // "MQCI" SQL configuration info
        SFS_APAD = 0x44415041, // "APAD" alignment pad
        SFS_FDB = 0x4144514D, // "MQDA" SQL database data
    }
}
