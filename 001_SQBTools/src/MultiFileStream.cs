using System.Collections.Generic;

/// <summary>
/// The FILESTREAM data of all stripes of a backup, base stripe first.
/// </summary>
internal sealed class MultiFileStream : IFileStreamSource
{
	private readonly List<FileStreamPart> parts;

	public MultiFileStream(List<FileStreamPart> parts)
	{
		this.parts = parts;
	}

	public IList<TapeExtent> GetParts(int stripe)
	{
		FileStreamBlockReader reader = parts[stripe].MtfFile.FileStreamReader;
		if(reader == null)
		{
			return new List<TapeExtent>();
		}
		return reader.Parts;
	}
}
