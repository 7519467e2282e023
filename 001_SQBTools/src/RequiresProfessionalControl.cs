using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;

using System.Windows.Forms;

internal class RequiresProfessionalControl : UserControl
{
    private bool rosetteVisible;
    
    private IContainer components;

    /// <summary>
    /// Label to hold the main text of the control.
    /// </summary>
    private Label messageLabel;

    /// <summary>
    /// Containing the picture.
    /// </summary>
    private PictureBox rosettePicture;

    /// <summary>
    /// A new instance of the <see cref="RequiresProfessionalControl"/> class.
    /// </summary>
    /// <param name="productName">Name of the product.</param>
    public RequiresProfessionalControl(string productName)
    {
        this.InitializeComponent();

        // 
        // PictureBox1

        this.rosettePicture.Image = LoadResourceImage("rosette16x16.png");
        
        // 
        // Label1
        this.messageLabel.Text = "Only available in " + productName + " Professional Edition";
        this.messageLabel.TextAlign = ContentAlignment.MiddleLeft;
    }

    public RequiresProfessionalControl()
    {
        this.InitializeComponent();

        // 
        // PictureBox1

        this.rosettePicture.Image = LoadResourceImage("rosette16x16.png");
        
        // 
        // Label1
        this.messageLabel.Text = "";
        this.messageLabel.TextAlign = ContentAlignment.MiddleLeft;
    }

    public void SetProductName(string productName)
    {

        // 
        // Label1
        this.messageLabel.Text = "Only available in " + productName + " Professional Edition";
    }

    private static Image LoadResourceImage(string resourceName)
    {
        // The resource name is taken from the namespace of StandardEditionCommonControl, not this
        // class; a missing image yields null and an empty picture.
        Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(StandardEditionCommonControl).Namespace + "." + resourceName);
        if (resourceStream != null)
        {
            return Image.FromStream(resourceStream);
        }

        return null;
    }

    /// <summary>
    /// Gets the picture.
    /// </summary>
    /// <value>The picture.</value>
    public PictureBox RosettePicture
    {
        get { return this.rosettePicture; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the rosette is shown.
    /// </summary>
    /// <value><c>true</c> if shown; otherwise, <c>false</c>.</value>
    public bool RosetteVisible
    {
        get
        {
            return this.rosetteVisible;
        }
        set
        {
            this.rosetteVisible = value;
            this.rosettePicture.Visible = this.rosetteVisible;
        }
    }

    /// <summary>
    /// Sets the text shown in the control.
    /// </summary>
    /// <value></value>
    /// <returns>The text control.</returns>
    [Category("Appearance")]
    [DefaultValue("Professional Edition")]
    [EditorBrowsable(EditorBrowsableState.Always)]
    [ReadOnly(false)]
    public override string Text
    {
        get
        {
            return this.messageLabel.Text;
        }
        set
        {
            this.messageLabel.Text = value;
            if (this.AutoSize)
            {
                this.SuspendLayout();
                try
                {
                    // The new width is the rosette plus the label's preferred width; the height is
                    // kept.
                    var newSize = new Size(this.rosettePicture.Width + this.messageLabel.GetPreferredSize(this.Size).Width, 
                                           this.Height);
                    // When anchored on the right, the left edge moves by the change in width so
                    // the right edge stays put. Shrinking from 200 to 150 moves it 50 pixels
                    // right.
                    if ((this.Anchor & AnchorStyles.Right) != 0)
                    {
                        int sizeDifference = this.Size.Width - newSize.Width;
                        this.Location = new Point(this.Location.X + sizeDifference, this.Location.Y);
                    }
                    this.Size = newSize;
                }
                finally
                {
                    // Layout resumes even if sizing throws, so the control is not left suspended.
                    this.ResumeLayout();
                }
            }
        }
    }

    /// <summary>
    /// Gets the text.
    /// </summary>
    /// <returns>The text</returns>
    public string GetMessage()
    {
        return this.Text;
    }
    
    /// <summary>
    /// Sets the control text.
    /// </summary>
    /// <param name="textControl">The text control.</param>
    public void SetMessage(string textControl)
    {
        this.Text = textControl;
    }
    
    /// <summary>
    /// Releases unmanaged and - optionally - managed resources
    /// </summary>
    /// <param name="disposing">
    /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
    /// </param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(RequiresProfessionalControl));
        this.messageLabel = new System.Windows.Forms.Label();
        this.rosettePicture = new System.Windows.Forms.PictureBox();
        ((System.ComponentModel.ISupportInitialize)this.rosettePicture).BeginInit();
        this.SuspendLayout();
        // 
        // m_MessageLabel
        // 
        resources.ApplyResources(this.messageLabel, "m_MessageLabel");
        this.messageLabel.Name = "m_MessageLabel";
        // 
        // m_RosettePicture
        // 
        resources.ApplyResources(this.rosettePicture, "m_RosettePicture");
        this.rosettePicture.Name = "m_RosettePicture";
        this.rosettePicture.TabStop = false;
        // 
        // $this
        // 
        resources.ApplyResources(this, "$this");
        this.Controls.Add(this.messageLabel);
        this.Controls.Add(this.rosettePicture);
        this.Name = "RequiresProfessionalControl";
        ((System.ComponentModel.ISupportInitialize)(this.rosettePicture)).EndInit();
        this.ResumeLayout(false);
    }
}
