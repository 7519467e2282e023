/// <summary>
/// Where and how a column is stored in a record.
/// </summary>
internal interface IColumn : IColumnInfo
{
	new int ColNum { get; }

	int Xoffset { get; }

	int Length { get; }

	int NullBitPosition { get; }

	byte Precision { get; }

	byte Scale { get; }

	int CollationID { get; }

	byte BitPos { get; }

	int GetOffset(bool leaf);

	bool RowCompressed { get; set; }

	int MaxInRowLength { get; }
}
