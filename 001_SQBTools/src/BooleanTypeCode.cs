/// <summary>
/// Holds a type code together with the values used for it when the value is zero or one
/// </summary>
internal struct BooleanTypeCode
{
    /// <summary>
    /// The constructor argument order differs from the field order: the two values come first and
    /// the type code last.
    /// </summary>
    internal BooleanTypeCode(int tds_when_zero, int tds_when_one, int xtype)
    {
        this.XType = xtype;
        this.WhenZero = tds_when_zero;
        this.WhenOne = tds_when_one;
    }

    internal int XType;
    internal int WhenZero;
    internal int WhenOne;
}
