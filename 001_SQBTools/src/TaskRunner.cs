using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Runs a sequence of tasks on a worker thread and keeps track of
/// their progress.
/// </summary>
internal partial class TaskRunner : ConnectionBase, IDialogOptions, ICancellable
{
    // Fields

    /// <summary>
    /// Index of the task currently being executed.
    /// </summary>
    private int mCurrentTaskId;

    /// <summary>
    /// Name of the task last announced.
    /// </summary>
    private string mCurrentTaskName;

    /// <summary>
    /// Task objects that must be performed.
    /// </summary>
    private ITask[] mTasks;

    /// <summary>
    /// Thread inside which the tasks are actually processed.
    /// </summary>
    private Thread mThreadWorker;

    /// <summary>
    /// Percentage of work already done.
    /// </summary>
    private int mProgress;

    /// <summary>
    /// Whether running the tasks should block until all tasks have ended.
    /// </summary>
    private bool mBlockOnRun;

    /// <summary>
    /// Progress text currently displayed.
    /// </summary>
    private string mCaptionDuringWork;

    /// <summary>
    /// Label of the latest progress message.
    /// </summary>
    private string mCurrentTaskLabel;

    /// <summary>
    /// Progress value currently displayed.
    /// </summary>
    private int mDisplayedProgress;

    /// <summary>
    /// Id of the task last announced.
    /// </summary>
    private int mDisplayedTaskId;

    /// <summary>
    /// Raised by OnWorkerThreadException; the event accessors below add and remove handlers under a
    /// lock on this instance.
    /// </summary>
    private WorkerThreadExceptionHandler mWorkerThreadExceptionEvent;

    private WorkerThreadFinishedHandler mWorkerThreadFinishedEvent;

    // Constructors and destructors

    /// <summary>
    /// Initializes the instance fields.
    /// </summary>
    public TaskRunner()
    {
        mCurrentTaskName = string.Empty;
        // mCurrentTaskLabel and mProgress still hold their defaults here, so the displayed caption
        // starts as null and the displayed progress as 0.
        mCaptionDuringWork = mCurrentTaskLabel;
        mDisplayedProgress = mProgress;
        mDisplayedTaskId = 0;
        // Blocking is the default; ConsoleTaskRunner keeps it fixed by refusing the setter.
        mBlockOnRun = true;
    }

    // Properties

    /// <summary>
    /// Gets the progress text currently displayed.
    /// </summary>
    public string ProgressText
    {
        get { return mCaptionDuringWork; }
    }

    /// <summary>
    /// Gets the progress value currently displayed.
    /// </summary>
    public int ProgressValue
    {
        get { return mDisplayedProgress; }
    }

    /// <summary>
    /// Gets the name of the task last announced.
    /// </summary>
    public string CurrentTaskName
    {
        get { return mCurrentTaskName; }
    }

    /// <summary>
    /// Gets the id of the task last announced.
    /// </summary>
    public int CurrentTaskId
    {
        get { return mDisplayedTaskId; }
    }

    /// <summary>
    /// Gets/sets a value determining if running the tasks
    /// should block until all tasks have completed.
    /// </summary>
    /// <remarks>The behaviour is supported by overriding <see cref="Block"/>.</remarks>
    public virtual bool BlockOnRun
    {
        get { return mBlockOnRun; }
        set { mBlockOnRun = value; }
    }

    // Methods

    /// <summary>
    /// Sets up the object for the execution of supplied sequence of tasks.
    /// </summary>
    /// <param name="tasks">A collection of tasks.</param>
    /// <exception cref="T:System.ArgumentException">Tasks have already been set.</exception>
    public void SetTasks(IList<ITask> tasks)
    {
        // Clears the previous run only if a worker thread exists and is idle; throws while that
        // worker is still busy.
        ReadyTasks();
        // If no worker thread has been created since the last SetTasks, mTasks is still set and a
        // second call throws.
        if (mTasks == null)
        {
            // The tasks go into this object's own array, so adding to or removing from the
            // caller's list afterwards does not change the run.
            mTasks = new ITask[tasks.Count];
            for (int i = 0; i < tasks.Count; i++)
            {
                mTasks[i] = tasks[i];
            }
        }
        else
        {
            throw new ArgumentException("tasks have already be set", "tasks");
        }
    }

    /// <summary>
    /// Polls until all tasks have completed.
    /// </summary>
    protected virtual void Block()
    {
        // Checks every 100 ms and has no timeout, so a task that never ends blocks the caller
        // forever.
        while (!IsIdle())
        {
            Thread.Sleep(100);
        }
    }

