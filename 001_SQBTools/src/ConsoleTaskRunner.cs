using System;

/// <summary>
/// Task runner for console use: it sends the task names to the log instead of
/// displaying them, and polls for completion, cancelling when Ctrl+C is pressed.
/// </summary>
[System.Security.Permissions.StrongNameIdentityPermission(System.Security.Permissions.SecurityAction.LinkDemand, PublicKey = "0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9")]
internal class ConsoleTaskRunner : TaskRunner
{
    /// <summary>
    /// The most recently created instance.
    /// </summary>
    private static ConsoleTaskRunner sInstance;

    /// <summary>
    /// Initializes the ConsoleTaskRunner object.
    /// </summary>
    public ConsoleTaskRunner()
        : base() { sInstance = this; }

    /// <summary>
    /// Sets the object for disposal
    /// </summary>
    /// <param name="disposing">True, if managed resources should be disposed;
    /// false if only unmanaged resources should be released.</param>
    protected override void Dispose(bool disposing)
    {
        // This clears the static reference whichever instance it currently points to.
        if (disposing)
            sInstance = null;
        base.Dispose(disposing);
    }

    /// <summary>
    /// The blocking behaviour cannot be changed.
    /// </summary>
    public override bool BlockOnRun { get { return base.BlockOnRun; } set { throw new NotSupportedException(); } }

    /// <summary>
    /// Polls until the tasks have finished, cancelling them when Ctrl+C is pressed.
    /// If the console cannot be monitored, it just waits.
    /// </summary>
    protected override void Block()
    {
        try
        {
            // If creating or polling the key monitor throws, the catch below falls back to waiting
            // without Ctrl+C handling.
            using (ConsoleKeyMonitor waitForFormKeyEater = new ConsoleKeyMonitor())
            {
                while (!IsIdle())
                {
                    if (waitForFormKeyEater.HasPendingCancelKey()) // was CTRL-C pressed?
                        CancelOperation(); // user wants to cancel
                    System.Threading.Thread.Sleep(100);
                }
            }
        }
        catch
        {
            // In this fallback path the tasks cannot be cancelled from the console.
            while (!IsIdle())
                System.Threading.Thread.Sleep(100);
        }
    }

    /// <summary>
    /// Logs the name of the task currently being executed
    /// </summary>
    /// <param name="name">task name</param>
    protected override void OutputTaskName(string name)
    {
        Log3.Info(name);
    }

    /// <summary>
    /// Ignores progress notifications whose label is a single dot
    /// </summary>
    /// <param name="sender">The caller</param>
    /// <param name="e">EventArgument that contains the new value for label and
    /// progress bar.</param>
    protected override void TaskUpdateProgressBarPrivate(object sender, ProgressEventArgs e)
    {
        // When the label is a single dot, the message is dropped, so the displayed caption and
        // progress keep their previous values.
        if (e.Message != ".")
        {
            base.TaskUpdateProgressBarPrivate(sender, e);
        }
    }
}
