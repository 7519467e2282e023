using System;

using System.Resources;

/// <summary>
/// describes a database column, with suitable retrieval information
/// </summary>
internal sealed class ColumnDefinition2
{
    /// <summary>
    /// Callback form of a computed column; saveMe lets the getter say whether the returned value
    /// should be kept.
    /// </summary>
    public delegate object GetValueFunction(ColumnDefinition2 tdc, object [] args, out bool saveMe);

    internal interface IColumnValueGetter
    {
        object GetValue(ColumnDefinition2 tdc, object [] args, out bool saveMe);
    }

    private readonly string tcName;
    private readonly DataType tcType;
    private readonly int tcSize;
    /// <summary>
    /// Alternative source column names; the single-name constructor always stores a one-element
    /// array.
    /// </summary>
    readonly string[] actualsName;      // array because of OR lookup - e.g. column might be 'col', or 'column'
    private readonly GetValueFunction calcFunc;
    private readonly IColumnValueGetter func;

    private ColumnDefinition2(string name, DataType type, int size)
    {
        this.tcName = name;
        this.tcType = type;
        this.tcSize = size;
        this.func = null;
    }
    internal ColumnDefinition2(string name, DataType type, int size, string internalName)
        : this(name, type, size)
    {
        actualsName = new string[] { internalName };
        calcFunc = null;
    }

    internal ColumnDefinition2(string name, DataType type, int size, string[] internalNames, GetValueFunction func)
        : this(name, type, size)
    {
        actualsName = internalNames;
        this.calcFunc = func;
    }

    /// <summary>
    /// DBNull on either side is treated as empty, so one present value comes back unchanged; both
    /// DBNull gives null, not DBNull.
    /// </summary>
    internal static object Concatenate(object v2p, object v2_)
    {
        if (v2p == DBNull.Value && v2_ == DBNull.Value) return null;
        if (v2_ == DBNull.Value) return v2p;
        if (v2p == DBNull.Value) return v2_;

        // Both arguments must be strings here, otherwise the cast throws InvalidCastException.
        return (string)v2p + (string)v2_;
    }

    internal string Name { get { return tcName; } }
    internal DataType Type { get { return tcType; } }
    internal int Size { get { return tcSize; } }
    internal string[] ActualsName { get { return actualsName; } }

    /// <summary>
    /// The source property names the value is taken from (the binder's name for ActualsName).
    /// </summary>
    internal string[] SourceProperties { get { return actualsName; } }

    /// <summary>
    /// One source and no function: the value is the source's value as it is.
    /// </summary>
    internal bool IsSingleSource { get { return actualsName != null && actualsName.Length == 1 && calcFunc == null && func == null; } }

    /// <summary>
    /// The value computed from the source values by the column's function; without one, the
    /// source values concatenated.
    /// </summary>
    internal object Combine(object[] args, out bool saveMe)
    {
        if (calcFunc != null)
        {
            return calcFunc(this, args, out saveMe);
        }
        if (func != null)
        {
            return func.GetValue(this, args, out saveMe);
        }
        saveMe = true;
        object result = DBNull.Value;
        foreach (object arg in args)
        {
            result = Concatenate(result, arg ?? DBNull.Value) ?? DBNull.Value;
        }
        return result == DBNull.Value ? null : result;
    }
}