    /// <summary>
    /// Tries to cancel the current task, if any.
    /// </summary>
    /// <returns>Returns false if a cancellation has been requested,
    /// true if there was nothing to cancel.</returns>
    public bool CancelOperation()
    {
        bool result = true;

        // Returns false only when a cancel was actually requested; with no tasks set or an idle
        // runner there is nothing to cancel.
        if (mTasks != null && !IsIdle()) {
            CancelCurrentTask();
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Raised when an exception occurs in the worker thread.
    /// </summary>
    public event WorkerThreadExceptionHandler WorkerThreadExceptionEvent
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add
        {
            mWorkerThreadExceptionEvent += value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove
        {
            mWorkerThreadExceptionEvent -= value;
        }
    }

    /// <summary>
    /// Raised when the worker thread has finished.
    /// </summary>
    public event WorkerThreadFinishedHandler WorkerThreadFinishedEvent
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add
        {
            mWorkerThreadFinishedEvent += value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove
        {
            mWorkerThreadFinishedEvent -= value;
        }
    }

    /// <summary>
    /// Gets a (clone value of the) private member variable indicating what is going on.
    /// </summary>
    /// <value><see cref="TaskState"/> value.</value>
    public TaskState StateOfTasks
    {
        get
        {
            TaskState value;
            // The worker Thread object is the lock for mState and mCurrentTaskId; before a worker
            // exists there is no lock to take, so the field is read directly.
            if (mThreadWorker != null)
            {
                Thread thread;
                Monitor.Enter(thread = mThreadWorker);
                try
                {
                    value = mState;
                }
                finally
                {
                    Monitor.Exit(thread);
                }
            }
            else {
                value = mState;
            }
            return value;
        }
    }

    /// <summary>
    /// Can be redefined in derived classes to manage extra GUI elements.
    /// </summary>
    /// <param name="nStyle">Not used.</param>
    protected virtual void ResetInterface(int nStyle) { }

    /// <summary>
    /// Resets all the instance fields in the class so that in can
    /// be used for further work.
    /// </summary>
    private void ReadyTasks()
    {
        // With no worker thread there is nothing to reset, and mTasks is left as it is.
        if (mThreadWorker != null)
        {
            if (IsIdle())
            {
                mTasks = null;
                mState = TaskState.Ready;
                // Derived classes reset their extra GUI elements before the worker reference is
                // dropped.
                ResetInterface(0);

                mThreadWorker = null;
                mProgress = 0;
                // Called directly rather than through BeginInvoke, so the empty label and zero
                // progress are shown before this method returns.
                TaskUpdateProgressBarPrivate(this, new ProgressEventArgs("", mProgress));
            }
            else
            {
                throw new ArgumentException("tasks have not been completed");
            }
        }
    }

    /// <summary>
    /// Updates the label displayed on the progress bar.
    /// </summary>
    /// <param name="sender">Object which originated the message</param>
    /// <param name="e">EventArgument that contains the new value for label and
    /// progress bar.</param>
    private void UpdateProgress(object sender, ProgressEventArgs e)
    {
        int percentage = e.Percentage;
        string message = e.Message;
        bool changed = false;
        // A progress of -1 leaves the progress unchanged and a null message leaves the label
        // unchanged; for example (-1, "Reading") changes only the label.
        if (percentage != -1 && percentage != mProgress)
        {
            mProgress = percentage;
            changed = true;
        }
        if (message != null && message != mCurrentTaskLabel)
        {
            mCurrentTaskLabel = message;
            changed = true;
        }
        if (changed)
        {
            EventHandler<ProgressEventArgs> handler = new EventHandler<ProgressEventArgs>(TaskUpdateProgressBarPrivate);
            // BeginInvoke runs the handler on a thread-pool thread, so the reporting task does not
            // wait, and separate updates may reach the display out of order.
            handler.BeginInvoke(sender, new ProgressEventArgs(mCurrentTaskLabel, mProgress), null, null);
        }
    }

    /// <summary>
    /// Stores the progress text and value to be displayed.
    /// </summary>
    /// <param name="sender">Object which originated the message</param>
    /// <param name="e">EventArgument that contains the label and the progress value.</param>
    protected virtual void TaskUpdateProgressBarPrivate(object sender, ProgressEventArgs e)
    {
        mCaptionDuringWork = e.Message;
        mDisplayedProgress = e.Percentage;
    }

    /// <summary>
    /// Updates the name of the task currently being performed.
    /// </summary>
    /// <param name="sender">Object which originated the message</param>
    /// <param name="e">EventArgument that contains the name of the task.</param>
    protected virtual void TaskUpdateTaskName(object sender, ProgressEventArgs e)
    {
        mCurrentTaskName = e.Message;
        mDisplayedTaskId = e.Percentage;
    }

    /// <summary>
    /// Announces the given task, of index `task', and records it as the current one.
    /// </summary>
    /// <param name="task">Index of the task in array `mTasks'.</param>
    private void StartTask(int task)
    {
        EventHandler<ProgressEventArgs> handler = new EventHandler<ProgressEventArgs>(TaskUpdateTaskName);
        // The task index travels in the Progress field, and TaskUpdateTaskName stores it as the
        // displayed task id.
        handler.BeginInvoke(this, new ProgressEventArgs(mTasks[task].Name, task), null, null);
        Thread thread;
        // Locked on the worker thread, the same lock GetCurrentTaskIndex and StateOfTasks take.
        Monitor.Enter(thread = mThreadWorker);
        try
        {
            mCurrentTaskId = task;
        }
        finally
        {
            Monitor.Exit(thread);
        }
    }

    /// <summary>
    /// Outputs the name of a task. Does nothing by default.
    /// </summary>
    protected virtual void OutputTaskName(string name) { }


    /// <summary>
    /// Notifies all listeners that the worker thread completed a task.
    /// </summary>
    protected virtual void OnWorkerThreadFinished(object source, WorkerThreadFinishedArgs eventArgs)
    {
        if (mWorkerThreadFinishedEvent != null)
        {
            try
            {
                // Exceptions thrown by listeners are swallowed here, so they never reach the
                // worker thread.
                mWorkerThreadFinishedEvent(source, eventArgs);
            }
            catch (Exception) { }
        }
    }

    /// <summary>
    /// Notifies all listeners that an exception was raised in the worker thread
    /// and if no listener handles the exception, throws it.
    /// </summary>
    protected virtual void OnWorkerThreadException(object source, WorkerThreadExceptionArgs eventArgs)
    {
        if (mWorkerThreadExceptionEvent != null)
        {
            try
            {
                mWorkerThreadExceptionEvent(source, eventArgs);
            }
            catch (Exception) { }
        }
        // The exception is rethrown unless a listener set Handled; listeners that throw count as
        // not handling it.
        if (!eventArgs.Handled)
        {
            eventArgs.Rethrow();
        }
    }

    /// <summary>
    /// Cancels the current task. If there is no current task, it does nothing.
    /// </summary>
    private void CancelCurrentTask()
    {
        // Returns -1 when the runner is idle or when the recorded index is past the last task.
        int taskIndex = GetCurrentTaskIndex(); // Gets the current task
        if (taskIndex >= 0)
        {
            Thread thread;
            Monitor.Enter(thread = mThreadWorker);
            try
            {
                // The state is set before the task is asked to stop, so StateOfTasks already
                // reports Cancelling while the task winds down.
                mState = TaskState.Cancelling;
            }
            finally { Monitor.Exit(thread); }

            ((ICancellable)mTasks[taskIndex]).CancelOperation();
        }
    }

    /// <summary>
    /// Gets the task currently being performed.
    /// </summary>
    /// <returns>Index of the task being performed. Returns -1
    /// if all tasks have already completed.</returns>
    private int GetCurrentTaskIndex()
    {
        int result = -1;
        if (mThreadWorker != null && !IsIdle())
        {
            Thread thread;
            Monitor.Enter(thread = mThreadWorker);
            try { result = mCurrentTaskId; }
            finally { Monitor.Exit(thread); }
            // The recorded index can reach mTasks.Length after the last task, and that value is
            // reported as -1.
            if (result >= mTasks.Length)
                result = -1;
        }
        return result;
    }

    /// <summary>
    /// The state of the run; read and written under the worker thread's lock once it exists.
    /// </summary>
    private TaskState mState = TaskState.Ready;

    /// <summary>
    /// True when no worker thread is running tasks.
    /// </summary>
    public bool IsIdle()
    {
        Thread worker = mThreadWorker;
        return worker == null || !worker.IsAlive;
    }

    /// <summary>
    /// Runs the tasks on a new worker thread; when BlockOnRun is set, returns once they have ended.
    /// </summary>
    public void Run()
    {
        mThreadWorker = new Thread(new ThreadStart(RunTasks));
        mThreadWorker.Name = "TaskRunner";
        mState = TaskState.S_FALSE;
        mThreadWorker.Start();
        if (BlockOnRun)
        {
            Block();
        }
    }

    /// <summary>
    /// Runs the tasks in order. A task that throws ends the run as E_FAIL (the exception goes to
    /// OnWorkerThreadException) and a cancelled one as E_ABORT.
    /// </summary>
    private void RunTasks()
    {
        TaskState result = TaskState.S_OK;
        try
        {
            for (int i = 0; i < mTasks.Length; i++)
            {
                lock (mThreadWorker)
                {
                    if (mState == TaskState.Cancelling)
                    {
                        result = TaskState.E_ABORT;
                        break;
                    }
                }
                StartTask(i);
                OutputTaskName(mTasks[i].Name);
                try
                {
                    mTasks[i].Run(new StatusHandler(UpdateProgress));
                }
                catch (Exception ex)
                {
                    result = TaskState.E_FAIL;
                    OnWorkerThreadException(this, new WorkerThreadExceptionArgs(ex));
                    break;
                }
                if (mTasks[i].GetStatus() == TaskStatusInfo.Cancelled)
                {
                    result = TaskState.E_ABORT;
                    break;
                }
            }
        }
        finally
        {
            lock (mThreadWorker)
            {
                mCurrentTaskId = mTasks.Length;
                mState = result;
            }
            OnWorkerThreadFinished(this, new WorkerThreadFinishedArgs(result));
        }
    }
}
