/// <summary>
/// Shows text in a fixed-width area, with a vertical scrollbar that appears only when the wrapped
/// text is at least as tall as the control. The label auto-sizes with its width pinned to the
/// control width minus the scrollbar width, so long text grows downward. Scrolling moves the label
/// upward by the scrollbar value, and the scroll range stops one line before the label's full
/// height. Text that is shorter than the control is centred vertically. Mouse-wheel messages also
/// move the scrollbar when it is visible.
/// </summary>
internal class ScrollingLabel : System.Windows.Forms.UserControl {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.VScrollBar m_Scrollbar;
    private System.Windows.Forms.Label m_Label;
 //==============================================================
 #region Constructor and Event handlers
 //==============================================================
    public ScrollingLabel() {
        InitializeComponent();
        // Applies the size limits once for the initial control size.
        ScrollingLabelResize(null, null);
    }
    //---------------------------------------------
    private void ScrollingLabelResize(object sender, System.EventArgs e) {
        // Equal minimum and maximum widths make the auto-sized label wrap at that width, and it is
        // at least one line tall.
        m_Label.MinimumSize = new System.Drawing.Size(Width - m_Scrollbar.Width, Font.Height);
        m_Label.MaximumSize = new System.Drawing.Size(Width - m_Scrollbar.Width, int.MaxValue);
        // For example, a 52-pixel label with a 13-pixel font gives a Maximum of 39, which is the
        // last line's offset.
        m_Scrollbar.Maximum = System.Math.Max(0, m_Label.Height - Font.Height);
        if (m_Scrollbar.Value > m_Label.Height) {
            m_Scrollbar.Value = m_Label.Height - Font.Height;
        }
        UpdateScrollbarVisibility();
        m_Scrollbar.SmallChange = Font.Height;
    }
    //---------------------------------------------
    private void ScrollbarValueChanged(object sender, System.EventArgs e) {
        // A negative Top shifts the label up, showing its lower lines.
        m_Label.Top = -m_Scrollbar.Value;
    }
    #endregion
 #region Properties
 //==============================================================
    public override string Text {
        get { return m_Label.Text; }
        set {
            m_Label.Text = value;
            m_Label.Location = new System.Drawing.Point(0, 0);
            m_Scrollbar.Maximum = System.Math.Max(0, m_Label.Height - Font.Height);
            // New text always starts scrolled to the top.
            m_Scrollbar.Value = 0;
            UpdateScrollbarVisibility();
        }
    }
    private void UpdateScrollbarVisibility() {
        m_Scrollbar.Visible = m_Label.Height >= Height;
        if (!m_Scrollbar.Visible) {
            // For example, a 30-pixel control with a 13-pixel label gives a Top of 8.
            m_Label.Top = (Height - m_Label.Height)/2;
        }
    }
    //---------------------------------------------
    protected override void WndProc(ref System.Windows.Forms.Message m) {
    const int WM_MOUSEWHEEL = 522;
    const int WHEEL_DELTA = 120;
            if (m.Msg == WM_MOUSEWHEEL && m_Scrollbar.Visible) {
                // The high word of WParam holds the signed wheel delta, so the cast to short keeps
                // its sign.
                short delta = (short)GetHighWord(m.WParam);
                // With a 13-pixel font, 120/13 is 9 and one notch is 120/9, which is 13 pixels, or
                // one line; the result is clamped to the scrollbar range.
                m_Scrollbar.Value = System.Math.Max(m_Scrollbar.Minimum, System.Math.Min(m_Scrollbar.Maximum, m_Scrollbar.Value - (delta / (WHEEL_DELTA / Font.Height))));
            }
            base.WndProc(ref m);
        }
    private int GetHighWord(System.IntPtr value) {
    const long HighWordMask = 4294901760;
        // The mask keeps bits 16 to 31 and the shift moves them down to the low word.
        return (int)((value.ToInt64() & HighWordMask) >> 16);
    }
    #endregion
    //---------------------------------------------
    protected override void Dispose(bool disposing) {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    //---------------------------------------------
    private void InitializeComponent() {
        m_Scrollbar = new System.Windows.Forms.VScrollBar();
        m_Label = new System.Windows.Forms.Label();
        SuspendLayout();
        // m_Scrollbar
        m_Scrollbar.Dock = System.Windows.Forms.DockStyle.Right;
        m_Scrollbar.Location = new System.Drawing.Point(360, 0);
        m_Scrollbar.Name = "m_Scrollbar";
        m_Scrollbar.Size = new System.Drawing.Size(16, 30);
        m_Scrollbar.TabIndex = 0;
        m_Scrollbar.ValueChanged += new System.EventHandler(ScrollbarValueChanged);
        // m_Label
        m_Label.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        m_Label.AutoSize = true;
        m_Label.BackColor = System.Drawing.Color.Transparent;
        m_Label.Location = new System.Drawing.Point(0, 0);
        m_Label.Margin = new System.Windows.Forms.Padding(0);
        m_Label.MaximumSize = new System.Drawing.Size(360, 300000);
        m_Label.MinimumSize = new System.Drawing.Size(360, 0);
        m_Label.Name = "m_Label";
        m_Label.Size = new System.Drawing.Size(360, 13);
        m_Label.TabIndex = 1;
        m_Label.Text = "This is a scrolling label";
        // ScrollingLabel
        AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        Controls.Add(m_Label);
        Controls.Add(m_Scrollbar);
        Name = "ScrollingLabel";
        Size = new System.Drawing.Size(376, 30);
        Resize += new System.EventHandler(ScrollingLabelResize);
        ResumeLayout(false);
        PerformLayout();
    }
}
