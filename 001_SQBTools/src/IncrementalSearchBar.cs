/*
 * Builds a one-row find bar from a label, a text box, next and previous buttons, and a close
 * button, laid out in a five-column table. Pressing Enter in the box or clicking the next button
 * raises the forward search; the previous button raises the backward search. Each search passes a
 * SearchEventArgs whose Found flag the handler sets, and the bar then restores the box colour on
 * success or marks the failure with colour. Escape or the close button hides the bar and raises
 * the closed event, but only while closing is allowed. A resize handler changes which column takes
 * the spare width.
 */
using System;
using System.Threading;

using System.Windows.Forms;
using System.Drawing;

using System.ComponentModel;
using System.Runtime.CompilerServices;

/// <summary>
/// A small control which allows users to search through content for an incrementally
/// specified search string.
/// </summary>
[System.ComponentModel.DefaultEvent( "SearchForNext" )]
internal class IncrementalSearchBar : System.Windows.Forms.UserControl
{
	private System.Windows.Forms.TableLayoutPanel m_TableLayoutPanel;

	private System.Windows.Forms.Label m_FindLabel;
	private SearchTextBox m_SearchText;
	private ImageButton m_FindNext;
	private ImageButton m_FindPrevious;
	private CloseButton m_CloseButton;

	/// <summary>
	/// Handlers are held in plain delegate fields and managed by synchronized add and remove
	/// methods; each field is invoked only when it is non-null.
	/// </summary>
	private System.EventHandler m_SearchClosed;

	private System.EventHandler<SearchEventArgs> m_SearchForNext;
	private System.EventHandler<SearchEventArgs> m_SearchForPrevious;

	/// <summary>
	/// Adds a handler that is called when the search bar is closed.
	/// </summary>
	[MethodImpl( MethodImplOptions.Synchronized )]
	public void AddSearchClosedHandler( System.EventHandler value )
	{
		m_SearchClosed += value;
	}

	[MethodImpl( MethodImplOptions.Synchronized )]
	public void RemoveSearchClosedHandler( System.EventHandler value )
	{
		m_SearchClosed -= value;
	}

	/// <summary>
	/// Adds a handler that is called when the user wants to search forwards in the document.
	/// </summary>
	[MethodImpl( MethodImplOptions.Synchronized )]
	public void AddSearchForNextHandler( System.EventHandler<SearchEventArgs> value )
	{
		m_SearchForNext += value;
	}

	[MethodImpl( MethodImplOptions.Synchronized )]
	public void RemoveSearchForNextHandler( System.EventHandler<SearchEventArgs> value )
	{
		m_SearchForNext -= value;
	}

	/// <summary>
	/// Adds a handler that is called when the user wants to search backwards in the document.
	/// </summary>
	[MethodImpl( MethodImplOptions.Synchronized )]
	public void AddSearchForPreviousHandler( System.EventHandler<SearchEventArgs> value )
	{
		m_SearchForPrevious += value;
	}

	[MethodImpl( MethodImplOptions.Synchronized )]
	public void RemoveSearchForPreviousHandler( System.EventHandler<SearchEventArgs> value )
	{
		m_SearchForPrevious -= value;
	}

	/// <summary>
	/// Exposed as NormalColor, this is the colour shown after a failed search, not the box's usual
	/// colour, which is SystemColors.Window.
	/// </summary>
	private System.Drawing.Color m_SearchFailedBackColor = Color.Pink;
	private System.Drawing.Color m_SearchFailedFlashColor = Color.Red;
	/// <summary>
	/// Milliseconds that the flash thread sleeps before returning the box from the flash colour.
	/// </summary>
	private int m_SearchFailedFlashSpeed = 100;
	private bool m_Closable = true;

	public IncrementalSearchBar()
	{
		// The bar itself cannot take focus, so focus lands on its child controls.
		this.SetStyle( System.Windows.Forms.ControlStyles.Selectable, false );

		InitializeComponent();
		m_SearchText.AutoSize = true;

		// Sets the initial colour of the navigation buttons to match the bar.
		ApplyColors();
	}

