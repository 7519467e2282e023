using System;

/// <summary>
/// An object that writes itself to a DataFormatter and reads itself back; Version is the version
/// written with it and handed back to Deserialize.
/// </summary>
internal interface IDataSource
{
    void Serialize(DataFormatter formatter);

    /// <summary>
    /// False when versionId is not one this type can read.
    /// </summary>
    bool Deserialize(int versionId, DataFormatter formatter);

    int Version { get; }
}
