using System.Collections.Generic;
using System.IO;

/// <summary>
/// Reads the FILESTREAM blocks of an MTF backup: each block is a descriptor block whose streams,
/// up to the closing pad stream, hold the FILESTREAM data. The location of each data stream is kept.
/// </summary>
internal sealed class FileStreamBlockReader
{
	private readonly Stream stream;
	private readonly List<TapeExtent> parts = new List<TapeExtent>();

	public FileStreamBlockReader(Stream stream)
	{
		this.stream = stream;
	}

	public List<TapeExtent> Parts
	{
		get { return parts; }
	}

	/// <summary>
	/// Reads the block at position; returns the number of bytes it takes, or -1 when it cannot be read.
	/// </summary>
	public unsafe long ReadBlock(long position)
	{
		byte[] buffer = new byte[256];
		if(!ReadAt(position, buffer))
		{
			return -1;
		}
		BlockHeader header;
		fixed(byte* p = buffer)
		{
			header = *(BlockHeader*)p;
		}
		long current = position + header.FirstEvent;
		while(true)
		{
			if(!ReadAt(current, buffer))
			{
				return -1;
			}
			StreamHeader streamHeader;
			fixed(byte* p = buffer)
			{
				streamHeader = *(StreamHeader*)p;
			}
			if((uint)streamHeader.StreamId != (uint)StreamHeader.StreamType.SFS_END && streamHeader.StreamLength != 0)
			{
				TapeExtent part;
				part.Offset = current + 22;
				part.Length = (long)streamHeader.StreamLength;
				parts.Add(part);
			}
			current = ((current + 22 + (long)streamHeader.StreamLength + 3) / 4) * 4;
			if((uint)streamHeader.StreamId == (uint)StreamHeader.StreamType.SFS_END)
			{
				return current - position;
			}
		}
	}

	private bool ReadAt(long offset, byte[] buffer)
	{
		lock(stream)
		{
			if(stream.Seek(offset, SeekOrigin.Begin) != offset)
			{
				return false;
			}
			return stream.Read(buffer, 0, buffer.Length) == buffer.Length;
		}
	}
}
