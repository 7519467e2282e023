/*
 * A user control that shows the progress and results of one full-backup compression analysis. The
 * designer creates it disabled. A caller first calls Init with the database size, which enables
 * the control and resets every label and bar. It then calls RefreshData repeatedly with the latest
 * CompressionDetails, and ends with SetCompleted or SetCancelled to change the status text.
 * RefreshData works out the space saved at each level relative to the bytes processed, and how
 * much of the database has been processed, using the size stored by Init.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;


namespace CompressionAnalyzer
{
	/// <summary>
	/// Summary description for ucCompressionResults.
	/// </summary>
    public partial class ucCompressionResults : System.Windows.Forms.UserControl
    {
		/// <summary>
		/// Set by Init and used as the denominator for the processed percentage; when it is zero or
		/// less, that percentage is not updated.
		/// </summary>
		private long m_databaseSize;
		private System.Windows.Forms.Label lblPercentLevel3;
		private System.Windows.Forms.Label lblPercentLevel2;
		private System.Windows.Forms.Label lblPercentLevel1;
		private System.Windows.Forms.Label lblProcessedSize;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Label lblDatabaseSize;
		private System.Windows.Forms.Label label2;
		private WindowsApplication2.sqbProgressBar barRatioLevel1;
		private WindowsApplication2.sqbProgressBar barRatioLevel2;
		private WindowsApplication2.sqbProgressBar barRatioLevel3;
		private System.Windows.Forms.Label lblSizeLevel1;
		private System.Windows.Forms.Label lblSizeLevel2;
		private System.Windows.Forms.Label lblSizeLevel3;
		private WindowsApplication2.sqbProgressBar barDataProcessed;
		private System.Windows.Forms.Label lblPercentProcessed;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblLevel4;
		private WindowsApplication2.sqbProgressBar barRatioLevel4;
		private System.Windows.Forms.Label lblPercentLevel4;
		private System.Windows.Forms.Label lblSizeLevel4;
		private System.Windows.Forms.Label lblLevel4Info;

		public ucCompressionResults()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Recolours the processed bar in shades of green, overriding the red-yellow-green
			// scheme the designer gives every bar.
			barDataProcessed.StartColor = Color.LightGreen;
			barDataProcessed.MidColor   = Color.Green;
			barDataProcessed.EndColor   = Color.DarkGreen;
		}

		/// <summary>
		/// Must run before each analysis. RefreshData only updates a level when its size is
		/// positive, so without this reset the figures from an earlier run would remain on screen.
		/// </summary>
		public void Init(long databaseSize)
		{
			this.Enabled = true;
			m_databaseSize = databaseSize;
			lblDatabaseSize.Text = Helper.FormatBytes(m_databaseSize);

			lblPercentLevel1.Text = ".";
			lblPercentLevel2.Text = ".";
			lblPercentLevel3.Text = ".";
			lblPercentLevel4.Text = ".";
			lblProcessedSize.Text = "0 bytes";

			lblSizeLevel1.Text = "0 bytes";
			lblSizeLevel2.Text = "0 bytes";
			lblSizeLevel3.Text = "0 bytes";
			lblSizeLevel4.Text = "0 bytes";

			barDataProcessed.Value = 0;
			barRatioLevel1.Value   = 0;
			barRatioLevel2.Value   = 0;
			barRatioLevel3.Value   = 0;
			barRatioLevel4.Value   = 0;

			lblPercentProcessed.Text = String.Format("{0:0.00} %", 0);

			lblStatus.Text = "Running full-backup analysis...";
		}

		public void SetCancelled()
		{
			lblStatus.Text = "Cancelled full-backup analysis";
		}

		public void SetCompleted()
		{
			lblStatus.Text = "Completed full-backup analysis";
		}

		/// <summary>
		/// For each level, saving = 100 × (1 − compressed / processed). For example, 1,000,000
		/// bytes processed and a level 1 size of 250,000 gives "75.00 %" and a bar value of 75. The
		/// (int) cast truncates, so 75.9 sets the bar to 75. A level whose size is not positive
		/// leaves its previous percentage and bar unchanged.
		/// </summary>
		public void RefreshData(CompressionDetails compressionResults)
		{
			double dValue = 0.0;
			long sizeLevel1	    = compressionResults.Level1Size;
			long sizeLevel2	    = compressionResults.Level2Size;
			long sizeLevel3	    = compressionResults.Level3Size;
			long sizeLevel4	    = compressionResults.Level4Size;
			long processlSize   = compressionResults.ProcessedSize;


			lblProcessedSize.Text = Helper.FormatBytes(processlSize);

			lblSizeLevel1.Text = Helper.FormatBytes(sizeLevel1);
			lblSizeLevel2.Text = Helper.FormatBytes(sizeLevel2);
			lblSizeLevel3.Text = Helper.FormatBytes(sizeLevel3);
			lblSizeLevel4.Text = Helper.FormatBytes(sizeLevel4);

			if (sizeLevel1 > 0)
			{
				dValue = 100.0 * (1.0  - (sizeLevel1 * 1.0) / (processlSize * 1.0));
				barRatioLevel1.Value = (int) dValue;
				lblPercentLevel1.Text = String.Format("{0:0.00} %", dValue);
			}

			if (sizeLevel2 > 0)
			{
				dValue = 100.0 * (1.0  - (sizeLevel2 * 1.0) / (processlSize * 1.0));
				barRatioLevel2.Value = (int) dValue;
				lblPercentLevel2.Text = String.Format("{0:0.00} %", dValue);
			}

			if (sizeLevel3 > 0)
			{
				dValue = 100.0 * (1.0  - (sizeLevel3 * 1.0) / (processlSize * 1.0));
				barRatioLevel3.Value = (int) dValue;
				lblPercentLevel3.Text = String.Format("{0:0.00} %", dValue);
			}

			// A positive level 4 size shows the level 4 widgets and hides the info label, and -1
			// does the reverse. A size of 0 changes nothing. Init does not reset this visibility,
			// so hidden widgets stay hidden until a positive size arrives.
			if (sizeLevel4 > 0)
			{
				dValue = 100.0 * (1.0 - (sizeLevel4 * 1.0) / (processlSize * 1.0));
				barRatioLevel4.Value = (int)dValue;
				barRatioLevel4.Visible = true;
				lblPercentLevel4.Text = String.Format("{0:0.00} %", dValue);
				lblPercentLevel4.Visible = true;
				lblSizeLevel4.Visible = true;
				lblLevel4Info.Visible = false;
			}
			else if (sizeLevel4 == -1) // level 4 is not supported
			{
				barRatioLevel4.Visible = false;
				lblPercentLevel4.Visible = false;
				lblSizeLevel4.Visible = false;
				lblLevel4Info.Visible = true;
			}

			// The share of the database processed so far; for example, 500 MB processed of a 2000
			// MB database gives "25.00 %".
			if (m_databaseSize > 0)
			{
				dValue = 100.0 * ((processlSize * 1.0) / m_databaseSize);
				barDataProcessed.Value = (int) dValue;
				lblPercentProcessed.Text = String.Format("{0:0.00} %", dValue);
			}
		}

		private void groupBoxResults_Enter(object sender, System.EventArgs e)
		{
			
		}

		/// <summary>
		/// This handler and the empty Click and Load handlers below are wired in
		/// InitializeComponent and do nothing; removing one also means removing its subscription
		/// there.
		/// </summary>
		private void ucCompressionResults_Load(object sender, System.EventArgs e)
		{
		
		}

		private void label3_Click(object sender, System.EventArgs e)
		{

		}

		private void lblSizeLevel3_Click(object sender, System.EventArgs e)
		{

		}

		private void lblSizeLevel2_Click(object sender, System.EventArgs e)
		{

		}

		private void lblSizeLevel1_Click(object sender, System.EventArgs e)
		{

		}

		private void barRatioLevel3_Load(object sender, System.EventArgs e)
		{

		}

		private void barRatioLevel2_Load(object sender, System.EventArgs e)
		{

		}

		private void barRatioLevel1_Load(object sender, System.EventArgs e)
		{

		}

		private void lblPercentLevel3_Click(object sender, System.EventArgs e)
		{

		}

		private void lblPercentLevel2_Click(object sender, System.EventArgs e)
		{

		}

		private void lblPercentLevel1_Click(object sender, System.EventArgs e)
		{

		}

		private void label8_Click(object sender, System.EventArgs e)
		{

		}

		private void label7_Click(object sender, System.EventArgs e)
		{

		}

		private void label6_Click(object sender, System.EventArgs e)
		{

		}

		private void label5_Click(object sender, System.EventArgs e)
		{

		}

		private void label4_Click(object sender, System.EventArgs e)
		{

		}

		private void lblProcessedSize_Click(object sender, System.EventArgs e)
		{

		}

		private void btnCloseTab_Click(object sender, System.EventArgs e)
		{

		}
    }
}
