/*
 * A flat progress bar control whose Value, clamped to 0 through 100, decides how much of a
 * three-color gradient stays uncovered. When Value is above zero, the paint handler draws the full
 * gradient, start to mid on the left half and mid to end on the right, then adds four light lines
 * near the top. It then covers the unfinished right part with the system control color and finally
 * draws a gray border. Setting Value invalidates the control so it repaints. Double buffering,
 * turned on in the constructor, keeps these layered fills from flickering.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace WindowsApplication2
{
    public class sqbProgressBar : UserControl
    {
        private Color m_startColor;
        private Color m_midColor;
        private Color m_endColor;
        private int m_Value = 0;
        private System.ComponentModel.IContainer components = null;

        public sqbProgressBar()
        {
            InitializeComponent();
            m_Value = 0;
            // The default colors run red, yellow, green from left to right.
            m_startColor = Color.Red;
            m_midColor = Color.Yellow;
            m_endColor = Color.Green;
            this.DoubleBuffered = true;
            this.Invalidate();
        }

        /// <summary>
        /// None of the three color setters invalidates the control, so a new color appears only at
        /// the next repaint.
        /// </summary>
        public Color StartColor
        {
            get { return m_startColor; }
            set { m_startColor = value; }
        }

        public Color MidColor
        {
            get { return m_midColor; }
            set { m_midColor = value; }
        }

        public Color EndColor
        {
            get { return m_endColor; }
            set { m_endColor = value; }
        }

        public int Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                // Out-of-range values are clamped, so 150 becomes 100 and -5 becomes 0. Every set
                // triggers a repaint, even when the value is unchanged.
                m_Value = value;
                if (m_Value < 0)
                    m_Value = 0;
                else if (m_Value > 100)
                    m_Value = 100;
                this.Invalidate();
            }
        }

        private void sqbProgressBar_Paint(object sender, PaintEventArgs e)
        {
            // One rectangle is reused for every fill. Its Y and Height stay at 0 and full height
            // until the border step.
            Rectangle vBarRectangle = new Rectangle(0, 0, this.Width, this.Height);
            vBarRectangle.Width = vBarRectangle.Width / 2;
            Brush vBrush;

            if (m_Value > 0)
            {
                // The right half is drawn first, with the mid to end colors.
                vBarRectangle.X = vBarRectangle.Width;
                using (vBrush = new LinearGradientBrush(vBarRectangle, m_midColor, m_endColor, LinearGradientMode.Horizontal))
                {
                    e.Graphics.FillRectangle(vBrush, vBarRectangle);
                }

                vBarRectangle.X = 0;
                // The left half is widened by one pixel so it overlaps the seam where the two
                // gradients meet.
                vBarRectangle.Width += 1;

                using (vBrush = new LinearGradientBrush(vBarRectangle, m_startColor, m_midColor, LinearGradientMode.Horizontal))
                {
                    e.Graphics.FillRectangle(vBrush, vBarRectangle);
                }

                // Four one-pixel white lines on rows 1 to 4, with alpha 64, 228, 128 and 64, form
                // a highlight band.
                int y = 1;
                using (Pen vBorderPen = new Pen(Color.FromArgb(64, 255, 255, 255)))
                {
                    vBorderPen.Width = 1F;
                    e.Graphics.DrawLine(vBorderPen, 0, y, this.Width, y);
                }
                y += 1;

                using (Pen vBorderPen = new Pen(Color.FromArgb(228, 255, 255, 255)))
                {
                    vBorderPen.Width = 1F;
                    e.Graphics.DrawLine(vBorderPen, 0, y, this.Width, y);
                }
                y += 1;

                using (Pen vBorderPen = new Pen(Color.FromArgb(128, 255, 255, 255)))
                {
                    vBorderPen.Width = 1F;
                    e.Graphics.DrawLine(vBorderPen, 0, y, this.Width, y);
                }
                y += 1;

                using (Pen vBorderPen = new Pen(Color.FromArgb(64, 255, 255, 255)))
                {
                    vBorderPen.Width = 1F;
                    e.Graphics.DrawLine(vBorderPen, 0, y, this.Width, y);
                }
            }
            // The width to cover comes from the unfinished percentage. With Width 281 and Value
            // 40, (int)(281 * 0.6) is 168, so the cover starts at X 113. At Value 0 the whole
            // width is covered, and at 100 nothing is.
            int vGrayWidth = (int)(this.Width * ((100 - m_Value) / (double)100));
            if (vGrayWidth > 0)
            {
                vBarRectangle.X = this.Width - vGrayWidth;
                vBarRectangle.Width = vGrayWidth;
                using (vBrush = new SolidBrush(SystemColors.Control))
                {
                    e.Graphics.FillRectangle(vBrush, vBarRectangle);
                }
            }
            // The border is drawn last so it sits on top of all fills. Width and height are
            // reduced by one because DrawRectangle outlines one pixel beyond the given size.
            using (Pen vBorderPen = new Pen(Color.Gray))
            {
                vBarRectangle.X = 0;
                vBarRectangle.Width = this.ClientRectangle.Width - 1;
                vBarRectangle.Y = 0;
                vBarRectangle.Height = this.ClientRectangle.Height - 1;
                e.Graphics.DrawRectangle(vBorderPen, vBarRectangle);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // sqbProgressBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "sqbProgressBar";
            this.Size = new System.Drawing.Size(281, 22);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.sqbProgressBar_Paint);
            this.ResumeLayout(false);
        }
    }
}
