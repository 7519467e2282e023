/*
 * Runs the converter's main window, which collects files into m_model (shown by m_tableFiles),
 * checks each one with DelphiInterop.CheckSQBFile as it is added, and converts the ones that are
 * pending or failed. Pressing Convert copies the options off the controls, starts DoWork on a
 * separate thread and shows a modal ProgressDialog. DoWork sends every progress and status change
 * back to the UI thread with BeginInvoke. UpdateConvertButton recomputes whether Convert is
 * enabled each time an option, the target format or the row count changes.
 * m_tableFiles_SelectionChanged keeps the error panel in step with the selection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using SQBConverterGUI.Properties;

namespace SQBConverterGUI
{
	internal partial class MainForm : Form
	{
		private FilesTableModel m_model = new FilesTableModel();
		bool m_canceled = false;

		public MainForm()
		{
			InitializeComponent();
			// Columns[0] to Columns[3] are indexed right after the model is assigned, so the table
			// must have at least four columns by this point.
			m_tableFiles.Model = m_model;

			m_tableFiles.Columns[0].Resizable = DataGridViewTriState.False;
			m_tableFiles.Columns[0].Width = 36;
			m_tableFiles.Columns[1].Width = 122;
			m_tableFiles.Columns[1].MinimumWidth = 122;

			// Columns 2 and 3 split the width left after the fixed columns in a 60:40 ratio, and
			// neither can shrink below 100 pixels.
			m_tableFiles.Columns[2].FillWeight = 60;
			m_tableFiles.Columns[3].FillWeight = 40;

			m_tableFiles.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			m_tableFiles.Columns[3].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

			m_tableFiles.Columns[2].MinimumWidth = 100;
			m_tableFiles.Columns[3].MinimumWidth = 100;

			m_comboConvert.Items.Add("Microsoft Tape Format (.bak)");
			m_comboConvert.Items.Add("SQL Backup 5 (.sqb)");

			// Setting the index raises m_comboConvert_SelectedIndexChanged, which runs
			// UpdateConvertButton while the model is still empty.
			m_comboConvert.SelectedIndex = 0;

			// Called directly so the output-folder controls start disabled to match the unchecked
			// box.
			m_chkNewFolder_CheckedChanged(null, null);

			m_tableFiles.SelectionChanged += m_tableFiles_SelectionChanged;
			// With nothing selected and no rows, this hides the error panel at startup.
			m_tableFiles_SelectionChanged(null, null);

			m_model.RowCountChanged += m_model_RowCountChanged;
		}

		private void m_model_RowCountChanged()
		{
			UpdateConvertButton();
		}

		/// <summary>
		/// Shows one file's own message when exactly one row is selected. Shows a general prompt
		/// when no rows are selected and any file has an error, or when several are selected and
		/// any of them has one. Otherwise it hides the panel.
		/// </summary>
		void m_tableFiles_SelectionChanged(object sender, EventArgs e)
		{
			if (m_tableFiles.SelectedRows.Count == 0)
			{
				foreach (FileRow row in m_model)
				{
					if (row.ErrorMessage.Length > 0)
					{
						m_lblError.Text = "There are some errors. Select file to show the error";
						m_panelError.Visible = true;
						return;
					}
				}
			}
			else if (m_tableFiles.SelectedRows.Count != 1)
			{
				foreach (DataGridViewRow row in m_tableFiles.SelectedRows)
				{
					FileRow file = m_model.GetRow(row.Index);
					if (file != null && file.ErrorMessage.Length > 0)
					{
						m_lblError.Text = "There are some errors. Select file to show the error";
						m_panelError.Visible = true;
						return;
					}
				}
			}
			else
			{
				// else we've selected 1 row
				int index = m_tableFiles.SelectedCells[0].RowIndex;
				FileRow file = m_model.GetRow(index);
				if (file != null)
				{
					if (file.ErrorMessage.Length > 0)
					{
						m_lblError.Text = file.ErrorMessage;
						m_panelError.Visible = true;
						return;
					}
				}
			}
			m_panelError.Visible = false;
		}

		private void m_btnClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void m_btnAdd_Click(object sender, EventArgs e)
		{
			if (m_dlgFileOpen.ShowDialog() != DialogResult.OK)
				return;

			foreach (string name in m_dlgFileOpen.FileNames)
			{
				CheckAndAddFile(name);
			}
		}

		/// <summary>
		/// Every file is added, even an unusable one, so the table can show the reason. Invalid
		/// rows are never converted and are never reset by a format change. An encrypted file stays
		/// convertible and only gets its Encrypted flag.
		/// </summary>
		private void CheckAndAddFile(string name)
		{
			string message;
			DelphiInterop.SQBFileStatus status = DelphiInterop.CheckSQBFile(name, out message);
			FileRow f = new FileRow(name);
			switch (status)
			{
				case DelphiInterop.SQBFileStatus.NoFile:
					f.ErrorMessage = "Cannot find file";
					f.Status = FileStatus.Invalid;
					break;
				case DelphiInterop.SQBFileStatus.CantOpenFile:
					f.ErrorMessage = "Cannot open file: " + message;
					f.Status = FileStatus.Invalid;
					break;
				case DelphiInterop.SQBFileStatus.InvalidFile:
					f.ErrorMessage = "Not a valid SQL Backup file";
					f.Status = FileStatus.Invalid;
					break;
				case DelphiInterop.SQBFileStatus.Encrypted:
					f.Encrypted = true;
					break;
				case DelphiInterop.SQBFileStatus.Future:
					f.ErrorMessage = "This file was created with a newer version of SQL Backup";
					f.Status = FileStatus.Invalid;
					break;
			}
			m_model.AddFile(f);
		}

		private void m_btnConvert_Click(object sender, EventArgs e)
		{
			// Success and Invalid rows are skipped, so pressing Convert again retries only the
			// failures.
			IList<FileRow> filesToDo = new List<FileRow>();
			foreach (FileRow file in m_model)
			{
				if (file.Status == FileStatus.Pending || file.Status == FileStatus.Error)
					filesToDo.Add(file);
			}

			ProgressDialog dia = new ProgressDialog();
			dia.ProgressBar.Minimum = 0;
			dia.ProgressBar.Maximum = filesToDo.Count;
			dia.ProgressBar.Value = 0;
			dia.ProgressBar.Step = 1;
			dia.ConvertingLabel.Text = string.Format("Converting {0} of {1} files.", 0, filesToDo.Count);

			// The options are read here on the UI thread, so the worker never touches the
			// controls.
			bool toSqb = m_comboConvert.SelectedIndex != 0;
			bool newFolder = m_chkNewFolder.Checked;
			bool appendExt = m_chkAppendExt.Checked;
			bool overWrite = m_chkOverwrite.Checked;
			string folder = m_textOutputFolder.Text;
			string pass = m_txtPassword.Text;

			Thread thread = new Thread(delegate()
			{
				this.DoWork(filesToDo, dia, toSqb, newFolder, appendExt, overWrite, folder, pass);
			});
			thread.Start();

			// ShowDialog blocks until the dialog closes. After DoWork finishes it switches the
			// cancel button to OK, so closing the dialog then does not abort the thread.
			if (dia.ShowDialog(this) == DialogResult.Cancel)
			{
				thread.Abort();
			}

			// Statuses have changed, so whether any Pending or Error rows remain has to be checked
			// again.
			UpdateConvertButton();
		}

		/// <summary>
		/// Builds each output name from the source path. For example, with newFolder, outFolder
		/// D:\out and file C:\a\x.sqb converting to .bak, appendExt gives D:\out\x.sqb.bak and
		/// otherwise D:\out\x.bak.
		/// </summary>
		private void DoWork(IList<FileRow> files, ProgressDialog dia, bool toSqb, bool newFolder, bool appendExt, bool overWrite, string outFolder, string password) {
			try {
				string ext = toSqb ? ".sqb" : ".bak";

				int progress = 1;
				int nErrors = 0;
				int nSuccess = 0;
				foreach (FileRow file in files) {
					string fnOut;
					if (newFolder)
						fnOut = Path.Combine(outFolder, Path.GetFileName(file.FileName));
					else
						fnOut = file.FileName;
					if (appendExt)
						fnOut += ext;
					else
						fnOut = Path.ChangeExtension(fnOut, ext);

					// Only files flagged as encrypted when they were added receive the password.
					string pass = file.Encrypted ? password : string.Empty;

					// NewName is set before the attempt, so a failed row still shows the target it
					// tried to write.
					file.NewName = fnOut;
					string message;
					if (DelphiInterop.DoConvert(file.FileName, fnOut, pass, overWrite, toSqb, out message)) {
						file.Status = FileStatus.Success;
						file.ErrorMessage = string.Empty;
						nSuccess++;
					}
					else {
						file.Status = FileStatus.Error;
						file.ErrorMessage = message;
						nErrors++;
					}


					// progress is post-incremented, so the first file reports "1 of N". message is
					// declared inside the loop, so each queued delegate captures its own text.
					message = string.Format("Converting {0} of {1} files.", progress++, files.Count);
					if (nErrors > 0)
						message += string.Format(" {0} errors.", nErrors);
					// BeginInvoke queues the update on the UI thread without waiting, so the
					// worker keeps going. The table is invalidated so it repaints the changed
					// statuses.
					this.BeginInvoke(new MethodInvoker(delegate()
					{
						dia.ProgressBar.PerformStep();
						dia.ConvertingLabel.Text = message;
						this.m_tableFiles.Invalidate();
						this.m_tableFiles_SelectionChanged(null, null);
					}));
				}
				string message2;
				if (nSuccess != 0) {
					message2 = String.Format(Resources.SuccessfullyConvertedNOfXFiles, nSuccess, files.Count);
				}
				else
					message2 = Resources.NoConversions;

				this.BeginInvoke(new MethodInvoker(delegate()
				{
					dia.ConvertingLabel.Text = message2;
					// Closing the dialog now returns OK rather than Cancel, so m_btnConvert_Click
					// does not abort the finished thread.
					dia.CancelButton.DialogResult = DialogResult.OK;
					dia.AcceptButton = dia.CancelButton;
					dia.BtnCancel.Text = "Close";
				}));
			} catch (ThreadAbortException) {
			}
		}

		private void m_chkNewFolder_CheckedChanged(object sender, EventArgs e)
		{
			m_btnFolderPicker.Enabled = m_lblOuputFolder.Enabled = m_textOutputFolder.Enabled = m_chkNewFolder.Checked;
			UpdateConvertButton();
		}

		private void m_btnFolderPicker_Click(object sender, EventArgs e)
		{
			if (m_folderBrowser.ShowDialog() == DialogResult.OK)
				m_textOutputFolder.Text = m_folderBrowser.SelectedPath;
		}

		private void m_textOutputFolder_TextChanged(object sender, EventArgs e)
		{
			UpdateConvertButton();
		}

		private void UpdateConvertButton()
		{
			// The note about the .sqb options is shown only while .sqb is the target.
			m_infoPane.Visible = m_comboConvert.SelectedIndex != 0;

			if (m_chkNewFolder.Checked && !Directory.Exists(m_textOutputFolder.Text))
			{
				m_btnConvert.Enabled = false;
				return;
			}

			// When converting to .sqb without a new folder or an appended extension,
			// ChangeExtension would turn x.sqb into x.sqb, which is the source path itself.
			if (m_comboConvert.SelectedIndex != 0)
			{
				if (!m_chkNewFolder.Checked && !m_chkAppendExt.Checked)
				{
					//we don't have enough checkboxes checked
					m_btnConvert.Enabled = false;
					return;
				}
			}

			// Convert stays enabled only if some row still needs converting, so an empty table
			// disables it.
			foreach (FileRow file in m_model)
			{
				if (file.Status == FileStatus.Pending || file.Status == FileStatus.Error)
				{
					m_btnConvert.Enabled = true;
					return;
				}
			}

			m_btnConvert.Enabled = false;
		}

		private void m_comboConvert_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Changing the format makes earlier results stale, so every row except Invalid ones
			// goes back to Pending with its message cleared.
			foreach (FileRow f in m_model)
			{
				if (f.Status != FileStatus.Invalid)
				{
					f.Status = FileStatus.Pending;
					f.ErrorMessage = string.Empty;
				}
			}

			m_tableFiles.Invalidate();
			m_tableFiles_SelectionChanged(null, null);
			UpdateConvertButton();
		}

		private void m_btnRemove_Click(object sender, EventArgs e)
		{
			IList<FileRow> toRemove = new List<FileRow>();
			foreach (DataGridViewRow row in m_tableFiles.SelectedRows)
			{
				toRemove.Add(m_model.GetRow(row.Index));
			}
			m_model.RemoveRows(toRemove);
		}

		private void m_btnRemoveProcessed_Click(object sender, EventArgs e)
		{
			IList<FileRow> toRemove = new List<FileRow>();
			foreach(FileRow file in m_model) {
				if (file.Status == FileStatus.Success)
				{
					toRemove.Add(file);
				}
			}
			m_model.RemoveRows(toRemove);
		}

		private void m_btnRemoveAll_Click(object sender, EventArgs e)
		{
			m_model.RemoveAll();
		}

		private void m_chkAppendExt_CheckedChanged(object sender, EventArgs e)
		{
			UpdateConvertButton();
		}
	}
}
