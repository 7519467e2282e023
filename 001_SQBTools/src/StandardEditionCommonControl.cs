using System.ComponentModel;

using System.Drawing;
using System.IO;
using System.Reflection;

using System.Windows.Forms;

#pragma warning disable 1591


/// <summary>
///  Represents a simple user control providing a rosette and text labels that can be used to label a product as the standard edition.
/// </summary>
internal class StandardEditionCommonControl : UserControl
{
    private bool isStandardEdition;

    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.Label m_MessageLabel;
    private System.Windows.Forms.PictureBox m_RosettePicture;

    /// <summary>
    /// Initializes a new instance of the <see cref="StandardEditionCommonControl"/> class.
    /// </summary>
    public StandardEditionCommonControl()
    {
        InitializeComponent();
        // The resource name is the control's namespace plus the file name, so moving the class to
        // another namespace makes the image null.
        m_RosettePicture.BackgroundImage = GetImage("rosette16x16.png");
        // The initial flag is the inverse of Visible at construction and is not linked to the
        // rosette's own visibility until SetShowRosette is called.
        isStandardEdition = !Visible;
        m_MessageLabel.TextAlign = ContentAlignment.MiddleRight;
    }

    private static Image GetImage(string imageName)
    {
        Stream imageStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(StandardEditionCommonControl).Namespace + "." + imageName);

        return imageStream != null ? Image.FromStream(imageStream) : null;
    }


    /// <summary>
    /// Gets the rosette picture box on this control so that the image can be set by the developer who is using
    /// the control
    /// </summary>
    public PictureBox GetRosettePicture()
    {
        return m_RosettePicture;
    }

    /// <summary>
    /// Gets a value that indicates whether the standard edition message and rosette should be displayed.
    /// </summary>
    public bool GetShowRosette()
    {
        return isStandardEdition;
    }

    /// <summary>
    /// Sets a value that indicates whether the standard edition message and rosette should be displayed.
    /// </summary>
    /// <param name="isStandardEdition">If <see langword="true"/> then standard edition messages will be displayed.</param>
    public void SetShowRosette(bool isStandardEdition)
    {
        this.isStandardEdition = isStandardEdition;
        this.m_RosettePicture.Visible = this.isStandardEdition;
    }

    [DefaultValue("Professional Edition")]
    [EditorBrowsable(EditorBrowsableState.Always)]
    [Category("Appearance")]
    [ReadOnly(false)]
    public override string Text
    {
        get
        {
            return m_MessageLabel.Text;
        }
        set
        {
            m_MessageLabel.Text = value;
            if (AutoSize)
            {
                SuspendLayout();
                try
                {
                    // The new width is the rosette width plus the label's preferred width, and the
                    // height stays the same.
                    Size newSize = new Size(m_RosettePicture.Width + m_MessageLabel.GetPreferredSize(Size).Width, Height);

                    AnchorStyles anchor = Anchor;
                    // When anchored to the right, the control moves left by the amount it grows,
                    // so its right edge stays put; for example, growing from 100 to 130 wide moves
                    // it 30 pixels left.
                    if ((anchor & AnchorStyles.Right) != 0)
                    {
                        Size diff = Size;
                        int change = diff.Width - newSize.Width;
                        Location = new Point(Location.X + change, Location.Y);
                    }

                    Size = newSize;
                }
                finally
                {
                    ResumeLayout();

                }
            }
        }
    }
    /// <summary>
    /// Gets the text message that the control displays when the standard edition message is 
    /// enabled.
    /// </summary>
    public string GetText()
    {
        return Text;
    }

    /// <summary>
    /// Sets the text message that the control displays when the standard edition message is 
    /// enabled.
    /// </summary>
    public void SetText(string text)
    {
        Text = text;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
                components.Dispose();
        }

        base.Dispose(disposing);
    }

    #region Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StandardEditionCommonControl));
        this.m_MessageLabel = new System.Windows.Forms.Label();
        this.m_RosettePicture = new System.Windows.Forms.PictureBox();
        ((System.ComponentModel.ISupportInitialize)(this.m_RosettePicture)).BeginInit();
        this.SuspendLayout();
        // 
        // m_MessageLabel
        // 
        resources.ApplyResources(this.m_MessageLabel, "m_MessageLabel");
        this.m_MessageLabel.Name = "m_MessageLabel";
        // 
        // m_RosettePicture
        // 
        resources.ApplyResources(this.m_RosettePicture, "m_RosettePicture");
        this.m_RosettePicture.Name = "m_RosettePicture";
        this.m_RosettePicture.TabStop = false;
        // 
        // StandardEditionCommonControl
        // 
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
        resources.ApplyResources(this, "$this");
        this.Controls.Add(this.m_RosettePicture);
        this.Controls.Add(this.m_MessageLabel);
        this.Name = "StandardEditionCommonControl";
        ((System.ComponentModel.ISupportInitialize)(this.m_RosettePicture)).EndInit();
        this.ResumeLayout(false);

    }
    #endregion
}
