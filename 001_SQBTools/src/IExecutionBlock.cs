/// <summary>
/// A script being written: batches of SQL and the markers (GO) between them.
/// </summary>
internal interface IExecutionBlock
{
	void AddBatch(string batch);
	void AddBatchMarker();
}
