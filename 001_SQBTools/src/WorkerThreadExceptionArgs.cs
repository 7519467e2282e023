using System;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

/// <summary>
/// An exception a task threw on the worker thread. A handler sets Handled when it has dealt with
/// it; otherwise the runner shows it (DisplayException) or throws it again (Rethrow).
/// </summary>
internal class WorkerThreadExceptionArgs : EventArgs
{
	private readonly Exception exception;
	private bool handled;

	public WorkerThreadExceptionArgs(Exception exception)
	{
		this.exception = exception;
	}

	public Exception Exception
	{
		get { return exception; }
	}

	public bool Handled
	{
		get { return handled; }
		set { handled = value; }
	}

	public void Rethrow()
	{
		ExceptionDispatchInfo.Capture(exception).Throw();
	}

	public void DisplayException()
	{
		MessageBox.Show(exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
	}
}
