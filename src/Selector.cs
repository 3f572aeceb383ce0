/*
 * Models one rectangular selection whose position and size are stored as fractions of OwnerSize
 * and converted to pixels on every read. Drawing, button placement and hit-testing all derive from
 * ActualBounds. Changing OwnerSize therefore rescales the selection without touching the
 * fractions. Draw paints a translucent fill, four corner marks and a red cross. IsPointInGripper
 * and GetResizeDirection test the same len-by-len corner squares to classify a pointer as on a
 * corner, inside elsewhere, or outside.
 */
using System;
using System.Drawing;

namespace Zenvitor.WatermarkRemover
{
    class Selector
    {
        /// <summary>
        /// None means outside ActualBounds, and All means inside but off every corner square. The
        /// four corner values name which corner square was hit.
        /// </summary>
        public enum ResizeDirection
        {
            None,
            LeftTop,
            RightTop,
            LeftBottom,
            RightBottom,
            All
        }

        private static readonly Pen buttonPen = Pens.Red;
        private static readonly Pen gripperPen = Pens.White;
        /// <summary>
        /// This fill is shared by every selector. Alpha 130 of 255 keeps whatever lies under the
        /// selection visible.
        /// </summary>
        private static readonly Brush backBrush = new SolidBrush(Color.FromArgb(130, 179, 80, 114));
        /// <summary>
        /// The side length of each corner mark and of each corner hit square, in pixels after DPI
        /// scaling.
        /// </summary>
        private static readonly int gripperLength = DpiHelper.GetScaledValue(8);
        private static readonly Size buttonSize = DpiHelper.GetScaledSize(8, 8);
        private static readonly Size buttonCheckSize = DpiHelper.GetScaledSize(8, 8);
        /// <summary>
        /// A selection smaller than this in either pixel dimension fails SizeValid and is not
        /// drawn.
        /// </summary>
        public static Size MinActualSize { get; } = DpiHelper.GetScaledSize(8, 8);

