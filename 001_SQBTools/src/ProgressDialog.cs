/*
 * Runs a fixed list of tasks one after another on a worker thread while a modal dialog mirrors
 * their progress and state. Loading the form builds one row per task and starts the worker. The
 * worker reports progress through OnWorkerProgress, marks rows through BeginInvoke or Invoke, and
 * hands its final TaskState to DialogStateChanging on the UI thread. The worker's Thread object is
 * also the lock for hrState, startedTask and the pending progress values. Cancel and closing both
 * go through OnExit, which asks the running task to stop, and the window will not close until the
 * run has ended.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows.Forms;

internal partial class ProgressDialog : Form, IDialogOptions, ICancellable
{
    #region Windows API

    /// <summary>
    /// Field order and pointer-sized handle fields follow the Win32 MSG layout, because PeekMessage
    /// writes straight into this struct by reference.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct NativeMessage
    {
        public IntPtr Hwnd;
        public int Message;
        public IntPtr WParam;
        public IntPtr LParam;
        public int Time;
        public int PointX;
        public int PointY;
    }

    [DllImport("user32.dll")]
    private static extern bool PeekMessage(ref NativeMessage lpMsg, int hWnd, int wMsgFilterMin, int wMsgFilterMax,
                                   int wRemoveMsg);

    [DllImport("user32.dll")]
    private static extern bool TranslateMessage(ref NativeMessage lpMsg);

    [DllImport("user32.dll")]
    private static extern bool DispatchMessage(ref NativeMessage lpMsg);

    #endregion Windows API

    /// <summary>
    /// Both events are raised from the worker thread, at the end of RunWorkerThread or when a task
    /// throws, so their handlers do not run on the UI thread.
    /// </summary>
    public event WorkerThreadExceptionHandler WorkerThreadExceptionEvent;
    public event WorkerThreadFinishedHandler WorkerThreadFinishedEvent;

    /// <summary>
    /// Raised after the OK and Cancel buttons are clicked; subscribers are added and removed only
    /// through the synchronized methods below.
    /// </summary>
    private EventHandler accepted;
    private EventHandler cancelled;

    /// <summary>
    /// The latest progress reported by the worker, read and written under the threadReference lock.
    /// PostProgress replays these values when the dialog first becomes visible.
    /// </summary>
    private int pendingPercentage;
    private string pendingMessage;
    private bool autoFinish;
    private Icon iconMainForm;
    private bool hideCheckBox;
    private bool hideMinimize;
    /// <summary>
    /// Starts as the designer's progress bar and can be replaced through SetProgressControl; every
    /// bar update and abort text goes through it.
    /// </summary>
    private IProgressDisplay dlgProgress;
    private ITask[] tasks;
    /// <summary>
    /// Set to DateTime.Now in Load; StartAutoCloseTimer measures elapsed time from this value.
    /// </summary>
    private DateTime lastUpdate;
    private Cursor savedCursor;
    /// <summary>
    /// Moves from NotStarted to Started in ProgressDialog_OnFirstShow, then to Shown on the first
    /// visibility change. The worker posts row and progress updates only once the state is Shown.
    /// </summary>
    private DialogState dialogState;
    private int percentage;
    /// <summary>
    /// Also the object locked around state shared with the worker. It is null until
    /// ProgressDialog_OnFirstShow starts the thread, which is why StateOfTasks, DialogStateChanging
    /// and OnExit test it for null before locking.
    /// </summary>
    private Thread threadReference; //Reference to the thread so we can Terminate it.
    private ManualResetEvent threadStartEvent;

    /// <summary>
    /// Index of the task the worker has reached, written by the worker under the lock; -1 until the
    /// first task starts.
    /// </summary>
    private int startedTask = -1;
    private string title = "";
    private string subtitle = "";
    private string detail = "";
    private string abortMessage = "";
    private string abortDetails = "";
    private string finishedMessage = "";
    private int hideDelay = 1000;
    /// <summary>
    /// Milliseconds used by StartAutoCloseTimer: displayTime is the target time on screen counted
    /// from Load, and minimumDisplayTime is the shortest wait it will schedule.
    /// </summary>
    private int displayTime = 1000;
    private int minimumDisplayTime = 500;
    /// <summary>
    /// UI-side copy of the running task's index, set by OnTaskProcessStarted and OnVisibleChanged;
    /// -1 makes CurrentTask null.
    /// </summary>
    private int currentTask = -1;

    public ProgressDialog()
    {
        InitializeComponent();

        // Held through the IProgressDisplay interface so that SetProgressControl can replace the
        // designer control later.
        dlgProgress = m_uiProgressBarControl;
    }

    /// <summary>
    /// MethodImplOptions.Synchronized locks on this instance, so concurrent adds and removes cannot
    /// overwrite each other's delegate.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddAccepted(EventHandler handler)
    {
        accepted += handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void RemoveAccepted(EventHandler handler)
    {
        accepted -= handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddCancelled(EventHandler handler)
    {
        cancelled += handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void RemoveCancelled(EventHandler handler)
    {
        cancelled -= handler;
    }

    /// <summary>
    /// Reads hrState under the worker lock once the thread exists; before Load there is no thread,
    /// so the field is read directly.
    /// </summary>
    public TaskState StateOfTasks
    {
        get
        {
            if (threadReference != null)
            {
                lock (threadReference)
                {
                    return hrState;
                }
            }
            else
            {
                return hrState;
            }
        }
    }

    private void RefreshPercentage()
    {
        SetPercentage(percentage);
    }

    /// <summary>
    /// Copies the pending message and percentage together under the lock, then posts them to
    /// UpdateProgress on the UI thread. This way, progress reported before the dialog was shown
    /// still reaches the window.
    /// </summary>
    private void PostProgress()
    {
        ProgressEventArgs args = null;
        lock (threadReference)
        {
            args = new ProgressEventArgs(pendingMessage, pendingPercentage);
        }
        BeginInvoke(new StatusHandler(UpdateProgress), new object[] {this, args});
    }

    /// <summary>
    /// The progress callback given to each task, so it runs on the worker thread. A percentage of
    /// -1 or a null message counts as no change. Only real changes are stored, and the args are
    /// posted only once the dialog is Shown. For example, with 30 pending, args (null, 40) store 40
    /// and post, while args (null, 30) store and post nothing.
    /// </summary>
    private void OnWorkerProgress(object sender, ProgressEventArgs args)
    {
        int newPercentage = args.Percentage;
        string newMessage = args.Message;
        bool changed = false;

        if (newPercentage != -1 && newPercentage != pendingPercentage)
        {
            lock (threadReference)
            {
                pendingPercentage = newPercentage;
            }
            changed = true;
        }

        if (newMessage != null && newMessage != pendingMessage)
        {
            lock (threadReference)
            {
                pendingMessage = newMessage;
            }
            changed = true;
        }

        if (changed && dialogState == DialogState.Shown)
        {
            BeginInvoke(new StatusHandler(UpdateProgress), new object[] {sender, args});
        }
    }

    /// <summary>
    /// Sets the bar, and below 100 percent also a tooltip with the task's estimated time to
    /// complete. At 100 the tooltip is cleared; a null task leaves the old tooltip in place.
    /// </summary>
    private void UpdateProgressBar(ITask task, int percent)
    {
        dlgProgress.Percentage = percent;
        if (percent < 100)
        {
            if (task != null)
            {
                dlgProgress.SetToolTip(task.GetTimeToComplete(percent));
            }
        }
        else
        {
            dlgProgress.SetToolTip(null);
        }
    }

    /// <summary>
    /// The UI-thread half of a progress report. A non-null message becomes the detail text of the
    /// current row. A percentage from 0 to 100 updates the title bar, and also the bar when the
    /// task is not indeterminate. Values outside that range, such as -1, leave the title and bar
    /// unchanged.
    /// </summary>
    private void UpdateProgress(object sender, ProgressEventArgs args)
    {
        string message = args.Message;
        int percent = args.Percentage;

        if (message != null)
        {
            m_uiTasks.SetItemText(currentTask, message);
        }

        if (percent >= 0 && percent <= 100)
        {
            SetPercentage(percent);
            ITask task = CurrentTask;
            if (task != null && !task.IsIndeterminate())
            {
                UpdateProgressBar(task, percent);
            }
        }
    }

    /// <summary>
    /// The thread is not marked as background, so a running task keeps the process alive until it
    /// ends.
    /// </summary>
    private void CreateAndStartThread()
    {
        threadReference = new Thread(new ThreadStart(RunWorkerThread));
        threadReference.Name = "ProgressTask"; // thread name - no name by default
        threadReference.Start();
    }

    #region WorkerThread Calls

    /// <summary>
    /// Runs on the worker after the loop. When the dialog is Shown, it uses Invoke, which waits, so
    /// the last started row shows its task's final status and the final state is applied before the
    /// finished event is raised. Otherwise it only stores the result, and OnVisibleChanged applies
    /// it later.
    /// </summary>
    private void RechangeoverDialog(TaskState result)
    {
        if (dialogState == DialogState.Shown)
        {
            // change back dialog to the state it was at when we got the exception
            // this is done so that exception messages are restored to the state when they were thrown
            Invoke(new StringUpdateHandler(OnTaskProcessStarted), new object[] {startedTask, tasks[startedTask].GetStatus()});
            // perform on UI thread
            Invoke(new StateChangeHandler(DialogStateChanging), new object[] {result});
            return;
        }

        hrState = result;
    }

    /// <summary>
    /// Posts the finished task's own status to its row without waiting; the index and status are
    /// read on the worker before the call is queued.
    /// </summary>
    private void TaskProcessFinished()
    {
        if (dialogState == DialogState.Shown)
        {
            BeginInvoke(new StringUpdateHandler(OnTaskProcessStarted),
                        new object[] {startedTask, tasks[startedTask].GetStatus()});
            // perform on UI thread
        }
    }

    /// <summary>
    /// When only OK is enabled, OK also becomes the form's CancelButton, so Escape closes through
    /// OK. In every other combination, Escape maps to Cancel, which also takes the focus.
    /// </summary>
    private void SetProgressBarState(bool cancelButtonState, bool okButtonState)
    {
        btnCancel.Enabled = cancelButtonState;
        m_btnOK.Enabled = okButtonState;

        if (!cancelButtonState && okButtonState)
        {
            CancelButton = m_btnOK;
            m_btnOK.Focus();
        }
        else
        {
            CancelButton = btnCancel;
            btnCancel.Focus();
        }
    }

    protected void ShowAbortedMessage(string message)
    {
        // Sets the text of the label m_uiProgressBarControl.TextLabel
        // without setting the icon
        dlgProgress.SetAbortedMessage(message);
    }

    /// <summary>
    /// Marks the run as in progress (S_FALSE), which shows the subtitle and enables only Cancel;
    /// OnExit can cancel only from this state.
    /// </summary>
    private void UpdateState()
    {
        DialogStateChanging(TaskState.S_FALSE);
        lastUpdate = new DateTime(0);
    }

    #endregion WorkerThread Calls

    /// <summary>
    /// Also disposes the task list control, which disposes its rows, and drops the task array.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }
            if (m_uiTasks != null)
            {
                m_uiTasks.Dispose();
                m_uiTasks = null;
            }
            tasks = null;
        }
        base.Dispose(disposing);
    }

    #region WindowsForms Designer generated Code

    private IContainer components;
    private Button btnCancel;
    private Label labelOveralTaskName;
    private Button m_btnOK;
    /// <summary>
    /// Its SynchronizingObject is the form, so Elapsed, and the Close it calls, run on the UI
    /// thread.
    /// </summary>
    private System.Timers.Timer m_tmrAutoClose;
    private CheckBox m_uiAutoClose;
    private Label m_uiAutoCloseExplanation;
    private PictureBox m_uiIcon;
    private Panel m_uiIconHeader;
    private Panel m_uiOKCancelFooter;
    private GroupBox m_uiOKCancelLine;
    private GroupBox m_uiOKSeperatorLine;
    private ProgressBarControl m_uiProgressBarControl;
    private TaskItemsControl m_uiTasks;

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        labelOveralTaskName = new Label();
        btnCancel = new Button();
        m_btnOK = new Button();
        m_tmrAutoClose = new System.Timers.Timer();
        m_uiAutoClose = new CheckBox();
        m_uiAutoCloseExplanation = new Label();
        m_uiIcon = new PictureBox();
        m_uiIconHeader = new Panel();
        m_uiOKCancelFooter = new Panel();
        m_uiOKCancelLine = new GroupBox();
        m_uiOKSeperatorLine = new GroupBox();
        m_uiTasks = new TaskItemsControl();
        m_uiProgressBarControl = new ProgressBarControl();
        ((ISupportInitialize) (m_tmrAutoClose)).BeginInit();
        ((ISupportInitialize) (m_uiIcon)).BeginInit();
        m_uiIconHeader.SuspendLayout();
        m_uiOKCancelFooter.SuspendLayout();
        SuspendLayout();
        //
        // labelOveralTaskName
        //
        labelOveralTaskName.Font = new Font("Tahoma", 9.75f, FontStyle.Bold, GraphicsUnit.Point,
                                            ((byte) (0)));
        labelOveralTaskName.Location = new Point(72, 72);
        labelOveralTaskName.Name = "labelOveralTaskName";
        labelOveralTaskName.Size = new Size(448, 16);
        labelOveralTaskName.TabIndex = 0;
        //
        // btnCancel
        //
        btnCancel.Anchor = (((AnchorStyles.Top | AnchorStyles.Right)));
        btnCancel.DialogResult = DialogResult.Cancel;
        btnCancel.FlatStyle = FlatStyle.System;
        btnCancel.Location = new Point(464, 8);
        btnCancel.Name = "btnCancel";
        btnCancel.Size = new Size(75, 23);
        btnCancel.TabIndex = 3;
        btnCancel.Text = "Cancel";
        btnCancel.Click += btnCancel_Click;
        //
        // m_btnOK
        //
        m_btnOK.Anchor = (((AnchorStyles.Top | AnchorStyles.Right)));
        m_btnOK.FlatStyle = FlatStyle.System;
        m_btnOK.Location = new Point(376, 8);
        m_btnOK.Name = "btnOK";
        m_btnOK.Size = new Size(75, 23);
        m_btnOK.TabIndex = 2;
        m_btnOK.Text = "OK";
        m_btnOK.Click += btnOK_Click;
        //
        // m_tmrAutoClose
        //
        m_tmrAutoClose.SynchronizingObject = this;
        m_tmrAutoClose.Elapsed += new ElapsedEventHandler(m_tmrAutoClose_Elapsed);
        //
        // m_uiAutoClose
        //
        m_uiAutoClose.Anchor =
            (((((AnchorStyles.Top | AnchorStyles.Left)) | AnchorStyles.Right)));
        m_uiAutoClose.AutoSize = true;
        m_uiAutoClose.FlatStyle = FlatStyle.System;
        m_uiAutoClose.Location = new Point(8, 11);
        m_uiAutoClose.Name = "chkAutoFinish";
        m_uiAutoClose.Size = new Size(179, 18);
        m_uiAutoClose.TabIndex = 1;
        m_uiAutoClose.Text = "&Close dialog box on completion";
        m_uiAutoClose.CheckedChanged += new EventHandler(m_uiAutoClose_CheckedChanged);
        //
        // m_uiAutoCloseExplanation
        //
        m_uiAutoCloseExplanation.Dock = DockStyle.Fill;
        m_uiAutoCloseExplanation.Font = new Font("Tahoma", 14.25f, FontStyle.Regular, GraphicsUnit.Point,
                                                 ((byte) (0)));
        m_uiAutoCloseExplanation.Location = new Point(10, 0);
        m_uiAutoCloseExplanation.Name = "lblTitle";
        m_uiAutoCloseExplanation.Size = new Size(478, 56);
        m_uiAutoCloseExplanation.TabIndex = 12;
        m_uiAutoCloseExplanation.TextAlign = ContentAlignment.MiddleLeft;
        //
        // m_uiIcon
        //
        m_uiIcon.Dock = DockStyle.Right;
        m_uiIcon.Location = new Point(488, 0);
        m_uiIcon.Name = "m_PctIcon";
        m_uiIcon.Size = new Size(48, 56);
        m_uiIcon.SizeMode = PictureBoxSizeMode.CenterImage;
        m_uiIcon.TabIndex = 13;
        m_uiIcon.TabStop = false;
        //
        // m_uiIconHeader
        //
        m_uiIconHeader.BackColor = SystemColors.Window;
        m_uiIconHeader.Controls.Add(m_uiAutoCloseExplanation);
        m_uiIconHeader.Controls.Add(m_uiIcon);
        m_uiIconHeader.Dock = DockStyle.Top;
        m_uiIconHeader.Location = new Point(0, 0);
        m_uiIconHeader.Name = "panel1";
        m_uiIconHeader.Padding = new Padding(10, 0, 10, 0);
        m_uiIconHeader.Size = new Size(546, 56);
        m_uiIconHeader.TabIndex = 14;
        //
        // m_uiOKCancelFooter
        //
        m_uiOKCancelFooter.BackColor = SystemColors.Control;
        m_uiOKCancelFooter.Controls.Add(m_uiAutoClose);
        m_uiOKCancelFooter.Controls.Add(m_btnOK);
        m_uiOKCancelFooter.Controls.Add(btnCancel);
        m_uiOKCancelFooter.Dock = DockStyle.Bottom;
        m_uiOKCancelFooter.Location = new Point(0, 301);
        m_uiOKCancelFooter.Name = "panel2";
        m_uiOKCancelFooter.Size = new Size(546, 40);
        m_uiOKCancelFooter.TabIndex = 15;
        //
        // m_uiOKCancelLine
        //
        m_uiOKCancelLine.Anchor = (((((AnchorStyles.Bottom | AnchorStyles.Left)) | AnchorStyles.Right)));
        m_uiOKCancelLine.BackColor = Color.Black;
        m_uiOKCancelLine.FlatStyle = FlatStyle.Flat;
        m_uiOKCancelLine.ForeColor = Color.Black;
        m_uiOKCancelLine.Location = new Point(-8, 301);
        m_uiOKCancelLine.Name = "groupBox2";
        m_uiOKCancelLine.Size = new Size(640, 1);
        m_uiOKCancelLine.TabIndex = 16;
        m_uiOKCancelLine.TabStop = false;
        //
        // m_uiTasks
        //
        m_uiTasks.Anchor =
            (((((((AnchorStyles.Top | AnchorStyles.Bottom)) | AnchorStyles.Left)) | AnchorStyles.Right)));
        m_uiTasks.BackColor = SystemColors.Window;
        m_uiTasks.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point,
                                  ((byte) (0)));
        m_uiTasks.Location = new Point(104, 87);
        m_uiTasks.Name = "m_uiTasks";
        m_uiTasks.Size = new Size(424, 149);
        m_uiTasks.TabIndex = 19;
        m_uiTasks.TabStop = false;
        //
        // m_uiOKSeperatorLine
        //
        m_uiOKSeperatorLine.BackColor = Color.Black;
        m_uiOKSeperatorLine.FlatStyle = FlatStyle.Flat;
        m_uiOKSeperatorLine.ForeColor = Color.Black;
        m_uiOKSeperatorLine.Location = new Point(-16, 56);
        m_uiOKSeperatorLine.Name = "groupBox3";
        m_uiOKSeperatorLine.Size = new Size(640, 1);
        m_uiOKSeperatorLine.TabIndex = 17;
        m_uiOKSeperatorLine.TabStop = false;
        //
        // m_uiProgressBarControl
        //
        m_uiProgressBarControl.Anchor =
            (((((AnchorStyles.Bottom | AnchorStyles.Left)) | AnchorStyles.Right)));
        m_uiProgressBarControl.BackColor = SystemColors.Window;
        m_uiProgressBarControl.Location = new Point(96, 244);
        m_uiProgressBarControl.Name = "progressBarControl1";
        m_uiProgressBarControl.Percentage = 0;
        m_uiProgressBarControl.Size = new Size(432, 53);
        m_uiProgressBarControl.TabIndex = 18;
        m_uiProgressBarControl.TabStop = false;
        //
        // ProgressDialog
        //
        AutoScaleBaseSize = new Size(5, 14);
        BackColor = SystemColors.Window;
        ClientSize = new Size(546, 341);
        Controls.Add(m_uiTasks);
        Controls.Add(m_uiProgressBarControl);
        Controls.Add(m_uiOKSeperatorLine);
        Controls.Add(m_uiOKCancelLine);
        Controls.Add(m_uiOKCancelFooter);
        Controls.Add(m_uiIconHeader);
        Controls.Add(labelOveralTaskName);
        Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
        FormBorderStyle = FormBorderStyle.FixedSingle;
        MaximizeBox = false;
        Name = "ProgressDialogEx";
        StartPosition = FormStartPosition.CenterParent;
        Text = "ProgressDialog2";
        Load += new EventHandler(ProgressDialog_Load);
        Closing += new CancelEventHandler(ProgressDialog_Closing);
        ((ISupportInitialize) (m_tmrAutoClose)).EndInit();
        ((ISupportInitialize) (m_uiIcon)).EndInit();
        m_uiIconHeader.ResumeLayout(false);
        m_uiOKCancelFooter.ResumeLayout(false);
        m_uiOKCancelFooter.PerformLayout();
        ResumeLayout(false);
    }

    #endregion WindowsForms Designer generated Code

    /// <summary>
    /// Copies the list into an array exactly once, and a second call throws ArgumentException.
    /// Loading the form builds the rows from this array, so it must hold the tasks before the
    /// dialog is shown.
    /// </summary>
    public void SetTasks(IList<ITask> tasks)
    {
        if (this.tasks == null)
        {
            this.tasks = new ITask[tasks.Count];
            for (int i = 0; i < tasks.Count; i++)
            {
                this.tasks[i] = tasks[i];
            }
        }
        else
        {
            throw new ArgumentException("tasks have already be set", "tasks");
        }
    }

    /// <summary>
    /// ICancellable entry point for callers: requests cancellation through OnExit and returns true
    /// whether or not a run was in progress.
    /// </summary>
    public bool CancelOperation()
    {
        OnExit();

        return true;
    }

    /// <summary>
    /// gets the currently executing task
    /// </summary>
    private ITask CurrentTask
    {
        get
        {
            if (currentTask != -1)
            {
                return (tasks[currentTask]);
            }
            return (null);
        }
    }

    /// <summary>
    /// Runs on the UI thread both when a task starts (Running) and when it ends (its final status),
    /// so currentTask follows the worker's index.
    /// </summary>
    private void OnTaskProcessStarted(int taskIndex, TaskStatusInfo status)
    {
        currentTask = taskIndex;
        m_uiTasks.SetItemStatus(taskIndex, status);
    }

    /// <summary>
    /// Fires the WorkerThreadExceptionEvent when worker thread throws
    /// unhandled exception
    /// </summary>
    /// <param name="source">source of the event</param>
    /// <param name="eventArgs">arguments for the event</param>
    protected virtual void OnWorkerThreadException(object source, WorkerThreadExceptionArgs eventArgs)
    {
        // Runs on the worker thread. Exceptions from subscribers are swallowed so that the worker
        // still ends the run as E_FAIL and raises the finished event.
        if (WorkerThreadExceptionEvent != null)
        {
            try
            {
                WorkerThreadExceptionEvent(this, eventArgs);
            }
            catch (Exception)
            {
                // we don't care if UI threw an exception
                // the only reason that we catched it is so that
                //  we are sure that worker thread will alwaysterminate neatly
            }
        }

        // A subscriber can set Handled to suppress both the default display of the exception and
        // the abort message on the bar.
        if (!eventArgs.Handled)
        {
            // if the main thread didn't mark this exception as handled, display the exception
            eventArgs.DisplayException();
            dlgProgress.SetAbortedMessage(eventArgs.Exception.Message);
        }
    }

    /// <summary>
    /// Fires the WorkerThreadFinishedEvent when worker thread is finished
    /// </summary>
    /// <param name="source">source of the event</param>
    /// <param name="eventArgs">arguments for the event</param>
    protected virtual void OnWorkerThreadFinishedEvent(object source, WorkerThreadFinishedArgs eventArgs)
    {
        // Raised on the worker after the final state is applied; a subscriber's exception is
        // logged rather than escaping the thread.
        if (WorkerThreadFinishedEvent != null)
        {
            try
            {
                WorkerThreadFinishedEvent(this, eventArgs);
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogException(ex);
            }
        }
    }

    public void SetIcon(Icon icon)
    {
        iconMainForm = icon;
    }

    public void SetHideCheckBox(bool value)
    {
        hideCheckBox = value;
    }

    public bool IsHideCheckBox()
    {
        return hideCheckBox;
    }

    /// <summary>
    /// The checkbox takes this value in Load and writes back to it whenever it is toggled.
    /// </summary>
    public void SetAutoFinish(bool value)
    {
        autoFinish = value;
    }

    public bool IsAutoFinish()
    {
        return autoFinish;
    }

    public void SetHideMinimize(bool value)
    {
        hideMinimize = value;
    }

    public bool IsHideMinimize()
    {
        return hideMinimize;
    }

    public int GetDisplayTime()
    {
        return displayTime;
    }

    /// <summary>
    /// A value outside 500 to 2000 milliseconds is ignored, and the previous value stays.
    /// </summary>
    public void SetDisplayTime(int value)
    {
        if (value >= 500 && value <= 2000)
            displayTime = value;
    }

    public int GetHideDelay()
    {
        return hideDelay;
    }

    /// <summary>
    /// A negative value is ignored.
    /// </summary>
    public void SetHideDelay(int value)
    {
        if (value >= 0)
            hideDelay = value;
    }

    public int GetMinimumDisplayTime()
    {
        return minimumDisplayTime;
    }

    public void SetMinimumDisplayTime(int value)
    {
        minimumDisplayTime = value;
    }

    public string GetTitle()
    {
        return title;
    }

    public void SetTitle(string value)
    {
        title = value;
    }

    public string GetSubtitle()
    {
        return subtitle;
    }

    public void SetSubtitle(string value)
    {
        subtitle = value;
    }

    public string GetDetail()
    {
        return detail;
    }

    public void SetDetail(string value)
    {
        detail = value;
    }

    public string GetAbortMessage()
    {
        return abortMessage;
    }

    public void SetAbortMessage(string value)
    {
        abortMessage = value;
    }

    public string GetAbortDetails()
    {
        return abortDetails;
    }

    public void SetAbortDetails(string value)
    {
        abortDetails = value;
    }

    public IProgressDisplay GetProgressControl()
    {
        return dlgProgress;
    }

    /// <summary>
    /// Replaces the progress control in place. The new control takes the old one's location, size,
    /// dock, visibility and tab settings while layout is suspended. The old control is removed from
    /// the form but not disposed.
    /// </summary>
    public void SetProgressControl(IProgressDisplay value)
    {
        SuspendLayout();
        Controls.Remove(dlgProgress.Control);

        value.Control.Location = dlgProgress.Control.Location;
        value.Control.Size = dlgProgress.Control.Size;
        value.Control.Dock = dlgProgress.Control.Dock;
        value.Control.Visible = dlgProgress.Control.Visible;
        value.Control.TabIndex = dlgProgress.Control.TabIndex;
        value.Control.TabStop = dlgProgress.Control.TabStop;
        dlgProgress = value;

        Controls.Add(dlgProgress.Control);
        ResumeLayout(false);
    }

    public string GetFinishedMessage()
    {
        return finishedMessage;
    }

    public void SetFinishedMessage(string value)
    {
        finishedMessage = value;
    }

    public bool IsCancelEnabled()
    {
        return btnCancel.Enabled;
    }

    public void SetCancelEnabled(bool value)
    {
        btnCancel.Enabled = value;
    }

    /// <summary>
    /// The button's DialogResult is Cancel, so a modal dialog also tries to close after this. While
    /// the tasks run, ProgressDialog_Closing refuses that close; the dialog closes itself once the
    /// run ends as E_ABORT.
    /// </summary>
    private void btnCancel_Click(object sender, EventArgs e)
    {
        OnExit();

        if (cancelled != null)
        {
            cancelled(this, new EventArgs());
        }
    }

    /// <summary>
    /// Worked case: closing during a task sets Cancelling, and the close is refused. The worker
    /// then ends with E_ABORT, and DialogStateChanging calls Close again. This time OnExit does
    /// nothing, because the state is no longer S_FALSE, and the close goes through.
    /// </summary>
    private void ProgressDialog_Closing(object sender, CancelEventArgs e)
    {
        OnExit();

        if (CheckCanExit() == false)
        {
            e.Cancel = true;
            return;
        }

        savedCursor = null;
    }

    /// <summary>
    /// The run begins here: the rows are built and the worker is started before the rest of the
    /// form is configured.
    /// </summary>
    private void ProgressDialog_Load(object sender, EventArgs e)
    {
        if (DesignMode)
        {
            //don't want to start the thread when in design mode
            return;
        }

        ProgressDialog_OnFirstShow();

        // Auto-close is timed from this moment, which replaces the zero time set by UpdateState.
        m_tmrAutoClose.Enabled = false;
        lastUpdate = DateTime.Now;

        // Without an explicit icon, the owner's icon is used; with neither, the header picture
        // stays empty.
        if (iconMainForm == null && Owner != null)
        {
            // if owner form is set, use it's icon
            iconMainForm = Owner.Icon;
        }

        // The title bar gets the icon itself, and the header gets a 48 by 48 version drawn as a
        // bitmap.
        if (iconMainForm != null)
        {
            // set our form's icon
            Icon = iconMainForm;

            // get another, bigger icon
            Icon bigger = new Icon(iconMainForm, 48, 48);
            if (bigger != null)
            {
                m_uiIcon.Image = bigger.ToBitmap();
            }
            else
            {
                m_uiIcon.Image = iconMainForm.ToBitmap();
            }
        }

        m_uiAutoClose.Checked = autoFinish;
        labelOveralTaskName.Text = title;

        if (IsHideCheckBox())
        {
            m_uiAutoClose.Hide();
        }

        if (IsHideMinimize())
        {
            MinimizeBox = false;
        }

        BringToFront();
        Invalidate(true);

        // Handles pending repaints before Load returns.
        ProcessMessages();
    }

    /// <summary>
    /// On the first visibility change, the rows catch up with the worker: every task up to
    /// startedTask gets its current status. For example, if the worker is on task 2, rows 0 to 2
    /// are refreshed. The state becomes Shown under the lock, so the worker posts updates from then
    /// on. The pending progress and stored state are then applied outside the lock, which requires
    /// threadReference to be set.
    /// </summary>
    protected override void OnVisibleChanged(EventArgs e)
    {
        bool showForms = false;
        base.OnVisibleChanged(e);

        if (DesignMode)
        {
            return;
        }

        lock (threadReference)
        {
            if (dialogState != DialogState.Shown)
            {
                //set up all form variables to the state of the 2nd thread
                currentTask = startedTask;
                for (int i = 0; i <= currentTask; i++)
                {
                    m_uiTasks.SetItemStatus(i, tasks[i].GetStatus());
                }

                dialogState = DialogState.Shown;
                showForms = true;
            }
        }
        if (showForms)
        {
            PostProgress();
            DialogStateChanging(hrState);
        }
    }

    private void ProcessMessages()
    {
        NativeMessage msg = new NativeMessage();
        try
        {
            // hWnd 0, both filter bounds at 0x0F (WM_PAINT) and remove flag 1 (PM_REMOVE) take
            // only pending paint messages for this thread's windows off the queue, and each one is
            // dispatched.
            while (PeekMessage(ref msg, 0, 0x0f, 0x0f, 0x0001))
            {
                TranslateMessage(ref msg);
                DispatchMessage(ref msg);
            }
        }
        catch (TypeLoadException)
        {
            // No user32 (Mono off Windows): paint the pending regions through WinForms.
            Update();
        }
    }

    /// <summary>
    /// Runs once: a repeated Load finds the state already past NotStarted and returns.
    /// </summary>
    private void ProgressDialog_OnFirstShow()
    {
        if (dialogState != DialogState.NotStarted)
            return;

        threadStartEvent = new ManualResetEvent(false);
        dialogState = DialogState.Started;
        // S_FALSE is set before the worker exists, so hrState is written without a lock, and
        // OnExit can cancel from the very first task.
        UpdateState();

        // work out the size dependent on the number of tasks
        m_uiTasks.CreateItems(tasks);

        // Grows the form by whatever the rows need beyond the list's height; the list is anchored
        // top and bottom, so it grows with the form. For example, a 149-pixel list whose rows end
        // at 200 makes the form 51 pixels taller.
        if (m_uiTasks.Height < m_uiTasks.GetContentHeight())
        {
            Height += m_uiTasks.GetContentHeight() - m_uiTasks.Height;
        }

        // Started last, so the rows the worker posts to already exist.
        CreateAndStartThread();
    }

    public DialogResult RunDialog()
    {
        return RunDialog(null);
    }

    /// <summary>
    /// Any dialog result other than Abort, OK or Cancel leaves opResultUnknown.
    /// </summary>
    public RunResult Run()
    {
        RunResult rc = RunResult.opResultUnknown;

        DialogResult dr = RunDialog(); //Open the dialog box

        // translate into a val we can safely access at all times
        switch (dr)
        {
            case DialogResult.Abort:
                rc = RunResult.opResultFailed;
                break;
            case DialogResult.OK:
                rc = RunResult.opResultSucceeded;
                break;
            case DialogResult.Cancel:
                rc = RunResult.opResultUserAborted;
                break;
        }

        return rc;
    }

    /// <summary>
    /// Schedules a single Close so the finished dialog stays up about displayTime after Load, but
    /// never less than minimumDisplayTime from now. With the defaults, a run that ends 300 ms after
    /// Load waits 700 ms. One that ends at 900 ms would get 100 ms, which is raised to 500.
    /// </summary>
    private void StartAutoCloseTimer()
    {
        m_tmrAutoClose.AutoReset = false;
        TimeSpan remaining = TimeSpan.FromMilliseconds(displayTime) - (DateTime.Now - lastUpdate);
        if (remaining.TotalMilliseconds < minimumDisplayTime)
        {
            remaining = TimeSpan.FromMilliseconds(minimumDisplayTime);
        }
        m_tmrAutoClose.Interval = remaining.TotalMilliseconds;
        m_tmrAutoClose.Enabled = true;
    }

    private void m_tmrAutoClose_Elapsed(object sender, ElapsedEventArgs e)
    {
        Close();
    }

    /// <summary>
    /// The current task gets the first chance at help; the form's own handling runs only when there
    /// is no current task or the task returns false.
    /// </summary>
    protected override void OnHelpRequested(HelpEventArgs hevent)
    {
        bool callBaseOnHelpRequested = true;

        if (CurrentTask != null)
        {
            HelpRequestState args = new HelpRequestState();
            // call OnHelpRequested only when Task's HelpRequested returned false
            callBaseOnHelpRequested = !CurrentTask.OnHelpRequested(args);
            hevent.Handled = args.HelpHandled();
        }

        if (callBaseOnHelpRequested)
        {
            base.OnHelpRequested(hevent);
        }
    }

    /// <summary>
    /// OK is enabled only in the ended states, so the close it starts passes CheckCanExit;
    /// RunDialog still takes its answer from the task state.
    /// </summary>
    private void btnOK_Click(object sender, EventArgs e)
    {
        // in this case, the close will be picked up by
        // the modal dialog box return value
        // so no need to terminate
        DialogResult = DialogResult.OK;

        if (accepted != null)
        {
            accepted(this, new EventArgs());
        }
    }

    /// <summary>
    /// Unticking the box before the run succeeds means DialogStateChanging will not start the
    /// auto-close timer.
    /// </summary>
    private void m_uiAutoClose_CheckedChanged(object sender, EventArgs e)
    {
        autoFinish = m_uiAutoClose.Checked;
    }

    /// <summary>
    /// Configures the dialog to display itself and the specified task
    /// followed by a completion step
    /// </summary>
    public static ProgressDialog Create(string title
        , string abortDetails
        , string abortMessage
        , string detail
        , string subtitle
        , string finishedMessage
        , string taskTitle
        , string taskDescription
        , TaskArgument argument
        , OperationBase operation)
    {
        // Builds a dialog with two rows: the given operation as task 0, followed by an empty task
        // titled Complete as task 1.
        ProgressDialog dlg = new ProgressDialog();

        dlg.SetTitle(title);
        dlg.SetFinishedMessage(finishedMessage);

        // set up the main dialog title bar messages
        dlg.SetSubtitle(subtitle);
        dlg.SetDetail(detail);
        dlg.SetAbortDetails(abortDetails);
        dlg.SetAbortMessage(abortMessage);

        IList<ITask> tasksList = new List<ITask>();
        tasksList.Add(new ITask(argument, operation));
        tasksList.Add(new ITask());

        // set up the tasks
        tasksList[0].SetTitle(taskTitle);
        tasksList[0].SetDescription(taskDescription);

        tasksList[1].SetTitle("Complete");

        dlg.SetTasks(tasksList);

        return dlg;
    }

    protected Panel GetFooterPanel()
    {
        return m_uiOKCancelFooter;
    }

    /// <summary>
    /// Sets both the aborted title and the details, whereas ShowAbortedMessage sets only the title.
    /// </summary>
    protected void ShowAbort(string title, string details)
    {
        // Sets the text of the label m_uiProgressBarControl.TextLabel
        // without setting the icon
        dlgProgress.SetAbortedMessage(title);
        dlgProgress.SetAbortedDetails(details);
    }

    #region Worker thread and dialog state

    private delegate void StringUpdateHandler(int taskIndex, TaskStatusInfo status);
    private delegate void StateChangeHandler(TaskState state);

    /// <summary>
    /// The state of the run; written under the worker thread's lock once the worker exists.
    /// </summary>
    private TaskState hrState = TaskState.Ready;

    /// <summary>
    /// Set when the user cancels or closes while the tasks run, so the dialog closes once the
    /// worker has stopped.
    /// </summary>
    private bool exitRequested;

    /// <summary>
    /// Runs the tasks in order on the worker thread. A task that throws ends the run as E_FAIL and
    /// a cancelled one as E_ABORT; the tasks after it do not run.
    /// </summary>
    private void RunWorkerThread()
    {
        // Stays S_OK only when every task runs without throwing and none ends as Cancelled.
        TaskState result = TaskState.S_OK;
        for (int i = 0; i < tasks.Length; i++)
        {
            // Cancellation is checked under the lock before each task, so a cancel that arrives
            // while a task finishes normally stops the next task from starting.
            lock (threadReference)
            {
                if (hrState == TaskState.Cancelling)
                {
                    result = TaskState.E_ABORT;
                    break;
                }
                startedTask = i;
            }
            try
            {
                // The row shows Running from the moment the task starts.
                TaskProcessStarting();
                tasks[i].Run(new StatusHandler(OnWorkerProgress));
            }
            catch (Exception ex)
            {
                // The exception handler runs here on the worker; startedTask still points at the
                // failed task, so RechangeoverDialog refreshes its row.
                OnWorkerThreadException(this, new WorkerThreadExceptionArgs(ex));
                result = TaskState.E_FAIL;
                break;
            }
            // A task that returns with Cancelled status ends the run as E_ABORT, even though it
            // did not throw.
            if (tasks[i].GetStatus() == TaskStatusInfo.Cancelled)
            {
                result = TaskState.E_ABORT;
                break;
            }
            // Only tasks that neither threw nor were cancelled post their status here; for the
            // others, RechangeoverDialog does it.
            TaskProcessFinished();
        }
        // The final state reaches the dialog before the finished event is raised.
        RechangeoverDialog(result);
        OnWorkerThreadFinishedEvent(this, new WorkerThreadFinishedArgs(result));
    }

    /// <summary>
    /// Posts Running to the row without waiting; before the dialog is Shown, OnVisibleChanged fills
    /// the rows in instead.
    /// </summary>
    private void TaskProcessStarting()
    {
        if (dialogState == DialogState.Shown)
        {
            BeginInvoke(new StringUpdateHandler(OnTaskProcessStarted), new object[] {startedTask, TaskStatusInfo.Running});
        }
    }

    /// <summary>
    /// Runs on the UI thread: records the state and sets the buttons, header and bar to match.
    /// </summary>
    private void DialogStateChanging(TaskState state)
    {
        // The state is stored first, under the lock once the worker exists, so StateOfTasks,
        // OnExit and the worker see it before the controls change.
        if (threadReference != null)
        {
            lock (threadReference)
            {
                hrState = state;
            }
        }
        else
        {
            hrState = state;
        }

        switch (state)
        {
            // Ready and S_FALSE show the subtitle with only Cancel enabled; Cancelling disables
            // both buttons until the worker ends.
            case TaskState.Ready:
            case TaskState.S_FALSE:
                m_uiAutoCloseExplanation.Text = subtitle;
                SetProgressBarState(true, false);
                break;
            case TaskState.Cancelling:
                SetProgressBarState(false, false);
                break;
            // Success fills the bar, clears its tooltip and leaves only OK enabled. When
            // autoFinish is on, it also starts the one-shot close timer.
            case TaskState.S_OK:
                m_uiAutoCloseExplanation.Text = finishedMessage;
                SetPercentage(100);
                dlgProgress.Percentage = 100;
                dlgProgress.SetToolTip(null);
                SetProgressBarState(false, true);
                if (autoFinish)
                {
                    StartAutoCloseTimer();
                }
                break;
            // Failure and abort show the abort texts with only OK enabled. An abort requested
            // through OnExit closes the dialog at once with Cancel, completing the close that
            // ProgressDialog_Closing refused.
            case TaskState.E_FAIL:
            case TaskState.E_ABORT:
                m_uiAutoCloseExplanation.Text = abortMessage;
                dlgProgress.SetAbortedDetails(abortDetails);
                SetProgressBarState(false, true);
                if (state == TaskState.E_ABORT && exitRequested)
                {
                    DialogResult = DialogResult.Cancel;
                    Close();
                }
                break;
        }
    }

    /// <summary>
    /// Stores the value for RefreshPercentage and shows it in the title bar: 40 with the title
    /// Backup gives "40% - Backup".
    /// </summary>
    private void SetPercentage(int value)
    {
        percentage = value;
        Text = string.Format("{0}% - {1}", value, title);
    }

    /// <summary>
    /// Asks the running task to stop; does nothing once the tasks have ended.
    /// </summary>
    private void OnExit()
    {
        // Before Load there is no worker and nothing to cancel.
        if (threadReference == null)
        {
            return;
        }
        ITask task;
        lock (threadReference)
        {
            // Only the running state S_FALSE can move to Cancelling, so repeated clicks or closes,
            // and any call after the run has ended, do nothing.
            if (hrState != TaskState.S_FALSE)
            {
                return;
            }
            hrState = TaskState.Cancelling;
            exitRequested = true;
            // The task is chosen under the lock but cancelled after the lock is released, so its
            // CancelOperation runs without the worker lock held.
            task = startedTask >= 0 ? tasks[startedTask] : null;
        }
        // Controls are touched only from the UI thread, so a call from another thread skips
        // disabling the buttons.
        if (!InvokeRequired)
        {
            SetProgressBarState(false, false);
        }
        if (task != null)
        {
            ((ICancellable)task).CancelOperation();
        }
    }

    /// <summary>
    /// The dialog stays open while the tasks run or are being cancelled.
    /// </summary>
    private bool CheckCanExit()
    {
        TaskState state = StateOfTasks;
        return state != TaskState.S_FALSE && state != TaskState.Cancelling;
    }

    /// <summary>
    /// Shows the dialog modally (the tasks start when it loads) and gives the result the tasks
    /// ended with: OK when all succeeded, Abort when one failed, Cancel otherwise.
    /// </summary>
    public DialogResult RunDialog(IWin32Window owner)
    {
        // ShowDialog returns only after the form has closed, and closing is refused while the
        // tasks run or cancel, so StateOfTasks is read after the run has left those states.
        if (owner == null)
        {
            ShowDialog();
        }
        else
        {
            ShowDialog(owner);
        }
        switch (StateOfTasks)
        {
            case TaskState.S_OK:
                return DialogResult.OK;
            case TaskState.E_FAIL:
                return DialogResult.Abort;
        }
        return DialogResult.Cancel;
    }

    #endregion Worker thread and dialog state
}
