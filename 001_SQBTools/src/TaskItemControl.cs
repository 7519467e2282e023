/*
 * Draws one task row: a 16-pixel state image, the task's name, and a smaller, indented detail
 * line. The five state images are read once from embedded resources into a static array indexed by
 * TaskImage and shared by every row. SetTask attaches the task. SetStatus refreshes the name and
 * picks the font and image for a state, and SetDetailText replaces the detail line with progress
 * text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

internal partial class TaskItemControl : UserControl
{
    private Label taskLabel;
    private PictureBox stateIcon;
    private Label progressText;
    /// <summary>
    /// Filled by the static constructor; its five slots match the five images loaded there.
    /// </summary>
    private static Bitmap[] ImageList = new Bitmap[5];
    private string ChangeOverText;
    private Font NormalFont;
    private Font SelectedFont;
    private ITask task;

    #region constructors

    static TaskItemControl()
    {
        TaskItemControl.LoadResourceBitMap(TaskImage.Abort, "ZalriLio.Shared.Controls.ProgressDialog.abort16.png");
        TaskItemControl.LoadResourceBitMap(TaskImage.Cancel, "ZalriLio.Shared.Controls.ProgressDialog.cancel.png");
        TaskItemControl.LoadResourceBitMap(TaskImage.Dot, "ZalriLio.Shared.Controls.ProgressDialog.dot.png");
        TaskItemControl.LoadResourceBitMap(TaskImage.Ok, "ZalriLio.Shared.Controls.ProgressDialog.ok.png");
        TaskItemControl.LoadResourceBitMap(TaskImage.Running, "ZalriLio.Shared.Controls.ProgressDialog.running.gif");
    }

    /// <summary>
    /// GetManifestResourceStream returns null for a name that is not embedded, and the Bitmap
    /// constructor then throws, so the static constructor fails and no row can be built.
    /// </summary>
    private static void LoadResourceBitMap(TaskImage index, string resourceName)
    {
        //Use our Assembly to retrieve the bitmap resource from our own namespace...
        Assembly myAssembly = Assembly.GetExecutingAssembly();
        System.IO.Stream imageStream = myAssembly.GetManifestResourceStream(resourceName);
        // The stream stays open, as GDI+ requires for the lifetime of a Bitmap built from a
        // stream.
        ImageList[(int) index] = new Bitmap(imageStream);
    }

    internal TaskItemControl()
    {
        // This call is required by the Windows.Forms Designer.
        InitializeComponent();
        UpdateFonts();
        // Each image is stretched to fill the 16 by 16 box, whatever its own size.
        stateIcon.SizeMode = PictureBoxSizeMode.StretchImage;
    }
    #endregion constructors

    #region private members
    private static System.Drawing.Bitmap GetImage(TaskImage index)
    {
        return ImageList[(int) index];
    }

    #endregion private members

    #region protected members

    internal ITask GetTask()
    {
        return task;
    }

    internal void SetTask(ITask value)
    {
        task = value;
    }

    /// <summary>
    /// Builds regular and bold copies of the control's current font; SetStatus uses the bold one
    /// for the running task.
    /// </summary>
    private void UpdateFonts()
    {
        Font parentFont = Font;
        //Update fonts too
        NormalFont = new Font(parentFont.FontFamily, parentFont.Size, FontStyle.Regular);
        SelectedFont = new Font(parentFont.FontFamily, parentFont.Size, FontStyle.Bold);
    }

    protected override void OnSystemColorsChanged(EventArgs e)
    {
        base.OnSystemColorsChanged (e);
        UpdateFonts();
    }

    internal void SetDetailText(string text)
    {
        // The four leading spaces indent the detail text under the title.
        progressText.Text = string.Format("    {0}",text);
    }
    #endregion protected members

    #region Windows Forms Designer generated Code
    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.taskLabel = new System.Windows.Forms.Label();
        this.stateIcon = new System.Windows.Forms.PictureBox();
        this.progressText = new System.Windows.Forms.Label();
        ((System.ComponentModel.ISupportInitialize)(this.stateIcon)).BeginInit();
        this.SuspendLayout();
        // 
        // taskLabel
        // 
        this.taskLabel.AutoEllipsis = true;
        this.taskLabel.BackColor = System.Drawing.Color.Transparent;
        this.taskLabel.Location = new System.Drawing.Point(16, 0);
        this.taskLabel.Name = "label1";
        this.taskLabel.Size = new System.Drawing.Size(328, 16);
        this.taskLabel.TabIndex = 0;
        this.taskLabel.Text = "label1";
        // 
        // stateIcon
        // 
        this.stateIcon.BackColor = System.Drawing.Color.Transparent;
        this.stateIcon.Location = new System.Drawing.Point(0, 0);
        this.stateIcon.Name = "pictureBox1";
        this.stateIcon.Size = new System.Drawing.Size(16, 16);
        this.stateIcon.TabIndex = 1;
        this.stateIcon.TabStop = false;
        // 
        // progressText
        // 
        this.progressText.AutoEllipsis = true;
        this.progressText.Font = new System.Drawing.Font("Tahoma", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.progressText.Location = new System.Drawing.Point(40, 13);
        this.progressText.Name = "label2";
        this.progressText.Size = new System.Drawing.Size(304, 16);
        this.progressText.TabIndex = 2;
        // 
        // TaskItemControl
        // 
        this.BackColor = System.Drawing.SystemColors.Window;
        this.Controls.Add(this.progressText);
        this.Controls.Add(this.stateIcon);
        this.Controls.Add(this.taskLabel);
        this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.Name = "TaskItemControl";
        this.Size = new System.Drawing.Size(352, 25);
        ((System.ComponentModel.ISupportInitialize)(this.stateIcon)).EndInit();
        this.ResumeLayout(false);

    }
    #endregion Windows Forms Designer generated Code

    /// <summary>
    /// Drops the task reference so the row no longer holds the task.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if (disposing) {
            task = null;
        }
        base.Dispose (disposing);
    }

    /// <summary>
    /// Shows the task's title in bold with the running image while it runs, and in the regular
    /// font with its state's image otherwise.
    /// </summary>
    internal void SetStatus(TaskStatusInfo status)
    {
        if (task != null)
        {
            taskLabel.Text = task.Name;
            // The description fills the detail line only while the task is waiting and no progress
            // text is there yet, so a message from the worker is never overwritten.
            if (status == TaskStatusInfo.Waiting && string.IsNullOrEmpty(progressText.Text))
            {
                SetDetailText(task.Description);
            }
        }
        // The font and image change even without a task; a state not listed below, such as
        // Waiting, shows the dot.
        taskLabel.Font = status == TaskStatusInfo.Running ? SelectedFont : NormalFont;
        switch (status)
        {
            case TaskStatusInfo.Running:
                stateIcon.Image = GetImage(TaskImage.Running);
                break;
            case TaskStatusInfo.Succeeded:
                stateIcon.Image = GetImage(TaskImage.Ok);
                break;
            case TaskStatusInfo.Failed:
                stateIcon.Image = GetImage(TaskImage.Abort);
                break;
            case TaskStatusInfo.Cancelled:
                stateIcon.Image = GetImage(TaskImage.Cancel);
                break;
            default:
                stateIcon.Image = GetImage(TaskImage.Dot);
                break;
        }
    }
}
