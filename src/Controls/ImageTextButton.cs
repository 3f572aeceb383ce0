/*
 * A button that draws an image near its left edge and a title string to the right of it, and sets
 * its own width to fit that text. Setting TitleText recomputes the width through the UpdateWidth
 * override. Painting lets the base draw first, then draws the text in a colour chosen from the
 * inherited mouse-state flags.
 */
using Zenvitor.WatermarkRemover.Drawing;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Zenvitor.WatermarkRemover.Controls
{
    public class ImageTextButton : ImageButton
    {
        /// <summary>
        /// Horizontal gap in pixels, scaled once along X. It is used both as the margin before the
        /// image and as the gap between image and text.
        /// </summary>
        private static readonly int spacing = DpiHelper.GetScaledValue(4, ScaleXY.X);

        private string titleText = "";
        public string TitleText
        {
            get { return titleText; }
            set
            {
                // Width is recomputed and a repaint requested only when the text really changes.
                if (titleText != value)
                {
                    titleText = value;
                    UpdateWidth();
                }
            }
        }

        public Color NormalTextColor { set; get; } = Color.FromArgb(51, 51, 51);

        public Color HoverTextColor { set; get; } = Color.FromArgb(26, 135, 254);

        public Color DownTextColor { set; get; } = Color.FromArgb(0, 135, 220);

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (!string.IsNullOrEmpty(TitleText))
            {
                // Alpha 128 when disabled draws the text at half opacity. The RGB part comes from
                // GetTextColor.
                using (Brush b = new SolidBrush(Color.FromArgb(this.Enabled ? 255 : 128, GetTextColor())))
                {
                    // The text box starts just past the left margin and the image. It is as wide
                    // as the whole control, and the text is left-aligned and vertically centred in
                    // it.
                    e.Graphics.DrawString(TitleText, this.Font, b, new RectangleF(spacing + this.ImageSize.Width, 0, this.Width, this.Height), StrFormat.VCenteredHLeft);
                }
            }
        }

        protected override void UpdateWidth()
        {
            // Measured without a window handle: one made before the parent's is left outside it under Mono.
            Size s = TextRenderer.MeasureText(titleText, this.Font);
            // Margin, image, gap, then text. For example, spacing 4, image 16 and text 40 give a
            // width of 64.
            this.Width = spacing + this.ImageSize.Width + spacing + s.Width;
            Invalidate();
        }

        protected override Rectangle GetImageRect()
        {
            // The image is centred vertically. For example, height 30 and image 16 put its top at
            // 7.
            return new Rectangle(spacing, (this.Height - this.ImageSize.Height) / 2, ImageSize.Width, ImageSize.Height);
        }

        private Color GetTextColor()
        {
            // The pressed state wins over hover, and hover wins over normal.
            if (!MouseIsDown)
            {
                if (!MouseIsOn)
                {
                    return NormalTextColor;
                }
                else
                {
                    return HoverTextColor;
                }
            }
            else
            {
                return DownTextColor;
            }
        }

        #region Component Designer generated code
        private IContainer components;
        public ImageTextButton()
        {
            InitializeComponent();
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
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "ImageTextButton";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
