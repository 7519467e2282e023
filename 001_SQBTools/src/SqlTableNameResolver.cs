using System.Collections.Generic;
using System.Windows.Forms;
/// <summary>
/// Handles the one id without an older equivalent and defers everything else to the base builder.
/// </summary>
internal
class SqlTableNameResolver:SysCatalogBuilder
{
    internal SqlTableNameResolver(DatabaseContext backupViews):base(backupViews)
    {}
    /// <summary>
    /// In SQL Server 2008 some tables that were used in SQL
    /// Server 2005 have been renamed
    /// </summary>
    /// <param name="tableSql2008">table id to translate</param>
    /// <returns>table name for the id</returns>
    internal
    override TableName GetTableName(int tableSql2008)
    {
        //return table name if renamed
        if (tableSql2008 == 43)
        {
            // Id 43 is answered here and never reaches the base lookup; every other id falls
            // through to it unchanged.
            return new TableName2("sys", "sysbinsubobjs");
        }
        return base.GetTableName(tableSql2008);
    }
    /// <summary>
    /// Gets list of tables which are used by command
    /// </summary>
    /// <param name="sql">Select SQL Command</param>
    internal
    override IList<int> GetDependentTables(string sql)
    {
        // Lower-casing lets one lower-case search term match any spelling of the table name in the
        // query text.
        sql = sql.ToLower();  // SQL is not case sensitive
        List<int> ret = new List<int>(32);

        // No SQL 2005 equivalent of SQL 2008 table
        if (sql.Contains("sysbinsubobjs"))
        {
            // Id 43 is added ahead of the base results, so it comes first in the list; the base
            // call receives the already lower-cased text.
            ret.Add(43);
        }
        // The base result is appended as is, so an id it also returns could appear twice; an empty
        // list results when nothing matches.
        ret.AddRange(base.GetDependentTables(sql));
        return ret;
    }
    internal
    class ObjectBounds
    {
        /// <summary>
        /// Object box coordinates
        /// </summary>
        internal
        double MinX, MinY, MaxX, MaxY;
        /// <summary>
        /// Point coordinates
        /// </summary>
        internal
        int ItemX, ItemY, ItemZ, RowAnchor, ColumnAnchor;
        internal
        ObjectBounds()
        {
            // Every field starts at its type's maximum, which marks it as not yet set; code
            // comparing against these values relies on that.
            MinX = MinY = MaxX = MaxY = double.MaxValue;
            ItemX = ItemY = ItemZ = RowAnchor = ColumnAnchor = int.MaxValue;
        }
    }
}
/// <summary>
/// Type with read-only field only. Used to communicate between physical
/// table parser and type restoration code.
/// <remarks>
/// Please, do not make the structure mutable
/// </remarks>
/// </summary>
internal
struct IndexedName
{
    /// <summary>
    /// Key
    /// </summary>
    internal readonly int Index;
    /// <summary>
    /// used for CLR types to pass class
    /// </summary>
    internal readonly string ClassName;
    /// <summary>
    /// Value
    /// </summary>
    internal readonly string MemberName;
    /// <summary>
    /// Type constructor. Used by parser to store the type it has been
    /// parsed.
    /// </summary>
    /// <param name="value">Id of the type</param>
    /// <param name="name">Name of the type</param>
    internal
    IndexedName(int value, string cls, string name)
    {
        // Fields are readonly, so a value is fixed once built; copies of the struct can never
        // diverge.
        Index = value;
        ClassName = cls;
        MemberName = name;
    }
}
internal
struct ScopedName
    {
        /// <summary>
        /// CLR assembly name
        /// </summary>
        internal readonly string Value;
        internal readonly string ScopeClass;
        internal readonly string Name;
        /// <summary>
        /// Type constructor. Used by parser to store the type it has been
        /// parsed.
        /// </summary>
        internal
        ScopedName(string value, string cls, string name)
        {
            Value = value;
            ScopeClass = cls;
            Name = name;
        }
    }
