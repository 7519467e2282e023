/// <summary>
/// The state of one task, shown by its row in the progress dialog.
/// </summary>
internal enum TaskStatusInfo
{
	Waiting,
	Running,
	Succeeded,
	Failed,
	Cancelled
}