        public Size OwnerSize { get; set; }
        public RectangleF Bounds => new RectangleF(Left, Top, Width, Height);
        public Rectangle ActualBounds => new Rectangle(ActualLeft, ActualTop, ActualWidth, ActualHeight);
        /// <summary>
        /// Left, Top, Width and Height are fractions of OwnerSize, not pixels. For example, Left
        /// 0.25 with OwnerSize.Width 800 gives ActualLeft 200.
        /// </summary>
        public float Left { get; set; }
        public float Top { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        /// <summary>
        /// The int cast truncates toward zero, so a product of 199.9 becomes 199.
        /// </summary>
        public int ActualLeft => (int)(Left * OwnerSize.Width);
        public int ActualTop => (int)(Top * OwnerSize.Height);
        public int ActualWidth => (int)(Width * OwnerSize.Width);
        public int ActualHeight => (int)(Height * OwnerSize.Height);
        public Rectangle ButtonRect
        {
            get
            {
                Rectangle rect = ActualBounds;
                // Rectangle.IsEmpty is true only when X, Y, Width and Height are all zero, so a
                // zero-size rectangle at a nonzero position still yields a button.
                if (rect.IsEmpty) return Rectangle.Empty;
                // Places the button on the top edge, just left of the top-right corner mark. With
                // Right 300, gripperLength 8 and width 8, its X is 284.
                return new Rectangle(rect.Right - gripperLength - buttonSize.Width, rect.Top, buttonSize.Width, buttonSize.Height);
            }
        }
        /// <summary>
        /// 实际上是点击"仅去除选中水印"
        /// </summary>
        public Rectangle CheckRect
        {
            get
            {
                Rectangle rect = ActualBounds;
                if (rect.IsEmpty) return Rectangle.Empty;
                // Starts gripperLength inside the bottom-right corner and extends past it. With an
                // 8 by 8 check size and gripperLength 8 it spans 16 pixels, the last 8 lying
                // outside the selection.
                return new Rectangle(rect.Right - gripperLength, rect.Bottom - gripperLength, buttonCheckSize.Width + gripperLength, buttonCheckSize.Height + gripperLength);
            }
        }

        string str = LangEx.Get("UsingAllPic");
        /// <summary>
        /// 水印大小是否合法, 就是说是不是打不开水印选择框
        /// </summary>
        public bool SizeValid => (ActualBounds.Width >= MinActualSize.Width && ActualBounds.Height >= MinActualSize.Height);

        public void Draw(Graphics graphics)
        {
            // Returning here hides the fill, the corner marks and the cross together.
            if (SizeValid == false) return;
            graphics.FillRectangle(backBrush, ActualBounds);  

            // 四个角的线
            {
                int left = ActualLeft;
                int top = ActualTop;
                // right and bottom lie one pixel past the last filled pixel, so the right and
                // bottom corner lines sit just outside the fill.
                int right = ActualLeft + ActualWidth;
                int bottom = ActualTop + ActualHeight;
                int len = gripperLength;
                // Each call draws an L of two len-long strokes meeting at one corner, in the order
                // top-left, top-right, bottom-right, bottom-left.
                graphics.DrawLines(gripperPen, new Point[] { new Point(left, top + len), new Point(left, top), new Point(left + len, top) });
                graphics.DrawLines(gripperPen, new Point[] { new Point(right - len, top), new Point(right, top), new Point(right, top + len) });
                graphics.DrawLines(gripperPen, new Point[] { new Point(right, bottom - len), new Point(right, bottom), new Point(right - len, bottom) });
                graphics.DrawLines(gripperPen, new Point[] { new Point(left, bottom - len), new Point(left, bottom), new Point(left + len, bottom) });
            }

            var buttonRect = ButtonRect;
            // The two diagonals draw an X corner to corner across ButtonRect.
            graphics.DrawLine(buttonPen, buttonRect.Left, buttonRect.Top, buttonRect.Right, buttonRect.Bottom);
            graphics.DrawLine(buttonPen, buttonRect.Right, buttonRect.Top, buttonRect.Left, buttonRect.Bottom);
        }

        /// <summary>
        /// 判断点是否位于选区的四个角的范围内
        /// </summary>
        public bool IsPointInGripper(Point pt)
        {
            // Each test uses half-open ranges, so a corner square covers len pixels inward from
            // the edge and excludes the right and bottom coordinates themselves.
            int left = ActualLeft;
            int top = ActualTop;
            int right = ActualLeft + ActualWidth;
            int bottom = ActualTop + ActualHeight;
            int len = gripperLength;
            if (pt.X >= left && pt.X < left + len && pt.Y >= top && pt.Y < top + len)
            {
                return true;
            }
            else if (pt.X >= right - len && pt.X < right && pt.Y >= bottom - len && pt.Y < bottom)
            {
                return true;
            }
            else if (pt.X >= left && pt.X < left + len && pt.Y >= bottom - len && pt.Y < bottom)
            {
                return true;
            }
            else if (pt.X >= right - len && pt.X < right && pt.Y >= top && pt.Y < top + len)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取当前鼠标位置可调节大小的位置
        /// </summary>
        public ResizeDirection GetResizeDirection(Point mousePoint)
        {
            // Contains is half-open too, so a point exactly on the right or bottom coordinate
            // returns None.
            if (ActualBounds.Contains(mousePoint) == false)
            {
                return ResizeDirection.None;
            }
            int left = ActualLeft;
            int top = ActualTop;
            int right = ActualLeft + ActualWidth;
            int bottom = ActualTop + ActualHeight;
            int len = gripperLength;
            Point pt = mousePoint;
            // The tests run in this order, so when the selection is narrower than twice len,
            // overlapping squares resolve to LeftTop first, then RightBottom. For example, width
            // 10 and len 8 put x 5 in both the left and the right ranges.
            if (pt.X >= left && pt.X < left + len && pt.Y >= top && pt.Y < top + len)
            {
                return ResizeDirection.LeftTop;
            }
            else if (pt.X >= right - len && pt.X < right && pt.Y >= bottom - len && pt.Y < bottom)
            {
                return ResizeDirection.RightBottom;
            }
            else if (pt.X >= left && pt.X < left + len && pt.Y >= bottom - len && pt.Y < bottom)
            {
                return ResizeDirection.LeftBottom;
            }
            else if (pt.X >= right - len && pt.X < right && pt.Y >= top && pt.Y < top + len)
            {
                return ResizeDirection.RightTop;
            }
            else
            {
                // Any other point inside the bounds counts as the whole selection.
                return ResizeDirection.All;
            }
        }
    }
}
