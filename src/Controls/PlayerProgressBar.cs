/*
 * Draws a thin horizontal track with playback progress, plus a highlighted selection range between
 * two round grippers, inset by hMargin on each side. Every position is a fraction mapped onto the
 * track width, Width − 2·hMargin. Pressing the left button on a gripper and dragging moves that
 * end of the selection and raises SelectionChanged, flagged with which end changed. A press
 * elsewhere only reports the clicked fraction through ProcessScroll; the drawn progress changes
 * only when SetPlayingProgress is called. Hovering without a button held switches the cursor over
 * the grippers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Zenvitor.WatermarkRemover;

namespace Zenvitor.WatermarkRemover.Controls
{
    public class PlayerProgressBar : UserControl
    {
        #region StaticProperty
        static readonly Brush gripperBrush = new SolidBrush(Color.White);
        static readonly Brush progressBackBrush = new SolidBrush(Color.FromArgb(0x89, 0x89, 0x89));

        /// <summary>
        /// Fill for the played part of the track. selectedBrush below paints the chosen range on
        /// top of it.
        /// </summary>
        static readonly Brush progressForeBrush = new SolidBrush(Color.FromArgb(0, 156, 255));
        static readonly Brush selectedBrush = new SolidBrush(Color.FromArgb(34, 242, 255));

        #endregion

        #region private field
        /// <summary>
        /// 当前进度（取值范围0-1]
        /// </summary>
        double curPosition;
        /// <summary>
        /// Minimum gap that both selection setters keep between start and end.
        /// </summary>
        double minSelectedPercent;
        double selectionStartPercent;
        double selectionEndPercent;

        /// <summary>
        /// Copied from the hover flags when the left button goes down and cleared on mouse up. They
        /// decide which end OnMouseMove drags.
        /// </summary>
        bool mouseDownLeftGripper;
        bool mouseOnLeftGripper;
        bool mouseDownRightGripper;
        bool mouseOnRightGripper;
        #endregion

        /// <summary>
        /// DPI-scaled inset on both sides, leaving room for half a gripper at positions 0 and 1.
        /// </summary>
        readonly float hMargin = DpiHelper.GetScaledValue(6f, ScaleXY.X);//左边距

        /// <summary>
        /// Gripper diameter, also used for MinimumSize and for the height of the clickable strip.
        /// </summary>
        readonly SizeF gripperSize = DpiHelper.GetScaledSizeF(10f, 10f);

        #region public property
        /// <summary>
        /// 最小选取的百分比
        /// </summary>
        public double MinSelectedPercent
        {
            get
            {
                return minSelectedPercent;
            }
            set
            {
                // Values outside 0–100 are ignored rather than clamped. An accepted value first
                // pushes End up, then pulls Start down if End hit its cap of 1. Example: start
                // 0.9, end 0.95, min 0.2 → End becomes 1, then Start becomes 0.8.
                if (Math.Min(100, Math.Max(0, value)) == value)
                {
                    minSelectedPercent = value;
                    if (SelectionEndPercent < SelectionStartPercent + minSelectedPercent)
                    {
                        SelectionEndPercent = SelectionStartPercent + minSelectedPercent;
                    }
                    if(SelectionStartPercent > SelectionEndPercent - minSelectedPercent)
                    {
                        SelectionStartPercent = SelectionEndPercent - minSelectedPercent;
                    }
                }
            }
        }

        /// <summary>
        /// 选择区域的开始位置百分比
        /// </summary>
        public double SelectionStartPercent
        {
            get { return selectionStartPercent; }
            private set
            {
                // Clamped to the range [0, End − min gap]. For example, with End 0.6 and min 0.1,
                // a value of 0.7 becomes 0.5.
                var v = Math.Max(0, Math.Min(value, SelectionEndPercent - minSelectedPercent));
                if (selectionStartPercent != v)
                {
                    selectionStartPercent = v;
                    Invalidate();
                    // true marks the start as the changed end.
                    SelectionChanged(true);
                }
            }
        }

        /// <summary>
        /// 选择区域的结束位置百分比
        /// </summary>
        public double SelectionEndPercent
        {
            get { return selectionEndPercent; }
            private set
            {
                // Clamped to the range [Start + min gap, 1], the mirror of the start setter.
                var v = Math.Min(1, Math.Max(value, SelectionStartPercent + minSelectedPercent));
                if (selectionEndPercent != v)
                {
                    selectionEndPercent = v;
                    Invalidate();
                    SelectionChanged(false);
                }
            }
        }

        private bool MouseOnLeftGripper
        {
            get { return mouseOnLeftGripper; }
            set
            {
                if (mouseOnLeftGripper != value)
                {
                    mouseOnLeftGripper = value;
                    Cursor = mouseOnLeftGripper ? Cursors.SizeWE : Cursors.Hand;
                }
            }
        }

        private bool MouseOnRightGripper
        {
            get { return mouseOnRightGripper; }
            set
            {
                if (mouseOnRightGripper != value)
                {
                    mouseOnRightGripper = value;
                    Cursor = mouseOnRightGripper ? Cursors.SizeWE : Cursors.Default;
                }
            }
        }
        #endregion


        #region public method
        /// <summary>
        /// 设置选择区域开始和结束位置百分比
        /// </summary>
        /// <param name="startPercent">开始位置百分比</param>
        /// <param name="endPercent">结束位置百分比</param>
        public void SetSelectionPercent(double startPercent, double endPercent)
        {
            // Start is taken when start ≥ 0 and end ≤ 100. End is then raised to at least Start +
            // min gap and capped at 100. Both fields are written directly, bypassing the setters'
            // clamps, and SelectionChanged(false) is raised in every case.
            if (startPercent >= 0 && endPercent <= 100)
            {
                selectionStartPercent = startPercent;
            }
            if(endPercent>=0 && endPercent <= 100)
            {
                selectionEndPercent = Math.Min(100, Math.Max(endPercent, SelectionStartPercent + minSelectedPercent));
            }
            Invalidate();
            SelectionChanged(false);
        }

        public void SetPlayingProgress(double posPercent)
        {
            // The value is not clamped. DrawProgress fills only for values above 0.
            curPosition = posPercent;
            Invalidate();
        }
        #endregion

        #region event
        /// <summary>
        /// Reports the clicked fraction of the track. Clicks left of the track give values below 0,
        /// and clicks right of it give values above 1.
        /// </summary>
        public event ProcessScrollEventHandler ProcessScroll = delegate { };
        public delegate void ProcessScrollEventHandler(double scrollValue);

        public event SelectionChangedEventHandler SelectionChanged = delegate { };
        public delegate void SelectionChangedEventHandler(bool isStart);
        #endregion


        #region Ctor
        public PlayerProgressBar()
        {
            InitializeComponent();
            SetStyle(
         ControlStyles.UserPaint
         | ControlStyles.ResizeRedraw
         | ControlStyles.AllPaintingInWmPaint
         | ControlStyles.OptimizedDoubleBuffer
         , true);
            UpdateStyles();
            // Wide enough for two grippers side by side and as tall as one.
            MinimumSize = new SizeF(gripperSize.Width * 2, gripperSize.Height).ToSize();
        }
        #endregion

        #region override
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                mouseDownLeftGripper = MouseOnLeftGripper;
                mouseDownRightGripper = !mouseDownLeftGripper && MouseOnRightGripper;//避免选区太小，只能触发左滑块按下
                if (!mouseDownLeftGripper && !mouseDownRightGripper)
                {
                    var r = GetProgressOperRect();
                    // Example: with hMargin 6 and Width 512, a click at X=256 reports (256 − 6) /
                    // 500 = 0.5.
                    ProcessScroll((double)(e.X - r.Left) / r.Width);
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            mouseDownLeftGripper = mouseDownRightGripper = false;
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (mouseDownLeftGripper)
            {
                // Mouse X maps to a fraction and is capped at End − 3·hMargin/Width. The setter
                // then applies the minimum gap and the floor of 0. With Width 512 and hMargin 6,
                // the cap is about End − 0.035.
                SelectionStartPercent = Math.Min((e.X - hMargin) / (Width - 2 * hMargin), SelectionEndPercent - 3 * hMargin / Width);
            }
            else if (mouseDownRightGripper)
            {
                // Mirror of the start case: the value is at least Start + 3·hMargin/Width and at
                // most 1, after which the setter applies the minimum gap.
                SelectionEndPercent = Math.Min(1, Math.Max((e.X - hMargin) / (Width - 2 * hMargin), SelectionStartPercent + 3 * hMargin / Width));
            }
            else if (Control.MouseButtons == MouseButtons.None)
            {
                // Hover flags update only while no button is held, so a drag never changes which
                // gripper counts as hovered.
                MouseOnLeftGripper = GetLeftGripperRect().Contains(e.Location);
                MouseOnRightGripper = !MouseOnLeftGripper && GetRightGripperRect().Contains(e.Location);
            }
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            DrawProgress(e.Graphics);
            DrawSelected(e.Graphics);
        }
        #endregion
        /// <summary>
        /// 绘画进度条
        /// </summary>
        /// <param name="graphics"></param>
        private void DrawProgress(Graphics graphics)
        {
            // The container limits the SmoothingMode change to the track. The grippers drawn
            // afterwards get the anti-aliasing set in OnPaint again.
            var state = graphics.BeginContainer();
            try
            {
                graphics.SmoothingMode = SmoothingMode.Default;
                var r = GetProgressShowRect();
                graphics.FillRectangle(progressBackBrush, r);
                if (curPosition > 0)
                {
                    // For example, 0.25 on a 500 px track fills 125 px from the left.
                    var w = (float)(curPosition * r.Width);
                    graphics.FillRectangle(progressForeBrush, r.Left, r.Top, w, r.Height);
                }
            }
            finally
            {
                graphics.EndContainer(state);
            }
        }
        /// <summary>
        /// 绘画选择区域和滑块
        /// </summary>
        /// <param name="graphics"></param>
        private void DrawSelected(Graphics graphics)
        {
            // An empty or inverted range draws neither the highlight nor the grippers.
            if (SelectionEndPercent <= SelectionStartPercent)
            {
                return;
            }
            var r = GetProgressShowRect();
            var x = (float)(r.Left + r.Width * SelectionStartPercent);
            var w = (float)(r.Width * (SelectionEndPercent - SelectionStartPercent));
            //绘画选择区域
            graphics.FillRectangle(selectedBrush, x, r.Top, w, r.Height);
            //绘画滑块
            graphics.FillEllipse(gripperBrush, GetLeftGripperRect());
            graphics.FillEllipse(gripperBrush, GetRightGripperRect());
        }

        /// <summary>
        /// 获取左滑块区域
        /// </summary>
        /// <returns></returns>
        private RectangleF GetLeftGripperRect()
        {
            // The gripper is centered horizontally on the start's point on the track and
            // vertically in the control.
            return new RectangleF(hMargin + (Width - 2 * hMargin) * (float)SelectionStartPercent - gripperSize.Width / 2,
                (Height - gripperSize.Height) / 2, gripperSize.Width, gripperSize.Height);
        }

        /// <summary>
        /// 获取右滑块区域
        /// </summary>
        /// <returns></returns>
        private RectangleF GetRightGripperRect()
        {
            return new RectangleF(hMargin + (Width - 2 * hMargin) * (float)SelectionEndPercent - gripperSize.Width / 2,
                (Height - gripperSize.Height) / 2, gripperSize.Width, gripperSize.Height);
        }

        /// <summary>
        /// 获取进度条实际显示区域
        /// </summary>
        /// <returns></returns>
        private RectangleF GetProgressShowRect()
        {
            // The track is 2 px high after DPI scaling and centered vertically.
            var h = DpiHelper.GetScaledValue(2f,ScaleXY.X);
            return new RectangleF(hMargin, (Height - h) * 0.5f, Width - 2 * hMargin, h);
        }
        /// <summary>
        /// 获取进度条操作区域
        /// </summary>
        /// <returns></returns>
        private RectangleF GetProgressOperRect()
        {
            // Same horizontal span as the track but as tall as a gripper, so clicks near the thin
            // line still count.
            return new RectangleF(hMargin, (Height - gripperSize.Height) * 0.5f, Width - 2 * hMargin, gripperSize.Height);
        }
        #region 设计器代码
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PlayerProgressBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "PlayerProgressBar";
            this.Size = new System.Drawing.Size(500, 80);
            this.ResumeLayout(false);

        }

        #endregion 设计器代码

    }
}
