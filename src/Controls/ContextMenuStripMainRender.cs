/*
 * Draws context menus with a white body and a thin grey border, showing each menu item only as a
 * coloured dot. Each item's Tag must hold a Size, which gives the dot's dimensions. The dot is
 * centred across the menu's width and within the item's content height. Its colour is grey
 * normally, blue when hovered and a darker blue when pressed. Checked items get their check area
 * blanked in white and then receive the same dot in the darker colour.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Zenvitor.WatermarkRemover.Controls
{
    public class ContextMenuStripMainRender : ToolStripRenderer
    {
        private readonly Pen linePen = new Pen(lineColor);

        private static Color lineColor = Color.FromArgb(229, 229, 230);
        private static Brush normalBrush = new SolidBrush(Color.FromArgb(153, 153, 153));
        private static Brush selectedBrush = new SolidBrush(Color.FromArgb(0, 156, 255));
        private static Brush downBrush = new SolidBrush(Color.FromArgb(0, 135, 220));

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            base.OnRenderToolStripBackground(e);

            if (e.ToolStrip is ContextMenuStrip)
            {
                // The fill stops 5 pixels short of the right and bottom edges.
                e.Graphics.FillRectangle(Brushes.White, e.AffectedBounds.Location.X, e.AffectedBounds.Location.Y,
                    e.AffectedBounds.Width - 5, e.AffectedBounds.Height - 5);
            }
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            base.OnRenderToolStripBorder(e);

            // The border is drawn one pixel above the given bounds.
            var rect = new Rectangle(e.AffectedBounds.X, e.AffectedBounds.Y - 1, e.AffectedBounds.Width, e.AffectedBounds.Height);
            ControlPaint.DrawBorder(e.Graphics, rect, lineColor, ButtonBorderStyle.Solid);
        }

        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            base.OnRenderMenuItemBackground(e);

            if (e.ToolStrip is ContextMenuStrip && e.Item is ToolStripMenuItem)
            {
                // This unboxing cast throws if Tag is null or is not a Size, so every menu item on
                // a ContextMenuStrip needs one.
                var dotSize = (Size)e.Item.Tag;
                // A grey line along each item's top edge acts as a divider between items.
                e.Graphics.DrawLine(linePen, 0, 0, e.Item.Width, 0);
                
                // The container lets the antialias setting apply only to the dot; EndContainer in
                // finally restores the Graphics state even if drawing throws.
                var state = e.Graphics.BeginContainer();

                try
                {
                    // Example: an owner 120 wide and a Size of 8 by 8 in Tag give x = 56.
                    var dotRect = new Rectangle((e.Item.Owner.Width - dotSize.Width) / 2, (e.Item.ContentRectangle.Height - dotSize.Height) / 2, dotSize.Width, dotSize.Height);
                    e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    e.Graphics.FillEllipse(e.Item.Selected ? (e.Item.Pressed ? downBrush : selectedBrush) : normalBrush, dotRect);
                }
                finally
                {
                    e.Graphics.EndContainer(state);
                }
            }
        }

        protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
        {
            base.OnRenderItemCheck(e);

            if (e.ToolStrip is ContextMenuStrip && e.Item is ToolStripMenuItem)
            {
                // The white fill hides the default check mark before the dot is drawn over it.
                e.Graphics.FillRectangle(Brushes.White, e.ImageRectangle);

                var dotSize = (Size)e.Item.Tag;

                var state = e.Graphics.BeginContainer();

                try
                {
                    e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

                    var dotRect = new Rectangle((e.Item.Owner.Width - dotSize.Width) / 2, (e.Item.ContentRectangle.Height - dotSize.Height) / 2, dotSize.Width, dotSize.Height);

                    // Checked items always use the pressed colour, whatever the hover state.
                    e.Graphics.FillEllipse(downBrush, dotRect);
                }
                finally
                {
                    e.Graphics.EndContainer(state);
                }
            }
        }
    }
}
