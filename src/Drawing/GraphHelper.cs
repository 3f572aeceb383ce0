/*
 * Small geometry helpers; Distance2D is the straight-line distance, so (0,0) to (3,4) gives 5.
 */
using System;
using System.Drawing;

namespace Zenvitor.WatermarkRemover.Drawing
{
    static class GraphHelper
    {
        public static RectangleF CreateRectF(float x, float y, float width, float height) => new RectangleF(x, y, width, height);

        public static double Distance2D(float x1, float y1, float x2, float y2) => Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
    }
}
