/// <summary>
/// One stripe of a backup that may hold FILESTREAM data.
/// </summary>
internal interface FileStreamPart
{
	MtfReader MtfFile { get; }
}
