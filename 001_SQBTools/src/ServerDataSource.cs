using System;

/// <summary>
/// A <see cref="ServerDataSource"/> represents a database on a server.
/// </summary>	
[Serializable]
internal abstract class ServerDataSource : DataSource, IDataSource, ICloneable
{
    /// <summary>
    /// The name of the server / service that will be connected to.
    /// </summary>
    public abstract string ServerName { get; set; }
    /// <summary>
    /// The name of the database that will be connected to
    /// </summary>
    public abstract string DatabaseName { get; set; }
    /// <summary>
    /// Whether the data source is writeable
    /// </summary>
    public abstract bool IsWriteable { get; }
    /// <summary>
    /// Determine whether this instance is different to the <paramref name="newDataSource"/>
    /// </summary>
    /// <param name="newDataSource">The new data source to check against</param>
    /// <returns>
    /// <see langword="true"/> if this instance and <paramref name="newDataSource"/> are different.
    /// </returns>
    public abstract bool IsDifferentSource(DataSource newDataSource);

    /// <summary>
    /// Gets a value indicating whether this instance is valid.
    /// </summary>
    /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
    public abstract bool IsValid { get; }

    /// <summary>
    /// Create a copy of this data source.
    /// </summary>
    public abstract DataSource Clone();

    /// <summary>
    /// The explicit implementation passes to the typed Clone, so both return the same DataSource
    /// copy.
    /// </summary>
    object ICloneable.Clone()
    {
        return this.Clone();
    }

    /// <summary>
    /// Deserializes the specified version id.
    /// </summary>
    /// <param name="versionId">The version id.</param>
    /// <param name="formatter">The formatter.</param>
    /// <returns></returns>
    public abstract bool Deserialize(int versionId, DataFormatter formatter);
    /// <summary>
    /// Serializes the specified formatter.
    /// </summary>
    /// <param name="formatter">The formatter.</param>
    public abstract void Serialize(DataFormatter formatter);

    /// <summary>
    /// Gets the version.
    /// </summary>
    /// <value>The version.</value>
    public abstract int Version { get; }
}
