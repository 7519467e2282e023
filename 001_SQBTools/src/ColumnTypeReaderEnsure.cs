using System;

/// <summary>
/// Brings a value read from the store to the type its column definition declares.
/// </summary>
internal sealed partial class ColumnTypeReader
{
    /// <summary>
    /// 0 int, 1 string, 2 bool, 3 short, 4 double, 5 binary (kept), 6 DateTime, 7 Guid, 8 byte;
    /// any other kind (a column not in the definition gives -1) keeps the value as read.
    /// </summary>
    private static object Ensure(object o, DataType dataType)
    {
        switch ((int)dataType)
        {
            case 0:
                return ToInt(o);
            case 1:
                return ToString(o);
            case 2:
                return ToBool(o);
            case 3:
                return ToInt16(o);
            case 4:
                return ToDouble(o);
            case 6:
                return ToDateTime(o);
            case 7:
                return ToGuid(o);
            case 8:
                return ToByte(o);
            default:
                return o;
        }
    }
}
