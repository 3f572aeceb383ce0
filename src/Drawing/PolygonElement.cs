/*
 * Builds a polygon from left-button clicks, stored as fractions of content size. The shape closes
 * when the mouse is released near the first point with at least three points, or on a
 * double-click. Once closed, it fills as a translucent region on screen, or white when exporting.
 * While still open it draws only on screen: lines, point handles, and a rubber-band line to the
 * cursor. An unfinished polygon adds nothing to an export.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace Zenvitor.WatermarkRemover.Drawing
{
    internal class PolygonElement : Element
    {
        /// <summary>
        /// At least three corners are needed to enclose an area.
        /// </summary>
        public override bool IsValid => points.Count > 2;

        public override void Draw(Graphics graphics, Size targetSize, bool exporting)
        {
            if (graphics == null || targetSize.Width <= 0 || targetSize.Height <= 0)
            {
                return;
            }
            if (DrawingEnded)
            {
                DrawWhenEnded(graphics, targetSize, exporting);
            }
            else
            {
                if (!exporting)
                {
                    DrawWhenNotEnded(graphics, targetSize);
                }
            }
        }

        public override void HandleMouseDown(MouseEventArgs e)
        {
            if (!DrawingEnded && e.Button == MouseButtons.Left)
            {
                var size = Parent?.ContentSize;

                if (size != null && size.Value.Width > 0 && size.Value.Height > 0)
                {
                    // The click is converted to content-relative coordinates, the same space as
                    // the stored points.
                    PointF pt = new PointF(e.X / size.Value.Width, e.Y / size.Value.Height);

                    if (points.Count == 0)
                    {
                        points.Add(pt);
                        return;
                    }

                    // A click inside the near-box of an existing point adds nothing. Clicking the
                    // first point to close therefore adds no duplicate, and HandleMouseUp then
                    // ends the shape. The 10-pixel radius becomes a fraction of width and is used
                    // on both axes. On 500x250 content that is 0.02, which is 10 pixels across but
                    // only 5 pixels vertically.
                    if (!points.Any(p => CheckPointNear(pt, p, aroundRadius / size.Value.Width)))
                    {
                        points.Add(pt);
                    }
                }
            }
        }

        public override void HandleMouseMove(MouseEventArgs e)
        {
            if (!DrawingEnded)
            {
                // The cursor is kept in pixels, not as a fraction, and is drawn as it is in
                // DrawWhenNotEnded.
                movingPoint = e.Location;
            }
        }

        public override void HandleMouseUp(MouseEventArgs e)
        {
            if (points.Count > 2)
            {
                PointF pt;
                var size = Parent?.ContentSize;
                if (size != null && size.Value.Width > 0 && size.Value.Height > 0)
                {
                    pt = new PointF(e.X / size.Value.Width, e.Y / size.Value.Height);
                    // Closing needs the release to be near the first point. No closing point is
                    // added, because CloseFigure in DrawWhenEnded joins the last point back to the
                    // first.
                    if (CheckPointNear(pt, points[0], aroundRadius / size.Value.Width))
                    {
                        DrawingEnded = true;
                    }
                }
            }
        }

        public override void HandleMouseDoubleClick(MouseEventArgs e)
        {
            if (points.Count > 2)
            {
                // A double-click closes the shape explicitly by repeating the first point.
                points.Add(points[0]);
                DrawingEnded = true;
            }
        }

        private bool CheckPointNear(PointF pt, PointF target, float diff)
        {
            // Tests a square box around the target, with edges included, rather than a circle;
            // diff is half the box side.
            return (pt.X >= target.X - diff && pt.X <= target.X + diff && pt.Y >= target.Y - diff && pt.Y <= target.Y + diff);
        }

        private void DrawWhenEnded(Graphics graphics, Size targetSize, bool isExporting)
        {
            if (points.Count > 2)
            {
                var pts = points.Select(pt => RelativePointToAbsolute(pt, targetSize)).ToArray();

                using (var path = new GraphicsPath())
                {
                    path.AddLines(pts);
                    path.CloseFigure();
                    using (var region = new Region(path))
                    {
                        if (isExporting)
                        {
                            graphics.FillRegion(Brushes.White, region);
                            // Returning inside the using blocks still disposes the region and
                            // path.
                            return;
                        }
                        graphics.FillRegion(brush, region);
                    }
                }

            }
        }

        private void DrawWhenNotEnded(Graphics graphics, Size targetSize)
        {
            if (points.Count > 0)
            {
                var pts = points.Select(pt => RelativePointToAbsolute(pt, targetSize)).ToArray();

                for (int i = 0; i < pts.Length; i++)
                {
                    // Pen width is reset on every pass because the pen belongs to this element and
                    // is shared by all of its drawing.
                    pen.Width = 2;

                    var gc = graphics.BeginContainer();
                    try
                    {
                        graphics.SmoothingMode = SmoothingMode.AntiAlias;
                        if (pts.Length > 1)
                        {
                            if (i < pts.Length - 1)
                            {
                                graphics.DrawLine(pen, pts[i], pts[i + 1]);
                            }
                        }

                        // Each handle is centred on its point; the circle is filled after its
                        // outline, in a solid colour.
                        var rect = new RectangleF(pts[i].X - sizeEllipse.Width / 2, pts[i].Y - sizeEllipse.Width / 2, sizeEllipse.Width, sizeEllipse.Height);

                        graphics.DrawEllipse(pen, rect);
                        graphics.FillEllipse(ellipseBrush, rect);
                    }
                    finally
                    {
                        graphics.EndContainer(gc);
                    }
                }

                // The rubber-band line from the last point to the cursor is skipped when the
                // cursor sits exactly on that point.
                if (movingPoint.HasValue && movingPoint.Value != pts[pts.Length - 1])
                {
                    var gc = graphics.BeginContainer();
                    try
                    {
                        graphics.SmoothingMode = SmoothingMode.AntiAlias;
                        graphics.DrawLine(pen, pts[pts.Length - 1], movingPoint.Value);
                    }
                    finally
                    {
                        graphics.EndContainer(gc);
                    }
                }
            }
        }

        /// <summary>
        /// This is the point-proximity radius in content pixels, used both to reject near-duplicate
        /// clicks and to detect closing on the first point.
        /// </summary>
        static readonly int aroundRadius = 10;

        private Brush brush = new SolidBrush(Color.FromArgb(130, 179, 80, 114));
        private readonly Brush ellipseBrush = new SolidBrush(Color.FromArgb(0x00, 0x9c, 0xff));
        private List<PointF> points = new List<PointF>();
        private Pen pen = new Pen(Color.FromArgb(136, 0, 0));
        /// <summary>
        /// Handle circles are sized through DPI scaling, so they stay the same physical size on
        /// high-DPI screens.
        /// </summary>
        private SizeF sizeEllipse = DpiHelper.GetScaledSizeF(10, 10);
        private PointF? movingPoint;
    }
}
