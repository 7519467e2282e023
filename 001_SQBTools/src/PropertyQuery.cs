/*
 * Reads one object's extended properties from the backup's catalog. The SQL takes that table's
 * rows with class 1 for @objectId, ordered by sub-id. TableDefinition describes the three columns
 * that come back.
 */
using System.Data;

/// <summary>
/// The extended properties (sysxprops) of an object: name and value of each.
/// </summary>
internal sealed class PropertyQuery : QueryBase, IObjectIdQuery
{
    private readonly DatabaseContext backupViews;
    private readonly int objectId;
    private TableDefinition2 tableDefinition;

    internal PropertyQuery(DatabaseContext backupViews, int objectId)
    {
        this.backupViews = backupViews;
        this.objectId = objectId;
    }

    string QueryBase.Sql
    {
        get
        {
            // The table must be loaded before GetTable can give its name, so reading Sql has that
            // side effect.
            backupViews.EnsureTableLoaded(13);
            return string.Format("SELECT p.name AS name, p.value AS value, p.subid AS minor_id FROM {0} p WHERE p.class = 1 AND p.id = @objectId ORDER BY p.subid",
                backupViews.GetTable(13).Name);
        }
    }

    int IObjectIdQuery.ObjectId
    {
        get { return objectId; }
    }

    TableDefinition2 QueryBase.TableDefinition
    {
        get
        {
            // Built on the first read and reused by every later call.
            if (tableDefinition == null)
            {
                tableDefinition = new TableDefinition2();
                // The order here follows the SELECT list: name, value, minor_id.
                tableDefinition.Add(new ColumnDefinition2("name", 1, 128, "name"));
                tableDefinition.Add(new ColumnDefinition2("value", 5, 8000, "value"));
                tableDefinition.Add(new ColumnDefinition2("minor_id", 0, 0, "minor_id"));
            }
            return tableDefinition;
        }
    }

    /// <summary>
    /// Property values are sql_variant: the reader gives each as its stored bytes.
    /// </summary>
    internal AbstractDataReader GetSpecialReader(AbstractDataReader reader)
    {
        return reader;
    }
}
