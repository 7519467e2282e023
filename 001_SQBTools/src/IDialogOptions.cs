using System.Collections.Generic;

/// <summary>
/// What ProgressDialog and TaskRunner share: the tasks to run, their state, and the worker
/// thread's events.
/// </summary>
internal interface IDialogOptions
{
	void SetTasks(IList<ITask> tasks);

	TaskState StateOfTasks { get; }

	event WorkerThreadExceptionHandler WorkerThreadExceptionEvent;

	event WorkerThreadFinishedHandler WorkerThreadFinishedEvent;
}
