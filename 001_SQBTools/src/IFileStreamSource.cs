using System.Collections.Generic;

/// <summary>
/// The FILESTREAM data of a backup, as the locations of its data streams per stripe.
/// </summary>
internal interface IFileStreamSource
{
	IList<TapeExtent> GetParts(int stripe);
}
