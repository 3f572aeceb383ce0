/*
 * Provides two self-painted slider controls. PercentBar maps an integer between MinValue and
 * MaxValue onto a horizontal track with a round gripper. RotateProgressBar turns its gripper
 * position into a 0–360 degree label drawn beside the track. Each control follows mouse down, move
 * and up to let the gripper be dragged, and recomputes the gripper rectangle from its stored value
 * for every paint and hit test. Each raises its change event only when the clamped value actually
 * changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace Zenvitor.WatermarkRemover.Controls
{
    /// <summary>
    /// 百分比进度条
    /// </summary>
    public class PercentBar : UserControl
    {
        /// <summary>
        /// True only while a press that began inside the gripper rectangle is held; OnMouseUp
        /// clears it, so presses elsewhere on the control never drag.
        /// </summary>
        bool mouseDownGripper;
        int percentValue;
        /// <summary>
        /// Static brushes, shared by every instance of the control.
        /// </summary>
        static readonly Brush gripperBrush = new SolidBrush(Color.FromArgb(0, 156, 255));
        static readonly Brush progressBackBrush = new SolidBrush(Color.FromArgb(215, 215, 215));
        /// <summary>
        /// Sizes are DPI-scaled once, when the type is first used; spacing is the margin left of
        /// and right of the track.
        /// </summary>
        static readonly SizeF gripperSize = DpiHelper.GetScaledSizeF(10.0f, 10.0f);
        static readonly float progressHeight = DpiHelper.GetScaledValue(2.0f, ScaleXY.X);
        static readonly int spacing = DpiHelper.GetScaledValue(12, ScaleXY.X);
        private IContainer components;


        /// <summary>
        /// Starts with an empty handler so the setter can raise it without a null check.
        /// </summary>
        public event Action PercentValueChanged = () => { };

        public int MaxValue { get; set; } = 100;

        public int MinValue { get; set; } = 0;

        public int PercentValue
        {
            get
            {
                return percentValue;
            }
            set
            {
                // Clamps into [MinValue, MaxValue], so 130 becomes 100 with the defaults. Handlers
                // run and the control repaints at once only when the clamped value differs, so
                // repeated moves at one position raise nothing.
                var v = Math.Max(MinValue, Math.Min(MaxValue, value));
                if (percentValue != v)
                {
                    percentValue = v;
                    PercentValueChanged();
                    Refresh();
                }
            }
        }

        public PercentBar()
        {
            InitializeComponent();

            // User painting into an off-screen buffer keeps the bar from flickering while the
            // gripper is dragged.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                  | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // A hit test against the gripper at its current value decides whether this press
            // starts a drag.
            mouseDownGripper = GetGripperRect().Contains(e.Location);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (mouseDownGripper)
            {
                if (this.MaxValue > this.MinValue)
                {
                    // Maps the cursor from the track (spacing to Width - spacing) into the value
                    // range in truncating integer arithmetic. With spacing 12, Width 224 and range
                    // 0–100, e.X 112 gives 100 * 100 / 200 + 0 = 50. Positions past either end are
                    // clamped by the setter.
                    this.PercentValue = (e.X - spacing) * (this.MaxValue - this.MinValue) / (this.Width - spacing * 2) + this.MinValue;
                }
            }
            else
            {
                // While no drag is in progress, the cursor becomes a hand over the gripper as a
                // hover cue.
                this.Cursor = GetGripperRect().Contains(e.Location) ? Cursors.Hand : Cursors.Default;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            mouseDownGripper = false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            //绘制进度条
            RectangleF rect = new RectangleF(spacing, (this.Height - progressHeight) / 2, this.Width - spacing * 2, progressHeight);
            // The track is inset by spacing on both sides and centred vertically; GetGripperRect
            // and OnMouseMove map values against these same bounds.
            e.Graphics.FillRectangle(progressBackBrush, rect);

            //绘制拖动按钮
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // Antialiasing is turned on only after the track is filled, so only the gripper is
            // smoothed; it is drawn last and sits on top of the track.
            e.Graphics.FillEllipse(gripperBrush, GetGripperRect());
        }

        /// <summary>
        /// Centres the gripper on the value's position along the track, using float division. With
        /// Width 224, spacing 12, value 50 of 0–100 and a 10-wide gripper, X = 12 + 0.5 * 200 - 5 =
        /// 107. When MaxValue is not above MinValue it returns RectangleF.Empty, which contains no
        /// point, so no drag can begin.
        /// </summary>
        RectangleF GetGripperRect()
        {
            //拖动按钮进度
            if (this.MaxValue > this.MinValue)
            {
                float valueRange = this.MaxValue - this.MinValue;

                RectangleF rect = new RectangleF();
                rect.X = spacing + (this.PercentValue - MinValue) / valueRange * (this.Width - spacing * 2) - gripperSize.Width / 2;
                rect.Y = (this.Height - gripperSize.Height) / 2;
                rect.Size = gripperSize;

                return rect;
            }
            return RectangleF.Empty;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PercentBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Name = "TransparencyProgressBar";
            this.Size = new System.Drawing.Size(357, 74);
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// 旋转值选择控件
    /// </summary>
    public class RotateProgressBar : UserControl
    {
        public delegate void RotateChangedEventHandler(float value);
        /// <summary>
        /// Handlers receive the new GripperX, the gripper's clamped left edge in pixels, not the
        /// degree value shown in the text.
        /// </summary>
        public event RotateChangedEventHandler RotateChanged = (value) => { };

        readonly SizeF gripperSize = DpiHelper.GetScaledSizeF(10.0f, 10.0f);
        readonly float progressHeight = DpiHelper.GetScaledValue(2.0f, ScaleXY.X);
        /// <summary>
        /// Gap between the right end of the track and the text area.
        /// </summary>
        readonly float space = DpiHelper.GetScaledValue(7.0f, ScaleXY.X);
        static readonly Brush gripperBrush = new SolidBrush(Color.FromArgb(0, 156, 255));
        static readonly Brush progressBackBrush = new SolidBrush(Color.FromArgb(215, 215, 215));
        static readonly Brush progressTextBrush = new SolidBrush(Color.FromArgb(51,51,51));
        /// <summary>
        /// Set by a press anywhere in the control, not only on the gripper, so dragging from any
        /// point moves the gripper.
        /// </summary>
        bool mouseIsDown;
        /// <summary>
        /// Holds the last computed degree label; "0°" matches the initial gripperX of 0.
        /// </summary>
        string progressText = "0°";
        static StringFormat textFormat;
        double gripperX;
        bool mouseOnGripper;
        private IContainer components;

        public RotateProgressBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The shared StringFormat centres the label both horizontally and vertically in its
        /// rectangle.
        /// </summary>
        static RotateProgressBar()
        {
            textFormat = new StringFormat();
            textFormat.Alignment = StringAlignment.Center;
            textFormat.LineAlignment = StringAlignment.Center;
        }

        public RectangleF progressRectF
        {
            // The track takes the left seven tenths of the width in integer arithmetic: Width 306
            // gives 306 / 10 * 7 = 210 pixels.
            get { return new RectangleF(0, (this.Height - this.progressHeight) / 2, this.Width / 10 * 7, this.progressHeight); }
        }

        public RectangleF progressTextRectF
        {
            // Starts space pixels right of the track and takes the remaining three tenths (90 for
            // Width 306) minus that gap, at full height.
            get { return new RectangleF(this.progressRectF.Right + this.space, 0, this.Width / 10 * 3 - this.space, this.Height); }
        }

        public double GripperX
        {
            get
            {
                return this.gripperX;
            }
            private set
            {
                // Clamps the left edge to between 0 and track width minus gripper width, so the
                // whole gripper stays on the track. The label maps that span onto 0–360: a
                // 210-wide track and a 10-wide gripper give a span of 200, so X 100 shows 180° and
                // X 200 shows 360°.
                value = Math.Min(this.progressRectF.Width - this.gripperSize.Width, Math.Max(0, value));
                if (this.gripperX != value)
                {
                    this.gripperX = value;
                    this.progressText = Math.Round(value / (this.progressRectF.Width - this.gripperSize.Width) * 360, 0).ToString() + "°"; 
                    // Invalidate queues a repaint instead of drawing now.
                    this.Invalidate();
                    this.RotateChanged((float)value);
                }
            }
        }

        bool MouseOnGripper
        {
            get
            {
                return mouseOnGripper;
            }
            set
            {
                // Cursor is touched only when the hover state flips.
                if (mouseOnGripper != value)
                {
                    mouseOnGripper = value;
                    Cursor = mouseOnGripper ? Cursors.Hand : Cursors.Default;
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Only raises the flag; the gripper stays put until the next mouse move.
            this.mouseIsDown = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Control.MouseButtons is the live button state, so hover feedback changes only while
            // no button is held and the cursor stays fixed during a drag.
            if(MouseButtons == MouseButtons.None)
            {
                this.MouseOnGripper = this.GetGripperRect().Contains(e.Location);
            }

            if (this.mouseIsDown)
            {
                // The cursor X becomes the gripper's left edge directly; the setter clamps it and
                // updates the label.
                this.GripperX = e.X;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            
            this.mouseIsDown = false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Order matters: track first, then the gripper over it, then the label beside them.
            this.DrawProgress(e.Graphics);
            this.DrawSelected(e.Graphics);
            this.DrawText(e.Graphics);
        }

        private void DrawSelected(Graphics graphics)
        {
            // BeginContainer/EndContainer restore the Graphics state afterwards, so this
            // antialiasing does not carry over to the other drawing steps.
            var state = graphics.BeginContainer();

            try
            {
                //绘制拖动按钮
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                graphics.FillEllipse(gripperBrush, GetGripperRect());
            }
            finally
            {
                graphics.EndContainer(state);
            }
        }

        /// <summary>
        /// 绘制进度条
        /// </summary>
        /// <param name="graphics"></param>
        private void DrawProgress(Graphics graphics)
        {
            var state = graphics.BeginContainer();

            try
            {
                graphics.SmoothingMode = SmoothingMode.Default;
                graphics.FillRectangle(progressBackBrush, this.progressRectF);
            }
            finally
            {
                graphics.EndContainer(state);
            }
        }

        /// <summary>
        /// 绘制进度文本
        /// </summary>
        /// <param name="graphics"></param>
        private void DrawText(Graphics graphics)
        {
            graphics.DrawString(this.progressText, Fonts.Font12, progressTextBrush, this.progressTextRectF, textFormat);

        }

        /// <summary>
        /// Uses GripperX as the left edge rather than the centre, and centres the gripper
        /// vertically in the control.
        /// </summary>
        RectangleF GetGripperRect()
        {
            RectangleF gripperRect = new RectangleF();
            gripperRect.X = (float)this.GripperX;
            gripperRect.Y = (this.Height - this.gripperSize.Height) / 2;
            gripperRect.Size = this.gripperSize;

            return gripperRect;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // RotateProgressBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "RotateProgressBar";
            this.Size = new System.Drawing.Size(306, 79);
            this.ResumeLayout(false);
        }
    }
}
