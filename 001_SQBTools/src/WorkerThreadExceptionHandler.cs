/// <summary>
/// Handler signature for exceptions a task threw on the worker thread.
/// </summary>
internal delegate void WorkerThreadExceptionHandler(object sender, WorkerThreadExceptionArgs e);
