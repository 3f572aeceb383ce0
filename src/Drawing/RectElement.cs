/*
 * Defines a translucent rectangle drawn by dragging, kept as left, top, width and height fractions
 * of the content size. The *Act fields hold pixel copies taken at mouse down, which serve as
 * anchors for the current gesture. Before DrawingEnded, a left drag creates the rectangle.
 * Afterwards, mouse down followed by moves either moves or resizes it, based on flags set
 * elsewhere and the resizeDir chosen by GetRectElementOper. Mouse up finishes creation and clears
 * every gesture flag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvitor.WatermarkRemover.Drawing
{
    /// <summary>
    /// These are the results of hit-testing a finished rectangle in GetRectElementOper.
    /// </summary>
    public enum RectElementOper
    {
        RectElementNoneOper = 0,
        RectElementMoveOper, // 元素移动
        RectElementResizeOper,// 元素伸缩
        RectElementCloseOper,// 元素关闭操作
    }

    /// <summary>
    /// None means outside the rectangle, All means inside but away from every corner, and the
    /// others name the corner being dragged.
    /// </summary>
    public enum ResizeDirection
    {
        None = 0,
        LeftTop,
        LeftBottom,
        RightTop,
        RightBottom,
        All
    }

    internal partial class RectElement : Element
    {
        static readonly Pen buttonPen = Pens.Red;
        static readonly Pen gripperPen = Pens.White;
        /// <summary>
        /// This is the same translucent colour used by the brush and polygon elements.
        /// </summary>
        static readonly Brush backBrush = new SolidBrush(Color.FromArgb(130, 179, 80, 114));

        /// <summary>
        /// This is both the length of each corner tick and the gap between the close cross and the
        /// top-right corner.
        /// </summary>
        static readonly int gripperLength = DpiHelper.GetScaledValue(8, ScaleXY.X);
        static readonly Size buttonSize = DpiHelper.GetScaledSize(8, 8);
        static readonly Size buttonCheckSize = DpiHelper.GetScaledSize(8, 8);

        /// <summary>
        /// This sets the width and height of the zone at each corner that counts as a resize
        /// handle.
        /// </summary>
        public static Size MinActualSize { get; } = DpiHelper.GetScaledSize(8, 8);

        private float left;
        private float top;
        private float width;
        private float height;
        /// <summary>
        /// These are pixel copies of the rectangle taken at mouse down; moving and bottom-right
        /// resizing measure the cursor offset from them.
        /// </summary>
        private float leftAct;
        private float topAct;
        private float widthAct;
        private float heightAct;
        private Point mouseDownPoint;
        private ResizeDirection resizeDir;
        private bool isMouseDown;

        /// <summary>
        /// A click without a drag leaves width or height at zero, so the element is invalid and is
        /// not drawn.
        /// </summary>
        public override bool IsValid => Math.Abs(width) > 0 && Math.Abs(height) > 0;

        public bool IsMouseDown
        {
            get { return isMouseDown; }
            set
            {
                if (isMouseDown != value)
                {
                    isMouseDown = value;
                }
            }
        }

        public override void Draw(Graphics graphics, Size targetSize, bool exporting)
        {
            if (!IsValid)
            {
                return;
            }
            if (graphics == null || targetSize.Width <= 0 || targetSize.Height <= 0)
            {
                return;
            }
            // The relative rectangle is scaled to the target, so the same element serves both the
            // screen and the export.
            var actRect = GraphHelper.CreateRectF(left * targetSize.Width,
                                                  top * targetSize.Height, width * targetSize.Width,
                                                  height * targetSize.Height);
            if (exporting)
            {
                graphics.FillRectangle(Brushes.White, actRect);
            }
            else
            {
                DrawRect(graphics, actRect);
                DrawButtonRect(graphics, actRect);
            }
        }

        public override void HandleMouseDown(MouseEventArgs e)
        {
            var size = Parent?.ContentSize;
            // The current rectangle is captured in pixels before anything else, so a following
            // move or resize works from where it started.
            widthAct = size.Value.Width * width;
            heightAct = size.Value.Height * height;
            topAct = size.Value.Height * top;
            leftAct = size.Value.Width * left;
            mouseDownPoint = e.Location;

            // While the shape is still being created, a left click sets the anchor corner.
            // Otherwise, including any other button, it only marks the mouse as down.
            if (!DrawingEnded && e.Button == MouseButtons.Left)
            {
                if (size != null && size.Value.Width > 0 && size.Value.Height > 0)
                {
                    left = mouseDownPoint.X / size.Value.Width;
                    top = mouseDownPoint.Y / size.Value.Height;
                    leftAct = mouseDownPoint.X;
                    topAct = mouseDownPoint.Y;
                }
            }
            else
            {
                IsMouseDown = true;
            }

        }

        public override void HandleMouseMove(MouseEventArgs e)
        {
            var size = Parent?.ContentSize;
            var moveWidth = e.X - mouseDownPoint.X;
            var moveHeight = e.Y - mouseDownPoint.Y;

            if (!DrawingEnded)
            {
                if (size != null && size.Value.Width > 0 && size.Value.Height > 0)
                {
                    // Dragging right or down grows the size from the anchor and clamps it to the
                    // content edge. For example, on 800-wide content, a press at x=700 and a drag
                    // to 900 gives a width of min(100, 200) = 100, which is 0.125.
                    if (moveWidth >= 0)
                    {
                        widthAct = Math.Min(size.Value.Width - mouseDownPoint.X, Math.Max(0, moveWidth));
                    }
                    else
                    {
                        // Dragging left moves the left edge to the cursor, clamped at 0, while the
                        // right edge stays at the anchor. For example, a press at 300 and a drag
                        // to -50 gives left 0 and width 300.
                        leftAct = Math.Max(0, Math.Min(mouseDownPoint.X, e.X));
                        left = Math.Max(0, Math.Min(mouseDownPoint.X, e.X)) / size.Value.Width;
                        widthAct = mouseDownPoint.X - leftAct;
                    }
                    if (moveHeight >= 0)
                    {
                        heightAct = Math.Min(size.Value.Height - mouseDownPoint.Y, Math.Max(0, moveHeight));
                    }
                    else
                    {
                        topAct = Math.Max(0, Math.Min(mouseDownPoint.Y, e.Y));
                        top = Math.Max(0, Math.Min(mouseDownPoint.Y, e.Y)) / size.Value.Height;
                        heightAct = mouseDownPoint.Y - topAct;
                    }

                    width = widthAct / size.Value.Width;
                    height = heightAct / size.Value.Height;
                }
            }
            else
            {
                // Moving or resizing needs a press that HandleMouseDown registered.
                if (!IsMouseDown)
                {
                    return;
                }
                if (mouseDownMoving)
                {
                    // The offset is added to the left edge captured at mouse down and clamped so
                    // the whole rectangle stays inside. For example, with width 800, a widthAct of
                    // 200, a leftAct of 500 and a drag of +200, the result is min(600, 700) = 600,
                    // which is 0.75.
                    left = Math.Min(size.Value.Width - widthAct, Math.Max(0, leftAct + moveWidth)) /
                           size.Value.Width;
                    top = Math.Min(size.Value.Height - heightAct, Math.Max(0, topAct + moveHeight)) /
                          size.Value.Height;
                }
                else if (mouseDownResizing)
                {
                    // These are the opposite edges as fractions; the corners that move the left or
                    // top edge keep them fixed.
                    var oldRight = width + left;
                    var oldBottom = height + top;

                    switch (resizeDir)
                    {
                        case ResizeDirection.LeftTop:
                            {
                                // The dragged corner follows the cursor while the bottom-right
                                // corner stays put. Passing that corner makes the size clamp to 0.
                                left = Math.Min(size.Value.Width, Math.Max(0, e.X)) / size.Value.Width;
                                top = Math.Min(size.Value.Height, Math.Max(0, e.Y)) / size.Value.Height;
                                width = Math.Min(1, Math.Max(0, oldRight - left));
                                height = Math.Min(1, Math.Max(0, oldBottom - top));
                                break;
                            }
                        case ResizeDirection.LeftBottom:
                            {
                                // The left edge follows the cursor while the right edge stays
                                // fixed; the height runs from the unchanged top edge to the
                                // cursor.
                                left = Math.Min(1, Math.Max(0, e.X / size.Value.Width));
                                width = Math.Min(1, Math.Max(0, oldRight - e.X / size.Value.Width));
                                height = Math.Min(1, Math.Max(0, e.Y / size.Value.Height - top));
                                break;
                            }
                        case ResizeDirection.RightTop:
                            {
                                top = Math.Min(1, Math.Max(0, e.Y) / size.Value.Height);
                                // The width grows by the cursor's distance past the old right
                                // edge, so the right edge follows the cursor while the left edge
                                // stays fixed.
                                width = Math.Min(1, Math.Max(0, width + (e.X / size.Value.Width - oldRight)));
                                height = Math.Min(1, Math.Max(0, oldBottom - top));
                                break;
                            }
                        case ResizeDirection.RightBottom:
                            {
                                // The size is measured from the pixel position of the top-left
                                // corner taken at mouse down, so that corner stays fixed.
                                width = Math.Min(1, Math.Max(0, (e.X - leftAct) / size.Value.Width));
                                height = Math.Min(1, Math.Max(0, (e.Y - topAct) / size.Value.Height));
                                break;
                            }
                    }
                }
            }
        }

        public override void HandleMouseUp(MouseEventArgs e)
        {
            var size = Parent?.ContentSize;
            if (DrawingEnded)
            {
                // After a move or resize, the pixel origin is refreshed to the new position; the
                // next mouse down recaptures every pixel field anyway.
                leftAct = left * size.Value.Width;
                topAct = top * size.Value.Height;
            }
            // The first release of any button ends creation, whatever the rectangle's size.
            DrawingEnded = true;//绘制结束
            mouseDownResizing = mouseDownMoving = IsMouseDown = false;
        }

        public bool IsLocationInElementRect(Point p, Size targetSize)
        {

            // This uses the same scaled rectangle as Draw, so hit tests match what the user sees.
            var actRect = GraphHelper.CreateRectF(
                left * targetSize.Width,
                top * targetSize.Height,
                width * targetSize.Width,
                height * targetSize.Height);

            return actRect.Contains(p);
        }

        private void DrawRect(Graphics g, RectangleF rect)
        {
            var gripper = gripperLength;
            var left = rect.Left;
            var top = rect.Top;
            var right = rect.Left + rect.Width;
            var bottom = rect.Top + rect.Height;

            // These draw four L-shaped white ticks, one at each corner, each arm gripperLength
            // long.
            g.DrawLines(gripperPen, new[]
                  {
                    new PointF(left, top + gripper),
                    new PointF(left, top),
                    new PointF(left + gripper, top),
                });
            g.DrawLines(gripperPen, new[]
                 {
                    new PointF(right - gripper, top),
                    new PointF(right, top),
                    new PointF(right, top+ gripper),
                });
            g.DrawLines(gripperPen, new[]
               {
                    new PointF(right, bottom - gripper),
                    new PointF(right, bottom),
                    new PointF(right - gripper, bottom),
                });
            g.DrawLines(gripperPen, new[]
                {
                    new PointF(left, bottom - gripper),
                    new PointF(left, bottom),
                    new PointF(left + gripper, bottom),
                });

            // The translucent fill is painted after the ticks, so it tints them.
            g.FillRectangle(backBrush, rect);
        }

        private void DrawButtonRect(Graphics g, RectangleF rect)
        {
            // Uses the same rectangle as btnRect in GetRectElementOper. If either one changes, the
            // other must change too, or clicks will miss the drawn cross.
            var btnRect = new RectangleF(rect.Right - gripperLength - buttonSize.Width, rect.Top,
                buttonSize.Width, buttonSize.Height);

            g.DrawLine(buttonPen, btnRect.Left, btnRect.Top, btnRect.Right, btnRect.Bottom);
            g.DrawLine(buttonPen, btnRect.Right, btnRect.Top, btnRect.Left, btnRect.Bottom);
        }
    }
}
