using System;
using System.Diagnostics;

/// <summary>
/// One step of a progress dialog: its title and description, the work it runs with the operation
/// that reports the work's progress and can cancel it, and its state. A task without work (such as
/// the closing "Complete" step) succeeds at once.
/// </summary>
internal class ITask : ICancellable
{
	private readonly TaskArgument work;
	private readonly OperationBase operation;
	private string name = string.Empty;
	private string description = string.Empty;
	private TaskStatusInfo status = TaskStatusInfo.Waiting;
	private bool cancelRequested;
	private readonly Stopwatch elapsed = new Stopwatch();

	/// <summary>
	/// Raised when help is asked for while this task runs; a handler that shows help marks the state.
	/// </summary>
	public event Action<HelpRequestState> HelpRequested;

	public ITask()
	{
	}

	public ITask(TaskArgument work, OperationBase operation)
	{
		this.work = work;
		this.operation = operation;
	}

	public string Name
	{
		get { return name; }
	}

	public void SetTitle(string title)
	{
		name = title;
	}

	public string Description
	{
		get { return description; }
	}

	public void SetDescription(string text)
	{
		description = text;
	}

	public TaskStatusInfo GetStatus()
	{
		return status;
	}

	/// <summary>
	/// A task whose operation reports no percentage shows no progress bar value.
	/// </summary>
	public bool IsIndeterminate()
	{
		return operation == null;
	}

	/// <summary>
	/// The time left at this percentage, estimated from the time taken so far; null before any
	/// progress.
	/// </summary>
	public string GetTimeToComplete(int percent)
	{
		if (percent <= 0 || percent >= 100 || !elapsed.IsRunning)
		{
			return null;
		}
		TimeSpan left = TimeSpan.FromTicks(elapsed.Elapsed.Ticks * (100 - percent) / percent);
		return string.Format("About {0} remaining", left.TotalMinutes >= 1 ? string.Format("{0:0} minutes", Math.Ceiling(left.TotalMinutes)) : string.Format("{0:0} seconds", Math.Ceiling(left.TotalSeconds)));
	}

	/// <summary>
	/// True when a handler of HelpRequested has shown help for this task.
	/// </summary>
	public bool OnHelpRequested(HelpRequestState state)
	{
		Action<HelpRequestState> handler = HelpRequested;
		if (handler != null)
		{
			handler(state);
		}
		return state.HelpHandled();
	}

	public bool CancelOperation()
	{
		cancelRequested = true;
		if (operation != null)
		{
			operation.CancelOperation();
		}
		return true;
	}

	/// <summary>
	/// Runs the work on the calling (worker) thread, passing the operation's progress to the
	/// handler. A task cancelled before or during its work ends Cancelled; an exception leaves it
	/// Failed and goes on to the caller.
	/// </summary>
	internal void Run(StatusHandler progress)
	{
		if (cancelRequested)
		{
			status = TaskStatusInfo.Cancelled;
			return;
		}
		status = TaskStatusInfo.Running;
		elapsed.Start();
		if (operation != null)
		{
			operation.Status += progress;
		}
		try
		{
			if (work != null)
			{
				work();
			}
			status = cancelRequested ? TaskStatusInfo.Cancelled : TaskStatusInfo.Succeeded;
		}
		catch
		{
			status = TaskStatusInfo.Failed;
			throw;
		}
		finally
		{
			elapsed.Stop();
			if (operation != null)
			{
				operation.Status -= progress;
			}
		}
	}
}
