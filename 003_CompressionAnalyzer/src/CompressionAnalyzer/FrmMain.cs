using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using System.Windows.Forms;

namespace CompressionAnalyzer
{
	/// <summary>
	/// The main window: connects to a server, lists its databases and runs the compression test on
	/// one of them, showing the figures in the results panel while the test runs.
	/// </summary>
	public partial class FrmMain : Form
	{
		private string m_database = "";
		private CompressionDetails m_details;
		private int m_status;
		private string m_error;
		private volatile bool m_testRunning;

		public FrmMain()
		{
			InitializeComponent();
		}

		/// <summary>
		/// When the program was started with arguments, Helper already holds a tested connection, so
		/// the databases are listed at once.
		/// </summary>
		private void FrmMain_Load(object sender, EventArgs e)
		{
			if (Helper.ConnectionString.Length > 0)
			{
				txtServer.Text = Helper.Server;
				RefreshDatabaseList();
			}
		}

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			dlgServers dlg = new dlgServers();
			if (dlg.ShowDialog(this) == DialogResult.OK && dlg.GetSelectedServer() != "")
				txtServer.Text = dlg.GetSelectedServer();
		}

		/// <summary>
		/// An empty login connects with Windows authentication.
		/// </summary>
		private void btnConnect_Click(object sender, EventArgs e)
		{
			string sError;

			if (!Helper.TestConnection(txtServer.Text, txtLogin.Text, txtPassword.Text, out sError))
			{
				MessageBox.Show(sError, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			RefreshDatabaseList();
		}

		private void RefreshDatabaseList()
		{
			try
			{
				Helper.PopulateDatabaseList(cbDatabases.Items);
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error retrieving the database list: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			if (cbDatabases.Items.Count > 0)
				cbDatabases.SelectedIndex = 0;
			btnStart.Enabled = cbDatabases.Items.Count > 0;
		}

		private void btnStart_Click(object sender, EventArgs e)
		{
			m_database = cbDatabases.Text;
			m_error = null;
			m_details = new CompressionDetails();
			ucCompressionResults1.Init(Helper.GetDatabaseSize(m_database));

			m_testRunning = true;
			Thread testThread = new Thread(new ThreadStart(RunTest));
			testThread.IsBackground = true;
			testThread.Start();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			if (Helper.CancelTest(m_database))
				ucCompressionResults1.SetCancelled();
		}

		/// <summary>
		/// Runs on a worker thread. master..sqbtest returns only when the test has completed or
		/// been cancelled, so master..sqbteststatus is polled on a second thread meanwhile.
		/// </summary>
		private void RunTest()
		{
			CompressionDetails details;

			this.BeginInvoke(new UpdateStartMessageDelegate(UpdateStartMessage));

			Thread pollThread = new Thread(new ThreadStart(PollStatus));
			pollThread.IsBackground = true;
			pollThread.Start();

			int status = RunProcedure("master..sqbtest", 0, out details);
			m_testRunning = false;
			pollThread.Join();

			lock (this)
			{
				if (status >= 0)
					m_details = details;
				m_status = status;
			}
			this.BeginInvoke(new UpdateUIDelegate(UpdateUI), new object[] { true });
		}

		private void PollStatus()
		{
			CompressionDetails details;

			while (m_testRunning)
			{
				Thread.Sleep(500);
				if (m_testRunning && RunProcedure("master..sqbteststatus", 30, out details) >= 0)
				{
					lock (this)
						m_details = details;
					this.BeginInvoke(new UpdateUIDelegate(UpdateUI), new object[] { false });
				}
			}
		}

		/// <summary>
		/// Runs one of the test procedures for the chosen database and reads its one row. Returns
		/// the row's status (0 running, 1 completed, 2 cancelled), or -1 on an error.
		/// </summary>
		private int RunProcedure(string procedure, int timeout, out CompressionDetails details)
		{
			int status = -1;
			details = new CompressionDetails();

			SqlConnection cn = new SqlConnection(Helper.ConnectionString);
			SqlCommand cmd = new SqlCommand(procedure, cn);
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.CommandTimeout = timeout;
			cmd.Parameters.Add("@database", SqlDbType.NVarChar, 128).Value = m_database;
			try
			{
				cn.Open();
				SqlDataReader dr = cmd.ExecuteReader();
				if (dr.Read())
				{
					details.ProcessedSize = dr.GetInt64(0);
					details.Level1Size = dr.GetInt64(1);
					details.Level2Size = dr.GetInt64(2);
					details.Level3Size = dr.GetInt64(3);
					details.Level4Size = dr.GetInt64(4);
					status = dr.GetInt32(5);
				}
				dr.Close();
			}
			catch (Exception ex)
			{
				m_error = ex.Message;
			}
			finally
			{
				cn.Close();
			}
			return status;
		}

		private void UpdateStartMessage()
		{
			btnStart.Enabled = false;
			btnConnect.Enabled = false;
			cbDatabases.Enabled = false;
			btnCancel.Enabled = true;
		}

		/// <summary>
		/// Shows the latest figures. When the test has ended, the buttons are reset and a completed
		/// or cancelled test is marked as such.
		/// </summary>
		private void UpdateUI(bool completed)
		{
			lock (this)
				ucCompressionResults1.RefreshData(m_details);

			if (completed)
			{
				if (m_status == 1)
					ucCompressionResults1.SetCompleted();
				else if (m_status == 2)
					ucCompressionResults1.SetCancelled();
				else if (m_status < 0 && m_error != null)
					MessageBox.Show("The compression test failed: " + m_error, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

				btnCancel.Enabled = false;
				btnConnect.Enabled = true;
				cbDatabases.Enabled = true;
				btnStart.Enabled = true;
			}
		}
	}
}
