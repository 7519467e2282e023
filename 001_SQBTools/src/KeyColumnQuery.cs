/// <summary>
/// The columns of a table's PRIMARY KEY and UNIQUE constraints, in key order, from the backed up
/// database's catalog.
/// </summary>
internal sealed class KeyColumnQuery : QueryBase, IObjectIdQuery
{
    private readonly DatabaseContext backupViews;
    private readonly int objectId;
    private TableDefinition2 tableDefinition;

    internal KeyColumnQuery(DatabaseContext backupViews, int objectID)
    {
        this.backupViews = backupViews;
        this.objectId = objectID;
    }

    string QueryBase.Sql
    {
        get
        {
            // Ordering by index_id, then key_ordinal, keeps each constraint's columns together and
            // in key order.
            return string.Format(
                @"SELECT k.name AS ConstraintName, k.index_id AS IndexID, k.is_primary_key AS IsPrimaryKey,
                         k.is_clustered AS IsClustered, k.fill_factor AS FillFactor, k.column_name AS ColumnName,
                         k.is_descending_key AS IsDescending
                  FROM {0} k
                  WHERE k.object_id = @objectId
                  ORDER BY k.index_id, k.key_ordinal"
                , backupViews.GetView(22).GetName());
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
            // Built once and reused for every later read of this query.
            if (tableDefinition == null)
            {
                tableDefinition = new TableDefinition2();
                // The column names must match the SELECT aliases above, and stay in the same
                // order.
                tableDefinition.Add(new ColumnDefinition2("ConstraintName", 1, 128, "ConstraintName"));
                tableDefinition.Add(new ColumnDefinition2("IndexID", 0, 0, "IndexID"));
                tableDefinition.Add(new ColumnDefinition2("IsPrimaryKey", 2, 0, "IsPrimaryKey"));
                tableDefinition.Add(new ColumnDefinition2("IsClustered", 2, 0, "IsClustered"));
                tableDefinition.Add(new ColumnDefinition2("FillFactor", 0, 0, "FillFactor"));
                tableDefinition.Add(new ColumnDefinition2("ColumnName", 1, 128, "ColumnName"));
                tableDefinition.Add(new ColumnDefinition2("IsDescending", 2, 0, "IsDescending"));
            }
            return tableDefinition;
        }
    }
}
