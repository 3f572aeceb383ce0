/*
 * Paints one queued video as a tile: the thumbnail below a small scaled top margin, the file name
 * without extension under it, and, while Progress is non-empty, a translucent strip with the
 * progress text over the thumbnail's lower third. Changing BackImage or Progress repaints the
 * tile, and the close button raises Close.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Zenvitor.CommUtilities;

namespace Zenvitor.WatermarkRemover.Controls
{
    public partial class VideoCtrl : UserControl
    {
        /// <summary>
        /// Starts with an empty handler, so the click handler can raise it even when nobody has
        /// subscribed.
        /// </summary>
        public event EventHandler<EventArgs> Close = (c, e) => { };

        public Image BackImage
        {
            get { return backImage; }
            set
            {
                // Repaints only when a different image reference is assigned.
                if (backImage != value)
                {
                    backImage = value;
                    Invalidate();
                }
            }
        }

        public string FilePath
        {
            get { return filePath; }
            set
            {
                // A null path is ignored, keeping the previous path and tooltip.
                if (value != null)
                {
                    filePath = value;
                    toolTip.SetToolTip(this, filePath);
                }
            }
        }

        public string Progress
        {
            get { return progress; }
            set
            {
                // An empty or null value still repaints, which removes the overlay.
                if (progress != value)
                {
                    progress = value;
                    Invalidate();
                }
            }
        }

        public Size imageSize = DpiHelper.GetScaledSize(65, 48);
        private static Brush backBrush = new SolidBrush(Color.FromArgb(99, 51, 51, 51));
        /// <summary>
        /// Shared by all tiles; each constructor sets the same centring on it.
        /// </summary>
        private static StringFormat txtFormat = new StringFormat();
        private Image backImage;
        private string filePath;
        private string progress;

        public VideoCtrl()
        {
            InitializeComponent();
            imgBtnClose.SetImages(ResMgr.Table.Delete, ResMgr.Table.DeleteHover, ResMgr.Table.DeleteDown);
            imgBtnClose.ImageSize = DpiHelper.GetScaledSize(15, 15);
            // Flush with the top-right corner; the Top and Right anchor keeps it there on resize.
            imgBtnClose.Location = new Point(this.Right - imgBtnClose.Width, 0);

            txtFormat.Alignment = StringAlignment.Center;
            txtFormat.LineAlignment = StringAlignment.Center;
        }

        private void imgBtnClose_Click(object sender, EventArgs e)
        {
            Close(this, EventArgs.Empty);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            int titleSplitHeight = DpiHelper.GetScaledValue(7, ScaleXY.Y);
            Rectangle rectImage = new Rectangle(0, titleSplitHeight, imageSize.Width, imageSize.Height);
            e.Graphics.DrawImage(BackImage, rectImage);

            //draw filename
            if (!string.IsNullOrEmpty(filePath))
            {
                string fileName = System.IO.Path.GetFileNameWithoutExtension(filePath);
                // The name box matches the thumbnail's width and is a third of the tile's height.
                Rectangle rectText = new Rectangle(0, rectImage.Bottom, imageSize.Width, this.ClientRectangle.Height / 3);
                e.Graphics.DrawString(fileName, Fonts.Font12, Brushes.Black, rectText, txtFormat);
            }

            //processing
            if (!string.IsNullOrEmpty(Progress))
            {
                // The strip covers the thumbnail's lower third: with a 48-pixel-high image it is
                // the bottom 16 pixels.
                Rectangle rectBack = new Rectangle(0, rectImage.Bottom - rectImage.Height / 3, rectImage.Width, rectImage.Height / 3);
                e.Graphics.FillRectangle(backBrush, rectBack);
                Rectangle rectProgText = new Rectangle(rectImage.Left, rectImage.Top + rectImage.Height * 2 / 3, rectImage.Width, rectImage.Height / 3);
                e.Graphics.DrawString(Progress, Fonts.Font12, Brushes.White, rectProgText, StrFormat.BothCentered);
            }
        }
    }
}
