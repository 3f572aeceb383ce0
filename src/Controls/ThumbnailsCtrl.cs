using System.Drawing;
using System.Windows.Forms;

namespace Zenvitor.WatermarkRemover.Controls
{
    /// <summary>A video's tile in ThumbnailList: a VideoCtrl whose thumbnail is framed while selected.</summary>
    public class ThumbnailsCtrl : VideoCtrl
    {
        private static readonly Pen selectedPen = new Pen(Color.FromArgb(0, 156, 255), 2);

        /// <summary>The thumbnail's size, which ThumbnailList asks for before it makes a tile.</summary>
        public static Size ImageSize => DpiHelper.GetScaledSize(65, 48);

        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    Invalidate();
                }
            }
        }

        public ThumbnailsCtrl()
        {
            Cursor = Cursors.Hand;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (IsSelected)
            {
                e.Graphics.DrawRectangle(selectedPen, 1, DpiHelper.GetScaledValue(7, ScaleXY.Y) + 1, ImageSize.Width - 2, ImageSize.Height - 2);
            }
        }
    }
}
