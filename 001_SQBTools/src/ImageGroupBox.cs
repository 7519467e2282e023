/*
 * Draws a group box header made of an optional image and the caption, followed by one horizontal
 * rule out to the right edge. No frame is drawn around the contents. The constructor switches to
 * user painting so that OnPaint replaces the stock look, and it takes the caption colour from the
 * visual style when one is defined. OnPaint carries a running x offset through DrawImage, which
 * draws at that offset and returns it moved past the image. Image and rule share one vertical
 * centre line, middle.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

internal class ImageGroupBox : GroupBox
{
    private readonly VisualStyleRenderer m_Renderer;
    private Image m_Image;
    private TextImageRelation m_ImageRelation = TextImageRelation.TextBeforeImage;
    private Color m_TextColor = SystemColors.ControlText;

    public ImageGroupBox()
    {
        // Default padding keeps child controls clear of the header row and the edges. Docking to
        // the top stacks several boxes vertically.
        Padding = new Padding(12, 9, 12, 12);
        Dock = DockStyle.Top;
        // With both styles set, background and foreground are painted from WM_PAINT, and OnPaint
        // supplies the foreground in place of the stock group box frame. Clearing Selectable keeps
        // the box from taking focus.
        SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        SetStyle(ControlStyles.UserPaint, true);
        SetStyle(ControlStyles.Selectable, false);

        if (Application.RenderWithVisualStyles && VisualStyleRenderer.IsSupported)
        {
            VisualStyleElement element = VisualStyleElement.Button.GroupBox.Normal;
            // If the element is not defined, m_Renderer stays null and the caption keeps
            // SystemColors.ControlText.
            if (VisualStyleRenderer.IsElementDefined(element))
            {
                m_Renderer = new VisualStyleRenderer(element);
                m_TextColor = m_Renderer.GetColor(ColorProperty.TextColor);
            }
        }
    }

    // draws the image, offset by the specified distances
    private int DrawImage(PaintEventArgs e, int x, int middle)
    {
        if (Image != null)
        {
            Size imageSize = DpiScaler.ScaleSize(Image);
            // The image is centred on middle but clamped to the top. For example, middle 8 and a
            // scaled height of 16 give y = 8 - 17/2 = 0, while middle 4 gives -4, which is raised
            // to 0.
            Rectangle bounds = new Rectangle(x, Math.Max(0, middle - (imageSize.Height + 1) / 2), imageSize.Width, imageSize.Height);
            if (Enabled)
            {
                e.Graphics.DrawImage(Image, bounds);
            }
            else
            {
                e.Graphics.DrawImage(Image, bounds, 0, 0, Image.Width, Image.Height, GraphicsUnit.Pixel, HelpImageTools.GetDisabledAttributes());
            }
            // Leaves a scaled 3-pixel gap between the image and whatever is drawn next.
            x += bounds.Width + DpiScaler.ScaleLength(3);
        }
        return x;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        // WordBreak, together with a proposed size equal to the whole control, lets long captions
        // wrap. The Preserve flags keep e.Graphics clipping and translation in force while drawing
        // text.
        TextFormatFlags flags = TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform;

        Size proposedSize = new Size(Width, Height);
        Color textColor = Enabled ? m_TextColor : SystemColors.GrayText;
        Pen linePen = Enabled ? SystemPens.ControlDark : SystemPens.GrayText;

        // the x and y offset for the image (and start for the text)
        int x = 0;
        // to account for the image being taller than the text
        int middle = Font.Height / 2;
        // middle is the larger of half the font height and half the unscaled image height. For
        // example, a 13-pixel font gives 6, and a 16-pixel image raises it to 8.
        if (Image != null && Image.Height / 2 > middle)
        {
            middle = Image.Height / 2;
        }

        // the image goes before the text
        if (ImageRelation == TextImageRelation.ImageBeforeText)
        {
            x = DrawImage(e, x, middle);
        }

        if (Text.Length > 0)
        {
            // draw the text
            Size textSize = TextRenderer.MeasureText(e.Graphics, Text, Font, proposedSize, flags);
            // The text top is always at y 0; only the image and the rule use middle.
            Rectangle textBounds = new Rectangle(x, 0, textSize.Width, textSize.Height);

            // the image goes on top of (and aligned to the middle of) the text
            if (Image != null && ImageRelation == TextImageRelation.Overlay)
            {
                // Centres the image over the text: a text width of 60 and an image width of 16
                // draw it at x + 22. The returned offset is discarded, so x then moves only by the
                // text width.
                DrawImage(e, x + (textSize.Width - Image.Width) / 2, middle);
            }
            TextRenderer.DrawText(e.Graphics, Text, Font, textBounds, textColor, flags);
            x += textSize.Width;
        }
        else if (ImageRelation == TextImageRelation.Overlay)
        {
            // force an image to be drawn if there's no text
            x = DrawImage(e, x, middle);
        }
        // the image goes after the text
        if (ImageRelation == TextImageRelation.TextBeforeImage)
        {
            x = DrawImage(e, x, middle);
        }

        // draw the line
        switch (FlatStyle)
        {
            // Popup draws a light line at middle and a dark line one pixel above it for an etched
            // rule. Every other style draws one line, grey when the box is disabled.
            case FlatStyle.Popup:
                {
                    e.Graphics.DrawLine(SystemPens.ControlLight, x, middle, Width, middle);
                    e.Graphics.DrawLine(SystemPens.ControlDark, x, middle - 1, Width, middle - 1);
                    break;
                }
            default:
                {
                    e.Graphics.DrawLine(linePen, x, middle, Width, middle);
                    break;
                }
        }
    }

    public Image Image
    {
        [DebuggerStepThrough]
        get
        {
            return m_Image;
        }
        set
        {
            m_Image = value;
        }
    }

    public TextImageRelation ImageRelation
    {
        get
        {
            return m_ImageRelation;
        }
        set
        {
            m_ImageRelation = value;
        }
    }

    public Color TextColor
    {
        get
        {
            return m_TextColor;
        }
        set
        {
            m_TextColor = value;
        }
    }
}
