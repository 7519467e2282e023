namespace CompressionAnalyzer {
    partial class ucCompressionResults {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.lblPercentLevel3 = new System.Windows.Forms.Label();
            this.lblPercentLevel2 = new System.Windows.Forms.Label();
            this.lblPercentLevel1 = new System.Windows.Forms.Label();
            this.lblProcessedSize = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.lblDatabaseSize = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lblSizeLevel1 = new System.Windows.Forms.Label();
            this.lblSizeLevel2 = new System.Windows.Forms.Label();
            this.lblSizeLevel3 = new System.Windows.Forms.Label();
            this.lblPercentProcessed = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lblLevel4 = new System.Windows.Forms.Label();
            this.lblPercentLevel4 = new System.Windows.Forms.Label();
            this.lblSizeLevel4 = new System.Windows.Forms.Label();
            this.barRatioLevel4 = new WindowsApplication2.sqbProgressBar();
            this.barDataProcessed = new WindowsApplication2.sqbProgressBar();
            this.barRatioLevel3 = new WindowsApplication2.sqbProgressBar();
            this.barRatioLevel2 = new WindowsApplication2.sqbProgressBar();
            this.barRatioLevel1 = new WindowsApplication2.sqbProgressBar();
            this.lblLevel4Info = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblPercentLevel3
            // 
            this.lblPercentLevel3.AutoSize = true;
            this.lblPercentLevel3.Location = new System.Drawing.Point(284, 169);
            this.lblPercentLevel3.Name = "lblPercentLevel3";
            this.lblPercentLevel3.Size = new System.Drawing.Size(10, 13);
            this.lblPercentLevel3.TabIndex = 78;
            this.lblPercentLevel3.Text = ".";
            this.lblPercentLevel3.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.lblPercentLevel3.Click += new System.EventHandler(this.lblPercentLevel3_Click);
            // 
            // lblPercentLevel2
            // 
            this.lblPercentLevel2.AutoSize = true;
            this.lblPercentLevel2.Location = new System.Drawing.Point(284, 143);
            this.lblPercentLevel2.Name = "lblPercentLevel2";
            this.lblPercentLevel2.Size = new System.Drawing.Size(10, 13);
            this.lblPercentLevel2.TabIndex = 77;
            this.lblPercentLevel2.Text = ".";
            this.lblPercentLevel2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.lblPercentLevel2.Click += new System.EventHandler(this.lblPercentLevel2_Click);
            // 
            // lblPercentLevel1
            // 
            this.lblPercentLevel1.AutoSize = true;
            this.lblPercentLevel1.Location = new System.Drawing.Point(284, 116);
            this.lblPercentLevel1.Name = "lblPercentLevel1";
            this.lblPercentLevel1.Size = new System.Drawing.Size(10, 13);
            this.lblPercentLevel1.TabIndex = 76;
            this.lblPercentLevel1.Text = ".";
            this.lblPercentLevel1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.lblPercentLevel1.Click += new System.EventHandler(this.lblPercentLevel1_Click);
            // 
            // lblProcessedSize
            // 
            this.lblProcessedSize.AutoSize = true;
            this.lblProcessedSize.Location = new System.Drawing.Point(221, 32);
            this.lblProcessedSize.Name = "lblProcessedSize";
            this.lblProcessedSize.Size = new System.Drawing.Size(41, 13);
            this.lblProcessedSize.TabIndex = 75;
            this.lblProcessedSize.Text = "0 bytes";
            this.lblProcessedSize.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.lblProcessedSize.Visible = false;
            this.lblProcessedSize.Click += new System.EventHandler(this.lblProcessedSize_Click);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new System.Drawing.Point(3, 58);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(85, 13);
            this.label9.TabIndex = 74;
            this.label9.Text = "Data processed:";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new System.Drawing.Point(101, 87);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(112, 13);
            this.label8.TabIndex = 67;
            this.label8.Text = "Compression Ratio";
            this.label8.Click += new System.EventHandler(this.label8_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new System.Drawing.Point(354, 87);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(103, 13);
            this.label7.TabIndex = 66;
            this.label7.Text = "Compressed Size";
            this.label7.Click += new System.EventHandler(this.label7_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(22, 169);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(42, 13);
            this.label6.TabIndex = 65;
            this.label6.Text = "Level 3";
            this.label6.Click += new System.EventHandler(this.label6_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(22, 143);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(42, 13);
            this.label5.TabIndex = 64;
            this.label5.Text = "Level 2";
            this.label5.Click += new System.EventHandler(this.label5_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(22, 116);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(42, 13);
            this.label4.TabIndex = 63;
            this.label4.Text = "Level 1";
            this.label4.Click += new System.EventHandler(this.label4_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(3, 87);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(78, 13);
            this.label3.TabIndex = 62;
            this.label3.Text = "Compression";
            this.label3.Click += new System.EventHandler(this.label3_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(101, 9);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(10, 13);
            this.lblStatus.TabIndex = 79;
            this.lblStatus.Text = ".";
            // 
            // lblDatabaseSize
            // 
            this.lblDatabaseSize.AutoSize = true;
            this.lblDatabaseSize.Location = new System.Drawing.Point(101, 32);
            this.lblDatabaseSize.Name = "lblDatabaseSize";
            this.lblDatabaseSize.Size = new System.Drawing.Size(41, 13);
            this.lblDatabaseSize.TabIndex = 81;
            this.lblDatabaseSize.Text = "0 bytes";
            this.lblDatabaseSize.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(3, 32);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(77, 13);
            this.label2.TabIndex = 80;
            this.label2.Text = "Database size:";
            // 
            // lblSizeLevel1
            // 
            this.lblSizeLevel1.AutoSize = true;
            this.lblSizeLevel1.Location = new System.Drawing.Point(383, 116);
            this.lblSizeLevel1.Name = "lblSizeLevel1";
            this.lblSizeLevel1.Size = new System.Drawing.Size(41, 13);
            this.lblSizeLevel1.TabIndex = 85;
            this.lblSizeLevel1.Text = "0 bytes";
            this.lblSizeLevel1.Click += new System.EventHandler(this.lblSizeLevel1_Click);
            // 
            // lblSizeLevel2
            // 
            this.lblSizeLevel2.AutoSize = true;
            this.lblSizeLevel2.Location = new System.Drawing.Point(383, 143);
            this.lblSizeLevel2.Name = "lblSizeLevel2";
            this.lblSizeLevel2.Size = new System.Drawing.Size(41, 13);
            this.lblSizeLevel2.TabIndex = 86;
            this.lblSizeLevel2.Text = "0 bytes";
            this.lblSizeLevel2.Click += new System.EventHandler(this.lblSizeLevel2_Click);
            // 
            // lblSizeLevel3
            // 
            this.lblSizeLevel3.AutoSize = true;
            this.lblSizeLevel3.Location = new System.Drawing.Point(383, 169);
            this.lblSizeLevel3.Name = "lblSizeLevel3";
            this.lblSizeLevel3.Size = new System.Drawing.Size(41, 13);
            this.lblSizeLevel3.TabIndex = 87;
            this.lblSizeLevel3.Text = "0 bytes";
            this.lblSizeLevel3.Click += new System.EventHandler(this.lblSizeLevel3_Click);
            // 
            // lblPercentProcessed
            // 
            this.lblPercentProcessed.AutoSize = true;
            this.lblPercentProcessed.Location = new System.Drawing.Point(284, 58);
            this.lblPercentProcessed.Name = "lblPercentProcessed";
            this.lblPercentProcessed.Size = new System.Drawing.Size(10, 13);
            this.lblPercentProcessed.TabIndex = 89;
            this.lblPercentProcessed.Text = ".";
            this.lblPercentProcessed.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(4, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 13);
            this.label1.TabIndex = 91;
            this.label1.Text = "Status:";
            // 
            // lblLevel4
            // 
            this.lblLevel4.AutoSize = true;
            this.lblLevel4.Location = new System.Drawing.Point(22, 196);
            this.lblLevel4.Name = "lblLevel4";
            this.lblLevel4.Size = new System.Drawing.Size(42, 13);
            this.lblLevel4.TabIndex = 92;
            this.lblLevel4.Text = "Level 4";
            // 
            // lblPercentLevel4
            // 
            this.lblPercentLevel4.AutoSize = true;
            this.lblPercentLevel4.Location = new System.Drawing.Point(284, 196);
            this.lblPercentLevel4.Name = "lblPercentLevel4";
            this.lblPercentLevel4.Size = new System.Drawing.Size(10, 13);
            this.lblPercentLevel4.TabIndex = 94;
            this.lblPercentLevel4.Text = ".";
            this.lblPercentLevel4.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblSizeLevel4
            // 
            this.lblSizeLevel4.AutoSize = true;
            this.lblSizeLevel4.Location = new System.Drawing.Point(383, 196);
            this.lblSizeLevel4.Name = "lblSizeLevel4";
            this.lblSizeLevel4.Size = new System.Drawing.Size(41, 13);
            this.lblSizeLevel4.TabIndex = 95;
            this.lblSizeLevel4.Text = "0 bytes";
            // 
            // barRatioLevel4
            // 
            this.barRatioLevel4.EndColor = System.Drawing.Color.Green;
            this.barRatioLevel4.Location = new System.Drawing.Point(104, 195);
            this.barRatioLevel4.MidColor = System.Drawing.Color.Yellow;
            this.barRatioLevel4.Name = "barRatioLevel4";
            this.barRatioLevel4.Size = new System.Drawing.Size(174, 16);
            this.barRatioLevel4.StartColor = System.Drawing.Color.Red;
            this.barRatioLevel4.TabIndex = 93;
            this.barRatioLevel4.TabStop = false;
            this.barRatioLevel4.Value = 0;
            // 
            // barDataProcessed
            // 
            this.barDataProcessed.EndColor = System.Drawing.Color.Green;
            this.barDataProcessed.Location = new System.Drawing.Point(104, 57);
            this.barDataProcessed.MidColor = System.Drawing.Color.Yellow;
            this.barDataProcessed.Name = "barDataProcessed";
            this.barDataProcessed.Size = new System.Drawing.Size(174, 16);
            this.barDataProcessed.StartColor = System.Drawing.Color.Red;
            this.barDataProcessed.TabIndex = 88;
            this.barDataProcessed.TabStop = false;
            this.barDataProcessed.Value = 0;
            // 
            // barRatioLevel3
            // 
            this.barRatioLevel3.EndColor = System.Drawing.Color.Green;
            this.barRatioLevel3.Location = new System.Drawing.Point(104, 169);
            this.barRatioLevel3.MidColor = System.Drawing.Color.Yellow;
            this.barRatioLevel3.Name = "barRatioLevel3";
            this.barRatioLevel3.Size = new System.Drawing.Size(174, 16);
            this.barRatioLevel3.StartColor = System.Drawing.Color.Red;
            this.barRatioLevel3.TabIndex = 84;
            this.barRatioLevel3.TabStop = false;
            this.barRatioLevel3.Value = 0;
            this.barRatioLevel3.Load += new System.EventHandler(this.barRatioLevel3_Load);
            // 
            // barRatioLevel2
            // 
            this.barRatioLevel2.EndColor = System.Drawing.Color.Green;
            this.barRatioLevel2.Location = new System.Drawing.Point(104, 143);
            this.barRatioLevel2.MidColor = System.Drawing.Color.Yellow;
            this.barRatioLevel2.Name = "barRatioLevel2";
            this.barRatioLevel2.Size = new System.Drawing.Size(174, 16);
            this.barRatioLevel2.StartColor = System.Drawing.Color.Red;
            this.barRatioLevel2.TabIndex = 83;
            this.barRatioLevel2.TabStop = false;
            this.barRatioLevel2.Value = 0;
            this.barRatioLevel2.Load += new System.EventHandler(this.barRatioLevel2_Load);
            // 
            // barRatioLevel1
            // 
            this.barRatioLevel1.EndColor = System.Drawing.Color.Green;
            this.barRatioLevel1.Location = new System.Drawing.Point(104, 116);
            this.barRatioLevel1.MidColor = System.Drawing.Color.Yellow;
            this.barRatioLevel1.Name = "barRatioLevel1";
            this.barRatioLevel1.Size = new System.Drawing.Size(174, 16);
            this.barRatioLevel1.StartColor = System.Drawing.Color.Red;
            this.barRatioLevel1.TabIndex = 82;
            this.barRatioLevel1.TabStop = false;
            this.barRatioLevel1.Value = 0;
            this.barRatioLevel1.Load += new System.EventHandler(this.barRatioLevel1_Load);
            // 
            // lblLevel4Info
            // 
            this.lblLevel4Info.AutoSize = true;
            this.lblLevel4Info.Location = new System.Drawing.Point(101, 196);
            this.lblLevel4Info.Name = "lblLevel4Info";
            this.lblLevel4Info.Size = new System.Drawing.Size(230, 13);
            this.lblLevel4Info.TabIndex = 96;
            this.lblLevel4Info.Text = "(available in SQL Backup version 6 and above)";
            this.lblLevel4Info.Visible = false;
            // 
            // ucCompressionResults
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblLevel4Info);
            this.Controls.Add(this.lblSizeLevel4);
            this.Controls.Add(this.lblPercentLevel4);
            this.Controls.Add(this.barRatioLevel4);
            this.Controls.Add(this.lblLevel4);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblPercentProcessed);
            this.Controls.Add(this.barDataProcessed);
            this.Controls.Add(this.lblSizeLevel3);
            this.Controls.Add(this.lblSizeLevel2);
            this.Controls.Add(this.lblSizeLevel1);
            this.Controls.Add(this.barRatioLevel3);
            this.Controls.Add(this.barRatioLevel2);
            this.Controls.Add(this.barRatioLevel1);
            this.Controls.Add(this.lblDatabaseSize);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblPercentLevel3);
            this.Controls.Add(this.lblPercentLevel2);
            this.Controls.Add(this.lblPercentLevel1);
            this.Controls.Add(this.lblProcessedSize);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Enabled = false;
            this.Name = "ucCompressionResults";
            this.Size = new System.Drawing.Size(476, 236);
            this.Load += new System.EventHandler(this.ucCompressionResults_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
