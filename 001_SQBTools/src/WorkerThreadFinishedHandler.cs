/// <summary>
/// Handler signature for the end of the worker thread's task run.
/// </summary>
internal delegate void WorkerThreadFinishedHandler(object sender, WorkerThreadFinishedArgs e);
