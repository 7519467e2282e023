/*
 * Paints a group box as its caption followed by a horizontal line running from the caption's end
 * to the control's right edge, with no frame; it repaints fully on resize and cannot take focus.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalriLio.Shared.Controls.LineDividerGroup
{
    /// <summary>
    /// A group box drawn as a caption followed by a rule to the right edge, with no border box.
    /// </summary>
    internal class LineDividerGroupBox : GroupBox
    {
        public LineDividerGroupBox()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.Selectable, false);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            TextFormatFlags flags = TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform;
            int x = 0;
            // The line sits half a font height down, so with a 13-pixel font it is drawn at y 6,
            // level with the caption's middle.
            int middle = Font.Height / 2;

            if (Text.Length > 0)
            {
                Size textSize = TextRenderer.MeasureText(e.Graphics, Text, Font, new Size(Width, Height), flags);
                TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(x, 0, textSize.Width, textSize.Height), Enabled ? ForeColor : SystemColors.GrayText, flags);
                x += textSize.Width;
            }
            // With empty Text, x stays 0 and the line spans the full width; a disabled box uses
            // GrayText for both caption and line.
            e.Graphics.DrawLine(Enabled ? SystemPens.ControlDark : SystemPens.GrayText, x, middle, Width, middle);
        }
    }
}
