using System;

/// <summary>
/// Raised when the worker thread has run its tasks, with the state they ended in.
/// </summary>
internal class WorkerThreadFinishedArgs : EventArgs
{
	private readonly TaskState state;

	public WorkerThreadFinishedArgs(TaskState state)
	{
		this.state = state;
	}

	public TaskState State
	{
		get { return state; }
	}
}
