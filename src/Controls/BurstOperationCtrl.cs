/*
 * Hosts the watermark-selector button, the add-segment button, a list of up to five TimeBurstCtrl
 * segments and a preview toggle, and turns their UI actions into events for the owner. When the
 * control loads, it builds a fixed first segment that spans the whole Duration. Each added segment
 * gets a new ID and a default quarter-length time range, and raises AddFileSectionData. Closing a
 * segment raises DeleteFileSectionData and moves the selection to a neighbour. Selection and time
 * edits come back from the segment controls and are passed on as SelectedSectionChanging and
 * SelectedSectionTimeChanged. The owner pushes time edits back through SetBeginTimeValue and
 * SetEndTimeValue.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvitor.WatermarkRemover.Controls
{
    public partial class BurstOperationCtrl : UserControl
    {
        /// <summary>
        /// The segment whose times are being reported; starts as the default segment and is
        /// replaced only in OnTimeBurstCtrlSelected.
        /// </summary>
        private TimeBurstCtrl selectedCtrl;
        private int id;

        /// <summary>
        /// Post-increment, so the first call returns 0. Because id is only ever incremented, an ID
        /// is not reused after its segment is closed, so BurstIndex stays a stable key for the
        /// section data.
        /// </summary>
        private int NewBurstID => id++;

        public string VideoFile { get; set; }
        /// <summary>
        /// Read once by InitDefaultBurstCtrl during OnLoad and again on each added segment, so it
        /// must be set before the control loads for the default segment to cover the video.
        /// </summary>
        public long Duration { get; set; }

        private bool isChoosingBurst;
        private bool previewChecked;

        /// <summary>
        /// The setter pushes the flag to every segment only on a real change. It is set to true by
        /// the first click on the add button.
        /// </summary>
        private bool IsChoosingBurst
        {
            get { return isChoosingBurst; }
            set
            {
                if (isChoosingBurst != value)
                {
                    isChoosingBurst = value;
                    OnIsChooseBurstChanged(value);
                }
            }
        }

        /// <summary>
        /// Raises PreviewCheckedChanged only on a real change. That check ends the round trip
        /// between this property and btnPreview.IsChecked.
        /// </summary>
        public bool PreviewChecked
        {
            get { return previewChecked; }
            set
            {
                if (previewChecked != value)
                {
                    previewChecked = value;
                    OnPreviewCheckedChanged();
                }
            }
        }

        public void SetCkVisibility(bool visibility)
        {
            ckBoxApplyAll.Visible = visibility;
        }

        /// <summary>
        /// Every event starts with an empty handler, so the code raises them with no null check.
        /// </summary>
        public event EventHandler SelectorClick = (c, e) => { };
        public event EventHandler PreviewCheckedChanged = (c, e) => { };
        public event Action<bool> OnApplyAllChecked = (c) => { };

        public delegate void SelectedSectionChangingEventHandler(BurstOperationCtrl sender, int oldSectionIndex, int newSectionIndex);
        public event SelectedSectionChangingEventHandler SelectedSectionChanging = (c, e, f) => { };

        public delegate void SelectedSectionTimeChangedEventHandler(BurstOperationCtrl sender, int sectionIndex, long timeBegin, long timeEnd);
        public event SelectedSectionTimeChangedEventHandler SelectedSectionTimeChanged = (c, e, f, g) => { };

        public delegate void AddFileSectionDataEventHandler(BurstOperationCtrl sender, Section section);
        public event AddFileSectionDataEventHandler AddFileSectionData = (c, e) => { };

        public delegate void DeleteFileSectionDataEventHandler(BurstOperationCtrl sender, int index);
        public event DeleteFileSectionDataEventHandler DeleteFileSectionData = (c, e) => { };

        private static readonly Pen linePen = new Pen(Color.FromArgb(99, 223, 223, 223));
        private List<TimeBurstCtrl> timeBurstList = new List<TimeBurstCtrl>();

        /// <summary>
        /// List position of the most recently closed segment, or -1. SetNewTimeBurstValue uses it
        /// once to place the next new segment in the gap, then clears it.
        /// </summary>
        private int lastRemovedIndexInList = -1;

        public int DefaultSectionID => defaultBurstCtrl.BurstIndex;

        /// <summary>
        /// Applies only when sectionID is the selected segment; any other ID is ignored silently.
        /// </summary>
        public void SetBeginTimeValue(int sectionID, long timeBegin)
        {
            if (selectedCtrl?.BurstIndex == sectionID)
            {
                selectedCtrl.TimeBegin = timeBegin;
            }
        }

        public void SetEndTimeValue(int sectionID, long timeEnd)
        {
            if (selectedCtrl?.BurstIndex == sectionID)
            {
                selectedCtrl.TimeEnd = timeEnd;
            }
        }

        public BurstOperationCtrl()
        {
            InitializeComponent();
            LoadCtrlImage();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Runs here rather than in the constructor so that Duration, set by the owner after
            // construction, is already known.
            InitDefaultBurstCtrl();

            pnlBurst.SizeChanged += (c, f) =>
            {
                UpdatePnlBurstLayout();
            };

            OnLanguageChanged();
            LanguageHelper.LanguageChanged += OnLanguageChanged;
        }

        private void btnBurst_Click(object sender, EventArgs e)
        {
            IsChoosingBurst = true;
            UpdateLanguage();

            // Five segments at most, default included; extra clicks only update the label text.
            if (timeBurstList.Count < 5)
            {
                AddTimeBurstCtrl();
            }
        }

        private void btnSelector_Click(object sender, EventArgs e)
        {
            SelectorClick.Invoke(this, EventArgs.Empty);
        }

        private void btnPreview_CheckedChanged(object sender, EventArgs e)
        {
            PreviewChecked = btnPreview.IsChecked;
        }

        private void pnlTop_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawLine(linePen, pnlTop.Width / 2, pnlTop.Top + 20, pnlTop.Width / 2, pnlTop.Bottom - 20);
            e.Graphics.DrawLine(linePen, pnlTop.Left, pnlTop.Bottom - 1, pnlTop.Right, pnlTop.Bottom - 1);
        }

        private void OnIsChooseBurstChanged(bool isChooseBurst)
        {
            foreach (var burst in timeBurstList)
            {
                burst.IsChooseBurst = IsChoosingBurst;
            }
        }

        private void OnPreviewCheckedChanged()
        {
            // Mirrors the state back to the button. When the change came from the button, the
            // values already match, so CheckButton raises no second event.
            this.SafeInvokeCallback(() =>
            {
                btnPreview.IsChecked = PreviewChecked;
            });

            PreviewCheckedChanged.Invoke(this, EventArgs.Empty);
        }

        private void InitDefaultBurstCtrl()
        {
            defaultBurstCtrl.Dock = DockStyle.Top;
            defaultBurstCtrl.BurstIndex = NewBurstID;
            // The default segment cannot be closed and never subscribes to Close, so index 0 of
            // timeBurstList always holds it.
            defaultBurstCtrl.CanClose = false;
            defaultBurstCtrl.MaxTime = Duration;
            defaultBurstCtrl.SetDuration(0, Duration);

            timeBurstList.Add(defaultBurstCtrl);

            defaultBurstCtrl.TitleIndex = 1;

            var section = new Section
            {
                Index = defaultBurstCtrl.BurstIndex,
                StartTimeMs = defaultBurstCtrl.TimeBegin,
                EndTimeMs = defaultBurstCtrl.TimeEnd
            };
            // The owner receives section data for the default segment before any added segment.
            this.AddFileSectionData(this, section);

            defaultBurstCtrl.Selected += OnTimeBurstCtrlSelected;
            defaultBurstCtrl.TimeChanged += OnTimeBurstCtrlTimeChanged;

            selectedCtrl = defaultBurstCtrl;
        }

        private void AddTimeBurstCtrl()
        {
            var timeBurstCtrl = new TimeBurstCtrl
            {
                BurstIndex = this.NewBurstID,
                IsChooseBurst = true
            };

            // The segment is parented before its time is set and before it joins timeBurstList.
            // SetNewTimeBurstValue relies on the list count excluding this new control.
            pnlBurst.Controls.Add(timeBurstCtrl);

            timeBurstCtrl.Close += OnTimeBurstCtrlClose;
            timeBurstCtrl.Selected += OnTimeBurstCtrlSelected;
            timeBurstCtrl.TimeChanged += OnTimeBurstCtrlTimeChanged;

            // The new segment is marked selected at once. OnTimeBurstCtrlSelected then reports it
            // and clears the old selection, as long as TimeBurstCtrl raises Selected for this.
            timeBurstCtrl.IsSelected = true;

            SetNewTimeBurstValue(timeBurstCtrl);

            timeBurstList.Add(timeBurstCtrl);

            UpdateBurstCtrlTitleIndex();
            UpdatePnlBurstLayout();
        }

        private void OnTimeBurstCtrlClose(object sender, EventArgs e)
        {
            // Handlers are removed first, so the closing control raises nothing further into this
            // panel.
            var timeBurstCtrl = sender as TimeBurstCtrl;

            if (timeBurstCtrl == null)
            {
                return;
            }

            timeBurstCtrl.Close -= OnTimeBurstCtrlClose;
            timeBurstCtrl.Selected -= OnTimeBurstCtrlSelected;
            timeBurstCtrl.TimeChanged -= OnTimeBurstCtrlTimeChanged;

            this.DeleteFileSectionData(this, timeBurstCtrl.BurstIndex);

            if (timeBurstCtrl.IsSelected)
            {
                var index = timeBurstList.IndexOf(timeBurstCtrl);
                // Index 0 is the default segment, which cannot close, so only positions 1 and
                // later move the selection. A closed last segment hands the selection to the one
                // before it; any other hands it to the one after it.
                if (index > 0 && index < timeBurstList.Count)
                {
                    if (index == timeBurstList.Count - 1)
                    {
                        timeBurstList[index - 1].IsSelected = true;
                    }
                    else
                    {
                        timeBurstList[index + 1].IsSelected = true;
                    }
                }
            }

            pnlBurst.Controls.Remove(timeBurstCtrl);

            // The position is taken before Remove, while the control is still in the list.
            lastRemovedIndexInList = timeBurstList.IndexOf(timeBurstCtrl);
            timeBurstList.Remove(timeBurstCtrl);

            UpdateBurstCtrlTitleIndex();
            UpdatePnlBurstLayout();
        }

        /// <summary>
        /// Titles are renumbered from 1 by list position, so they stay consecutive after a close.
        /// BurstIndex IDs are left unchanged.
        /// </summary>
        private void UpdateBurstCtrlTitleIndex()
        {
            for (int i = 0; i < timeBurstList.Count; i++)
            {
                timeBurstList[i].TitleIndex = i + 1;
            }
        }

        private void OnTimeBurstCtrlSelected(object sender, EventArgs e)
        {
            var timeBurstCtrl = sender as TimeBurstCtrl;

            if (timeBurstCtrl != null && selectedCtrl != timeBurstCtrl)
            {
                // Raised while selectedCtrl still holds the old segment, so the old and new IDs
                // are both reported before the switch.
                this.SelectedSectionChanging(this, this.selectedCtrl.BurstIndex, timeBurstCtrl.BurstIndex);
                selectedCtrl = timeBurstCtrl;

                // Sends the new segment's current times so the owner can show them.
                SelectedSectionTimeChanged(this, timeBurstCtrl.BurstIndex, timeBurstCtrl.TimeBegin, timeBurstCtrl.TimeEnd);

                foreach (var burstCtrl in timeBurstList)
                {
                    if (burstCtrl != null && burstCtrl != timeBurstCtrl)
                    {
                        burstCtrl.IsSelected = false;
                    }
                }
            }
        }

        private void OnTimeBurstCtrlTimeChanged(object sender, EventArgs e)
        {
            var timeBurstCtrl = sender as TimeBurstCtrl;

            if (timeBurstCtrl != null)
            {
                SelectedSectionTimeChanged(this, timeBurstCtrl.BurstIndex, timeBurstCtrl.TimeBegin, timeBurstCtrl.TimeEnd);
            }
        }

        /// <summary>
        /// Splits Duration into quarters and gives the new segment one quarter. Example with
        /// Duration 100000 and one segment in the list: the offset is (1-1)*25000 = 0, so the range
        /// is 0..25000. With four segments in the list, the range is 75000..100000. After a close
        /// at list position 2, the next add uses (2-1)*25000, which gives 25000..50000.
        /// </summary>
        private void SetNewTimeBurstValue(TimeBurstCtrl ctrl)
        {
            long averageDuration = this.Duration / 4;
            long lastTimeOffset = 0;
            // The gap rule holds only when the removed position still falls inside the shorter
            // list; otherwise the count-based position is used.
            if (lastRemovedIndexInList >= 1 && lastRemovedIndexInList < timeBurstList.Count)
            {
                lastTimeOffset = (lastRemovedIndexInList - 1) * averageDuration;
            }
            else
            {
                lastTimeOffset = (timeBurstList.Count - 1) * averageDuration;
            }
            lastRemovedIndexInList = -1;
            ctrl.MaxTime = this.Duration;
            ctrl.SetDuration(lastTimeOffset, lastTimeOffset + averageDuration);

            var section = new Section
            {
                Index = ctrl.BurstIndex,
                StartTimeMs = ctrl.TimeBegin,
                EndTimeMs = ctrl.TimeEnd
            };

            this.AddFileSectionData(this, section);
        }

        /// <summary>
        /// Stacks the segments top to bottom at a fixed scaled height of 56, each as wide as
        /// pnlBurst minus a 4-unit scaled margin and centred. Example: with a panel 254 wide and a
        /// margin of 4, each segment is 250 wide with Left = 127 - 125 = 2.
        /// </summary>
        private void UpdatePnlBurstLayout()
        {

            int top = 0;
            int mid = pnlBurst.Width / 2;
            this.SafeInvokeCallback(() =>
            {
                SuspendLayout();

                foreach (var ctrl in timeBurstList)
                {
                    ctrl.Width = pnlBurst.Width - DpiHelper.GetScaledValue(4, ScaleXY.X);
                    ctrl.Height = DpiHelper.GetScaledValue(56, ScaleXY.Y);
                    ctrl.Left = mid - ctrl.Width / 2;
                    ctrl.Top = top;

                    top += ctrl.Height;
                }

                ResumeLayout();

                Invalidate();
            });
        }

        private void UpdateLayout()
        {
            var margin = DpiHelper.GetScaledValue(4, ScaleXY.X);

            // Centres the selector on the left quarter line and the add button on the right
            // quarter line, each with its label centred under it. At a width of 254, the
            // selector's centre is at 63 and the add button's centre is at 190.
            btnSelector.Left = (this.Width / 4) - (btnSelector.Width / 2);
            labSelector.Left = btnSelector.Left + (btnSelector.Width - labSelector.Width) / 2;

            btnBurst.Left = (this.Width * 3 / 4) - (btnBurst.Width / 2);
            labBurst.Left = btnBurst.Left + (btnBurst.Width - labBurst.Width) / 2;

            btnPreview.Location = new Point(pnlPreview.Left + margin, (pnlPreview.Height - btnPreview.Height) / 2);
            labPreview.Location = new Point(btnPreview.Right, (pnlPreview.Height - labPreview.Height) / 2);
        }
        
        public void UpdateLanguage()
        {
            OnLanguageChanged();
        }

        public void SetCkUnChecked()
        {
            ckBoxApplyAll.Checked = false;
        }
        private void OnLanguageChanged()
        {
            labSelector.Text = LangEx.Get(nameof(Lang.WaterMaskSelector));
            // Until the add button has been clicked once, the label shows the AddBurst text; after
            // that, it shows the WaterMaskBurst text.
            labBurst.Text = IsChoosingBurst ? LangEx.Get(nameof(Lang.WaterMaskBurst)) : LangEx.Get(nameof(Lang.AddBurst));
            labPreview.Text = LangEx.Get(nameof(Lang.Preview));
            ckBoxApplyAll.Text = LangEx.Get(nameof(Lang.ApplyAll));

            // Label text changes their auto-sized widths, so positions are recomputed after them.
            UpdateLayout();
        }

        private void LoadCtrlImage()
        {
            btnBurst.Size = DpiHelper.GetScaledSize(48, 38);
            btnBurst.ImageSize = DpiHelper.GetScaledSize(48, 38);
            btnBurst.SetImages(
                ResMgr.Table.SegmenttoWatermark,
                ResMgr.Table.SegmenttoWatermarkHover,
                ResMgr.Table.SegmenttoWatermarkDown
            );

            btnSelector.ImageSize = DpiHelper.GetScaledSize(37, 35);
            btnSelector.SetImages(
                ResMgr.Table.TheWatermark,
                ResMgr.Table.TheWatermarkHover,
                ResMgr.Table.TheWatermarkDown
            );

            btnPreview.Size = DpiHelper.GetScaledSize(14, 14);
            btnPreview.SetImages(
               ResMgr.Table.Check,
               ResMgr.Table.CheckDown
            );
        }

        private void BurstOperationCtrl_SizeChanged(object sender, EventArgs e)
        {
            UpdateLayout();
        }

        /// <summary>
        /// CheckBox toggles Checked before it raises Click, so the handler receives the new state.
        /// Setting Checked from code, as SetCkUnChecked does, raises no Click and so does not raise
        /// this event.
        /// </summary>
        private void ckBoxApplyAll_Click(object sender, EventArgs e)
        {
            OnApplyAllChecked(ckBoxApplyAll.Checked);
        }
    }
}