	/// <summary>
	/// Sets the back colour of every style of both navigation buttons to the control's back colour.
	/// </summary>
	protected void ApplyColors()
	{
		Color lBackColor = BackColor;

		// Enumerating a StyleSet yields one TextStyle per button state, so every state is
		// recoloured.
		foreach( TextStyle lStyle in m_FindNext.Look )
		{
			lStyle.BackColor = lBackColor;
		}

		foreach( TextStyle lStyle in m_FindPrevious.Look )
		{
			lStyle.BackColor = lBackColor;
		}
	}

	protected override void OnBackColorChanged( System.EventArgs e )
	{
		base.OnBackColorChanged( e );

		// Keeps the buttons' backgrounds matched to the bar after any back colour change.
		ApplyColors();
	}

	/// <summary>
	/// The colour to set the background of the search string <c>TextBox</c> when the 
	/// current incremental search string can't be found.
	/// </summary>
	public System.Drawing.Color NormalColor
	{
		get
		{
			return m_SearchFailedBackColor;
		}
		set
		{
			m_SearchFailedBackColor = value;
		}
	}

	/// <summary>
	/// The colour to flash the search string <c>TextBox</c> with when the search fails again
	/// while <c>NormalColor</c> is already shown.
	/// </summary>
	public System.Drawing.Color FlashColor
	{
		get
		{
			return m_SearchFailedFlashColor;
		}
		set
		{
			m_SearchFailedFlashColor = value;
		}
	}

	/// <summary>
	/// The amount of time in milliseconds before the search string's <c>TextBox</c>'s back
	/// colour goes from <c>FlashColor</c> back to <c>NormalColor</c>.
	/// </summary>
	public int FlashDelay
	{
		get
		{
			return m_SearchFailedFlashSpeed;
		}
		set
		{
			m_SearchFailedFlashSpeed = value;
		}
	}

	/// <summary>
	/// Whether the bar can be closed; also shows or hides the close button.
	/// </summary>
	public bool CloseOnEscape
	{
		get
		{
			return m_Closable;
		}
		set
		{
			m_Closable = value;
			// The same flag gates both Escape and the close button click.
			m_CloseButton.Visible = value;
		}
	}

	public bool NavigationSelected
	{
		get
		{
			// Reports only the next button; the setter keeps both buttons in step.
			return m_FindNext.Selected;
		}
		set
		{
			m_FindNext.Selected = value;
			m_FindPrevious.Selected = value;
		}
	}

	protected override void OnVisibleChanged( System.EventArgs e )
	{
		base.OnVisibleChanged( e );

		// Any show or hide clears the failure colouring left from an earlier search.
		ResetSearchTextBackColourMode();
	}

