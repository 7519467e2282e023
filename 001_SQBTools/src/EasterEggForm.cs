using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Timers;
using System.Windows.Forms;

using Timer=System.Timers.Timer;

internal class EasterEggForm : Form
{
    public delegate void EasterEggCallback();

    private FadeBox fadeBox;

    private PuzzleSlider slider;

    private Timer fadeTimer;

    private readonly Container components;

    private EasterEggCallback callback;

    private Image image;

    /// <summary>
    /// Initializes a new instance of the <see cref="EasterEggForm"/> class.
    /// </summary>
    /// <param name="easterEggImage">The easter egg image.</param>
    /// <param name="tagLine">The tag line.</param>
    /// <param name="del">The callback invoked when the puzzle is solved.</param>
    public EasterEggForm(Image easterEggImage, string tagLine, EasterEggCallback del)
    {
        // This must come before InitializeComponent, which sizes the slider and fade box from this
        // image; it is set while the slider field is still null.
        this.EasterEggImage = easterEggImage;

        // With no callback given, solving the puzzle shows the thank-you message.
        this.Callback = del ?? new EasterEggCallback(ShowThanks);

        this.InitializeComponent();

        // Automatic scaling is switched off because the image has already been scaled for the DPI;
        // scaling again would enlarge it twice.
        this.AutoScaleMode = AutoScaleMode.None;
        // The form, the slider and the fade box all take the slider's size, which is the size of
        // the image.
        this.ClientSize = this.slider.Size = this.fadeBox.Size = this.slider.Size;
        this.Tagline = tagLine;
    }

    /// <summary>
    /// Gets a value indicating whether the display's DPI settings will cause resizing of this easter egg.
    /// </summary>
    /// <param name="scaleX">DPI scaling in the X direction.</param>
    /// <param name="scaleY">DPI scaling in the Y direction.</param>
    /// <returns>true if the image will be resized.</returns>
    private static bool GetDpiScale(out float scaleX, out float scaleY)
    {
        scaleX = 1.0f;
        scaleY = 1.0f;
        // The screen DC reports the system DPI; at 144 DPI the scale is 1.5, so a 320x240 image
        // becomes 480x360.
        Graphics graphics = Graphics.FromHwnd(IntPtr.Zero);
        if ((graphics.DpiX != 96.0F) ||
            (graphics.DpiY != 96.0F))
        {
            scaleX = graphics.DpiX / 96.0f;
            scaleY = graphics.DpiY / 96.0f;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Gets or sets the callback invoked when the puzzle is solved.
    /// </summary>
    /// <value>The callback.</value>
    public EasterEggCallback Callback
    {
        get { return this.callback; }
        set { this.callback = value; }
    }

    public string Tagline
    {
        get { return this.Text; }
        set { this.Text = value; }
    }

    public Image EasterEggImage
    {
        // The getter returns the slider's copy, which can differ from the stored scaled image.
        get { return this.slider.GetSourceImage(); }
        set
        {
            float scaleX;
            float scaleY;
            bool resizing = GetDpiScale(out scaleX, out scaleY);
            Image scaledImage = value;
            if (resizing)
            {
                // The result is 24-bit, so any transparency in the source is lost when scaling.
                var bitmap = new Bitmap((int)(scaleX * scaledImage.Width), (int) (scaleY * scaledImage.Height),
                                        PixelFormat.Format24bppRgb);
                var graphics = Graphics.FromImage(bitmap);
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(scaledImage,
                                   new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                                   new Rectangle(0, 0, scaledImage.Width, scaledImage.Height),
                                   GraphicsUnit.Pixel);
                graphics.Dispose();
                scaledImage = bitmap;
            }

            this.image = scaledImage;
        }
    }

    /// <summary>
    /// Releases the unmanaged resources used by the Windows Forms control and optionally releases the managed resources.
    /// </summary>
    /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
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
        this.slider = new PuzzleSlider();
        this.fadeBox = new FadeBox();
        this.fadeTimer = new Timer();
        ((ISupportInitialize)(this.fadeTimer)).BeginInit();
        this.SuspendLayout();

        // slider1
        this.slider.SetSourceImage(this.image);
        this.slider.BackColor = Color.WhiteSmoke;
        this.slider.Location = new Point(0, 0);
        this.slider.Name = "slider1";
        this.slider.Size = this.image.Size;
        this.slider.TabIndex = 0;
        this.slider.AddSolvedHandler(new EventHandler(this.OnSliderSolved));

        // fadeBox1
        this.fadeBox.FadeImage = this.slider.GetSourceImage();
        this.fadeBox.Location = new Point(0, 0);
        this.fadeBox.Name = "fadeBox1";
        this.fadeBox.Size = this.image.Size;
        this.fadeBox.TabIndex = 1;
        this.fadeBox.AddFadeCompletedHandler(new EventHandler(this.OnFadeCompleted));
        
        // timer1
        this.fadeTimer.Enabled = true;
        this.fadeTimer.Interval = 5000;
        this.fadeTimer.SynchronizingObject = this;
        this.fadeTimer.Elapsed += this.OnTimerElapsed;
        
        // EasterEgg
        this.Controls.Add(this.fadeBox);
        this.Controls.Add(this.slider);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.StartPosition = FormStartPosition.CenterParent;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.ShowInTaskbar = false;
        this.Name = "EasterEgg";
        this.Load += this.OnFormLoad;
        ((ISupportInitialize)(this.fadeTimer)).EndInit();
        this.ResumeLayout(false);
    }

    private void OnSliderSolved(object sender, EventArgs e)
    {
        this.Callback();
    }

    private static void ShowThanks()
    {
        MessageBox.Show("Everyone at ZalriLio Software thanks you for using our products.\nPlease let us know if you have any ideas about how we can improve any of our tools!", "Congratulations!");
    }

    /// <summary>
    /// Hides the fade box once its fade has completed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnFadeCompleted(object sender, EventArgs e)
    {
        this.fadeBox.Hide();
    }

    /// <summary>
    /// Five seconds after start the image fades in over the puzzle; the timer runs only once.
    /// </summary>
    private void OnTimerElapsed(object sender, ElapsedEventArgs e)
    {
        this.fadeBox.FadeIn();
        this.fadeTimer.Enabled = false;
    }

    private void OnFormLoad(object sender, EventArgs e)
    {
    }
}
