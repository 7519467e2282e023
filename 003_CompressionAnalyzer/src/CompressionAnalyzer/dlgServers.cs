/*
 * A modal dialog that lists the SQL Server instances found on the network and hands back the one
 * the user picks. When the dialog first appears, SqlDataSourceEnumerator is queried under a wait
 * cursor, and the list is filled and then sorted. Choosing an entry enables Select, which closes
 * the dialog with OK. The caller then reads the choice through GetSelectedServer.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Sql;
using System.Drawing;
using System.Windows.Forms;

namespace CompressionAnalyzer
{
    public class dlgServers : Form
    {
        private ListBox lbServers;
        private TextBox textBox1;
        private Button btnSelect;
        private Button btnCancel;
        private System.ComponentModel.IContainer components = null;

        public dlgServers()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns an empty string when nothing is selected, so callers should check for that as
        /// well as for the dialog result.
        /// </summary>
        public string GetSelectedServer()
        {
            string s = "";

            if (lbServers.SelectedIndex > -1)
                s = lbServers.SelectedItem.ToString();

            return s;

        }

        private void dlgServers_Shown(object sender, EventArgs e)
        {
            // Forces the dialog to paint before the enumeration blocks, so it isn't blank while
            // waiting.
            this.Refresh();
            this.Cursor = Cursors.WaitCursor;
            SqlDataSourceEnumerator instance;
            DataTable dataSources;

            // The finally block restores the cursor even if enumeration throws. Where enumeration
            // is not implemented (Mono) the list stays empty and the server is typed instead.
            try
            {
                instance = SqlDataSourceEnumerator.Instance;

                dataSources = instance.GetDataSources();
            }
            catch (NotImplementedException)
            {
                dataSources = new DataTable();
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }

            string name;
            string serverName;

            // A default instance has an empty InstanceName and is listed by its server name alone.
            // A named instance is joined with character 92 (backslash), so HOST and INST give
            // HOST\INST.
            foreach (DataRow dr in dataSources.Rows)
            {

                serverName = dr["ServerName"].ToString();
                name = dr["InstanceName"].ToString();

                if (name == "")
                {
                    lbServers.Items.Add(serverName);
                }
                else
                {
                    lbServers.Items.Add(serverName + (char)(92) + name);
                }
            }

            // Turning Sorted on after filling reorders the items already added into alphabetical
            // order.
            lbServers.Sorted = true;
        }

        private void lbServers_SelectedValueChanged(object sender, EventArgs e)
        {
            // Select starts disabled in InitializeComponent and stays disabled while nothing is
            // chosen.
            btnSelect.Enabled = lbServers.SelectedIndex > -1;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lbServers = new System.Windows.Forms.ListBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.btnSelect = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbServers
            // 
            this.lbServers.FormattingEnabled = true;
            this.lbServers.Location = new System.Drawing.Point(12, 62);
            this.lbServers.Name = "lbServers";
            this.lbServers.Size = new System.Drawing.Size(332, 290);
            this.lbServers.TabIndex = 0;
            this.lbServers.SelectedValueChanged += new System.EventHandler(this.lbServers_SelectedValueChanged);
            // 
            // textBox1
            // 
            this.textBox1.BackColor = System.Drawing.SystemColors.Control;
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Location = new System.Drawing.Point(12, 12);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(332, 34);
            this.textBox1.TabIndex = 2;
            this.textBox1.Text = "The following servers running SQL Server are currently active on the network.";
            // 
            // btnSelect
            // 
            this.btnSelect.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnSelect.Enabled = false;
            this.btnSelect.Location = new System.Drawing.Point(179, 371);
            this.btnSelect.Name = "btnSelect";
            this.btnSelect.Size = new System.Drawing.Size(75, 23);
            this.btnSelect.TabIndex = 3;
            this.btnSelect.Text = "Select";
            this.btnSelect.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(269, 371);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // dlgServers
            // 
            this.AcceptButton = this.btnSelect;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(365, 408);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSelect);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.lbServers);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "dlgServers";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Select Servers";
            this.Shown += new System.EventHandler(this.dlgServers_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
