/*
 * Draws a selection box over a watermark area and maps mouse points to its handles. The box keeps
 * its position and size as fractions of OwnerSize, so ActualBounds and the handle rectangles are
 * recomputed in pixels on every read and follow any change of the host size. Draw paints the
 * shaded box, then the derived content under an optional rotation, then the border and handles
 * when selected. Export draws only the content, using a fresh instance sized to a render target.
 * Setting SudokuLocation moves the box at once, so Width, Height and OwnerSize must be set before
 * it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace Zenvitor.WatermarkRemover
{
    public abstract class Marker
    {

        #region static members
        private static readonly Pen borderPen = Pens.White;
        private static readonly Brush backBrush = new SolidBrush(Color.FromArgb(130, 51, 51, 51));
        private static readonly Brush circleBrush = new SolidBrush(Color.FromArgb(0, 156, 255));
        private static readonly Size buttonSize = DpiHelper.GetScaledSize(8, 8);
        private static readonly Size buttonCloseSize = DpiHelper.GetScaledSize(17, 17);
        private static readonly Size circleBtnSize = DpiHelper.GetScaledSize(8, 8);
        public static Size MinActualSize { get; } = DpiHelper.GetScaledSize(32, 32);
        public static int IdCounter = 1;
        #endregion

        //旋转参数
        public Rectangle RotateRect; //旋转按钮
        public Rectangle CenterTopCircleRect;//上边框中心按钮
        //上边框左侧按钮
        public Rectangle LeftTopCircleRect
        {
            get
            {
                // Centred on the top-left corner, so half of it lies outside the box: with an 8×8
                // handle and the box at (200,150), it spans (196,146) to (204,154).
                return new Rectangle(ActualBounds.Left - circleBtnSize.Width / 2, ActualBounds.Top - circleBtnSize.Height / 2, circleBtnSize.Width, circleBtnSize.Height);
            }
        }
        //下边框左侧按钮
        public Rectangle LeftBottomCircleRect
        {
            get
            {
                return new Rectangle(ActualBounds.Left - circleBtnSize.Width / 2, ActualBounds.Bottom - circleBtnSize.Height / 2, circleBtnSize.Width, circleBtnSize.Height);
            }
        }
        //下边框右侧按钮
        public Rectangle RightBottomCircleRect
        {
            get
            {
                return new Rectangle(ActualBounds.Right - circleBtnSize.Width / 2, ActualBounds.Bottom - circleBtnSize.Height / 2, circleBtnSize.Width, circleBtnSize.Height);
            }
        }
        //右上角关闭按钮
        public Rectangle ButtonCloseRect
        {
            get
            {
                return new Rectangle(ActualBounds.Right - buttonCloseSize.Width / 2, ActualBounds.Top - buttonCloseSize.Height / 2, buttonCloseSize.Width, buttonCloseSize.Height);
            }
        }

        public bool IsApplyAllChecked { get; set; }
        public bool IsTileLayout { get; set; }
        public bool IsSelected { get; set; }
        public int Transparency { get; set; } = 100;
        public int RotateDegree { get; set; }

        /// <summary>
        /// The backing field starts at SecondCenter without running ChangeSudokuLocation, so a new
        /// marker is not centred until the property is assigned.
        /// </summary>
        private Sudoku.Locations sudokuLocation = Sudoku.Locations.SecondCenter;
        public Sudoku.Locations SudokuLocation
        {
            get
            {
                return sudokuLocation;
            }
            set
            {
                sudokuLocation = value;
                ChangeSudokuLocation();
            }
        }
        public bool IsSudokuChosen { get; set; }
        /// <summary>
        /// 操作台大小
        /// </summary>
        public Size OwnerSize { get; set; }

        /// <summary>
        /// Left, Top, Width and Height are fractions of OwnerSize: Left 0.25 and Width 0.5 on an
        /// 800-pixel-wide owner give ActualLeft 200 and ActualWidth 400.
        /// </summary>
        public float Left { get; set; }
        public float Top { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public float InitialWidth { get; set; }
        public float InitialHeight { get; set; }

        public int ActualLeft
        {
            get
            {
                return (int)(Left * OwnerSize.Width);
            }
        }
        public int ActualTop
        {
            get
            {
                return (int)(Top * OwnerSize.Height);
            }
        }
        public int ActualWidth
        {
            get
            {
                // Only the width rounds up; the other three truncate toward zero, so 240.3 pixels
                // becomes 241 as a width but 240 as a left, top or height.
                return (int)Math.Ceiling(Width * OwnerSize.Width);
            }
        }
        public int ActualHeight
        {
            get
            {
                return (int)(Height * OwnerSize.Height);
            }
        }
        public Rectangle ActualBounds
        {
            get
            {
                return new Rectangle(ActualLeft, ActualTop, ActualWidth, ActualHeight);
            }
        }

        public int Id { get; set; }

        public virtual bool IsValid
        {
            get { return true; }
        }

        /// <summary>
        /// The background is painted before the container and the border after it, so the rotation
        /// set inside touches only DrawContent; EndContainer restores the earlier transform,
        /// leaving the shaded box and the handles unrotated.
        /// </summary>
        public void Draw(Graphics graphics)
        {
            if (!IsTileLayout)
            {
                // Tiled layout skips both the shaded box and the border, leaving only the content.
                DrawBackground(graphics);
            }
            var state = graphics.BeginContainer();
            try
            {
                // Only positive angles rotate; zero and negative degrees draw the content
                // unturned.
                if (RotateDegree > 0)
                {
                    Rotate(graphics);
                }

                DrawContent(graphics);
            }
            finally
            {
                graphics.EndContainer(state);
            }
            if (!IsTileLayout)
            {
                DrawBorder(graphics);
            }
        }

        public void Export(Graphics graphics, Size renderSize)
        {
            if (renderSize.Width <= 0 || renderSize.Height <= 0) return;
            // Activator.CreateInstance needs a public parameterless constructor on the runtime
            // type. The copy takes the render size as its OwnerSize, so the same fractions map to
            // render pixels: Left 0.25 on a 1920-wide frame lands at 480.
            Marker exportMarker = Activator.CreateInstance(this.GetType()) as Marker;
            exportMarker.OwnerSize = renderSize;

            // Copying must follow the OwnerSize assignment, because the SudokuLocation setter
            // reached from OnExporting repositions using that size.
            OnExporting(exportMarker);
            var state = graphics.BeginContainer();
            try
            {
                if (RotateDegree > 0)
                {
                    exportMarker.Rotate(graphics);
                }
                exportMarker.DrawContent(graphics);
            }
            finally
            {
                graphics.EndContainer(state);
            }
        }

        /// <summary>
        /// 导出附件信息
        /// </summary>
        protected virtual void OnExporting(Marker exportMarker)
        {
            exportMarker.IsTileLayout = IsTileLayout;
            exportMarker.IsSelected = IsSelected;
            exportMarker.Transparency = Transparency;
            exportMarker.RotateDegree = RotateDegree;
            // SudokuLocation is set before Left and Top, so the explicit positions copied next
            // overwrite the ones the setter computes.
            exportMarker.SudokuLocation = SudokuLocation;
            exportMarker.IsSudokuChosen = IsSudokuChosen;
            exportMarker.Left = Left;
            exportMarker.Top = Top;
            exportMarker.Width = Width;
            exportMarker.Height = Height;
            exportMarker.InitialWidth = InitialWidth;
            exportMarker.InitialHeight = InitialHeight;
        }

        #region marker Operator
        public enum ResizeDirection
        {
            None, LeftTop, RightTop, LeftBottom, RightBottom, All, TopRotate, BtnClose
        }
        /// <summary>
        /// Corner handles and the close button extend half outside the box, so they are tested
        /// before ActualBounds. The order sets priority where they overlap. RightTop and TopRotate
        /// are never returned; the top-right corner holds the close button.
        /// </summary>
        public ResizeDirection GetResizeDirection(Point mousePoint)
        {
            if (this.LeftTopCircleRect.Contains(mousePoint))
            {
                return ResizeDirection.LeftTop;
            }

            if (this.LeftBottomCircleRect.Contains(mousePoint))
            {
                return ResizeDirection.LeftBottom;
            }
            if (this.RightBottomCircleRect.Contains(mousePoint))
            {
                return ResizeDirection.RightBottom;
            }
            if (this.ButtonCloseRect.Contains(mousePoint))
            {
                return ResizeDirection.BtnClose;
            }
            if (this.ActualBounds.Contains(mousePoint))
            {
                return ResizeDirection.All;
            }

            return ResizeDirection.None;
        }
        #endregion

        #region draw method

        private void DrawBackground(Graphics graphics)
        {
            graphics.FillRectangle(backBrush, this.ActualBounds);
            graphics.DrawRectangle(borderPen, this.ActualBounds);
        }

        protected virtual void DrawContent(Graphics graphics)
        {
        }

        /// <summary>
        /// Copies position, angle, layout flags and Id; IsSelected, IsApplyAllChecked, InitialWidth and
        /// InitialHeight keep their values. Left and Top come after SudokuLocation, so the copied
        /// position wins.
        /// </summary>
        public virtual void Clone(Marker inMarker)
        {
            this.Transparency = inMarker.Transparency;
            this.SudokuLocation = inMarker.SudokuLocation;
            this.Left = inMarker.Left;
            this.Top = inMarker.Top;
            this.Width = inMarker.Width;
            this.Height = inMarker.Height;
            this.RotateDegree = inMarker.RotateDegree;
            this.IsTileLayout = inMarker.IsTileLayout;
            this.IsSudokuChosen = inMarker.IsSudokuChosen;
            this.Id = inMarker.Id;

        }

        /// <summary>
        /// Tiles copies of the box in a checkerboard over the owner. Columns are ceil(1/Width) and
        /// rows are ceil(1/Height), and only cells whose column and row share parity are kept. With
        /// Width 0.3 and Height 0.5 this gives 4 columns and 2 rows, keeping (0,0), (1,1), (2,0)
        /// and (3,1). Left and Top are ignored.
        /// </summary>
        protected virtual RectangleF[] GetTileRects()
        {
            List<RectangleF> list = new List<RectangleF>();

            // A Width or Height of zero makes 1d/0 infinite, and Convert.ToInt32 then throws
            // OverflowException.
            int row = Convert.ToInt32(Math.Ceiling(1d /
                Height));
            int column = Convert.ToInt32(Math.Ceiling(1d /
                Width));
            for (int i = 0; i < column; ++i)
            {
                for (int j = 0; j < row; ++j)
                {
                    if ((i % 2 == 0) && (j % 2 != 0))
                    {
                        continue;
                    }
                    else if ((i % 2 != 0) && (j % 2 == 0))
                    {
                        continue;
                    }
                    list.Add(new RectangleF(
                        OwnerSize.Width * i * Width,
                        OwnerSize.Height * j * Height,
                        OwnerSize.Width * Width,
                        OwnerSize.Height * Height));
                }
            }
            return list.ToArray();
        }

        private void DrawBorder(Graphics graphics)
        {

            // Handles and the close button appear only while selected; otherwise only the outline
            // from DrawBackground remains.
            if (IsSelected)
            {
                graphics.DrawRectangle(borderPen, this.ActualBounds);
                Rectangle rect = LeftTopCircleRect;
                graphics.FillEllipse(circleBrush, rect);
                graphics.DrawEllipse(borderPen, rect);

                rect = LeftBottomCircleRect;
                graphics.FillEllipse(circleBrush, rect);
                graphics.DrawEllipse(borderPen, rect);

                rect = RightBottomCircleRect;
                graphics.FillEllipse(circleBrush, rect);
                graphics.DrawEllipse(borderPen, rect);

                rect = ButtonCloseRect;
                graphics.DrawImage(ResMgr.Table.ButtonClose, rect);
            }
        }

        /// <summary>
        /// Turns about the centre of ActualBounds: move the centre to the origin, rotate by
        /// RotateDegree (clockwise on screen, where y points down), then move back. The matrix
        /// replaces graphics.Transform rather than being multiplied into it.
        /// </summary>
        private void Rotate(Graphics graphics)
        {
            //立即转换变换矩阵；进行坐标变换
            Matrix matrix = new Matrix();
            int xCenter = ActualBounds.Left + ActualBounds.Width / 2;
            int yCenter = ActualBounds.Top + ActualBounds.Height / 2;
            matrix.Translate(xCenter, yCenter);
            matrix.Rotate(RotateDegree);
            matrix.Translate(-xCenter, -yCenter);
            graphics.Transform = matrix;
            matrix.Dispose();
        }
        #endregion
        /// <summary>
        /// With OwnerSize 800×600, Width 0.25 and Height 0.2 (200×120 pixels), SecondCenter gives
        /// Left (800−200)/2/800 = 0.375 and Top (600−120)/2/600 = 0.4. The subtraction and halving
        /// are integer steps, so an odd difference drops half a pixel before the division. Right
        /// and bottom cells use 1 − Width or 1 − Height, so the box edge meets the owner edge.
        /// </summary>
        private void ChangeSudokuLocation()
        {
            switch (SudokuLocation)
            {
                case Sudoku.Locations.FirstLeft:
                    Left = 0;
                    Top = 0;
                    break;
                case Sudoku.Locations.FirstCenter:
                    Left = (OwnerSize.Width - ActualWidth) / 2 / (float)OwnerSize.Width;
                    Top = 0;
                    break;
                case Sudoku.Locations.FirstRight:
                    Left = 1 - Width;
                    Top = 0;
                    break;
                case Sudoku.Locations.SecondLeft:
                    Left = 0;
                    Top = (OwnerSize.Height - ActualHeight) / 2 / (float)OwnerSize.Height;
                    break;
                case Sudoku.Locations.SecondCenter:
                    Left = (OwnerSize.Width - ActualWidth) / 2 / (float)OwnerSize.Width;
                    Top = (OwnerSize.Height - ActualHeight) / 2 / (float)OwnerSize.Height;
                    break;
                case Sudoku.Locations.SecondRight:
                    Left = 1 - Width;
                    Top = (OwnerSize.Height - ActualHeight) / 2 / (float)OwnerSize.Height;
                    break;
                case Sudoku.Locations.ThirdLeft:
                    Left = 0;
                    Top = 1 - Height;
                    break;
                case Sudoku.Locations.ThirdCenter:
                    Left = (OwnerSize.Width - ActualWidth) / 2 / (float)OwnerSize.Width;
                    Top = 1 - Height;
                    break;
                case Sudoku.Locations.ThirdRight:
                    Left = 1 - Width;
                    Top = 1 - Height;
                    break;
                // Any other value leaves Left and Top as they were.
                default:
                    return;
            }
        }
    }

}
