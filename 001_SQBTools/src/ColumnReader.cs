/*
 * Fetches one column value for a record. It starts at the page and slot named by a text pointer
 * and follows forwarded records until it reaches the row that holds the data. A visited list stops
 * forwarding loops, and an invalid page or a loop gives null instead of a value.
 */
using System;
using System.Collections.Generic;

internal sealed class ColumnReader
{
    private readonly IPageProvider pageProvider;

    private readonly RecordId textRid;

    private readonly RowsetSchemaBase schema;

    private readonly IColumn column;

    private readonly RecordId startingRid;

    public ColumnReader(TextPointer textPointer, RecordId startingRID, IColumn col, RowsetSchemaBase schema, IPageProvider pageProvider)
    {
        textRid = new RecordId(textPointer.RecordLocator.Page, textPointer.RecordLocator.Slot);
        column = col;
        this.schema = schema;
        this.pageProvider = pageProvider;
        startingRid = startingRID;
    }

    public ColumnValue ReadValue()
    {
        RecordId rid = new RecordId(textRid.Page, textRid.Slot);
        byte[] array = new byte[8192];
        List<RecordId> list = new List<RecordId>();
        // Seeding the visited list with the starting record makes a forward back to the original
        // row count as a loop too.
        list.Add(startingRid);
        Record record;
        while (true)
        {
            pageProvider.GetPage(rid.Page, array);
            IndexPage indexPage = new IndexPage(array, schema, pageProvider);
            if (!indexPage.IsValid)
            {
                return null;
            }
            list.Add(rid);
            record = indexPage.GetRow(rid.Slot);
            if (!record.IsForwarded)
            {
                break;
            }
            if (list.Contains(record.ForwardedAddress))
            {
                return null;
            }
            rid = new RecordId(record.ForwardedAddress.Page, record.ForwardedAddress.Slot);
        }
        // ColNum is one-based, so column 1 reads Values[0].
        return record.Values[column.ColNum - 1];
    }
}
