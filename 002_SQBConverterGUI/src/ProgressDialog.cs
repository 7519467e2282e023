/*
 * Builds a fixed, parent-centred dialog whose label, progress bar and Cancel button are public
 * fields for other code to update.
 */
using System.Windows.Forms;

namespace SQBConverterGUI
{
	/// <summary>
	/// Shown modally while MainForm's worker thread converts the files. The worker moves the bar
	/// and sets the label; Cancel closes the dialog with DialogResult.Cancel, which aborts the
	/// worker.
	/// </summary>
	internal class ProgressDialog : Form
	{
		public ProgressBar ProgressBar;
		public Label ConvertingLabel;
		public Button BtnCancel;

		public ProgressDialog()
		{
			InitializeComponent();
			// Pressing Esc now clicks BtnCancel.
			CancelButton = BtnCancel;
		}

		private void InitializeComponent()
		{
			this.ConvertingLabel = new System.Windows.Forms.Label();
			this.ProgressBar = new System.Windows.Forms.ProgressBar();
			this.BtnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// ConvertingLabel
			// 
			this.ConvertingLabel.AutoSize = true;
			this.ConvertingLabel.Location = new System.Drawing.Point(12, 15);
			this.ConvertingLabel.Name = "ConvertingLabel";
			this.ConvertingLabel.Size = new System.Drawing.Size(0, 13);
			this.ConvertingLabel.TabIndex = 0;
			// 
			// ProgressBar
			// 
			this.ProgressBar.Location = new System.Drawing.Point(12, 38);
			this.ProgressBar.Name = "ProgressBar";
			this.ProgressBar.Size = new System.Drawing.Size(356, 20);
			this.ProgressBar.TabIndex = 1;
			// 
			// BtnCancel
			// 
			this.BtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.BtnCancel.Location = new System.Drawing.Point(294, 70);
			this.BtnCancel.Name = "BtnCancel";
			this.BtnCancel.Size = new System.Drawing.Size(74, 22);
			this.BtnCancel.TabIndex = 2;
			this.BtnCancel.Text = "Cancel";
			this.BtnCancel.UseVisualStyleBackColor = true;
			// 
			// ProgressDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(380, 104);
			this.Controls.Add(this.ConvertingLabel);
			this.Controls.Add(this.ProgressBar);
			this.Controls.Add(this.BtnCancel);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProgressDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Converting";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
