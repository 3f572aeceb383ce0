/*
 * Provides the base for drawable overlay elements: virtual Draw and mouse handlers that do
 * nothing, plus helpers that convert between content pixels and coordinates stored as fractions of
 * size. Subclasses override the handlers to build their shape from mouse input. They read the
 * content size through Parent and mark themselves finished with DrawingEnded. IsValid is false
 * here, so a plain Element never counts as a usable shape.
 */
using System.Drawing;
using System.Windows.Forms;
using Zenvitor.WatermarkRemover.Controls;

namespace Zenvitor.WatermarkRemover.Drawing
{
    /// <summary>
    /// 绘制操作的基类
    /// </summary>
    public class Element
    {
        /// <summary>
        /// Only subclasses can set this; once it is true, the shape is treated as finished.
        /// </summary>
        public bool DrawingEnded { get; protected set; }
        public bool mouseDownMoving { get; set; }
        public bool mouseDownResizing { get; set; }

        public IElementParent Parent { get; set; }

        public virtual bool IsValid => false;

        public virtual void Draw(Graphics graphics, Size targetSize, bool exporting)
        {

        }

        public virtual void HandleMouseDown(MouseEventArgs e)
        {

        }

        public virtual void HandleMouseMove(MouseEventArgs e)
        {
        }

        public virtual void HandleMouseUp(MouseEventArgs e)
        {
        }

        public virtual void HandleMouseDoubleClick(MouseEventArgs e) { }

        /// <summary>
        /// MemberwiseClone is shallow, so reference fields such as a subclass's point list, pen or
        /// brush are shared between the original and the copy; only Parent is replaced.
        /// </summary>
        public virtual Element Clone(SelectCtrlNew parent)
        {
            Element c = (Element)MemberwiseClone();
            c.Parent = parent;
            return c;
        }

        /// <summary>
        /// 将坐标点从视频坐标系转化为相对坐标系
        /// </summary>
        protected PointF? AbsolutePointToRelative(Point pt)
        {
            // Returns null with no parent or with content of zero size. For example, (200, 50) on
            // 400x100 content becomes (0.5, 0.5).
            var size = Parent?.ContentSize;
            if (size != null && size.Value.Width > 0 && size.Value.Height > 0)
            {
                return new PointF(pt.X / size.Value.Width, pt.Y / size.Value.Height);
            }

            return null;
        }

        /// <summary>
        /// 将坐标点从相对坐标系转化为视频坐标系
        /// </summary>
        protected PointF RelativePointToAbsolute(PointF pt, Size targetSize)
        {
            // This has no range check: (0.5, 0.5) on 800x600 gives (400, 300), and values outside
            // 0 to 1 fall outside the target.
            return new PointF(pt.X * targetSize.Width, pt.Y * targetSize.Height);
        }
    }
}
