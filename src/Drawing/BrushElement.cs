/*
 * Records a freehand brush stroke as points stored as fractions of the parent's content size, plus
 * a stroke width stored as a fraction of content width, so the stroke scales to any target size.
 * Mouse down starts the stroke, mouse move adds points that are far enough from the previous one,
 * and mouse up adds the last point and ends drawing. When drawing, every pair of neighbouring
 * points becomes a widened path, and the paths are joined into one region. On screen that region
 * is filled with a translucent colour; when exporting it is filled with plain white.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Zenvitor.WatermarkRemover.Controls;

namespace Zenvitor.WatermarkRemover.Drawing
{
    internal class BrushElement : Element
    {
        /// <summary>
        /// A stroke needs at least two points to form one segment; a single click gives no drawable
        /// stroke.
        /// </summary>
        public override bool IsValid => points.Count > 1;

        public override void Draw(Graphics graphics, Size targetSize, bool exporting)
        {
            if (graphics == null || targetSize.Width <= 0 || targetSize.Height <= 0)
            {
                return;
            }
            // The container scopes the SmoothingMode change, so the caller's Graphics state is
            // restored after drawing. Exports keep the default smoothing, so the white fill is not
            // anti-aliased.
            var gc = graphics.BeginContainer();
            try
            {
                if (!exporting)
                    graphics.SmoothingMode = SmoothingMode.AntiAlias;
                // Relative points are scaled to the target here, so the same stroke draws at
                // screen size or at export size.
                DrawAsLines(graphics, points.Select(pt => RelativePointToAbsolute(pt, targetSize)).ToArray(), exporting, targetSize);
            }
            finally
            {
                graphics.EndContainer(gc);
            }
        }

        public override void HandleMouseDown(MouseEventArgs e)
        {
            if (!DrawingEnded && e.Button == MouseButtons.Left)
            {
                var size = Parent?.ContentSize;
                if (size != null && size.Value.Width > 0 && size.Value.Height > 0)
                {
                    // Points are kept as fractions: a click at (350, 120) on 700x240 content is
                    // stored as (0.5, 0.5).
                    points.Add(new PointF(e.X / size.Value.Width, e.Y / size.Value.Height));

                    // The pixel width is stored relative to content width, so it scales with the
                    // output. For example, Brush21 on 700-wide content gives 0.03, and
                    // GetDrawingPen turns that into 42 pixels on a 1400-wide export.
                    penWidth = GetBrushWidth(DrawingOperHelper.BrushSize) / size.Value.Width;
                }
            }
        }

        public override void HandleMouseMove(MouseEventArgs e)
        {
            if (DrawingEnded || points.Count == 0)
            {
                return;
            }
            var size = Parent?.ContentSize;
            if (size == null || size.Value.Width == 0 || size.Value.Height == 0)
            {
                return;
            }

            // The last stored point is turned back into content pixels so the spacing check below
            // is done in pixels.
            var pt = RelativePointToAbsolute(points[points.Count - 1], size.Value.ToSize());
            var distance = GraphHelper.Distance2D(pt.X, pt.Y, e.X, e.Y);
            // Points closer than 4 pixels to the previous one are dropped, which keeps the list
            // short. For example, last (100,100) and mouse (102,102) gives about 2.83, so that
            // move is skipped.
            if (distance < 4)
            {
                return;
            }

            points.Add(new PointF(e.X / size.Value.Width, e.Y / size.Value.Height));
        }

        public override void HandleMouseUp(MouseEventArgs e)
        {
            // With no points there is nothing to finish, so DrawingEnded stays false.
            if (points == null || points.Count <= 0)
            {
                return;
            }
            var size = Parent?.ContentSize;
            if (size != null && size.Value.Width != 0 && size.Value.Height != 0)
            {
                var pt = RelativePointToAbsolute(points[points.Count - 1], size.Value.ToSize());
                var distance = GraphHelper.Distance2D(pt.X, pt.Y, e.X, e.Y);
                // The release point is kept unless it lies on top of the last point; the threshold
                // here is 1 pixel instead of the 4 used while moving.
                if (distance >= 1)
                {
                    points.Add(new PointF(e.X / size.Value.Width, e.Y / size.Value.Height));
                }
            }

            // Any button release ends the stroke, even when the content size was unusable and no
            // point was added.
            DrawingEnded = true;
        }

        private void DrawAsLines(Graphics graphics, PointF[] pts, bool isExporting, SizeF size)
        {
            if (pts.Length < 2)
            {
                return;
            }

            // All segments are joined into one region and filled once, so each covered pixel gets
            // the translucent colour one time. Overlaps between segments and round caps therefore
            // do not darken.
            Region region = null;

            for (var i = 0; i < pts.Length - 1; i++)
            {
                var start = pts[i];
                var end = pts[i + 1];
                var dis = GraphHelper.Distance2D(start.X, start.Y, end.X, end.Y);

                // Segments shorter than 8 pixels are drawn as straight lines; longer gaps, which
                // come from fast mouse moves, use a curved Bezier instead.
                if (dis < 8)
                {
                    using (var path = CreateLinePath(start, end, size))
                    {
                        if (region == null)
                        {
                            region = new Region(path);
                        }
                        else
                        {
                            region.Union(path);
                        }
                    }
                }
                else
                {
                    using (var path = CreateBezierPath(start, end, size))
                    {
                        if (region == null)
                        {
                            region = new Region(path);
                        }
                        else
                        {
                            region.Union(path);
                        }
                    }
                }
            }

            if (region != null)
            {
                if (isExporting)
                {
                    graphics.FillRegion(Brushes.White, region);
                }
                else
                {
                    graphics.FillRegion(brush, region);
                }

                // The region is built here and owned by this method, so it is disposed after the
                // fill. The brushes are not disposed: one is shared by the element and the other
                // comes from the framework's Brushes class.
                region.Dispose();
            }
        }

        private GraphicsPath CreateLinePath(PointF pt1, PointF pt2, SizeF size)
        {
            var path = new GraphicsPath();
            path.AddLine(pt1, pt2);

            var pen = GetDrawingPen(size);

            if (pen != null)
            {
                // Widen turns the centre line into the outline of the pen's stroke, including
                // round caps, so the region covers the brush area. With no pen the path stays a
                // bare line.
                path.Widen(pen);
            }

            return path;
        }

        /// <summary>
        /// The element's one pen is changed in place: its Width is set to the relative width times
        /// the target width. It returns null when no width was ever recorded, meaning there was no
        /// mouse down with a usable size.
        /// </summary>
        private Pen GetDrawingPen(SizeF size)
        {
            if (penWidth > 0)
            {
                this.pen.Width = this.penWidth * size.Width;
                return this.pen;
            }

            return null;
        }

        /// <summary>
        /// The control points give the curve its bend. The first sits a third of the way down from
        /// the start; the second sits two thirds of the way across, level with the start. For
        /// example, start (0,0) and end (30,60) give controls (0,19.8) and (19.8,0).
        /// </summary>
        private GraphicsPath CreateBezierPath(PointF pt1, PointF pt2, SizeF size)
        {
            var pts = new List<PointF>();

            pts.Add(pt1);

            var dltX = pt2.X - pt1.X;
            var dltY = pt2.Y - pt1.Y;

            pts.Add(new PointF(pt1.X, pt1.Y + dltY * 0.33f));
            pts.Add(new PointF(pt1.X + dltX * 0.66f, pt1.Y));
            pts.Add(pt2);

            var path = new GraphicsPath();
            path.AddBezier(pts[0], pts[1], pts[2], pts[3]);

            var pen = GetDrawingPen(size);

            if (pen != null)
            {
                path.Widen(pen);
            }
            return path;
        }

        /// <summary>
        /// Maps the brush-size setting to a pixel diameter; any other value falls back to 13.
        /// </summary>
        private float GetBrushWidth(BrushSize brushSize)
        {
            switch (brushSize)
            {
                case BrushSize.Brush13:
                    return 13;
                case BrushSize.Brush21:
                    return 21;
                case BrushSize.Brush29:
                    return 29;
                default:
                    return 13;
            }
        }

        /// <summary>
        /// These are relative coordinates, each expected to lie between 0 and 1 of the content size
        /// at input time.
        /// </summary>
        private List<PointF> points = new List<PointF>();
        private float penWidth;
        private Brush brush = new SolidBrush(Color.FromArgb(130, 179, 80, 114));
        /// <summary>
        /// Only the width and round caps matter here, because the pen is used just to widen paths
        /// and never to draw. The round caps let neighbouring segments join without gaps.
        /// </summary>
        private Pen pen = new Pen(Color.FromArgb(102, Color.Red)) { StartCap = LineCap.Round, EndCap = LineCap.Round };
    }
}
