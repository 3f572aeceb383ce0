/*
 * Draws a three-by-three position picker and turns a click into one of nine cell positions.
 * Painting and hit-testing both split the client area into thirds, and a Locations value is the
 * cell index row * 3 + column. Setting SudokuLocation only repaints. A click sets it and then
 * raises SudokuLocationChanged, which carries no arguments, so handlers read the property; setting
 * the property from code raises no event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvitor.WatermarkRemover
{
    /// <summary>
    /// The nine-cell position picker: the grid image with the chosen cell filled. A click on a
    /// cell chooses it and raises SudokuLocationChanged.
    /// </summary>
    public class Sudoku : UserControl
    {
        /// <summary>Rows from top to bottom, each from left to right.</summary>
        public enum Locations { FirstLeft, FirstCenter, FirstRight, SecondLeft, SecondCenter, SecondRight, ThirdLeft, ThirdCenter, ThirdRight }

        public event Action SudokuLocationChanged;

        public Sudoku()
        {
            // With UserPaint and AllPaintingInWmPaint all drawing happens in OnPaint, and
            // OptimizedDoubleBuffer has it drawn off-screen first.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
            Size = new Size(152, 96);
        }

        private Locations sudokuLocation = Locations.SecondCenter;
        public Locations SudokuLocation
        {
            get { return sudokuLocation; }
            set { sudokuLocation = value; Invalidate(); }
        }

        Rectangle GetCellRect(int index)
        {
            // Integer division: at the default 152×96 each cell is 50×32, so the last 2 pixel
            // columns lie outside every cell.
            int w = Width / 3, h = Height / 3;
            return new Rectangle(index % 3 * w, index / 3 * h, w, h);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawImage(ResMgr.Table.Sudoku, ClientRectangle);
            var cell = GetCellRect((int)SudokuLocation);
            // A disabled picker draws the fill at alpha 128 instead of 255.
            using (var brush = new SolidBrush(Color.FromArgb(Enabled ? 255 : 128, 0, 156, 255)))
            {
                // The fill is shrunk by 2 pixels on each side, inside the grid lines drawn next.
                e.Graphics.FillRectangle(brush, Rectangle.Inflate(cell, -2, -2));
            }
            using (var pen = new Pen(Color.FromArgb(215, 215, 215)))
            {
                for (int i = 0; i < 9; i++)
                    e.Graphics.DrawRectangle(pen, GetCellRect(i));
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // Math.Max avoids dividing by zero at size 0, and Math.Min keeps the result at most 2;
            // e.g. X=151 at width 152 gives 453/152 = column 2.
            int col = Math.Min(2, e.X * 3 / Math.Max(1, Width)), row = Math.Min(2, e.Y * 3 / Math.Max(1, Height));
            // row * 3 + col follows the enum's order, so row 1, column 2 gives SecondRight.
            SudokuLocation = (Locations)(row * 3 + col);
            SudokuLocationChanged?.Invoke();
        }
    }
}

namespace Zenvitor.WatermarkRemover.Controls
{
    /// <summary>
    /// The same control under a second namespace, with nothing added.
    /// </summary>
    public class Sudoku : Zenvitor.WatermarkRemover.Sudoku { }
}
