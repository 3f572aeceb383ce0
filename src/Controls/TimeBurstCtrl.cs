/*
 * A time-range editor with two masked boxes for a begin and an end time in milliseconds, a
 * caption, and a close button that is hidden until enabled. Typed text is parsed when Enter is
 * pressed or the box loses focus. It is accepted only if begin stays below end and end stays at or
 * below MaxTime; otherwise the box reverts to the stored value. Setting TimeBegin or TimeEnd
 * reformats the text and raises TimeChanged. Entering the control marks it selected, which
 * recolours it and raises Selected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvitor.WatermarkRemover.Controls
{
    public partial class TimeBurstCtrl : UserControl
    {
        /// <summary>
        /// The setters do no range checks; validation happens only in the InnerUpdate methods.
        /// </summary>
        public long TimeBegin
        {
            get { return timeBegin; }
            set
            {
                if (timeBegin != value)
                {
                    timeBegin = value;
                    OnTimeChanged(true);
                }
            }
        }

        public long TimeEnd
        {
            get { return timeEnd; }
            set
            {
                if (timeEnd != value)
                {
                    timeEnd = value;
                    OnTimeChanged(false);
                }
            }
        }

        public bool IsChooseBurst
        {
            get { return isChooseBurst; }
            set
            {
                if (isChooseBurst != value)
                {
                    isChooseBurst = value;
                    OnIsChooseBurstChanged();
                }
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    OnIsSelectedChanged();
                }
            }
        }

        /// <summary>
        /// Changing the index rewrites the caption, which shows it after the burst label.
        /// </summary>
        public int TitleIndex
        {
            get { return titleIndex; }
            set
            {
                if (titleIndex != value)
                {
                    titleIndex = value;
                    OnLanguageChanged();
                }
            }
        }

        public int BurstIndex { get; set; }

        /// <summary>
        /// Upper bound for the end time. The default of long.MaxValue means no limit until the
        /// owner sets one.
        /// </summary>
        public long MaxTime { get; set; } = long.MaxValue;

        private bool canClose = true;
        public bool CanClose
        {
            get => canClose;
            set
            {
                if (canClose != value)
                {
                    canClose = value;
                    OnCanCloseChanged();
                }
            }
        }

        public event System.EventHandler Close = (c, e) => { };

        public event System.EventHandler TimeChanged = (c, e) => { };

        public event System.EventHandler Selected = (c, e) => { };

        /// <summary>
        /// Pens and colours are static, so all instances share them.
        /// </summary>
        private static readonly Pen linePen = new Pen(Color.FromArgb(99, 223, 223, 223));
        private static readonly Pen borderPen = new Pen(Color.FromArgb(0x01, 0x9c, 0xff));
        private static readonly Color normalColor = Color.Black;
        private static readonly Color selectedColor = Color.FromArgb(0x01, 0x9c, 0xff);

        /// <summary>
        /// Set while a typed value is being applied, so that OnTimeChanged keeps the user's
        /// full-length text instead of reformatting it.
        /// </summary>
        private bool innerUpdatingBegin;
        private bool innerUpdatingEnd;
        private long timeBegin;
        private long timeEnd;
        private bool isChooseBurst;
        private bool isSelected;
        private int titleIndex;

        /// <summary>
        /// Equals the length of the 00:00:00.000 mask. A Text of any other length is treated as
        /// incomplete and replaced with the stored time.
        /// </summary>
        private static readonly int timeTextLength = 12;
        private static readonly int hpadding = DpiHelper.GetScaledValue(20, ScaleXY.Y);

        public TimeBurstCtrl()
        {
            InitializeComponent();
            OnLanguageChanged();
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            InitCtrl();
            UpdateLayout();

            // The layout depends on the control's width through the anchored end box and close
            // button, so it is redone on every resize.
            this.SizeChanged += (c, f) =>
              {
                  UpdateLayout();
              };

            LanguageHelper.LanguageChanged += OnLanguageChanged;
            // The language event is static, so the handler is removed on dispose to stop it from
            // holding or updating a disposed control.
            Disposed += (c, f) => LanguageHelper.LanguageChanged -= OnLanguageChanged;
        }

        /// <summary>
        /// Sets begin before end, and each change raises its own TimeChanged.
        /// </summary>
        public void SetDuration(long timeBegin, long timeEnd)
        {
            this.TimeBegin = timeBegin;
            this.TimeEnd = timeEnd;
        }

        public void UpdateLanguage()
        {
            OnLanguageChanged();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Each box gets a frame padded by hpadding horizontally and 8 scaled pixels
            // vertically. The end frame mirrors the begin frame's left offset from the right edge.
            // For example, an 80-pixel box with 20 padding gives a 120-pixel frame.
            var x = lblBurst.Left;
            var y = DpiHelper.GetScaledValue(8, ScaleXY.Y);
            var w = this.txtBurstBegin.Width + hpadding * 2;
            var h = this.txtBurstBegin.Height + y * 2;
            var rect = new Rectangle(x, this.txtBurstBegin.Top - y, w, h);
            e.Graphics.DrawRectangle(linePen, rect);

            w = this.txtBurstEnd.Width + hpadding * 2;
            h = this.txtBurstEnd.Height + y * 2;
            var rect2 = new Rectangle(this.Width - x - w, this.txtBurstEnd.Top - y, w, h);
            e.Graphics.DrawRectangle(linePen, rect2);

            var dist = DpiHelper.GetScaledValue(12, ScaleXY.X);

            y = rect.Top + rect.Height / 2;
            // The connecting line runs at the begin frame's mid-height, starting and stopping 12
            // scaled pixels from each frame.
            e.Graphics.DrawLine(linePen, rect.Right + dist, y, rect2.Left - dist, y);
        }

        protected override void OnEnter(System.EventArgs e)
        {
            base.OnEnter(e);
            var r = this.imgBtn.Bounds;
            r.Location = PointToScreen(r.Location);
            // The close button's bounds are moved to screen coordinates to compare them with the
            // mouse. A click on it does not select the control or re-read the boxes.
            if (!r.Contains(Control.MousePosition))
            {
                // Both boxes are re-parsed straight into the properties here, without the range
                // checks of the InnerUpdate methods.
                this.TimeBegin = TimeHelper.TimeConvert(txtBurstBegin.Text);
                this.TimeEnd = TimeHelper.TimeConvert(txtBurstEnd.Text);
                this.IsSelected = true;
            }
        }

        private void imgBtn_Click(object sender, System.EventArgs e)
        {
            // Only raises Close; removing the control is left to the subscriber.
            Close(this, System.EventArgs.Empty);
        }

        private void txtBurstBegin_Leave(object sender, System.EventArgs e)
        {
            InnerUpdateBeginTime();
        }

        private void txtBurstEnd_Leave(object sender, System.EventArgs e)
        {
            InnerUpdateEndTime();
        }

        private void txtBurstBegin_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Only Return commits typed text; other keys wait until the box loses focus.
            if (e.KeyCode == Keys.Return)
            {
                InnerUpdateBeginTime();
            }
        }

        private void txtBurstEnd_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                InnerUpdateEndTime();
            }
        }

        private void OnIsChooseBurstChanged()
        {
            // The close button shows only when both flags are true.
            this.imgBtn.Visible = IsChooseBurst && CanClose;
            UpdateLanguage();
        }

        private void OnCanCloseChanged()
        {
            this.imgBtn.Visible = IsChooseBurst && CanClose;
        }

        private void OnIsSelectedChanged()
        {
            this.Invalidate();
            this.txtBurstBegin.ForeColor = this.txtBurstEnd.ForeColor = this.lblBurst.ForeColor = IsSelected ? selectedColor : normalColor;
            // Selected is raised only when the control becomes selected, not when it is
            // deselected. Within this class only OnEnter sets IsSelected, and only to true.
            if (isSelected)
            {
                Selected(this, EventArgs.Empty);
            }
        }

        private void OnTimeChanged(bool begin)
        {
            if (begin)
            {
                // The text is reformatted unless this change came from the box itself with
                // complete text, so the user's entry is kept as typed.
                if (!this.innerUpdatingBegin || this.txtBurstBegin.Text.Length != timeTextLength)
                    this.txtBurstBegin.Text = TimeHelper.MillisecondsToFormattedTime(timeBegin, true);
                TimeChanged(this, EventArgs.Empty);
            }
            else
            {
                if (!this.innerUpdatingEnd || this.txtBurstEnd.Text.Length != timeTextLength)
                    this.txtBurstEnd.Text = TimeHelper.MillisecondsToFormattedTime(timeEnd, true);
                TimeChanged(this, EventArgs.Empty);
            }
        }

        private void InitCtrl()
        {
            this.imgBtn.ImageSize = DpiHelper.GetScaledSize(15, 15);
            this.imgBtn.SetImages(ResMgr.Table.Delete, ResMgr.Table.DeleteHover, ResMgr.Table.DeleteDown);
        }

        private void UpdateLayout()
        {
            this.SuspendLayout();
            // The begin box sits hpadding right of the caption, and the end box's right edge sits
            // hpadding left of the close button's right edge.
            this.txtBurstBegin.Left = this.lblBurst.Left + hpadding;
            this.txtBurstEnd.Left = this.imgBtn.Right - hpadding - this.txtBurstEnd.Width;
            this.ResumeLayout();
        }

        private void OnLanguageChanged()
        {
            // In burst mode the caption is the translated "Burst" text followed by the index; for
            // example, index 3 appends "3". Otherwise it uses the time-select text.
            lblBurst.Text = IsChooseBurst ? LangEx.Get("Burst") + titleIndex.ToString() : LangEx.Get("TimeSelect");
        }

        private void InnerUpdateBeginTime()
        {
            try
            {
                this.innerUpdatingBegin = true;
                // Incomplete text reverts to the stored begin time.
                if (this.txtBurstBegin.Text.Length != timeTextLength)
                {
                    this.txtBurstBegin.Text = TimeHelper.MillisecondsToFormattedTime(timeBegin, true);
                }
                else
                {
                    var time = TimeHelper.TimeConvert(txtBurstBegin.Text);
                    // The begin time must stay strictly below the end time. For example, with the
                    // end at 10000, typing 00:00:12.000 gives 12000, which is rejected and the
                    // text reverts. The begin time is not checked against MaxTime.
                    if (time < this.TimeEnd)
                    {
                        this.TimeBegin = time;
                    }
                    else
                    {
                        this.txtBurstBegin.Text = TimeHelper.MillisecondsToFormattedTime(timeBegin, true);
                    }
                }
            }
            finally
            {
                // Reset in finally so that a parse exception cannot leave the flag set.
                this.innerUpdatingBegin = false;
            }
        }

        private void InnerUpdateEndTime()
        {
            try
            {
                this.innerUpdatingEnd = true;
                if (this.txtBurstEnd.Text.Length != timeTextLength)
                {
                    this.txtBurstEnd.Text = TimeHelper.MillisecondsToFormattedTime(timeEnd, true);
                    return;
                }
                else
                {
                    var time = TimeHelper.TimeConvert(txtBurstEnd.Text);
                    // The end time must be strictly after the begin time and no later than
                    // MaxTime. A rejected value is replaced with the stored end time.
                    if (time > this.TimeBegin && time <= MaxTime)
                    {
                        this.TimeEnd = time;
                    }
                    else
                    {
                        this.txtBurstEnd.Text = TimeHelper.MillisecondsToFormattedTime(timeEnd, true);
                    }
                }
            }
            finally
            {
                this.innerUpdatingEnd = false;
            }
        }
    }
}
