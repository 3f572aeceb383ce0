/*
 * Draws one of three images centred in the control, picked from the mouse state and IsChecked, and
 * a dimmed normal image while disabled. The mouse overrides keep two flags that subclasses can
 * read but not set. Each change invalidates the control so that OnPaint redraws. Subclasses can
 * move the image by overriding GetImageRect.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvitor.WatermarkRemover.Controls
{
    /// <summary>
    /// A button drawn from three images: normal, hover, and down (also while checked). Disabled,
    /// the normal image is drawn dimmed.
    /// </summary>
    public class ImageButton : UserControl
    {
        public ImageButton()
        {
            // SupportsTransparentBackColor lets the control take a transparent BackColor, so the
            // parent shows around the image.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
        }

        public Image ImageNormal { get; set; }

        public Image ImageHover { get; set; }

        public Image ImageDown { get; set; }

        /// <summary>
        /// Every image is drawn at this size, whatever the bitmap's own size, because DrawImage
        /// scales it into the rectangle.
        /// </summary>
        private Size imageSize = new Size(16, 16);
        public Size ImageSize
        {
            get { return imageSize; }
            set { imageSize = value; Invalidate(); }
        }

        private bool isChecked;
        public bool IsChecked
        {
            get { return isChecked; }
            // Redraws only when the value really changes.
            set { if (isChecked != value) { isChecked = value; Invalidate(); } }
        }

        [Browsable(false)]
        protected bool MouseIsOn { get; private set; }

        [Browsable(false)]
        protected bool MouseIsDown { get; private set; }

        public void SetImages(Image normal, Image hover, Image down)
        {
            ImageNormal = normal;
            ImageHover = hover;
            ImageDown = down;
            Invalidate();
        }

        protected virtual void UpdateWidth()
        {
        }

        protected virtual Rectangle GetImageRect()
        {
            // Example: a 16x16 image in a 40x30 control is placed at (12, 7).
            return new Rectangle((Width - ImageSize.Width) / 2, (Height - ImageSize.Height) / 2, ImageSize.Width, ImageSize.Height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var rect = GetImageRect();
            // While disabled, only ImageNormal is used, and the mouse and check state are ignored.
            if (!Enabled)
            {
                if (ImageNormal != null)
                    e.Graphics.DrawImage(ImageNormal, rect, 0, 0, ImageNormal.Width, ImageNormal.Height, GraphicsUnit.Pixel, DisableMask.DisabledImgAttr);
                return;
            }
            // Pressed or checked outranks hover, which outranks normal; if the chosen state has no
            // image, nothing is drawn and no other image is used instead.
            var image = MouseIsDown || IsChecked ? ImageDown : MouseIsOn ? ImageHover : ImageNormal;
            if (image != null) e.Graphics.DrawImage(image, rect);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            MouseIsOn = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            MouseIsOn = false;
            // Leaving clears the pressed flag too, so dragging off while pressed returns to the
            // normal image.
            MouseIsDown = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only a left press counts as down.
            MouseIsDown = e.Button == MouseButtons.Left;
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            MouseIsDown = false;
            Invalidate();
            base.OnMouseUp(e);
        }
    }
}
