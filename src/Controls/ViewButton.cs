using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvitor.WatermarkRemover.Controls
{
    /// <summary>
    /// A tab button: its image above its title. It draws the selected image while selected (or
    /// pressed), the hover image under the mouse, otherwise the normal image.
    /// </summary>
    public class ViewButton : ImageButton
    {
        private static readonly StringFormat titleFormat = new StringFormat { Alignment = StringAlignment.Center };

        public Image ImageSelected
        {
            get { return ImageDown; }
            set { ImageDown = value; }
        }

        public bool IsSelected
        {
            get { return IsChecked; }
            set { IsChecked = value; }
        }

        private string title = "";
        public string Title
        {
            get { return title; }
            set { title = value ?? ""; Invalidate(); }
        }

        public int ImageTextSpacing { get; set; }

        /// <summary>Takes the images in the order normal, selected, hover.</summary>
        public new void SetImages(Image normal, Image selected, Image hover)
        {
            base.SetImages(normal, hover, selected);
        }

        protected override Rectangle GetImageRect()
        {
            int textHeight = TextRenderer.MeasureText(Title, Font, new Size(Width, 0), TextFormatFlags.WordBreak).Height;
            int top = Math.Max(0, (Height - ImageSize.Height - ImageTextSpacing - textHeight) / 2);
            return new Rectangle((Width - ImageSize.Width) / 2, top, ImageSize.Width, ImageSize.Height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int top = GetImageRect().Bottom + ImageTextSpacing;
            using (var brush = new SolidBrush(IsSelected || MouseIsOn ? Color.FromArgb(0, 156, 255) : Color.FromArgb(51, 51, 51)))
            {
                e.Graphics.DrawString(Title, Font, brush, new RectangleF(0, top, Width, Height - top), titleFormat);
            }
        }
    }
}
