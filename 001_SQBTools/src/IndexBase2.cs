/*
 * Holds the state shared by index readers: the per-partition root pages, which may contain null
 * entries, the table schema, and the first hobt schema taken from it. Subclasses supply row
 * enumeration and whether they are clustered.
 */
using System.Collections.Generic;

internal abstract class IndexBase2 {
    protected IndexBase[] partitions;

    protected TableSchema tableSchema;

    protected RowsetSchemaBase hobtSchema;

    public abstract bool Clustered { get; }

    public abstract IEnumerable<TableRow> GetRows(IEnumerable<string> columns, IPageProvider pageProvider, IamRowReader rowProvider);

    public IndexBase2(IndexBase[] partitionRoots, TableSchema tableSchema) {
        partitions = partitionRoots;
        this.tableSchema = tableSchema;
        hobtSchema = tableSchema.Hobts[0];
    }
}
