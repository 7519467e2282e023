using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

internal class TaskItemsControl : UserControl
{
    private TaskItemControl[] TaskControls;
    private Container components;


    #region constructors
    internal TaskItemsControl()
    {
        // This call is required by the Windows.Form Designer.
        InitializeComponent();
    }
    #endregion constructors

    #region protected members

    internal void SetItemStatus(int taskIndex, TaskStatusInfo status)
    {
        TaskControls[taskIndex].SetStatus(status);
    }

    /// <summary>
    /// CreateItems must run before SetItemStatus or SetItemText, which index into TaskControls.
    /// </summary>
    internal void CreateItems(ITask[] tasks)
    {
        TaskControls = new TaskItemControl[tasks.Length];
        //prevent vertical scroll bar appearing then updating panel size
        SuspendLayout();

        //Controls need to be added last first to ensure that they are docked in the correct order
        for (int i = (tasks.Length -1); i >= 0 ; i--)
        {
            TaskControls[i] = new TaskItemControl();
            TaskControls[i].Dock = DockStyle.Top;
            TaskControls[i].SetTask(tasks[i]);
            TaskControls[i].SetStatus(TaskStatusInfo.Waiting);
            Controls.Add(TaskControls[i]);
        }
        ResumeLayout();
    }

    /// <summary>
    /// Returns the bottom of the lowest control for autosizing purposes
    /// </summary>
    public int GetContentHeight()
    {
        // An empty control gives 0.
        int sizeRequired = 0;
        foreach (Control result in Controls)
        {
            if (sizeRequired < result.Bottom)
            {
                sizeRequired = result.Bottom;
            }
        }
        return sizeRequired;
    }

    internal void SetItemText(int taskIndex, string text)
    {
        TaskControls[taskIndex].SetDetailText(text);
    }

    #endregion protected members

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        //
        // TaskItemsControl
        // 
        this.BackColor = System.Drawing.SystemColors.Window;
        this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.Name = "TaskItemsControl";
        this.Size = new System.Drawing.Size(424, 232);

    }
    #endregion Component Designer generated code

    protected override void Dispose(bool disposing) {
        if (disposing) {
            if (components != null) {
                components.Dispose();
            }
            if (TaskControls != null) {
                foreach (TaskItemControl taskControl in TaskControls) {
                    taskControl.Dispose();
                }
            }
        }
        base.Dispose (disposing);
    }
}
