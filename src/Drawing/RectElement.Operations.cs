/*
 * Tests a screen point against a finished rectangle, scaled to the given target size.
 * GetResizeDirection finds whether the point lies in one of the four corner zones.
 * GetRectElementOper uses that direction to choose an action and stores it in resizeDir, which
 * HandleMouseMove reads while resizing.
 */
using System;
using System.Drawing;

namespace Zenvitor.WatermarkRemover.Drawing
{
    partial class RectElement
    {
        public RectElementOper GetRectElementOper(Point p, Size targetSize, ResizeDirection resizeDirection)
        {
            RectangleF rect = GraphHelper.CreateRectF(left * targetSize.Width,
               top * targetSize.Height, width * targetSize.Width,
                height * targetSize.Height);

            // This must match the close cross drawn by DrawButtonRect: a button-sized square at
            // the top edge, just left of the top-right gripper.
            RectangleF btnRect = new RectangleF(rect.Right - gripperLength - buttonSize.Width, rect.Top,
                buttonSize.Width, buttonSize.Height);
            if (!rect.Contains(p))
            {
                return RectElementOper.RectElementNoneOper;
            }

            // The direction is stored as a side effect even when the result is not a resize, so it
            // stays current for HandleMouseMove.
            resizeDir = resizeDirection;
            if (resizeDir != ResizeDirection.All)
            {
                // Any direction other than All, including None, counts as a resize, and it takes
                // priority over the close button.
                return RectElementOper.RectElementResizeOper;
            }
            if (btnRect.Contains(p))
            {
                return RectElementOper.RectElementCloseOper;
            }
            return RectElementOper.RectElementMoveOper;
        }

        public ResizeDirection GetResizeDirection(Point p, Size targetSize)
        {
            RectangleF rect = GraphHelper.CreateRectF(left * targetSize.Width,
               top * targetSize.Height, width * targetSize.Width,
               height * targetSize.Height);

            if (!rect.Contains(p))
            {
                return ResizeDirection.None;
            }

            // The corners are tested in a fixed order, so on a rectangle smaller than two zones
            // the earlier corner wins. For example, with 8x8 zones on a rectangle from (100,100)
            // to (200,200), the point (105,195) gives LeftBottom.
            if ((Math.Abs(rect.Left - p.X) < MinActualSize.Width) && (Math.Abs(rect.Top - p.Y) < MinActualSize.Height))
            {
                return ResizeDirection.LeftTop;
            }
            if ((Math.Abs(rect.Left - p.X) < MinActualSize.Width) && (Math.Abs(rect.Bottom - p.Y) < MinActualSize.Height))
            {
                return ResizeDirection.LeftBottom;
            }
            if ((Math.Abs(rect.Right - p.X) < MinActualSize.Width) && (Math.Abs(rect.Top - p.Y) < MinActualSize.Height))
            {
                return ResizeDirection.RightTop;
            }
            if ((Math.Abs(rect.Bottom - p.Y) < MinActualSize.Height) && (Math.Abs(rect.Right - p.X) < MinActualSize.Width))
            {
                return ResizeDirection.RightBottom;
            }

            return ResizeDirection.All;
        }
    }
}
