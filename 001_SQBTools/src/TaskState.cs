/// <summary>
/// The state of a run of tasks, named after the HRESULTs it once carried: S_FALSE while the tasks
/// run, S_OK when all succeeded, E_ABORT when cancelled, E_FAIL when one failed.
/// </summary>
internal enum TaskState
{
	Ready,
	S_FALSE,
	Cancelling,
	S_OK,
	E_ABORT,
	E_FAIL
}
