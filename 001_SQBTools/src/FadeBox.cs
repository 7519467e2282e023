using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

internal class FadeBox : UserControl
{
    private IContainer components;

    private Timer fadeTimer;

    private Image image;

    private int fadeStep;

    private EventHandler fadeCompleted;

    /// <summary>
    /// Synchronized locks the instance while the handler list is changed.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddFadeCompletedHandler(EventHandler value)
    {
        this.fadeCompleted = (EventHandler) Delegate.Combine(this.fadeCompleted, value);
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void RemoveFadeCompletedHandler(EventHandler value)
    {
        this.fadeCompleted = (EventHandler) Delegate.Remove(this.fadeCompleted, value);
    }

    private float opacity = 255.0f;

    public FadeBox()
    {
        this.InitializeComponent();
    }

    public Image FadeImage
    {
        get { return this.image; }
        set { this.image = value; }
    }

    protected void RaiseFadeCompleted()
    {
        if (this.fadeCompleted != null)
        {
            this.fadeCompleted(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Releases the unmanaged resources used by the <see cref="FadeBox"/> and optionally
    /// releases the managed resources.
    /// </summary>
    /// <param name="disposing">
    /// true to release both managed and unmanaged resources; <see langword="false"/>
    /// to release only unmanaged resources.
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
    /// Paints the background only when there is no image.
    /// </summary>
    /// <param name="e">The <see cref="System.Windows.Forms.PaintEventArgs"/> instance containing the event data.</param>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
        // While an image is set, background painting is skipped, because OnPaint fills the
        // background itself and this avoids a flash.
        if (this.image == null)
        {
            base.OnPaintBackground(e);
        }
    }
    
    protected override void OnPaint(PaintEventArgs e)
    {
        // Nothing to draw for an empty clip rectangle, and a zero-size Bitmap would throw.
        if ((e.ClipRectangle.Width <= 0) ||
            (e.ClipRectangle.Height <= 0))
        {
            return;
        }

        if (this.image==null)
        {
            return;
        }
        // Create the flicker free drawing surface                        
        var memoryBitmap = new Bitmap(e.ClipRectangle.Width, e.ClipRectangle.Height, e.Graphics);
        Graphics memoryGraphics = Graphics.FromImage(memoryBitmap);
        memoryGraphics.TranslateTransform(-e.ClipRectangle.X, -e.ClipRectangle.Y);
        memoryGraphics.SetClip(e.ClipRectangle);
        using (var backBrush = new SolidBrush(this.BackColor))
        {
            memoryGraphics.FillRectangle(backBrush, this.ClientRectangle);
        }

        var attributes = new ImageAttributes();
        var colorMatrix = new ColorMatrix();
        colorMatrix.Matrix00 = 1.0f;
        colorMatrix.Matrix11 = 1.0f;
        colorMatrix.Matrix22 = 1.0f;
        // The alpha multiplier is opacity, which the timer drives from 1 to 255, scaled into
        // the 0..1 range the matrix expects.
        colorMatrix.Matrix33 = this.opacity / 255.0f;
        colorMatrix.Matrix44 = 1.0f;
        attributes.SetColorMatrix(colorMatrix);
        memoryGraphics.DrawImage(this.image, new Rectangle(0, 0, this.image.Width, this.image.Height), 0, 0, this.image.Width,
                              this.image.Height, GraphicsUnit.Pixel, attributes);

        // Drawing the off-screen bitmap in one call avoids flicker; the bitmap and attributes are
        // disposed afterwards.
        e.Graphics.DrawImageUnscaled(memoryBitmap, e.ClipRectangle.X, e.ClipRectangle.Y);
        memoryGraphics.Dispose();
        memoryBitmap.Dispose();
        attributes.Dispose();
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new Container();
        this.fadeTimer = new Timer(this.components);
        this.fadeTimer.Interval = 30;
        this.fadeTimer.Tick += this.OnTimerTick;
        this.Name = "FadeBox";
        this.Size = new Size(480, 344);
    }

    /// <summary>
    /// Advances the fade by one step.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnTimerTick(object sender, EventArgs e)
    {
        // One step per 30 ms tick; a full run from 1 to 255 takes 255 ticks, about 7.7 seconds.
        this.opacity += this.fadeStep;
        if (this.opacity > 0 && this.opacity <= 255)
        {
            this.Invalidate();
        }
        else
        {
            // Clamp back into 1..255, then stop the timer and raise the completed event exactly
            // once.
            if (this.opacity < 1)
            {
                this.opacity = 1;
            }

            if (this.opacity > 255)
            {
                this.opacity = 255;
            }

            this.Invalidate();
            this.fadeTimer.Enabled = false;
            this.RaiseFadeCompleted();
        }
    }

    /// <summary>
    /// Fades the image out.
    /// </summary>
    public void FadeOut()
    {
        this.opacity = 255;
        this.fadeStep = -1;
        this.fadeTimer.Enabled = true;
    }

    /// <summary>
    /// Fades the image in.
    /// </summary>
    public void FadeIn()
    {
        this.opacity = 1;
        this.fadeStep = 1;
        this.fadeTimer.Enabled = true;
    }
}
