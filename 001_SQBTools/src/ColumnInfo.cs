/// <summary>
/// A stored column described by its catalog values.
/// </summary>
internal sealed class ColumnInfo : IColumn
{
	private readonly int colNum;
	private readonly int xoffset;
	private readonly int length;
	private readonly ColumnType xtype;
	private readonly string name;
	private readonly byte precision;
	private readonly byte scale;
	private readonly byte bitPos;
	private readonly int nullBitPosition;
	private readonly int collationId;
	private readonly int maxInRowLength;
	private bool rowCompressed;

	public ColumnInfo(int colNum, int xoffset, int length, ColumnType xtype, string name)
		: this(colNum, xoffset, length, xtype, name, 0, 0, 0, colNum, 0, -1)
	{
	}

	public ColumnInfo(int colNum, int xoffset, int length, ColumnType xtype, string name, byte precision, byte scale, byte bitPos, int nullBitPosition, int collationId, int maxInRowLength)
	{
		this.colNum = colNum;
		this.xoffset = xoffset;
		this.length = length;
		this.xtype = xtype;
		this.name = name;
		this.precision = precision;
		this.scale = scale;
		this.bitPos = bitPos;
		this.nullBitPosition = nullBitPosition;
		this.collationId = collationId;
		this.maxInRowLength = maxInRowLength;
	}

	public int ColNum { get { return colNum; } }

	public int Xoffset { get { return xoffset; } }

	public int Length { get { return length; } }

	public ColumnType Xtype { get { return xtype; } }

	public string Name { get { return name; } }

	public byte Precision { get { return precision; } }

	public byte Scale { get { return scale; } }

	public byte BitPos { get { return bitPos; } }

	public int NullBitPosition { get { return nullBitPosition; } }

	public int CollationID { get { return collationId; } }

	public int MaxInRowLength { get { return maxInRowLength; } }

	public bool RowCompressed
	{
		get { return rowCompressed; }
		set { rowCompressed = value; }
	}

	public int GetOffset(bool leaf)
	{
		return xoffset;
	}

	public override string ToString()
	{
		return string.Format("{0} ({1}, {2})", name, xtype, colNum);
	}
}
