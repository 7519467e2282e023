using System;

/// <summary>
/// A FILESTREAM column: the row holds the reference to the file kept outside the database pages;
/// the value is that reference.
/// </summary>
internal sealed class FileStreamValue : ColumnValue
{
	public FileStreamValue(IPageProvider pageProvider, byte[] bytes, int offset)
		: base(ReadReference(bytes, offset), ColumnType.VarBinary, 0, 0, false, 0, 0, -1)
	{
	}

	private static byte[] ReadReference(byte[] bytes, int offset)
	{
		// the complex-column header (2 bytes) is followed by the file's reference
		int length = Math.Max(0, Math.Min(bytes.Length - offset - 2, 40));
		byte[] reference = new byte[length];
		Buffer.BlockCopy(bytes, offset + 2, reference, 0, length);
		return reference;
	}
}
