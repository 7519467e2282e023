using System.IO;
using System.IO.Compression;

/// <summary>
/// A deflate-compressed view of a stream, as ExecutionBlock keeps its script files when asked to
/// compress them.
/// </summary>
internal class CompressedStream : DeflateStream
{
	public CompressedStream(Stream stream, CompressionMode mode) : base(stream, mode)
	{
	}
}
