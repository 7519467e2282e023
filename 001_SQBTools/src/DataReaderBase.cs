/// <summary>
/// Base of the data readers over backup rows; like the framework's readers it can be used across
/// application domains.
/// </summary>
internal abstract class DataReaderBase : System.MarshalByRefObject
{
}