	/// <summary>
	/// Column 0 holds the label at a fixed 40, column 1 holds the text box at 100 percent, and
	/// columns 2 to 4 hold the buttons at a fixed 23 each; IncrementalSearch_Resize later changes
	/// the size types of columns 1 and 4.
	/// </summary>
	private void InitializeComponent()
	{
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IncrementalSearchBar));
		this.m_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
		this.m_SearchText = new SearchTextBox();
		this.m_FindNext = new ImageButton();
		this.m_FindPrevious = new ImageButton();
		this.m_FindLabel = new System.Windows.Forms.Label();
		this.m_CloseButton = new CloseButton();
		this.m_TableLayoutPanel.SuspendLayout();
		this.SuspendLayout();
		// 
		// m_TableLayoutPanel
		// 
		this.m_TableLayoutPanel.ColumnCount = 5;
		this.m_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 40F));
		this.m_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
		this.m_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 23F));
		this.m_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 23F));
		this.m_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 23F));
		this.m_TableLayoutPanel.Controls.Add(this.m_SearchText, 1, 0);
		this.m_TableLayoutPanel.Controls.Add(this.m_FindNext, 2, 0);
		this.m_TableLayoutPanel.Controls.Add(this.m_FindPrevious, 3, 0);
		this.m_TableLayoutPanel.Controls.Add(this.m_FindLabel, 0, 0);
		this.m_TableLayoutPanel.Controls.Add(this.m_CloseButton, 4, 0);
		this.m_TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
		this.m_TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
		this.m_TableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
		this.m_TableLayoutPanel.Name = "m_TableLayoutPanel";
		this.m_TableLayoutPanel.RowCount = 1;
		this.m_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
		this.m_TableLayoutPanel.Size = new System.Drawing.Size(315, 28);
		this.m_TableLayoutPanel.TabIndex = 0;
		// 
		// m_SearchText
		// 
		this.m_SearchText.AcceptsReturn = true;
		this.m_SearchText.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
		this.m_SearchText.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, 
        System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
		this.m_SearchText.Location = new System.Drawing.Point(43, 3);
		this.m_SearchText.MaximumSize = new System.Drawing.Size(200, 32767);
		this.m_SearchText.MinimumSize = new System.Drawing.Size(50, 0);
		this.m_SearchText.Name = "m_SearchText";
		this.m_SearchText.Size = new System.Drawing.Size(200, 21);
		this.m_SearchText.TabIndex = 1;
		this.m_SearchText.Tag = "";
		this.m_SearchText.WordWrap = false;
		this.m_SearchText.KeyDown += new System.Windows.Forms.KeyEventHandler( this.OnSearchTextKeyDown );
		// 
		// m_FindNext
		// 
		this.m_FindNext.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this.m_FindNext.Look.Checked.Alignment = TextAlignment.Center;
		this.m_FindNext.Look.Checked.BorderWidth = 0;
		this.m_FindNext.Look.Checked.Decoration = TextDecoration.Etched;
		this.m_FindNext.Look.Selected.Alignment = TextAlignment.Center;
		this.m_FindNext.Look.Selected.BorderWidth = 0;
		this.m_FindNext.Look.Selected.Decoration = TextDecoration.Flat;
		this.m_FindNext.Look.Hover.Alignment = TextAlignment.Center;
		this.m_FindNext.Look.Hover.BorderWidth = 0;
		this.m_FindNext.Look.Hover.Decoration = TextDecoration.Raised;
		this.m_FindNext.Look.Pressed.Alignment = TextAlignment.Center;
		this.m_FindNext.Look.Pressed.BorderWidth = 0;
		this.m_FindNext.Look.Pressed.Decoration = TextDecoration.Sunken;
		this.m_FindNext.Look.Disabled.Alignment = TextAlignment.Center;
		this.m_FindNext.Look.Disabled.BorderWidth = 0;
		this.m_FindNext.Look.Disabled.Decoration = TextDecoration.Grayed;
		this.m_FindNext.Look.Normal.Alignment = TextAlignment.Center;
		this.m_FindNext.Look.Normal.BorderWidth = 0;
		this.m_FindNext.Look.Normal.Decoration = TextDecoration.Flat;
		this.m_FindNext.Look.Focused.Alignment = TextAlignment.Center;
		this.m_FindNext.Look.Focused.BorderWidth = 0;
		this.m_FindNext.Look.Focused.Decoration = TextDecoration.Outlined;
		this.m_FindNext.Border = ButtonBorder.None;
		this.m_FindNext.Active = false;
		this.m_FindNext.Selected = false;
		this.m_FindNext.FlatAppearance.BorderSize = 0;
		this.m_FindNext.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.m_FindNext.Image = ((System.Drawing.Image)(resources.GetObject("m_FindNext.Image")));
		this.m_FindNext.Location = new System.Drawing.Point(249, 5);
		this.m_FindNext.MinimumSize = new System.Drawing.Size(17, 17);
		this.m_FindNext.Name = "m_FindNext";
		this.m_FindNext.Size = new System.Drawing.Size(17, 17);
		this.m_FindNext.TabIndex = 2;
		this.m_FindNext.Tag = "";
		this.m_FindNext.Click += new System.EventHandler(this.OnFindNextButtonClick);
		// 
		// m_FindPrevious
		// 
		this.m_FindPrevious.Anchor = System.Windows.Forms.AnchorStyles.Left;
		this.m_FindPrevious.Look.Checked.Alignment = TextAlignment.Center;
		this.m_FindPrevious.Look.Checked.BorderWidth = 0;
		this.m_FindPrevious.Look.Checked.Decoration = TextDecoration.Outlined;
		this.m_FindPrevious.Look.Selected.Alignment = TextAlignment.Center;
		this.m_FindPrevious.Look.Selected.BorderWidth = 0;
		this.m_FindPrevious.Look.Selected.Decoration = TextDecoration.Flat;
		this.m_FindPrevious.Look.Hover.Alignment = TextAlignment.Center;
		this.m_FindPrevious.Look.Hover.BorderWidth = 0;
		this.m_FindPrevious.Look.Hover.Decoration = TextDecoration.Raised;
		this.m_FindPrevious.Look.Pressed.Alignment = TextAlignment.Center;
		this.m_FindPrevious.Look.Pressed.BorderWidth = 0;
		this.m_FindPrevious.Look.Pressed.Decoration = TextDecoration.Sunken;
		this.m_FindPrevious.Look.Disabled.Alignment = TextAlignment.Center;
		this.m_FindPrevious.Look.Disabled.BorderWidth = 0;
		this.m_FindPrevious.Look.Disabled.Decoration = TextDecoration.Sunken;
		this.m_FindPrevious.Look.Normal.Alignment = TextAlignment.Center;
		this.m_FindPrevious.Look.Normal.BorderWidth = 0;
		this.m_FindPrevious.Look.Normal.Decoration = TextDecoration.Flat;
		this.m_FindPrevious.Look.Focused.Alignment = TextAlignment.Center;
		this.m_FindPrevious.Look.Focused.BorderWidth = 0;
		this.m_FindPrevious.Look.Focused.Decoration = TextDecoration.Outlined;
		this.m_FindPrevious.Border = ButtonBorder.None;
		this.m_FindPrevious.Active = false;
		this.m_FindPrevious.Selected = false;
		this.m_FindPrevious.FlatAppearance.BorderSize = 0;
		this.m_FindPrevious.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		this.m_FindPrevious.Image = ((System.Drawing.Image)(resources.GetObject("m_FindPrevious.Image")));
		this.m_FindPrevious.Location = new System.Drawing.Point(272, 5);
		this.m_FindPrevious.MinimumSize = new System.Drawing.Size(17, 17);
		this.m_FindPrevious.Name = "m_FindPrevious";
		this.m_FindPrevious.Size = new System.Drawing.Size(17, 17);
		this.m_FindPrevious.TabIndex = 3;
		this.m_FindPrevious.Tag = "";
		this.m_FindPrevious.Click += new System.EventHandler(this.OnFindPreviousButtonClick);
		// 
		// m_FindLabel
		// 
		this.m_FindLabel.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
		this.m_FindLabel.AutoSize = true;
		this.m_FindLabel.Font = new System.Drawing.Font("Tahoma", 8.251F);
		this.m_FindLabel.Location = new System.Drawing.Point(3, 7);
		this.m_FindLabel.Name = "m_FindLabel";
		this.m_FindLabel.Size = new System.Drawing.Size(34, 14);
		this.m_FindLabel.TabIndex = 0;
		this.m_FindLabel.Tag = "";
		this.m_FindLabel.Text = "Find:";
		//
		// m_CloseButton
		//
		this.m_CloseButton.Anchor = AnchorStyles.Right;
		this.m_CloseButton.Location = new System.Drawing.Point( 295, 5 );
		this.m_CloseButton.MinimumSize = new System.Drawing.Size( 17, 17 );
		this.m_CloseButton.Name = "m_CloseButton";
		this.m_CloseButton.Size = new System.Drawing.Size( 17, 17 );
		this.m_CloseButton.TabIndex = 6;
		this.m_CloseButton.Text = "closeButton1";
		this.m_CloseButton.Click += new EventHandler( OnCloseButtonClick );
		//
		// IncrementalSearch
		//
		this.Controls.Add(this.m_TableLayoutPanel);
		this.MaximumSize = new System.Drawing.Size(2000, 28);
		this.MinimumSize = new System.Drawing.Size(166, 28);
		this.Name = "IncrementalSearch";
		this.Size = new System.Drawing.Size(315, 28);
		this.Resize += new EventHandler( IncrementalSearch_Resize );
		this.m_TableLayoutPanel.ResumeLayout(false);
		this.m_TableLayoutPanel.PerformLayout();
		this.ResumeLayout(false);
	}

	private void OnFindNextButtonClick(object sender, System.EventArgs e)
	{
		// With an empty search string no event is raised and the box colour is left alone.
		if (m_SearchForNext != null && m_SearchText.Text.Length > 0)
		{
			SearchEventArgs lSearchEvent = new SearchEventArgs( m_SearchText.Text, true );

			m_SearchForNext.Invoke(this, lSearchEvent);

			// Found starts false, so a handler that never sets it counts as a failed search.
			if ( !lSearchEvent.Found )
			{
				BlipSearchTextBackcolor();
			}
			else
			{
				ResetSearchTextBackColourMode();
			}
		}
	}

	private void OnFindPreviousButtonClick(object sender, System.EventArgs e)
	{
		if (m_SearchForPrevious != null && m_SearchText.Text.Length > 0)
		{
			SearchEventArgs lSearchEvent = new SearchEventArgs( m_SearchText.Text, false );

			m_SearchForPrevious.Invoke(this, lSearchEvent);

			if ( !lSearchEvent.Found )
			{
				BlipSearchTextBackcolor();
			}
			else
			{
				ResetSearchTextBackColourMode();
			}
		}
	}

	private void OnSearchTextKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
	{
		if (e.KeyCode == System.Windows.Forms.Keys.Return)
		{
			if (m_SearchForNext != null && m_SearchText.Text.Length > 0)
			{
				SearchEventArgs lSearchEvent = new SearchEventArgs( m_SearchText.Text, true );

				m_SearchForNext.Invoke(this, lSearchEvent);

				if ( !lSearchEvent.Found )
				{
					BlipSearchTextBackcolor();
				}
				else
				{
					ResetSearchTextBackColourMode();
				}
			}

			// The Return key is consumed even when no search ran, so the text box does not process
			// it.
			e.SuppressKeyPress = true;
			e.Handled = true;
		}
		else if ( e.KeyCode == System.Windows.Forms.Keys.Escape && m_Closable )
		{
			// Escape hides the bar only when closing is allowed; otherwise the key is left
			// unhandled and is passed on below.
			Visible = false;

			if ( m_SearchClosed != null )
			{
				m_SearchClosed.Invoke( this, EventArgs.Empty );
			}

			e.Handled = true;
		}

		// Checked apart from the Return and Escape chain, so the exact Ctrl+A combination selects
		// all of the search text.
		if ( e.Control && !e.Alt && !e.Shift && e.KeyCode == System.Windows.Forms.Keys.A )
		{
			m_SearchText.SelectAll();

			e.SuppressKeyPress = true;
			e.Handled = true;
		}

		// Keys that are not handled here are raised as the bar's own KeyDown, so the host can
		// react to them.
		if ( !e.Handled )
		{
			OnKeyDown( e );
		}
	}

	private void ResetSearchTextBackColourMode()
	{
		m_SearchText.BackColor = System.Drawing.SystemColors.Window;
	}

	/// <summary>
	/// The first failure turns the box NormalColor; a repeat failure while NormalColor is already
	/// showing sets FlashColor and starts a thread that puts NormalColor back. For example, with
	/// the defaults: Pink, then Red, then Pink again 100 ms later.
	/// </summary>
	private void BlipSearchTextBackcolor()
	{
		if ( m_SearchText.BackColor != m_SearchFailedBackColor )
		{
			m_SearchText.BackColor = m_SearchFailedBackColor;
		}
		else
		{
			m_SearchText.BackColor = m_SearchFailedFlashColor;

			// The delay runs on a separate thread, so sleeping does not freeze the UI thread.
			new Thread( new ThreadStart( BlipSearchTextBackColourFlash ) ).Start();
		}
	}

	private void OnCloseButtonClick( object sender, EventArgs e )
	{
		if ( m_Closable )
		{
			Visible = false;

			if ( m_SearchClosed != null )
			{
				m_SearchClosed.Invoke( this, EventArgs.Empty );
			}
		}
	}

	/// <summary>
	/// Sets the search string and then gives focus to the <c>TextBox</c>.
	/// </summary>
	/// <param name="searchText">The string to search for.</param>
	public void ShowWithText( string searchText )
	{
		// The bar is made visible before focusing, because focus can only go to a visible control.
		Visible = true;

		m_SearchText.Text = searchText;
		m_SearchText.Focus();
	}

	/// <summary>
	/// Gives focus to the search <c>TextBox</c> in preparation for a new search.
	/// </summary>
	public void ShowAndFocus()
	{
		Visible = true;
		m_SearchText.Focus();
	}

	private void IncrementalSearch_Resize( object sender, EventArgs e )
	{
		if ( m_TableLayoutPanel.ColumnStyles[ 4 ].SizeType != SizeType.Percent )
		{
			// Threshold: 40 + 200 + 23 + 23 + 17 + 12 = 315 with the shown sizes. At 315 or wider,
			// column 4 takes the spare width and the text box column is fixed at 206.
			if ( Width >= m_TableLayoutPanel.ColumnStyles[ 0 ].Width + m_SearchText.MaximumSize.Width + m_TableLayoutPanel.ColumnStyles[ 2 ].Width + m_TableLayoutPanel.ColumnStyles[ 3 ].Width + m_CloseButton.Width + 12 )
			{
				m_TableLayoutPanel.SuspendLayout();
				m_TableLayoutPanel.ColumnStyles[ 4 ].SizeType = SizeType.Percent;
				m_TableLayoutPanel.ColumnStyles[ 4 ].Width = 100F;

				m_TableLayoutPanel.ColumnStyles[ 1 ].SizeType = SizeType.Absolute;
				m_TableLayoutPanel.ColumnStyles[ 1 ].Width = m_SearchText.MaximumSize.Width + 6;
				m_TableLayoutPanel.ResumeLayout( true );
				
				return;
			}
		}

		if ( m_TableLayoutPanel.ColumnStyles[ 4 ].SizeType == SizeType.Percent )
		{
			// Below the same threshold, the text box column takes the spare width again and column
			// 4 shrinks back to column 3's width.
			if ( Width < m_TableLayoutPanel.ColumnStyles[ 0 ].Width + m_SearchText.MaximumSize.Width + m_TableLayoutPanel.ColumnStyles[ 2 ].Width + m_TableLayoutPanel.ColumnStyles[ 3 ].Width + m_CloseButton.Width + 12 )
			{
				m_TableLayoutPanel.SuspendLayout();
				m_TableLayoutPanel.ColumnStyles[ 1 ].SizeType = SizeType.Percent;
				m_TableLayoutPanel.ColumnStyles[ 1 ].Width = 100F;

				m_TableLayoutPanel.ColumnStyles[ 4 ].SizeType = SizeType.Absolute;
				m_TableLayoutPanel.ColumnStyles[ 4 ].Width = m_TableLayoutPanel.ColumnStyles[ 3 ].Width;
				m_TableLayoutPanel.ResumeLayout( true );
			}
		}
	}

	private void BlipSearchTextBackColourFlash()
	{
		// This runs off the UI thread, so the colour change is posted back to the control's thread
		// with BeginInvoke.
		Thread.Sleep( m_SearchFailedFlashSpeed );

		try
		{
			BeginInvoke( new MethodInvoker( InvokeBlipSearchTextBackColourFlash ) );
		}
		catch ( InvalidOperationException )
		{
			// The control's handle is gone, so there is no box left to restore.
		}
	}

	private void InvokeBlipSearchTextBackColourFlash()
	{
		// Returns the box to the failure colour, not to SystemColors.Window, so it still shows
		// that the search failed.
		m_SearchText.BackColor = m_SearchFailedBackColor;
	}

	private class SearchTextBox : TextBox
	{
		protected override bool IsInputKey(Keys keyData)
		{
			if ((keyData & Keys.Return) == Keys.Return)
			{
				// we will accept the enter key so the user can press enter in the box, and 
				// the default form behaviour won't interfere with the user finding the incremental search text
				return true;
			}

			// Every other key follows the normal TextBox rules.
			return base.IsInputKey(keyData);
		}
	}
}
