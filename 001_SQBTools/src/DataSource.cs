using System;

/// <summary>
/// Base of the places data is read from or written to; see ServerDataSource.
/// </summary>
[Serializable]
internal abstract class DataSource
{
}
