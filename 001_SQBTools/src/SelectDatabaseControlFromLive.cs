/*
 * Specialises the database picker for connecting to a live server. It sets the tab order, maps '.'
 * to '(local)', builds a ConnectionInfo from the entries and loads one back into them. Several
 * members hide base members with new, so which one runs depends on the static type of the
 * reference; through a SelectDatabaseControlBase reference the base versions are called.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

	internal sealed class SelectDatabaseControlFromLive : SelectDatabaseControlBase
	{
		#region Class constructor
		private System.ComponentModel.IContainer components;

		public SelectDatabaseControlFromLive():base()
		{
			InitializeComponent();
		}
        #endregion
        #region Dispose

        protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
        #endregion

        #region Members

        #region Server
        /// <summary>
        /// A typed '.' or ' . ' gives '(local)', and null (refresh entry selected) stays null. Any
        /// other name is returned as the trimmed value GetServerName produced.
        /// </summary>
        public string ConnectionServerName
		{
			get
			{
				string existing = base.GetServerName();
                if (null == existing) return null;
                if (existing.Trim() == ".") return "(local)";
                return existing;
			}
		}
		#endregion

		#region ConnectionDetails
		/// <summary>
		/// Under Windows authentication, the user name and password are left out of the
		/// ConnectionInfo.
		/// </summary>
		public new ConnectionInfo Validate()
		{
		    return GetUseWindowsAuth()
		        ? new ConnectionInfo(ConnectionServerName, GetDatabaseName())
		        : new ConnectionInfo(ConnectionServerName, GetDatabaseName(), base.GetUserName(), GetPassword());
		}
		#endregion

        #region ValidConnectionDetails

        /// <summary>
        /// Reports whether the entries are enough to connect; unlike the base Validate, it does not
        /// require a database name.
        /// </summary>
        public new bool GetCaption()
        {
            if (string.IsNullOrEmpty(ConnectionServerName))
            {
                return false;
            }
            if (GetUseSqlAuth() && string.IsNullOrEmpty(base.GetUserName()))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Enabled
        /// <summary>
        /// Sets the inputs' Enabled flags directly; the next UpdateEditableControls call, for
        /// instance on a key-up, recomputes them.
        /// </summary>
        public new void SetShowDatabases(bool value)
		{
		    ServerComboBox.Enabled = value;
			DatabaseComboBox.Enabled = value;
			WindowsAuthRadio.Enabled = value;
			SqlAuthRadio.Enabled = value;
			UserNameTextBox.Enabled = value;
			PasswordTextBox.Enabled = value;
		}
		#endregion
        #endregion

        #region Set connection
        /// <summary>
        /// Under SQL authentication, each value is followed by its change event. Server and
        /// database are set last, so the final enablement pass sees the loaded user name.
        /// </summary>
        public void LoadConnectionInfo(ConnectionInfo connectionDetails)
        {
            if (connectionDetails.UseIntegratedSecurity)
            {
                WindowsAuthRadio.Checked = true;
            }
            else
            {
                SqlAuthRadio.Checked = true;
                OnAuthenticationChanged();
                UserNameTextBox.Text = connectionDetails.UserName;
                OnUserNameChanged();
                PasswordTextBox.Text = connectionDetails.Password;
                OnPasswordChanged();
            }
            SetServerAndDatabase(connectionDetails.ServerName, connectionDetails.DatabaseName);
        }
        #endregion

        #region PrimeForInput

        public new void GetServerName()
		{
			//put the cursor into the server entry object...
			ServerComboBox.Focus();
		}
        #endregion
        #region InitializeComponent

        /// <summary>
        /// Only the tab order differs from the base layout: server 1, Windows 2, SQL 3, user name
        /// 5, password 7, database 9.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // UserNameTextBox
            // 
            this.UserNameTextBox.TabIndex = 5;
            // 
            // WindowsAuthRadio
            // 
            this.WindowsAuthRadio.TabIndex = 2;
            // 
            // ServerComboBox
            // 
            this.ServerComboBox.TabIndex = 1;
            // 
            // SqlAuthRadio
            // 
            this.SqlAuthRadio.TabIndex = 3;
            // 
            // PasswordTextBox
            // 
            this.PasswordTextBox.TabIndex = 7;
            // 
            // DatabaseComboBox
            // 
            this.DatabaseComboBox.TabIndex = 9;
            // 
            // SelectDatabaseControlFromLive
            // 
            this.Name = "SelectDatabaseControlFromLive";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
