/// <summary>
/// The work a task runs on the progress dialog's worker thread.
/// </summary>
internal delegate void TaskArgument();
