/*
 * Lets the user pick a SQL Server instance, an authentication mode with an optional user name and
 * password, and a database, and exposes the choice through getters and add/remove event methods.
 * Local servers are read synchronously, while network servers and databases are fetched on
 * thread-pool threads and posted back to the GUI thread through SyncControlOnGuiThread. The
 * serversDisplayed and databasesDisplayed arrays act as caches. A null value, or a forced refresh
 * from a context menu or the shared refresh entry heading a list, starts a new fetch, and any
 * server change clears the database cache. UpdateEditableControls enables inputs in order: server,
 * authentication, user name, password, database.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using ZalriLio.ObjectLevelRecovery.Properties;

	internal partial class SelectDatabaseControlBase : System.Windows.Forms.UserControl
	{
        protected System.Windows.Forms.TextBox UserNameTextBox;
        protected System.Windows.Forms.RadioButton WindowsAuthRadio;
        protected ImageComboBox ServerComboBox;
        protected System.Windows.Forms.RadioButton SqlAuthRadio;
        protected System.Windows.Forms.TextBox PasswordTextBox;
        protected ImageComboBox DatabaseComboBox;

        /// <summary>
        /// Carries the owning control and the force flag from PopulateDatabases to the worker, and
        /// on to whichever GUI-thread update the worker posts.
        /// </summary>
        private sealed class RefreshRequest
        {
            public SelectDatabaseControlBase Owner;
            public bool forceRefresh;
        }

        private sealed partial class ServerDiscoveryWorker
        {
            public RefreshRequest Request;
            /// <summary>
            /// The server name and credentials are copied from the controls on the GUI thread
            /// before the work is queued, so the worker never reads a control.
            /// </summary>
            public string serverName;
            public bool useIntSec;
            public string user;
            public string pass;

            /// <summary>
            /// Runs on a pool thread: reads the server's databases and hands the list, headed by
            /// the refresh entry, to the GUI thread; a failure hands over the refresh entry alone
            /// with the error.
            /// </summary>
            public void ThreadClbck(object state)
            {
                List<object> databases = new List<object>();
                databases.Add(refresh);
                try
                {
                    List<string> names = new List<string>();
                    // Each database becomes an item with image index 0 that keeps its
                    // DatabaseInfo, and its name is also collected for the cache.
                    foreach (DatabaseInfo database in ServerDiscovery.GetDatabases(serverName, useIntSec, user, pass, Request.forceRefresh))
                    {
                        databases.Add(new ImageListItem(database.GetDatabaseName(), database, 0));
                        names.Add(database.GetDatabaseName());
                    }
                    // The update object carries the finished list to the GUI thread, where
                    // UpdateDatabaseList fills the database group and then notifies listeners with
                    // a null error.
                    DatabaseListUpdate update = new DatabaseListUpdate();
                    update.Worker = this;
                    update.Request = Request;
                    update.Databases = databases;
                    Request.Owner.SyncControlOnGuiThread(update.UpdateDatabaseList);
                    // Caching the names makes later non-forced PopulateDatabases calls return
                    // without querying, until a server change sets the field back to null.
                    Request.Owner.databasesDisplayed = names.ToArray();
                }
                catch (Exception e)
                {
                    // databasesDisplayed is left as it was, so if it was null the next dropdown or
                    // arrow key tries the query again.
                    Log.Info(e, "Exception listing databases");
                    DatabaseListErrorUpdate update = new DatabaseListErrorUpdate();
                    update.Worker = this;
                    update.Request = Request;
                    update.Error = e;
                    update.Databases = databases;
                    Request.Owner.SyncControlOnGuiThread(update.ReportDatabaseError);
                }
            }

            private void NotifyServersRefreshed()
            {
                Request.Owner.serversRefreshedHandler();
            }

            /// <summary>
            /// Runs on the GUI thread via BeginInvoke; passing null to the databases-refreshed
            /// listeners marks success, as opposed to the exception passed by
            /// DatabaseListErrorUpdate.
            /// </summary>
            private sealed class DatabaseListUpdate
            {
                public ServerDiscoveryWorker Worker;
                public RefreshRequest Request;
                public IList<object> Databases;

                public void UpdateDatabaseList()
                {
                    Request.Owner.DatabaseComboBox.m_AddComboItem(Resources.Databases, Databases);
                    if (Request.Owner.databasesRefreshedHandler != null)
                    {
                        Request.Owner.databasesRefreshedHandler(null);
                    }
                }
            }

            private sealed class DatabaseListErrorUpdate
            {
                public ServerDiscoveryWorker Worker;
                public RefreshRequest Request;
                public Exception Error;
                public IList<object> Databases;

                /// <summary>
                /// Fills the database group with what ThreadClbck collected before the failure and
                /// hands the exception to the listeners.
                /// </summary>
                public void ReportDatabaseError()
                {
                    Request.Owner.DatabaseComboBox.m_AddComboItem(Resources.Databases, Databases);
                    if (Request.Owner.databasesRefreshedHandler != null)
                    {
                        Request.Owner.databasesRefreshedHandler(Error);
                    }
                }
            }
        }

        /// <summary>
        /// Marker entry placed at the top of the network-server and database lists; its ToString
        /// supplies the localized text the combo shows, and code detects it by type rather than by
        /// text.
        /// </summary>
        private class RefreshItem
        {
            public override string ToString()
            {
                return LocalizedText.GetString("ACTION_REFRESH");
            }
        }

        /// <summary>
        /// One shared instance serves every control and both lists; while it is selected, the
        /// server and database name getters return null.
        /// </summary>
        private static readonly RefreshItem refresh = new RefreshItem();

        public delegate void ServersRefreshedHandler();
        public delegate void DatabasesRefreshedHandler(System.Exception ex);

        protected Label comboServerLabel;
        protected Label passwordLabel;
        protected Label comboDatabaseLabel;
        protected Label userNameLabel;
        private System.ComponentModel.IContainer components;

        private EventHandler m_OnServerIndexChanged;
        private EventHandler m_OnAuthenticationChanged;
        private EventHandler m_OnUserNameChanged;
        private EventHandler m_OnPassword;
        private EventHandler m_OnDatabaseChanged;
        /// <summary>
        /// Used as the caption of the error message box in PopulateServers; SetCaption and
        /// GetCaption write and read it.
        /// </summary>
        private string multipleServerVersions = LocalizedText.GetString("MSG_PRODUCTUNKNOWN");
        private System.Windows.Forms.ContextMenu contextMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.ContextMenu contextMenu2;
        private System.Windows.Forms.MenuItem menuItem3;
        /// <summary>
        /// Names from the last successful database query; null means the list is fetched again on
        /// the next dropdown or arrow key.
        /// </summary>
        private string[] databasesDisplayed;

        /// <summary>
        /// Set after network discovery has been posted to the GUI thread; while it is null, every
        /// dropdown starts another background discovery.
        /// </summary>
        private string[] serversDisplayed;

        private ToolTip	tips;
        private bool m_showDatabase = true;
        private ServersRefreshedHandler serversRefreshedHandler;

        private DatabasesRefreshedHandler databasesRefreshedHandler;
        /// <summary>
        /// True only while the GUI-thread update replaces the network-server group, so that
        /// selection changes raised by that update do not start another refresh.
        /// </summary>
        private bool populatingServers;
        private bool populatingDatabases;
        /// <summary>
        /// The last non-refresh item chosen in each combo, put back when the user picks the refresh
        /// entry.
        /// </summary>
        private object databaseSelectedItemCache;

        private object serverSelectedItemCache;

		public void AddServerChanged(EventHandler handler)
		{
			m_OnServerIndexChanged += handler;
		}

		public void RemoveServerChanged(EventHandler handler)
		{
			m_OnServerIndexChanged -= handler;
		}

		public void AddAuthenticationChanged(EventHandler handler)
		{
			m_OnAuthenticationChanged += handler;
		}

		public void RemoveAuthenticationChanged(EventHandler handler)
		{
			m_OnAuthenticationChanged -= handler;
		}

		public void AddUserNameChanged(EventHandler handler)
		{
			m_OnUserNameChanged += handler;
		}

		public void RemoveUserNameChanged(EventHandler handler)
		{
			m_OnUserNameChanged -= handler;
		}

        public void AddPasswordChanged(EventHandler handler)
        {
            m_OnPassword += handler;
        }

        public void RemovePasswordChanged(EventHandler handler)
        {
            m_OnPassword -= handler;
        }

		public void AddDatabaseChanged(EventHandler handler)
		{
			m_OnDatabaseChanged += handler;
		}

		public void RemoveDatabaseChanged(EventHandler handler)
		{
			m_OnDatabaseChanged -= handler;
		}

        public void AddServersRefreshed(ServersRefreshedHandler handler)
        {
            serversRefreshedHandler += handler;
        }

        public void RemoveServersRefreshed(ServersRefreshedHandler handler)
        {
            serversRefreshedHandler -= handler;
        }

        public void AddDatabasesRefreshed(DatabasesRefreshedHandler handler)
        {
            databasesRefreshedHandler += handler;
        }

        public void RemoveDatabasesRefreshed(DatabasesRefreshedHandler handler)
        {
            databasesRefreshedHandler -= handler;
        }

        /// <summary>
        /// Database text is set before server text. Setting the server text raises
        /// comboServer_TextChanged, which clears the database cache and raises the server-changed
        /// event, and the final call re-evaluates enablement for the new values.
        /// </summary>
        public void SetServerAndDatabase(String server, String database)
        {
            DatabaseComboBox.Text = database;
            ServerComboBox.Text = server;
            UpdateEditableControls();
        }

        #region Constructor

        public SelectDatabaseControlBase()
		{
			InitializeComponent();
			// Runs after the designer has created the controls. The initial state, with Windows
			// authentication checked and no server, leaves only the server combo and its label
			// enabled.
			UpdateEditableControls();

			// Two server groups, local and network, and one database group; PopulateServers and
			// PopulateDatabases fill them by these group names.
			ServerComboBox.AddGroup(new DelayLoadInfo(Resources.LocalServers, false));
			ServerComboBox.AddGroup(new DelayLoadInfo(Resources.NetworkServers, true));
			DatabaseComboBox.AddGroup(new DelayLoadInfo(Resources.Databases, true));

		    System.Windows.Forms.ImageList editList = new System.Windows.Forms.ImageList();
			editList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            editList.Images.Add(Resources.ZalriLioLogoDull);
            ServerComboBox.m_ImageList = editList;

			// Items refer to these images by index; database entries are created with index 0.
			editList = new System.Windows.Forms.ImageList();
			editList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            editList.Images.Add(Resources.DEDData);
            editList.Images.Add(Resources.DEDDataV2005);
            editList.Images.Add(Resources.DEDDataV2008);
            editList.Images.Add(Resources.DEDDataV2012);
            editList.Images.Add(Resources.DEDDataLDF);
            DatabaseComboBox.m_ImageList = editList;
		}

        #endregion

        #region Dispose
        protected override void Dispose(bool disposing)
		{
			// Only the designer container is disposed here; base.Dispose releases the child
			// controls.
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
        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout. It wires the combos' DropDown, KeyDown, SelectedIndexChanged and
        /// TextChanged events and the two context-menu items to the handlers below, and starts with
        /// Windows authentication checked.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectDatabaseControlBase));
            this.UserNameTextBox = new System.Windows.Forms.TextBox();
            this.userNameLabel = new System.Windows.Forms.Label();
            this.comboServerLabel = new System.Windows.Forms.Label();
            this.WindowsAuthRadio = new System.Windows.Forms.RadioButton();
            this.ServerComboBox = new ImageComboBox();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.SqlAuthRadio = new System.Windows.Forms.RadioButton();
            this.PasswordTextBox = new System.Windows.Forms.TextBox();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.comboDatabaseLabel = new System.Windows.Forms.Label();
            this.DatabaseComboBox = new ImageComboBox();
            this.contextMenu2 = new System.Windows.Forms.ContextMenu();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.tips = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // UserNameTextBox
            // 
            resources.ApplyResources(this.UserNameTextBox, "txtUserName1");
            this.UserNameTextBox.Name = "txtUserName1";
            this.UserNameTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.UserName_KeyUp);
            // 
            // userNameLabel
            // 
            resources.ApplyResources(this.userNameLabel, "m_UsernameLabel");
            this.userNameLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.userNameLabel.Name = "m_UsernameLabel";
            // 
            // comboServerLabel
            // 
            resources.ApplyResources(this.comboServerLabel, "m_ServerLabel");
            this.comboServerLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.comboServerLabel.Name = "m_ServerLabel";
            // 
            // WindowsAuthRadio
            // 
            this.WindowsAuthRadio.Checked = true;
            resources.ApplyResources(this.WindowsAuthRadio, "optWindowsAuthentication1");
            this.WindowsAuthRadio.Name = "optWindowsAuthentication1";
            this.WindowsAuthRadio.TabStop = true;
            this.WindowsAuthRadio.CheckedChanged += new System.EventHandler(this.useWindowsAuthentication_CheckedChanged);
            // 
            // ServerComboBox
            // 
            resources.ApplyResources(this.ServerComboBox, "m_comboServer");
            this.ServerComboBox.ContextMenu = this.contextMenu1;
            this.ServerComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.ServerComboBox.DropDownHeight = 320;
            this.ServerComboBox.m_ImageList = null;
            this.ServerComboBox.Name = "m_comboServer";
            this.ServerComboBox.SelectedIndexChanged += new System.EventHandler(this.comboServer_SelectedIndexChanged);
            this.ServerComboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboServer_KeyDown);
            this.ServerComboBox.DropDown += new System.EventHandler(this.comboServer_Click);
            this.ServerComboBox.TextChanged += new System.EventHandler(this.comboServer_TextChanged);
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            resources.ApplyResources(this.menuItem1, "menuItem1");
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // SqlAuthRadio
            // 
            resources.ApplyResources(this.SqlAuthRadio, "optSQLAuthentication1");
            this.SqlAuthRadio.Name = "optSQLAuthentication1";
            // 
            // PasswordTextBox
            // 
            resources.ApplyResources(this.PasswordTextBox, "txtPassword1");
            this.PasswordTextBox.Name = "txtPassword1";
            this.PasswordTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.passWord_KeyUp);
            // 
            // passwordLabel
            // 
            resources.ApplyResources(this.passwordLabel, "m_PasswordLabel");
            this.passwordLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.passwordLabel.Name = "m_PasswordLabel";
            // 
            // comboDatabaseLabel
            // 
            resources.ApplyResources(this.comboDatabaseLabel, "m_DatabaseLabel");
            this.comboDatabaseLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.comboDatabaseLabel.Name = "m_DatabaseLabel";
            // 
            // DatabaseComboBox
            // 
            resources.ApplyResources(this.DatabaseComboBox, "m_comboDatabase");
            this.DatabaseComboBox.ContextMenu = this.contextMenu2;
            this.DatabaseComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.DatabaseComboBox.DropDownHeight = 320;
            this.DatabaseComboBox.m_ImageList = null;
            this.DatabaseComboBox.Name = "m_comboDatabase";
            this.DatabaseComboBox.SelectedIndexChanged += new System.EventHandler(this.comboDatabase_SelectedIndexChanged);
            this.DatabaseComboBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.comboDatabase_KeyUp);
            this.DatabaseComboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboDatabase_KeyDown);
            this.DatabaseComboBox.DropDown += new System.EventHandler(this.comboDatabase_Click);
            this.DatabaseComboBox.TextChanged += new System.EventHandler(this.comboDatabase_TextChanged);
            // 
            // contextMenu2
            // 
            this.contextMenu2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem3});
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 0;
            resources.ApplyResources(this.menuItem3, "menuItem3");
            this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = -1;
            resources.ApplyResources(this.menuItem2, "menuItem2");
            // 
            // SelectDatabaseControlBase
            // 
            this.Controls.Add(this.UserNameTextBox);
            this.Controls.Add(this.userNameLabel);
            this.Controls.Add(this.comboServerLabel);
            this.Controls.Add(this.WindowsAuthRadio);
            this.Controls.Add(this.ServerComboBox);
            this.Controls.Add(this.SqlAuthRadio);
            this.Controls.Add(this.PasswordTextBox);
            this.Controls.Add(this.passwordLabel);
            this.Controls.Add(this.comboDatabaseLabel);
            this.Controls.Add(this.DatabaseComboBox);
            this.Name = "SelectDatabaseControlBase";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Property get/set
        /// <summary>
        /// Hides Control.Validate with a check of the entered values. A missing server or database
        /// takes precedence over a missing user name, so an empty server under SQL authentication
        /// with no user gives MissingServerOrDatabase.
        /// </summary>
        public new ValidationResult Validate()
        {
            if (string.IsNullOrEmpty(GetServerName()) | string.IsNullOrEmpty(GetDatabaseName()))
            {
                return ValidationResult.MissingServerOrDatabase;
            }
            if (GetUseSqlAuth() && string.IsNullOrEmpty(GetUserName()))
            {
                return ValidationResult.MissingUserName;
            }
            return ValidationResult.Valid;
        }

        public void SetCaption(string value)
        {
            multipleServerVersions = value;
        }

        public string GetCaption()
        {
            return multipleServerVersions;
        }

        #region Server
		/// <summary>
		/// Typed text takes precedence over the selected item when they differ: with 'HOST\A'
		/// selected and the text edited to 'HOST\B', the result is 'HOST\B'. It returns null while
		/// the refresh entry is selected, and the trimmed text when nothing is selected.
		/// </summary>
		public String GetServerName()
		{
			if (ServerComboBox.SelectedItem == null)
			{
				return ServerComboBox.Text.Trim();
			}
			if (ServerComboBox.SelectedItem is RefreshItem)
			{
				return null;
			}
			string selected = ServerComboBox.SelectedItem.ToString().Trim();
			string text = ServerComboBox.Text.Trim();
			if (selected != text)
			{
				return text;
			}
			return selected;
		}
		#endregion
		#region User name
		public String GetUserName()
		{
			return UserNameTextBox.Text.Trim();
		}
        #endregion

		/// <summary>
		/// Trimmed like the other getters, so spaces at either end of a password are dropped before
		/// it reaches the database query.
		/// </summary>
		public String GetPassword()
		{
			return PasswordTextBox.Text.Trim();
		}

		#region Database
		/// <summary>
		/// The chosen or typed database name; null while the refresh entry is chosen.
		/// </summary>
		public String GetDatabaseName()
		{
			if (DatabaseComboBox.SelectedItem is RefreshItem)
			{
				return null;
			}
			return DatabaseComboBox.Text.Trim();
		}

		public void SetDatabaseName(String value)
		{
			DatabaseComboBox.Text = value;
		}
		#endregion
        #region UseWindowsAuthentication
		public bool GetUseWindowsAuth()
		{
			return WindowsAuthRadio.Checked;
        }
        #endregion
        #region UseSQLAuthentication
		public bool GetUseSqlAuth()
		{
			return SqlAuthRadio.Checked;
		}
		#endregion
		#region ShowDatabase
		public bool GetShowDatabases()
		{
			return m_showDatabase;
		}

		/// <summary>
		/// Only shows or hides the database combo and its label; their Enabled state is still
		/// managed by UpdateEditableControls.
		/// </summary>
		public void SetShowDatabases(bool value)
		{
			m_showDatabase = value;
			DatabaseComboBox.Visible = m_showDatabase;
			comboDatabaseLabel.Visible = m_showDatabase;
		}
        #endregion
        #endregion
		#region Class methods
        #region UpdateEditableControls
        /// <summary>
        /// Recomputes every child Enabled flag from this.Enabled, the selected server, the
        /// authentication mode and the user name. For example, with a server typed and SQL
        /// authentication chosen, the password and database stay disabled until the user name holds
        /// non-blank text.
        /// </summary>
        private void UpdateEditableControls()
		{
		    bool enabled = this.Enabled;

		    bool sqlAuth = !WindowsAuthRadio.Checked;

            comboServerLabel.Enabled = enabled;
		    ServerComboBox.Enabled = enabled;


		    bool serverSelected = SelectedServerIsValid;

		    WindowsAuthRadio.Enabled = enabled && serverSelected;
		    SqlAuthRadio.Enabled = enabled && serverSelected;

		    userNameLabel.Enabled = enabled && sqlAuth && serverSelected;
		    passwordLabel.Enabled = enabled && sqlAuth && serverSelected;

		    UserNameTextBox.Enabled = enabled && sqlAuth && serverSelected;

		    bool userNameHasText = (UserNameTextBox.Text != null && UserNameTextBox.Text.Trim().Length > 0);

		    PasswordTextBox.Enabled = enabled && sqlAuth && serverSelected && userNameHasText;
		    // The database combo needs a valid server and, under SQL authentication, a user name;
		    // a password is never required.
		    DatabaseComboBox.Enabled = (!enabled ? false : serverSelected && (!sqlAuth || userNameHasText));

		    comboDatabaseLabel.Enabled = DatabaseComboBox.Enabled;
		}

        /// <summary>
        /// A selected item counts unless it is the refresh entry; with nothing selected, any
        /// non-blank typed text counts.
        /// </summary>
        private bool SelectedServerIsValid
        {
            get
            {
                if (ServerComboBox.SelectedItem != null)
                {
                    return !(ServerComboBox.SelectedItem is RefreshItem);
                }
                else
                {
                    return (ServerComboBox.Text != null) && (ServerComboBox.Text.Trim().Length > 0);
                }
            }
        }

        #endregion

        /// <summary>
        /// Enablement is updated before listeners hear of the authentication change, so they
        /// already see the new state.
        /// </summary>
        private void UpdateFormButtons()
        {
            UpdateEditableControls();
            OnAuthenticationChanged();
        }

        private void PopulateDatabases(bool forceRefresh)
        {
            RefreshRequest selectionState = new RefreshRequest();
            selectionState.forceRefresh = forceRefresh;
            selectionState.Owner = this;

            // With no server, or with the refresh entry selected, nothing is queried and the list
            // is left as it is.
            if (this.GetServerName() == null || this.GetServerName().Trim().Length == 0) return;

            // A non-forced call reuses the cached list; only a forced call or a cleared cache
            // starts a query.
            if (selectionState.forceRefresh || databasesDisplayed == null)
            {
                ServerDiscoveryWorker handler = new ServerDiscoveryWorker();
                handler.Request = selectionState;
                this.DatabaseComboBox.m_AddComboItem(Resources.Databases, new string[0]);
                // The credentials are read here on the GUI thread; the worker uses only these
                // copies.
                handler.serverName = this.GetServerName();
                handler.useIntSec = this.GetUseWindowsAuth();
                handler.user = this.GetUserName();
                handler.pass = this.GetPassword();

                ThreadPool.QueueUserWorkItem(new WaitCallback(handler.ThreadClbck));
            }
        }


        /// <summary>
        /// BeginInvoke needs a window handle, so an update posted before the handle exists, or
        /// after it is destroyed, is dropped rather than run.
        /// </summary>
        private void SyncControlOnGuiThread(MethodInvoker methodInvoker)
        {
            if (IsHandleCreated)
            {
                BeginInvoke(methodInvoker);
            }
        }

        /// <summary>
        /// Local instances are read from the registry on every call. Network discovery is queued
        /// only when forced or when it has never completed. Any exception is logged and shown in a
        /// message box captioned by multipleServerVersions.
        /// </summary>
        private void PopulateServers(bool forceRefresh)
        {
            try
            {
                string[] serverList = ServerDiscovery.GetServers();

                IList<object> list = new List<object>(serverList.Length);
                foreach (string s in serverList)
                {
                    list.Add(new ImageListItem(s, 0));
                }
                ServerComboBox.m_AddComboItem(Resources.LocalServers, list);

                //network servers are discovered in the background as this is slow
                if (forceRefresh || serversDisplayed == null)
                {
                    ServerComboBox.m_AddComboItem(Resources.NetworkServers, new string[0]);
                    // Queues the object-parameter overload of PopulateServers, which matches
                    // WaitCallback.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(PopulateServers));
                }
            }
            catch (Exception e)
            {
                Log.Info("Error in select DB control", new object[] { e });
                MessageBox.Show(this, e.Message, multipleServerVersions, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        #endregion
		#region Event Handlers
		#region comboServer_Click
		/// <summary>
		/// Pool-thread part of server discovery. Errors are only logged, and serversDisplayed is
		/// left unchanged on failure, so the next dropdown retries if no discovery has completed
		/// yet.
		/// </summary>
		private void PopulateServers(object stateInfo)
		{
            try
            {
                string[] serverList = ServerDiscovery.GetNonLocalServers();
                IList<object> list = new List<object>(serverList.Length);
                foreach (string s in serverList)
                {
                    list.Add(new ImageListItem(s, 0));
                }
                // Only the network group gets the refresh entry, at index 0.
                list.Insert(0, refresh);

                // The flag is set and cleared on the GUI thread around the update itself.
                this.SyncControlOnGuiThread(delegate
                {
                    populatingServers = true;
                    try
                    {
                        ServerComboBox.m_AddComboItem(Resources.NetworkServers, list);
                    }
                    finally
                    {
                        populatingServers = false;
                    }
                } );

                // Marks discovery as done so that plain dropdowns stop rediscovering; only the
                // context menu or the refresh entry forces it again.
                serversDisplayed = serverList;
            }
            catch (Exception e)
            {
                Log.Info(e, "Exception discovering servers");
            }
		}

		/// <summary>
		/// Bound to the combo's DropDown event: opening the list rereads local servers and starts
		/// network discovery if it has not completed yet.
		/// </summary>
		private void comboServer_Click(object sender, System.EventArgs e)
		{
		    PopulateServers(false);
		}

		/// <summary>
		/// Context-menu command that always rediscovers network servers.
		/// </summary>
		private void menuItem1_Click(object sender, System.EventArgs e)
		{
		    PopulateServers(true);
		}
		#endregion
        #region comboDatabase_Click

        /// <summary>
        /// Bound to the database combo's DropDown event; the context-menu handler below forces a
        /// new query instead.
        /// </summary>
        private void comboDatabase_Click(object sender, System.EventArgs e)
        {
            PopulateDatabases(false);
        }

        private void menuItem3_Click(object sender, System.EventArgs e)
        {
            PopulateDatabases(true);
        }

        #endregion
        #region UserName_TextChanged

        /// <summary>
        /// Arrow keys change the selection without opening the list, so they load the list the same
        /// way a dropdown does.
        /// </summary>
        private void comboServer_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up | e.KeyCode == Keys.Down)
            {
                PopulateServers(false);
            }
        }

        private void comboDatabase_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up | e.KeyCode == Keys.Down)
            {
                PopulateDatabases(false);
            }
        }

		/// <summary>
		/// Text set from code does not reach these KeyUp handlers, so code that sets the text
		/// raises the change events itself, as LoadConnectionInfo does.
		/// </summary>
		private void UserName_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
            UpdateEditableControls();
            OnUserNameChanged();
		}

        private void passWord_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            UpdateEditableControls();
            OnPasswordChanged();
        }
        #endregion
        #region comboDatabase_SelectedIndexChange
        /// <summary>
        /// Picking the refresh entry forces network discovery, puts back the last real selection
        /// and clears the text. Picking anything else remembers the item and raises the
        /// server-changed event.
        /// </summary>
        private void comboServer_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            object selectedItem = ServerComboBox.SelectedItem;
            if (selectedItem != null && selectedItem is RefreshItem)
            {
                //if we've selected, refresh but select the previous selected item...
                if (!populatingServers)
                {
                    PopulateServers(true);

                    if (serverSelectedItemCache != null)
                    {
                        ServerComboBox.SelectedItem = serverSelectedItemCache;
                    }
                }

                ServerComboBox.Text = "";
            }
            else
            {
                serverSelectedItemCache = ServerComboBox.SelectedItem;
                OnServerChanged();
            }
            // Any selection change, the refresh entry included, invalidates the cached database
            // names, since they belong to the previous server.
            databasesDisplayed = null;
            UpdateEditableControls();
        }

        private void comboDatabase_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
        }

        private void comboDatabase_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            object selectedItem = DatabaseComboBox.SelectedItem;
            if (selectedItem != null && selectedItem is RefreshItem)
            {
                if (!populatingDatabases)
                {
                    //need to update the databases...
                    PopulateDatabases(true);

                    if (databaseSelectedItemCache != null)
                    {
                        DatabaseComboBox.SelectedItem = databaseSelectedItemCache;
                    }
                }

                DatabaseComboBox.Text = "";
            }
            else
            {
                // Remembered so that a later choice of the refresh entry can put it back.
                databaseSelectedItemCache = DatabaseComboBox.SelectedItem;
                OnDatabaseChanged();
            }
            UpdateEditableControls();
        }
        #endregion

        /// <summary>
        /// Raised for typed text as well as for selections.
        /// </summary>
        private void comboDatabase_TextChanged(object sender, EventArgs e)
        {
            OnDatabaseChanged();
        }

        /// <summary>
        /// Only the Windows radio is wired up. Because the two radios share a container, checking
        /// either one changes this radio and lands here.
        /// </summary>
        private void useWindowsAuthentication_CheckedChanged(object sender, EventArgs e)
        {
            UpdateFormButtons();
        }
        #endregion
        #region Event defintions
        /// <summary>
        /// Each of these raisers passes this control as sender with EventArgs.Empty and does
        /// nothing when no handler is attached.
        /// </summary>
        protected void OnServerChanged()
        {
            if (m_OnServerIndexChanged != null)
            {
                m_OnServerIndexChanged(this, EventArgs.Empty);
            }
        }

        protected void OnAuthenticationChanged()
        {
            if (m_OnAuthenticationChanged != null)
            {
                m_OnAuthenticationChanged(this, EventArgs.Empty);
            }
        }

        protected void OnUserNameChanged()
        {
            if (m_OnUserNameChanged != null)
            {
                m_OnUserNameChanged(this, EventArgs.Empty);
            }
        }

        protected void OnPasswordChanged()
        {
            if (m_OnPassword != null)
            {
                m_OnPassword(this, EventArgs.Empty);
            }
        }

        protected void OnDatabaseChanged()
        {
            if (m_OnDatabaseChanged != null)
            {
                m_OnDatabaseChanged(this, EventArgs.Empty);
            }
        }


		#endregion
		#region Delayed handlers
		/// <summary>
		/// Typing a server name has the same effects as selecting one: enablement is updated, the
		/// database cache is cleared and listeners are notified.
		/// </summary>
		private void comboServer_TextChanged(object sender, System.EventArgs e)
		{
		    UpdateEditableControls();
		    databasesDisplayed = null;
		    OnServerChanged();
		}
        #endregion
        #region Control overrides
        /// <summary>
        /// Updates the child controls and then lets the base method raise the EnabledChanged event.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            // UpdateEditableControls reads this.Enabled, which already holds the new value at this
            // point.
            UpdateEditableControls();
            base.OnEnabledChanged(e);
        }
        #endregion

    }
