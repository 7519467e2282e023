/*
 * A WinForms user control for choosing a server, either Windows or SQL Server authentication with
 * an optional user name and password, and a database. Server and database names come from two
 * virtual methods that derived classes can override. A list is loaded when its combo box drops
 * down or an arrow key is pressed, and reloaded forcibly from the context menu or from the refresh
 * entry kept at the top of each list. The last loaded names are cached so that an unchanged list
 * is not rebuilt. After each user action, UpdateControlStates recomputes which fields are enabled,
 * and the control raises change events for its host.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;

#pragma warning disable 1591
internal class SelectDatabaseControl : UserControl
{
	protected TextBox UserNameBox;
	protected RadioButton WindowsAuthRadio;
	protected ImageComboBox2 ServerBox;
	protected RadioButton SqlAuthRadio;
	protected TextBox PasswordBox;
	protected ImageComboBox2 DatabaseBox;
	private ImageList images;
	private IContainer components;
	/// <summary>
	/// Names from the last database rebuild; null means no rebuild has happened yet or the last
	/// load failed, which makes the next comparison report a change.
	/// </summary>
	private string[] lastDatabaseNames;
	private ContextMenu serverContextMenu;
	private MenuItem refreshServersMenuItem;
	private MenuItem spareMenuItem;
	private ContextMenu databaseContextMenu;
	private MenuItem refreshDatabasesMenuItem;
	/// <summary>
	/// Names from the last server rebuild; null until the first rebuild, so the first load always
	/// fills the list.
	/// </summary>
	private string[] lastServerNames;
	private ToolTip toolTip;
	/// <summary>
	/// One shared instance is wrapped as the first item of both lists, and the handlers recognise
	/// it by type rather than by text.
	/// </summary>
	private static readonly RefreshItem refreshItem = new RefreshItem();
	private string productName = LocalizedText.GetString("MSG_PRODUCTUNKNOWN");

	public event EventHandler ServerChanged;
	public event EventHandler AuthenticationChanged;
	public event EventHandler UserNameChanged;
	public event EventHandler PasswordChanged;
	public event EventHandler DatabaseChanged;

	private Label userNameLabel;
	private Label serverLabel;
	private Label passwordLabel;
	private Label databaseLabel;
	/// <summary>
	/// True only while SetItems replaces the server items, so a selection of the refresh entry
	/// raised during the rebuild does not start another refresh.
	/// </summary>
	private bool loadingServers;
	private bool loadingDatabases;
	/// <summary>
	/// The last real server item chosen; it is put back after the user picks the refresh entry, so
	/// the box does not stay on that entry.
	/// </summary>
	private object previousServer;
	private object previousDatabase;
	private class RefreshItem
	{
		public override string ToString()
		{
			return LocalizedText.GetString("ACTION_REFRESH");
		}
	}
    private bool showDatabaseControls = true;

	public SelectDatabaseControl()
	{
		InitializeComponent();
		// Runs after the layout is built so the initial state matches Windows authentication with
		// no server, which leaves everything but the server box disabled.
		UpdateControlStates();
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}

		base.Dispose(disposing);
	}

	#region Component Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
        this.components = new System.ComponentModel.Container();
        System.Resources.ResourceManager m_ResourceManager = new System.Resources.ResourceManager(typeof(SelectDatabaseControl));
        this.UserNameBox = new System.Windows.Forms.TextBox();
        this.userNameLabel = new System.Windows.Forms.Label();
        this.serverLabel = new System.Windows.Forms.Label();
        this.WindowsAuthRadio = new System.Windows.Forms.RadioButton();
        this.ServerBox = new ImageComboBox2();
        this.serverContextMenu = new System.Windows.Forms.ContextMenu();
        this.refreshServersMenuItem = new System.Windows.Forms.MenuItem();
        this.SqlAuthRadio = new System.Windows.Forms.RadioButton();
        this.PasswordBox = new System.Windows.Forms.TextBox();
        this.passwordLabel = new System.Windows.Forms.Label();
        this.databaseLabel = new System.Windows.Forms.Label();
        this.DatabaseBox = new ImageComboBox2();
        this.databaseContextMenu = new System.Windows.Forms.ContextMenu();
        this.refreshDatabasesMenuItem = new System.Windows.Forms.MenuItem();
        this.images = new System.Windows.Forms.ImageList(this.components);
        this.spareMenuItem = new System.Windows.Forms.MenuItem();
        this.toolTip = new System.Windows.Forms.ToolTip(this.components);
        this.SuspendLayout();
        // 
        // txtUserName1
        // 
        this.UserNameBox.AccessibleDescription = m_ResourceManager.GetString("txtUserName1.AccessibleDescription");
        this.UserNameBox.AccessibleName = m_ResourceManager.GetString("txtUserName1.AccessibleName");
        this.UserNameBox.Anchor = ((System.Windows.Forms.AnchorStyles)(m_ResourceManager.GetObject("txtUserName1.Anchor")));
        this.UserNameBox.AutoSize = ((bool)(m_ResourceManager.GetObject("txtUserName1.AutoSize")));
        this.UserNameBox.BackgroundImage = ((System.Drawing.Image)(m_ResourceManager.GetObject("txtUserName1.BackgroundImage")));
        this.UserNameBox.Dock = ((System.Windows.Forms.DockStyle)(m_ResourceManager.GetObject("txtUserName1.Dock")));
        this.UserNameBox.Enabled = ((bool)(m_ResourceManager.GetObject("txtUserName1.Enabled")));
        this.UserNameBox.Font = ((System.Drawing.Font)(m_ResourceManager.GetObject("txtUserName1.Font")));
        this.UserNameBox.ImeMode = ((System.Windows.Forms.ImeMode)(m_ResourceManager.GetObject("txtUserName1.ImeMode")));
        this.UserNameBox.Location = ((System.Drawing.Point)(m_ResourceManager.GetObject("txtUserName1.Location")));
        this.UserNameBox.MaxLength = ((int)(m_ResourceManager.GetObject("txtUserName1.MaxLength")));
        this.UserNameBox.Multiline = ((bool)(m_ResourceManager.GetObject("txtUserName1.Multiline")));
        this.UserNameBox.Name = "txtUserName1";
        this.UserNameBox.PasswordChar = ((char)(m_ResourceManager.GetObject("txtUserName1.PasswordChar")));
        this.UserNameBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(m_ResourceManager.GetObject("txtUserName1.RightToLeft")));
        this.UserNameBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(m_ResourceManager.GetObject("txtUserName1.ScrollBars")));
        this.UserNameBox.Size = ((System.Drawing.Size)(m_ResourceManager.GetObject("txtUserName1.Size")));
        this.UserNameBox.TabIndex = ((int)(m_ResourceManager.GetObject("txtUserName1.TabIndex")));
        this.UserNameBox.Text = m_ResourceManager.GetString("txtUserName1.Text");
        this.UserNameBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(m_ResourceManager.GetObject("txtUserName1.TextAlign")));
        this.toolTip.SetToolTip(this.UserNameBox, m_ResourceManager.GetString("txtUserName1.ToolTip"));
        this.UserNameBox.Visible = ((bool)(m_ResourceManager.GetObject("txtUserName1.Visible")));
        this.UserNameBox.WordWrap = ((bool)(m_ResourceManager.GetObject("txtUserName1.WordWrap")));
        this.UserNameBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.UserNameBox_KeyUp);
        // 
        // m_UsernameLabel
        // 
        this.userNameLabel.AccessibleDescription = m_ResourceManager.GetString("m_UsernameLabel.AccessibleDescription");
        this.userNameLabel.AccessibleName = m_ResourceManager.GetString("m_UsernameLabel.AccessibleName");
        this.userNameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(m_ResourceManager.GetObject("m_UsernameLabel.Anchor")));
        this.userNameLabel.AutoSize = ((bool)(m_ResourceManager.GetObject("m_UsernameLabel.AutoSize")));
        this.userNameLabel.Dock = ((System.Windows.Forms.DockStyle)(m_ResourceManager.GetObject("m_UsernameLabel.Dock")));
        this.userNameLabel.Enabled = ((bool)(m_ResourceManager.GetObject("m_UsernameLabel.Enabled")));
        this.userNameLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.userNameLabel.Font = ((System.Drawing.Font)(m_ResourceManager.GetObject("m_UsernameLabel.Font")));
        this.userNameLabel.Image = ((System.Drawing.Image)(m_ResourceManager.GetObject("m_UsernameLabel.Image")));
        this.userNameLabel.ImageAlign = ((System.Drawing.ContentAlignment)(m_ResourceManager.GetObject("m_UsernameLabel.ImageAlign")));
        this.userNameLabel.ImageIndex = ((int)(m_ResourceManager.GetObject("m_UsernameLabel.ImageIndex")));
        this.userNameLabel.ImeMode = ((System.Windows.Forms.ImeMode)(m_ResourceManager.GetObject("m_UsernameLabel.ImeMode")));
        this.userNameLabel.Location = ((System.Drawing.Point)(m_ResourceManager.GetObject("m_UsernameLabel.Location")));
        this.userNameLabel.Name = "m_UsernameLabel";
        this.userNameLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(m_ResourceManager.GetObject("m_UsernameLabel.RightToLeft")));
        this.userNameLabel.Size = ((System.Drawing.Size)(m_ResourceManager.GetObject("m_UsernameLabel.Size")));
        this.userNameLabel.TabIndex = ((int)(m_ResourceManager.GetObject("m_UsernameLabel.TabIndex")));
        this.userNameLabel.Text = m_ResourceManager.GetString("m_UsernameLabel.Text");
        this.userNameLabel.TextAlign = ((System.Drawing.ContentAlignment)(m_ResourceManager.GetObject("m_UsernameLabel.TextAlign")));
        this.toolTip.SetToolTip(this.userNameLabel, m_ResourceManager.GetString("m_UsernameLabel.ToolTip"));
        this.userNameLabel.Visible = ((bool)(m_ResourceManager.GetObject("m_UsernameLabel.Visible")));
        // 
        // m_ServerLabel
        // 
        this.serverLabel.AccessibleDescription = m_ResourceManager.GetString("m_ServerLabel.AccessibleDescription");
        this.serverLabel.AccessibleName = m_ResourceManager.GetString("m_ServerLabel.AccessibleName");
        this.serverLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(m_ResourceManager.GetObject("m_ServerLabel.Anchor")));
        this.serverLabel.AutoSize = ((bool)(m_ResourceManager.GetObject("m_ServerLabel.AutoSize")));
        this.serverLabel.Dock = ((System.Windows.Forms.DockStyle)(m_ResourceManager.GetObject("m_ServerLabel.Dock")));
        this.serverLabel.Enabled = ((bool)(m_ResourceManager.GetObject("m_ServerLabel.Enabled")));
        this.serverLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.serverLabel.Font = ((System.Drawing.Font)(m_ResourceManager.GetObject("m_ServerLabel.Font")));
        this.serverLabel.Image = ((System.Drawing.Image)(m_ResourceManager.GetObject("m_ServerLabel.Image")));
        this.serverLabel.ImageAlign = ((System.Drawing.ContentAlignment)(m_ResourceManager.GetObject("m_ServerLabel.ImageAlign")));
        this.serverLabel.ImageIndex = ((int)(m_ResourceManager.GetObject("m_ServerLabel.ImageIndex")));
        this.serverLabel.ImeMode = ((System.Windows.Forms.ImeMode)(m_ResourceManager.GetObject("m_ServerLabel.ImeMode")));
        this.serverLabel.Location = ((System.Drawing.Point)(m_ResourceManager.GetObject("m_ServerLabel.Location")));
        this.serverLabel.Name = "m_ServerLabel";
        this.serverLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(m_ResourceManager.GetObject("m_ServerLabel.RightToLeft")));
        this.serverLabel.Size = ((System.Drawing.Size)(m_ResourceManager.GetObject("m_ServerLabel.Size")));
        this.serverLabel.TabIndex = ((int)(m_ResourceManager.GetObject("m_ServerLabel.TabIndex")));
        this.serverLabel.Text = m_ResourceManager.GetString("m_ServerLabel.Text");
        this.serverLabel.TextAlign = ((System.Drawing.ContentAlignment)(m_ResourceManager.GetObject("m_ServerLabel.TextAlign")));
        this.toolTip.SetToolTip(this.serverLabel, m_ResourceManager.GetString("m_ServerLabel.ToolTip"));
        this.serverLabel.Visible = ((bool)(m_ResourceManager.GetObject("m_ServerLabel.Visible")));
        // 
        // optWindowsAuthentication1
        // 
        this.WindowsAuthRadio.AccessibleDescription = m_ResourceManager.GetString("optWindowsAuthentication1.AccessibleDescription");
        this.WindowsAuthRadio.AccessibleName = m_ResourceManager.GetString("optWindowsAuthentication1.AccessibleName");
        this.WindowsAuthRadio.Anchor = ((System.Windows.Forms.AnchorStyles)(m_ResourceManager.GetObject("optWindowsAuthentication1.Anchor")));
        this.WindowsAuthRadio.Appearance = ((System.Windows.Forms.Appearance)(m_ResourceManager.GetObject("optWindowsAuthentication1.Appearance")));
        this.WindowsAuthRadio.BackgroundImage = ((System.Drawing.Image)(m_ResourceManager.GetObject("optWindowsAuthentication1.BackgroundImage")));
        this.WindowsAuthRadio.CheckAlign = ((System.Drawing.ContentAlignment)(m_ResourceManager.GetObject("optWindowsAuthentication1.CheckAlign")));
        this.WindowsAuthRadio.Checked = true;
        this.WindowsAuthRadio.Dock = ((System.Windows.Forms.DockStyle)(m_ResourceManager.GetObject("optWindowsAuthentication1.Dock")));
        this.WindowsAuthRadio.Enabled = ((bool)(m_ResourceManager.GetObject("optWindowsAuthentication1.Enabled")));
        this.WindowsAuthRadio.FlatStyle = ((System.Windows.Forms.FlatStyle)(m_ResourceManager.GetObject("optWindowsAuthentication1.FlatStyle")));
        this.WindowsAuthRadio.Font = ((System.Drawing.Font)(m_ResourceManager.GetObject("optWindowsAuthentication1.Font")));
        this.WindowsAuthRadio.Image = ((System.Drawing.Image)(m_ResourceManager.GetObject("optWindowsAuthentication1.Image")));
        this.WindowsAuthRadio.ImageAlign = ((System.Drawing.ContentAlignment)(m_ResourceManager.GetObject("optWindowsAuthentication1.ImageAlign")));
        this.WindowsAuthRadio.ImageIndex = ((int)(m_ResourceManager.GetObject("optWindowsAuthentication1.ImageIndex")));
        this.WindowsAuthRadio.ImeMode = ((System.Windows.Forms.ImeMode)(m_ResourceManager.GetObject("optWindowsAuthentication1.ImeMode")));
        this.WindowsAuthRadio.Location = ((System.Drawing.Point)(m_ResourceManager.GetObject("optWindowsAuthentication1.Location")));
        this.WindowsAuthRadio.Name = "optWindowsAuthentication1";
        this.WindowsAuthRadio.RightToLeft = ((System.Windows.Forms.RightToLeft)(m_ResourceManager.GetObject("optWindowsAuthentication1.RightToLeft")));
        this.WindowsAuthRadio.Size = ((System.Drawing.Size)(m_ResourceManager.GetObject("optWindowsAuthentication1.Size")));
        this.WindowsAuthRadio.TabIndex = ((int)(m_ResourceManager.GetObject("optWindowsAuthentication1.TabIndex")));
        this.WindowsAuthRadio.TabStop = true;
        this.WindowsAuthRadio.Text = m_ResourceManager.GetString("optWindowsAuthentication1.Text");
        this.WindowsAuthRadio.TextAlign = ((System.Drawing.ContentAlignment)(m_ResourceManager.GetObject("optWindowsAuthentication1.TextAlign")));
        this.toolTip.SetToolTip(this.WindowsAuthRadio, m_ResourceManager.GetString("optWindowsAuthentication1.ToolTip"));
        this.WindowsAuthRadio.Visible = ((bool)(m_ResourceManager.GetObject("optWindowsAuthentication1.Visible")));
        this.WindowsAuthRadio.CheckedChanged += new System.EventHandler(this.WindowsAuthRadio_CheckedChanged);
        // 
        // cboServer1
        // 
        this.ServerBox.AccessibleDescription = m_ResourceManager.GetString("cboServer1.AccessibleDescription");
        this.ServerBox.AccessibleName = m_ResourceManager.GetString("cboServer1.AccessibleName");
        this.ServerBox.Anchor = ((System.Windows.Forms.AnchorStyles)(m_ResourceManager.GetObject("cboServer1.Anchor")));
        this.ServerBox.BackgroundImage = ((System.Drawing.Image)(m_ResourceManager.GetObject("cboServer1.BackgroundImage")));
        this.ServerBox.ContextMenu = this.serverContextMenu;
        this.ServerBox.Dock = ((System.Windows.Forms.DockStyle)(m_ResourceManager.GetObject("cboServer1.Dock")));
        this.ServerBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
        this.ServerBox.Enabled = ((bool)(m_ResourceManager.GetObject("cboServer1.Enabled")));
        this.ServerBox.Font = ((System.Drawing.Font)(m_ResourceManager.GetObject("cboServer1.Font")));
        this.ServerBox.ImeMode = ((System.Windows.Forms.ImeMode)(m_ResourceManager.GetObject("cboServer1.ImeMode")));
        this.ServerBox.IntegralHeight = ((bool)(m_ResourceManager.GetObject("cboServer1.IntegralHeight")));
        this.ServerBox.ItemHeight = ((int)(m_ResourceManager.GetObject("cboServer1.ItemHeight")));
        this.ServerBox.Location = ((System.Drawing.Point)(m_ResourceManager.GetObject("cboServer1.Location")));
        this.ServerBox.MaxDropDownItems = ((int)(m_ResourceManager.GetObject("cboServer1.MaxDropDownItems")));
        this.ServerBox.MaxDropDownWidth = 350;
        this.ServerBox.MaxLength = ((int)(m_ResourceManager.GetObject("cboServer1.MaxLength")));
        this.ServerBox.Name = "cboServer1";
        this.ServerBox.TextPadding = 3;
        this.ServerBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(m_ResourceManager.GetObject("cboServer1.RightToLeft")));
        this.ServerBox.Size = ((System.Drawing.Size)(m_ResourceManager.GetObject("cboServer1.Size")));
        this.ServerBox.TabIndex = ((int)(m_ResourceManager.GetObject("cboServer1.TabIndex")));
        this.ServerBox.Text = m_ResourceManager.GetString("cboServer1.Text");
        this.toolTip.SetToolTip(this.ServerBox, m_ResourceManager.GetString("cboServer1.ToolTip"));
        this.ServerBox.Visible = ((bool)(m_ResourceManager.GetObject("cboServer1.Visible")));
        this.ServerBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ServerBox_KeyDown);
        this.ServerBox.DropDown += new System.EventHandler(this.ServerBox_DropDown);
        this.ServerBox.TextChanged += new System.EventHandler(this.ServerBox_TextChanged);
        this.ServerBox.SelectedIndexChanged += new System.EventHandler(this.ServerBox_SelectedIndexChanged);
        // 
        // contextMenu1
        // 
        this.serverContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
        this.refreshServersMenuItem});
        this.serverContextMenu.RightToLeft = ((System.Windows.Forms.RightToLeft)(m_ResourceManager.GetObject("contextMenu1.RightToLeft")));
        // 
        // menuItem1
        // 
        this.refreshServersMenuItem.Enabled = ((bool)(m_ResourceManager.GetObject("menuItem1.Enabled")));
        this.refreshServersMenuItem.Index = 0;
        this.refreshServersMenuItem.Shortcut = ((System.Windows.Forms.Shortcut)(m_ResourceManager.GetObject("menuItem1.Shortcut")));
        this.refreshServersMenuItem.ShowShortcut = ((bool)(m_ResourceManager.GetObject("menuItem1.ShowShortcut")));
        this.refreshServersMenuItem.Text = m_ResourceManager.GetString("menuItem1.Text");
        this.refreshServersMenuItem.Visible = ((bool)(m_ResourceManager.GetObject("menuItem1.Visible")));
        this.refreshServersMenuItem.Click += new System.EventHandler(this.RefreshServersMenuItem_Click);
        // 
        // optSQLAuthentication1
        // 
        this.SqlAuthRadio.AccessibleDescription = m_ResourceManager.GetString("optSQLAuthentication1.AccessibleDescription");
        this.SqlAuthRadio.AccessibleName = m_ResourceManager.GetString("optSQLAuthentication1.AccessibleName");
        this.SqlAuthRadio.Anchor = ((System.Windows.Forms.AnchorStyles)(m_ResourceManager.GetObject("optSQLAuthentication1.Anchor")));
        this.SqlAuthRadio.Appearance = ((System.Windows.Forms.Appearance)(m_ResourceManager.GetObject("optSQLAuthentication1.Appearance")));
        this.SqlAuthRadio.BackgroundImage = ((System.Drawing.Image)(m_ResourceManager.GetObject("optSQLAuthentication1.BackgroundImage")));
        this.SqlAuthRadio.CheckAlign = ((System.Drawing.ContentAlignment)(m_ResourceManager.GetObject("optSQLAuthentication1.CheckAlign")));
        this.SqlAuthRadio.Dock = ((System.Windows.Forms.DockStyle)(m_ResourceManager.GetObject("optSQLAuthentication1.Dock")));
        this.SqlAuthRadio.Enabled = ((bool)(m_ResourceManager.GetObject("optSQLAuthentication1.Enabled")));
        this.SqlAuthRadio.FlatStyle = ((System.Windows.Forms.FlatStyle)(m_ResourceManager.GetObject("optSQLAuthentication1.FlatStyle")));
        this.SqlAuthRadio.Font = ((System.Drawing.Font)(m_ResourceManager.GetObject("optSQLAuthentication1.Font")));
        this.SqlAuthRadio.Image = ((System.Drawing.Image)(m_ResourceManager.GetObject("optSQLAuthentication1.Image")));
        this.SqlAuthRadio.ImageAlign = ((System.Drawing.ContentAlignment)(m_ResourceManager.GetObject("optSQLAuthentication1.ImageAlign")));
        this.SqlAuthRadio.ImageIndex = ((int)(m_ResourceManager.GetObject("optSQLAuthentication1.ImageIndex")));
        this.SqlAuthRadio.ImeMode = ((System.Windows.Forms.ImeMode)(m_ResourceManager.GetObject("optSQLAuthentication1.ImeMode")));
        this.SqlAuthRadio.Location = ((System.Drawing.Point)(m_ResourceManager.GetObject("optSQLAuthentication1.Location")));
        this.SqlAuthRadio.Name = "optSQLAuthentication1";
        this.SqlAuthRadio.RightToLeft = ((System.Windows.Forms.RightToLeft)(m_ResourceManager.GetObject("optSQLAuthentication1.RightToLeft")));
        this.SqlAuthRadio.Size = ((System.Drawing.Size)(m_ResourceManager.GetObject("optSQLAuthentication1.Size")));
        this.SqlAuthRadio.TabIndex = ((int)(m_ResourceManager.GetObject("optSQLAuthentication1.TabIndex")));
        this.SqlAuthRadio.Text = m_ResourceManager.GetString("optSQLAuthentication1.Text");
        this.SqlAuthRadio.TextAlign = ((System.Drawing.ContentAlignment)(m_ResourceManager.GetObject("optSQLAuthentication1.TextAlign")));
        this.toolTip.SetToolTip(this.SqlAuthRadio, m_ResourceManager.GetString("optSQLAuthentication1.ToolTip"));
        this.SqlAuthRadio.Visible = ((bool)(m_ResourceManager.GetObject("optSQLAuthentication1.Visible")));
        // 
        // txtPassword1
        // 
        this.PasswordBox.AccessibleDescription = m_ResourceManager.GetString("txtPassword1.AccessibleDescription");
        this.PasswordBox.AccessibleName = m_ResourceManager.GetString("txtPassword1.AccessibleName");
        this.PasswordBox.Anchor = ((System.Windows.Forms.AnchorStyles)(m_ResourceManager.GetObject("txtPassword1.Anchor")));
        this.PasswordBox.AutoSize = ((bool)(m_ResourceManager.GetObject("txtPassword1.AutoSize")));
        this.PasswordBox.BackgroundImage = ((System.Drawing.Image)(m_ResourceManager.GetObject("txtPassword1.BackgroundImage")));
        this.PasswordBox.Dock = ((System.Windows.Forms.DockStyle)(m_ResourceManager.GetObject("txtPassword1.Dock")));
        this.PasswordBox.Enabled = ((bool)(m_ResourceManager.GetObject("txtPassword1.Enabled")));
        this.PasswordBox.Font = ((System.Drawing.Font)(m_ResourceManager.GetObject("txtPassword1.Font")));
        this.PasswordBox.ImeMode = ((System.Windows.Forms.ImeMode)(m_ResourceManager.GetObject("txtPassword1.ImeMode")));
        this.PasswordBox.Location = ((System.Drawing.Point)(m_ResourceManager.GetObject("txtPassword1.Location")));
        this.PasswordBox.MaxLength = ((int)(m_ResourceManager.GetObject("txtPassword1.MaxLength")));
        this.PasswordBox.Multiline = ((bool)(m_ResourceManager.GetObject("txtPassword1.Multiline")));
        this.PasswordBox.Name = "txtPassword1";
        this.PasswordBox.PasswordChar = ((char)(m_ResourceManager.GetObject("txtPassword1.PasswordChar")));
        this.PasswordBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(m_ResourceManager.GetObject("txtPassword1.RightToLeft")));
        this.PasswordBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(m_ResourceManager.GetObject("txtPassword1.ScrollBars")));
        this.PasswordBox.Size = ((System.Drawing.Size)(m_ResourceManager.GetObject("txtPassword1.Size")));
        this.PasswordBox.TabIndex = ((int)(m_ResourceManager.GetObject("txtPassword1.TabIndex")));
        this.PasswordBox.Text = m_ResourceManager.GetString("txtPassword1.Text");
        this.PasswordBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(m_ResourceManager.GetObject("txtPassword1.TextAlign")));
        this.toolTip.SetToolTip(this.PasswordBox, m_ResourceManager.GetString("txtPassword1.ToolTip"));
        this.PasswordBox.Visible = ((bool)(m_ResourceManager.GetObject("txtPassword1.Visible")));
        this.PasswordBox.WordWrap = ((bool)(m_ResourceManager.GetObject("txtPassword1.WordWrap")));
        this.PasswordBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.PasswordBox_KeyUp);
        // 
        // m_PasswordLabel
        // 
        this.passwordLabel.AccessibleDescription = m_ResourceManager.GetString("m_PasswordLabel.AccessibleDescription");
        this.passwordLabel.AccessibleName = m_ResourceManager.GetString("m_PasswordLabel.AccessibleName");
        this.passwordLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(m_ResourceManager.GetObject("m_PasswordLabel.Anchor")));
        this.passwordLabel.AutoSize = ((bool)(m_ResourceManager.GetObject("m_PasswordLabel.AutoSize")));
        this.passwordLabel.Dock = ((System.Windows.Forms.DockStyle)(m_ResourceManager.GetObject("m_PasswordLabel.Dock")));
        this.passwordLabel.Enabled = ((bool)(m_ResourceManager.GetObject("m_PasswordLabel.Enabled")));
        this.passwordLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.passwordLabel.Font = ((System.Drawing.Font)(m_ResourceManager.GetObject("m_PasswordLabel.Font")));
        this.passwordLabel.Image = ((System.Drawing.Image)(m_ResourceManager.GetObject("m_PasswordLabel.Image")));
        this.passwordLabel.ImageAlign = ((System.Drawing.ContentAlignment)(m_ResourceManager.GetObject("m_PasswordLabel.ImageAlign")));
        this.passwordLabel.ImageIndex = ((int)(m_ResourceManager.GetObject("m_PasswordLabel.ImageIndex")));
        this.passwordLabel.ImeMode = ((System.Windows.Forms.ImeMode)(m_ResourceManager.GetObject("m_PasswordLabel.ImeMode")));
        this.passwordLabel.Location = ((System.Drawing.Point)(m_ResourceManager.GetObject("m_PasswordLabel.Location")));
        this.passwordLabel.Name = "m_PasswordLabel";
        this.passwordLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(m_ResourceManager.GetObject("m_PasswordLabel.RightToLeft")));
        this.passwordLabel.Size = ((System.Drawing.Size)(m_ResourceManager.GetObject("m_PasswordLabel.Size")));
        this.passwordLabel.TabIndex = ((int)(m_ResourceManager.GetObject("m_PasswordLabel.TabIndex")));
        this.passwordLabel.Text = m_ResourceManager.GetString("m_PasswordLabel.Text");
        this.passwordLabel.TextAlign = ((System.Drawing.ContentAlignment)(m_ResourceManager.GetObject("m_PasswordLabel.TextAlign")));
        this.toolTip.SetToolTip(this.passwordLabel, m_ResourceManager.GetString("m_PasswordLabel.ToolTip"));
        this.passwordLabel.Visible = ((bool)(m_ResourceManager.GetObject("m_PasswordLabel.Visible")));
        // 
        // m_DatabaseLabel
        // 
        this.databaseLabel.AccessibleDescription = m_ResourceManager.GetString("m_DatabaseLabel.AccessibleDescription");
        this.databaseLabel.AccessibleName = m_ResourceManager.GetString("m_DatabaseLabel.AccessibleName");
        this.databaseLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(m_ResourceManager.GetObject("m_DatabaseLabel.Anchor")));
        this.databaseLabel.AutoSize = ((bool)(m_ResourceManager.GetObject("m_DatabaseLabel.AutoSize")));
        this.databaseLabel.Dock = ((System.Windows.Forms.DockStyle)(m_ResourceManager.GetObject("m_DatabaseLabel.Dock")));
        this.databaseLabel.Enabled = ((bool)(m_ResourceManager.GetObject("m_DatabaseLabel.Enabled")));
        this.databaseLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.databaseLabel.Font = ((System.Drawing.Font)(m_ResourceManager.GetObject("m_DatabaseLabel.Font")));
        this.databaseLabel.Image = ((System.Drawing.Image)(m_ResourceManager.GetObject("m_DatabaseLabel.Image")));
        this.databaseLabel.ImageAlign = ((System.Drawing.ContentAlignment)(m_ResourceManager.GetObject("m_DatabaseLabel.ImageAlign")));
        this.databaseLabel.ImageIndex = ((int)(m_ResourceManager.GetObject("m_DatabaseLabel.ImageIndex")));
        this.databaseLabel.ImeMode = ((System.Windows.Forms.ImeMode)(m_ResourceManager.GetObject("m_DatabaseLabel.ImeMode")));
        this.databaseLabel.Location = ((System.Drawing.Point)(m_ResourceManager.GetObject("m_DatabaseLabel.Location")));
        this.databaseLabel.Name = "m_DatabaseLabel";
        this.databaseLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(m_ResourceManager.GetObject("m_DatabaseLabel.RightToLeft")));
        this.databaseLabel.Size = ((System.Drawing.Size)(m_ResourceManager.GetObject("m_DatabaseLabel.Size")));
        this.databaseLabel.TabIndex = ((int)(m_ResourceManager.GetObject("m_DatabaseLabel.TabIndex")));
        this.databaseLabel.Text = m_ResourceManager.GetString("m_DatabaseLabel.Text");
        this.databaseLabel.TextAlign = ((System.Drawing.ContentAlignment)(m_ResourceManager.GetObject("m_DatabaseLabel.TextAlign")));
        this.toolTip.SetToolTip(this.databaseLabel, m_ResourceManager.GetString("m_DatabaseLabel.ToolTip"));
        this.databaseLabel.Visible = ((bool)(m_ResourceManager.GetObject("m_DatabaseLabel.Visible")));
        // 
        // cboDatabase1
        // 
        this.DatabaseBox.AccessibleDescription = m_ResourceManager.GetString("cboDatabase1.AccessibleDescription");
        this.DatabaseBox.AccessibleName = m_ResourceManager.GetString("cboDatabase1.AccessibleName");
        this.DatabaseBox.Anchor = ((System.Windows.Forms.AnchorStyles)(m_ResourceManager.GetObject("cboDatabase1.Anchor")));
        this.DatabaseBox.BackgroundImage = ((System.Drawing.Image)(m_ResourceManager.GetObject("cboDatabase1.BackgroundImage")));
        this.DatabaseBox.ContextMenu = this.databaseContextMenu;
        this.DatabaseBox.Dock = ((System.Windows.Forms.DockStyle)(m_ResourceManager.GetObject("cboDatabase1.Dock")));
        this.DatabaseBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
        this.DatabaseBox.Enabled = ((bool)(m_ResourceManager.GetObject("cboDatabase1.Enabled")));
        this.DatabaseBox.Font = ((System.Drawing.Font)(m_ResourceManager.GetObject("cboDatabase1.Font")));
        this.DatabaseBox.ImeMode = ((System.Windows.Forms.ImeMode)(m_ResourceManager.GetObject("cboDatabase1.ImeMode")));
        this.DatabaseBox.IntegralHeight = ((bool)(m_ResourceManager.GetObject("cboDatabase1.IntegralHeight")));
        this.DatabaseBox.ItemHeight = ((int)(m_ResourceManager.GetObject("cboDatabase1.ItemHeight")));
        this.DatabaseBox.Location = ((System.Drawing.Point)(m_ResourceManager.GetObject("cboDatabase1.Location")));
        this.DatabaseBox.MaxDropDownItems = ((int)(m_ResourceManager.GetObject("cboDatabase1.MaxDropDownItems")));
        this.DatabaseBox.MaxDropDownWidth = 350;
        this.DatabaseBox.MaxLength = ((int)(m_ResourceManager.GetObject("cboDatabase1.MaxLength")));
        this.DatabaseBox.Name = "cboDatabase1";
        this.DatabaseBox.TextPadding = 3;
        this.DatabaseBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(m_ResourceManager.GetObject("cboDatabase1.RightToLeft")));
        this.DatabaseBox.Size = ((System.Drawing.Size)(m_ResourceManager.GetObject("cboDatabase1.Size")));
        this.DatabaseBox.TabIndex = ((int)(m_ResourceManager.GetObject("cboDatabase1.TabIndex")));
        this.DatabaseBox.Text = m_ResourceManager.GetString("cboDatabase1.Text");
        this.toolTip.SetToolTip(this.DatabaseBox, m_ResourceManager.GetString("cboDatabase1.ToolTip"));
        this.DatabaseBox.Visible = ((bool)(m_ResourceManager.GetObject("cboDatabase1.Visible")));
        this.DatabaseBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DatabaseBox_KeyDown);
        this.DatabaseBox.DropDown += new System.EventHandler(this.DatabaseBox_DropDown);
        this.DatabaseBox.TextChanged += new System.EventHandler(this.DatabaseBox_TextChanged);
        this.DatabaseBox.SelectedIndexChanged += new System.EventHandler(this.DatabaseBox_SelectedIndexChanged);
        this.DatabaseBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.DatabaseBox_KeyUp);
        // 
        // contextMenu2
        // 
        this.databaseContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
        this.refreshDatabasesMenuItem});
        this.databaseContextMenu.RightToLeft = ((System.Windows.Forms.RightToLeft)(m_ResourceManager.GetObject("contextMenu2.RightToLeft")));
        // 
        // menuItem3
        // 
        this.refreshDatabasesMenuItem.Enabled = ((bool)(m_ResourceManager.GetObject("menuItem3.Enabled")));
        this.refreshDatabasesMenuItem.Index = 0;
        this.refreshDatabasesMenuItem.Shortcut = ((System.Windows.Forms.Shortcut)(m_ResourceManager.GetObject("menuItem3.Shortcut")));
        this.refreshDatabasesMenuItem.ShowShortcut = ((bool)(m_ResourceManager.GetObject("menuItem3.ShowShortcut")));
        this.refreshDatabasesMenuItem.Text = m_ResourceManager.GetString("menuItem3.Text");
        this.refreshDatabasesMenuItem.Visible = ((bool)(m_ResourceManager.GetObject("menuItem3.Visible")));
        this.refreshDatabasesMenuItem.Click += new System.EventHandler(this.RefreshDatabasesMenuItem_Click);
        // 
        // imageList1
        // 
        this.images.ImageSize = ((System.Drawing.Size)(m_ResourceManager.GetObject("imageList1.ImageSize")));
        this.images.ImageStream = ((System.Windows.Forms.ImageListStreamer)(m_ResourceManager.GetObject("imageList1.ImageStream")));
        this.images.TransparentColor = System.Drawing.Color.Transparent;
        // 
        // menuItem2
        // 
        this.spareMenuItem.Enabled = ((bool)(m_ResourceManager.GetObject("menuItem2.Enabled")));
        this.spareMenuItem.Index = -1;
        this.spareMenuItem.Shortcut = ((System.Windows.Forms.Shortcut)(m_ResourceManager.GetObject("menuItem2.Shortcut")));
        this.spareMenuItem.ShowShortcut = ((bool)(m_ResourceManager.GetObject("menuItem2.ShowShortcut")));
        this.spareMenuItem.Text = m_ResourceManager.GetString("menuItem2.Text");
        this.spareMenuItem.Visible = ((bool)(m_ResourceManager.GetObject("menuItem2.Visible")));
        // 
        // SelectDatabaseControl
        // 
        this.AccessibleDescription = m_ResourceManager.GetString("$this.AccessibleDescription");
        this.AccessibleName = m_ResourceManager.GetString("$this.AccessibleName");
        this.AutoScroll = ((bool)(m_ResourceManager.GetObject("$this.AutoScroll")));
        this.AutoScrollMargin = ((System.Drawing.Size)(m_ResourceManager.GetObject("$this.AutoScrollMargin")));
        this.AutoScrollMinSize = ((System.Drawing.Size)(m_ResourceManager.GetObject("$this.AutoScrollMinSize")));
        this.BackgroundImage = ((System.Drawing.Image)(m_ResourceManager.GetObject("$this.BackgroundImage")));
        this.Controls.Add(this.UserNameBox);
        this.Controls.Add(this.userNameLabel);
        this.Controls.Add(this.serverLabel);
        this.Controls.Add(this.WindowsAuthRadio);
        this.Controls.Add(this.ServerBox);
        this.Controls.Add(this.SqlAuthRadio);
        this.Controls.Add(this.PasswordBox);
        this.Controls.Add(this.passwordLabel);
        this.Controls.Add(this.databaseLabel);
        this.Controls.Add(this.DatabaseBox);
        this.Enabled = ((bool)(m_ResourceManager.GetObject("$this.Enabled")));
        this.Font = ((System.Drawing.Font)(m_ResourceManager.GetObject("$this.Font")));
        this.ImeMode = ((System.Windows.Forms.ImeMode)(m_ResourceManager.GetObject("$this.ImeMode")));
        this.Location = ((System.Drawing.Point)(m_ResourceManager.GetObject("$this.Location")));
        this.Name = "SelectDatabaseControlBase";
        this.RightToLeft = ((System.Windows.Forms.RightToLeft)(m_ResourceManager.GetObject("$this.RightToLeft")));
        this.Size = ((System.Drawing.Size)(m_ResourceManager.GetObject("$this.Size")));
        this.toolTip.SetToolTip(this, m_ResourceManager.GetString("$this.ToolTip"));
        this.ResumeLayout(false);

	}

	#endregion

	/// <summary>
	/// Returns the list of server names.
	/// Can be overridden by derived classes to populate the Server combo box with alternative servers.
	/// </summary>
	public virtual string[] GetServerNames(bool forceRefresh)
	{
		// The base version returns fixed names and ignores forceRefresh.
		string[] sa = new string[] { "server1", "server2", "server3" };
		return sa;
	}

	/// <summary>
	/// Returns the databases available on the server in ServerName. Can be overridden by derived
	/// classes to populate the Database combo box with alternative databases.
	/// </summary>
	public virtual string[] GetDatabaseNames(bool forceRefresh)
	{
		// Names are built from the current server, so ServerName "srv" gives "srv DB1", "srv DB2"
		// and "srv DB3".
		string[] sa = new string[] { this.ServerName + " DB1", this.ServerName + " DB2", this.ServerName + " DB3" };
		return sa;
	}

	/// <summary>
	/// Initialises this control for editing, presenting the given server and database.
	/// </summary>
	public void SelectDatabase(string serverName, string databaseName)
	{
		// Each assignment raises that box's TextChanged handler, so hosts receive DatabaseChanged
		// and then ServerChanged before the states are recomputed.
		DatabaseBox.Text = databaseName;
		ServerBox.Text = serverName;
		UpdateControlStates();
	}
    
	/// <summary>
	/// Gets an indicator of whether the user's selection is valid.
	/// </summary>
	public ValidationResult2 ControlState
	{
		get
		{
			// Both names are read before the checks. A missing server or database wins over a
			// missing user name, and the password is never checked.
			if ((string.IsNullOrEmpty(ServerName)) | (string.IsNullOrEmpty(DatabaseName)))
				return ValidationResult2.COMPLETE_NOT_VALID;

			if ((UseSQLAuthentication) && (string.IsNullOrEmpty(Username)))
				return ValidationResult2.INCOMPLETE;

			return ValidationResult2.COMPLETE_VALID;
		}
	}

	/// <summary>
	/// Sets/returns the caption to use for message boxes produced by this dialog
	/// </summary>
	public new string ProductName
	{
		set
		{
			// Used as the caption of the error boxes shown when a list fails to load.
			productName = value;
		}

		get
		{
			return productName;
		}
	}

	/// <summary>
	/// Returns the name of the server selected by the user, or null if no valid server is selected.
	/// </summary>
	public string ServerName
	{
		get
		{
			// With no selected item the typed text is returned trimmed, which can be an empty
			// string; null comes only from the refresh entry.
			if (ServerBox.SelectedItem == null)
				return ServerBox.Text.Trim();

			if (((ImageItem)ServerBox.SelectedItem).Value is RefreshItem)
				return null; // the user has selected the "Action: refresh" item

			// The user may have used the dropdown list, or newly selected an item by typing,
			// so we need to determine which
			string sSelectedText = ServerBox.SelectedItem.ToString().Trim();
			string sDisplayedText = ServerBox.Text.Trim();
			if (sSelectedText != sDisplayedText)
				return sDisplayedText;
			else
				return sSelectedText;
		}
	}

	/// <summary>
	/// Returns the username entered by the user.
	/// </summary>
	public string Username
	{
		get
		{
			return UserNameBox.Text.Trim();
		}
	}

	public string SelectionPassword
	{
		get
		{
			return PasswordBox.Text.Trim();
		}
	}

	/// <summary>
	/// Returns the name of the datatbase selected by the user, or null if no valid datatbase is selected.
	/// </summary>
	public string DatabaseName
	{
		get
		{
			if (DatabaseBox.SelectedItem == null)
				return DatabaseBox.Text.Trim();

			if (((ImageItem)DatabaseBox.SelectedItem).Value is RefreshItem)
				return null; // the user has selected the "Action: refresh" item

			// Like ServerName, edited text takes precedence over the selected item's text.
			string sSelectedText = DatabaseBox.SelectedItem.ToString().Trim();
			string sDisplayedText = DatabaseBox.Text.Trim();
			if (sSelectedText != sDisplayedText)
				return sDisplayedText;
			else
				return sSelectedText;
		}
	}

	/// <summary>
	/// Indicates whether the user has selected to use Windows authentication
	/// </summary>
	public bool UseWindowsAuthentication
	{
		get
		{
			return WindowsAuthRadio.Checked;
		}
	}

	/// <summary>
	/// Indicates whether the user has selected to use SQL Server authentication
	/// </summary>
	public bool UseSQLAuthentication
	{
		get
		{
			return SqlAuthRadio.Checked;
		}
	}

	/// <summary>
	/// Sets/returns whether this control shows the database list and its label.
	/// </summary>
	public bool ShowDatabasesControls
	{
		get
		{
			return showDatabaseControls;
		}

		set
		{
			showDatabaseControls = value;
			DatabaseBox.Visible = showDatabaseControls;
			databaseLabel.Visible = showDatabaseControls;
		}
	}

	/// <summary>
	/// Updates the enabled/disabled states of this control and all of the controls contained
	/// within it, based on the combinations of form elements.
	/// </summary>
	private void UpdateControlStates()
	{
		bool enabled = this.Enabled;
		// User name and password apply whenever the Windows radio is unchecked.
		bool useUserNamePassword = !WindowsAuthRadio.Checked;

		serverLabel.Enabled = enabled;
		ServerBox.Enabled = this.Enabled;
		bool isServerSelected = false;
		// With a selected item, any entry other than the refresh entry counts as a server; with
		// none, any non-blank typed text counts.
		if (ServerBox.SelectedItem != null)
		{
			ImageItem selectedItem = ServerBox.SelectedItem as ImageItem;
			if (!(selectedItem.Value is RefreshItem))
				isServerSelected = true;
		}
		else
		{
			isServerSelected = (ServerBox.Text != null) && (ServerBox.Text.Trim().Length > 0);
		}

		// Each radio needs both the whole control enabled and a server chosen.
		WindowsAuthRadio.Enabled = (!enabled) ? false : isServerSelected;
		SqlAuthRadio.Enabled = (!enabled) ? false : isServerSelected;

		userNameLabel.Enabled = (!enabled || !useUserNamePassword) ? false : isServerSelected;
		passwordLabel.Enabled = (!enabled || !useUserNamePassword) ? false : isServerSelected;
		UserNameBox.Enabled = (!enabled || !useUserNamePassword) ? false : isServerSelected;

		bool isUserNameEntered = (UserNameBox.Text != null) && (UserNameBox.Text.Trim().Length > 0);
		// The password also needs a user name: with SQL authentication, server "srv" and an empty
		// user name, the user name box is enabled but the password and database boxes are not.
		PasswordBox.Enabled = (!enabled || !useUserNamePassword || !isUserNameEntered) ? false : isServerSelected;

		// The database box needs the control enabled, a server, and either Windows authentication
		// or a non-blank user name.
		DatabaseBox.Enabled = (enabled && isServerSelected != false && (!useUserNamePassword ? true : isUserNameEntered));
		databaseLabel.Enabled = DatabaseBox.Enabled;
	}

	/// <summary>
	/// Updates the enabled/disabled states of this control and all of the controls contained
	/// within it, and notifies of the authentication change.
	/// </summary>
	void UpdateControlStatesAndNotify()
	{
		UpdateControlStates();
		OnAuthenticationChanged();
	}

	/// <summary>
	/// Determines if the given database names differ from those last loaded.
	/// </summary>
	private bool DatabaseNamesChanged(string[] sa)
	{
		// Compares element by element and in order, so the same names in a different order count
		// as changed.
		if (lastDatabaseNames == null)
			return true;

		if (lastDatabaseNames.Length != sa.Length)
			return true;

		for (int i = 0; i < lastDatabaseNames.Length; i++)
		{
			if (lastDatabaseNames[i] != sa[i])
				return true;
		}

		return false;
	}

	/// <summary>
	/// Determines if the given server names differ from those last loaded.
	/// </summary>
	private bool ServerNamesChanged(string[] sa)
	{
		if (lastServerNames == null)
			return true;

		if (lastServerNames.Length != sa.Length)
			return true;

		for (int i = 0; i < lastServerNames.Length; i++)
		{
			if (lastServerNames[i] != sa[i])
				return true;
		}

		return false;
	}

	/// <summary>
	/// Populates the database combo box and selects the default database.
	/// </summary>
	private void RefreshDatabases(bool bForce)
	{
		try
		{
            // With no server, whether blank or the refresh entry, nothing is loaded and the
            // current list stays.
            if(this.ServerName == null || this.ServerName.Trim().Length == 0)
                return;

			// The text and index are captured before the items are replaced, because SetItems
			// discards the old selection.
			string sNotFoundText = DatabaseBox.Text;
			int nIndex = DatabaseBox.SelectedIndex;
			Cursor.Current = Cursors.WaitCursor;
			string[] databaseNames = GetDatabaseNames(bForce);

			if (bForce || this.DatabaseNamesChanged(databaseNames))
			{
				// Convert the list of database names to the object list with the refresh action
				IList<object> colAsyncItems = new List<object>(databaseNames);
				// The refresh entry goes to index 0, so real names start at index 1; the database
				// list gets image 1 and the server list gets image 0.
				colAsyncItems.Insert(0, new ImageItem(refreshItem, null));
				loadingDatabases = true;
				DatabaseBox.SetItems(colAsyncItems, images.Images[1]);
				loadingDatabases = false;
				lastDatabaseNames = databaseNames;
				// Index 0 means the refresh entry was selected, so the first real database is
				// chosen. For example, after a reload to [Refresh, A, B], A at index 1 is
				// selected. Otherwise the selection is cleared and the earlier text is restored.
				if (nIndex == 0)
				{
					// Select the first database if there is one
					if (DatabaseBox.Items.Count > 1)
						DatabaseBox.SelectedIndex = 1;
				}
				else
				{
					DatabaseBox.SelectedItem = null;
					DatabaseBox.Text = sNotFoundText;
				}
			}
		}
		catch (SqlException ex)
		{
			// On a SQL error the list shrinks to the refresh entry alone and the cache is cleared,
			// so the next drop-down retries the load.
			DatabaseBox.Items.Clear();
			lastDatabaseNames = null;
			DatabaseBox.Items.Add(new ImageItem(refreshItem, null));
			MessageBox.Show(this, ex.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			UpdateControlStates();
		}
		finally
		{
			Cursor.Current = Cursors.Default;
		}
	}
	
	/// <summary>
	/// Populates the server combo box and selects the default server.
	/// </summary>
	private void RefreshServers(bool bForce)
	{
		try
		{
			string sLastServerText = ServerBox.Text;
			int nLastServerIndex = ServerBox.SelectedIndex;
			Cursor.Current = Cursors.WaitCursor;
			string[] serverNames = GetServerNames(bForce);

			if (bForce || this.ServerNamesChanged(serverNames))
			{
				// Convert the list of server names to the object list with the refresh action
				IList<object> colAsyncItems = new List<object>(serverNames);
				colAsyncItems.Insert(0, new ImageItem(refreshItem, null));
				loadingServers = true;
				ServerBox.SetItems(colAsyncItems, images.Images[0]);
				loadingServers = false;
				lastServerNames = serverNames;
				if (nLastServerIndex == 0)
				{
					// Select the first server if there is one
					if (ServerBox.Items.Count > 1)
						ServerBox.SelectedIndex = 1;
				}
				else
				{
					ServerBox.SelectedItem = null;
					ServerBox.Text = sLastServerText;
				}
			}
		}
		catch (SqlException ex)
		{
			// A server load error only shows the message; the current items and the cache stay
			// unchanged.
			MessageBox.Show(this, ex.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		finally
		{
			Cursor.Current = Cursors.Default;
		}
	}

    #region Event handlers

	private void ServerBox_DropDown(object oSender, EventArgs eEventArgs)
	{
		RefreshServers(false);
	}

	private void ServerBox_KeyDown(object oSender, KeyEventArgs eArgs)
	{
		// The arrow keys can change the selection without opening the list, so the list is loaded
		// first.
		if (eArgs.KeyCode == Keys.Up | eArgs.KeyCode == Keys.Down)
			RefreshServers(false);
	}

    private void DatabaseBox_DropDown(object oSender, EventArgs eEventArgs)
	{
		RefreshDatabases(false);
	}

	private void DatabaseBox_KeyDown(object oSender, KeyEventArgs eArgs)
	{
		if (eArgs.KeyCode == Keys.Up | eArgs.KeyCode == Keys.Down)
			RefreshDatabases(false);
	}

	private void RefreshServersMenuItem_Click(object oSender, EventArgs eEventArgs)
	{
		RefreshServers(true);
	}

	private void RefreshDatabasesMenuItem_Click(object oSender, EventArgs eEventArgs)
	{
		RefreshDatabases(true);
	}

	private void ServerBox_SelectedIndexChanged(object oSender, EventArgs eEventArgs)
	{
		object oSelectedItem = ServerBox.SelectedItem;
		// Choosing the refresh entry forces a reload and then restores the earlier real selection.
		// ServerChanged is not raised for the refresh entry itself.
		if ((oSelectedItem != null) && ((ImageItem)oSelectedItem).Value is RefreshItem)
		{
			if (!loadingServers)
			{
				RefreshServers(true);

				if (previousServer != null)
					ServerBox.SelectedItem = previousServer;
			}
		}
		else
		{
			previousServer = ServerBox.SelectedItem;
			OnServerChanged();
		}

		// Runs on both paths, so enablement follows both real choices and refreshes.
		UpdateControlStates();
	}

	/// <summary>
	/// The user name gates the password and database boxes, so the states are recomputed after each
	/// key release.
	/// </summary>
	private void UserNameBox_KeyUp(object oSender, KeyEventArgs eArgs)
	{
		UpdateControlStates();
		OnUserNameChanged();
	}

	private void PasswordBox_KeyUp(object oSender, KeyEventArgs eArgs)
	{
		UpdateControlStates();
		OnPasswordChanged();
	}

	private void DatabaseBox_SelectedIndexChanged(object oSender, EventArgs eEventArgs)
	{
		object oSelectedItem = DatabaseBox.SelectedItem;
		// Same handling as for servers: the refresh entry forces a reload, is ignored while
		// loading, and raises no DatabaseChanged.
		if ((oSelectedItem != null) && ((ImageItem)oSelectedItem).Value is RefreshItem)
		{
			if (!loadingDatabases)
			{
				RefreshDatabases(true);

				if (previousDatabase != null)
					DatabaseBox.SelectedItem = previousDatabase;
			}
		}
		else
		{
			previousDatabase = DatabaseBox.SelectedItem;
			OnDatabaseChanged();
		}

		UpdateControlStates();
	}

	/// <summary>
	/// Raised on every text change, which includes typing; together with the selection handler,
	/// hosts may see it more than once for one choice.
	/// </summary>
	private void DatabaseBox_TextChanged(object oSender, EventArgs eEventArgs)
	{
		OnDatabaseChanged();
	}

	private void DatabaseBox_KeyUp(object oSender, KeyEventArgs eArgs)
	{
	}

	/// <summary>
	/// The two radios form one group, so checking the SQL radio unchecks this one and also reaches
	/// this handler.
	/// </summary>
	private void WindowsAuthRadio_CheckedChanged(object oSender, EventArgs eEventArgs)
	{
		UpdateControlStatesAndNotify();
	}

	#endregion

	#region Events firing

	protected void OnServerChanged()
	{
		// The null check skips raising the event when there are no subscribers; each event sends
		// this control with EventArgs.Empty.
		if (ServerChanged != null)
			ServerChanged(this, EventArgs.Empty);
	}

	protected void OnAuthenticationChanged()
	{
		if (AuthenticationChanged != null)
			AuthenticationChanged(this, EventArgs.Empty);
	}

	protected void OnUserNameChanged()
	{
		if (UserNameChanged != null)
			UserNameChanged(this, EventArgs.Empty);
	}

	protected void OnPasswordChanged()
	{
		if (PasswordChanged != null)
			PasswordChanged(this, EventArgs.Empty);
	}

	protected void OnDatabaseChanged()
	{
		if (DatabaseChanged != null)
			DatabaseChanged(this, EventArgs.Empty);
	}

	/// <summary>
	/// Typing a server name re-evaluates the dependent fields on each change but does not reload
	/// the database list.
	/// </summary>
	private void ServerBox_TextChanged(object oSender, EventArgs eEventArgs)
	{
		UpdateControlStates();
		OnServerChanged();
	}
	#endregion
}
