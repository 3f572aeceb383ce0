/*
 * Relays the user's watermark-image settings (size, rotation, transparency, placement mode and
 * grid cell) as events, and shows an ImageMarker's values through UpdateShowingProperties. Bar and
 * grid edits, and a change to the Tile button, raise their own event, then clear the apply-all box
 * and raise AllCheckedChanged(false). A shared flag lets UpdateShowingProperties fill every
 * control without those events echoing back to subscribers. Layout is recomputed on resize and
 * after each language switch, because translated label widths decide where the bars start.
 */
using System;
using System.Windows.Forms;

namespace Zenvitor.WatermarkRemover.Controls
{
    public partial class AddImageMarkOperCtrl : UserControl
    {
        /// <summary>
        /// While true, the handlers still refresh their value labels and the grid panel's
        /// visibility but raise no outward events; it is set only inside UpdateShowingProperties.
        /// </summary>
        private bool propertyChangedSuspended;

        /// <summary>
        /// Every event starts with an empty lambda, so the handlers can invoke it without a null
        /// check even when nothing has subscribed.
        /// </summary>
        public event Action<int> RotateChanged = i => { };

        public event Action<int> ImageSizeChanged = i => { };

        public event Action<int> TransparencyChanged = i => { };

        public event Action<bool> TileClicked = i => { };

        public event Action<bool> SudokuClicked = i => { };

        public event Action<bool> AllCheckedChanged = b => { };

        public event Action<Sudoku.Locations> SudokuLocationChanged = i => { };

        public AddImageMarkOperCtrl()
        {
            InitializeComponent();
            // Runs once before the subscription so the labels get their text and the first layout
            // pass happens at construction.
            OnLanguageChanged();
            LanguageHelper.LanguageChanged += OnLanguageChanged;
            SizeChanged += (c, e) => UpdateLayout();
            sudoku.SudokuLocationChanged += OnSudokuLocationChanged;
            rotateBar.PercentValueChanged += OnImageRotateChanged;

            // These limits come from ImageMarker and replace the designer's bounds for the size
            // bar.
            imageSizeProgressBar.MaxValue = ImageMarker.MaxSizePercent;
            imageSizeProgressBar.MinValue = ImageMarker.MinSizePercent;
            imageSizeProgressBar.PercentValueChanged += OnImageSizeChanged;

            transProgressBar.PercentValueChanged += OnTransparencyChanged;
        }

        private void OnSudokuLocationChanged()
        {
            if (!propertyChangedSuspended)
            {
                SudokuLocationChanged(sudoku.SudokuLocation);
                ckBoxApplyAll.Checked = false;
                AllCheckedChanged(false);
            }
        }

        private void OnTransparencyChanged()
        {
            // The label is updated outside the guard so the shown percent matches the bar even
            // while a marker is being loaded.
            lblTransPercent.Text = transProgressBar.PercentValue + "%";
            if (!propertyChangedSuspended)
            {
                TransparencyChanged(transProgressBar.PercentValue);
                ckBoxApplyAll.Checked = false;
                AllCheckedChanged(false);
            }
        }

        private void OnImageSizeChanged()
        {
            lblSizePercent.Text = imageSizeProgressBar.PercentValue + "%";
            if (!propertyChangedSuspended)
            {
                ImageSizeChanged(imageSizeProgressBar.PercentValue);
                ckBoxApplyAll.Checked = false;
                AllCheckedChanged(false);
            }
        }

        private void OnImageRotateChanged()
        {
            lblRotateDegree.Text = rotateBar.PercentValue + "°";
            if (!propertyChangedSuspended)
            {
                RotateChanged(rotateBar.PercentValue);
                ckBoxApplyAll.Checked = false;
                AllCheckedChanged(false);
            }
        }

        /// <summary>
        /// The try/finally clears the flag even if a setter throws; otherwise every later user edit
        /// would be silently dropped.
        /// </summary>
        public void UpdateShowingProperties(ImageMarker marker)
        {
            propertyChangedSuspended = true;
            try
            {
                imageSizeProgressBar.PercentValue = marker.SizePercent;
                transProgressBar.PercentValue = marker.Transparency;
                rotateBar.PercentValue = marker.RotateDegree;
                // ckBoxApplyAll_CheckedChanged does not check the flag, so this assignment still
                // raises AllCheckedChanged whenever it changes the box's state.
                ckBoxApplyAll.Checked = marker.IsApplyAllChecked;
                sudoku.SudokuLocation = marker.SudokuLocation;
                rbtnSudoku.Checked = marker.IsSudokuChosen;
                rbtnTile.Checked = marker.IsTileLayout;
                // Custom is derived. For example, IsSudokuChosen false and IsTileLayout false
                // leave Custom as the only checked button.
                rbtnCustom.Checked = !marker.IsSudokuChosen && !marker.IsTileLayout;
            }
            finally
            {
                propertyChangedSuspended = false;
            }
        }

        private void ckBoxApplyAll_CheckedChanged(object sender, EventArgs e)
        {
            AllCheckedChanged(ckBoxApplyAll.Checked);
        }

        public void SetCkVisibility(bool visibility)
        {
            ckBoxApplyAll.Visible = visibility;
        }

        /// <summary>
        /// The three radio buttons share panelLocation and are mutually exclusive, so one click
        /// fires CheckedChanged on both the newly checked button and the cleared one. Each handler
        /// sets the grid panel's visibility.
        /// </summary>
        private void rbtnTile_CheckedChanged(object sender, EventArgs e)
        {
            panelSudoKu.Visible = !rbtnTile.Checked;
            if (!propertyChangedSuspended)
            {
                TileClicked(rbtnTile.Checked);
                ckBoxApplyAll.Checked = false;
                AllCheckedChanged(false);
            }
        }

        /// <summary>
        /// Choosing Sudoku also re-sends the current grid cell so the receiver can place the mark
        /// at once. Unlike the other edits, this handler leaves the apply-all box alone.
        /// </summary>
        private void rbtnSudoku_CheckedChanged(object sender, EventArgs e)
        {
            panelSudoKu.Visible = rbtnSudoku.Checked;
            if (!propertyChangedSuspended)
            {
                SudokuClicked(rbtnSudoku.Checked);
                if (rbtnSudoku.Checked)
                {
                    SudokuLocationChanged(sudoku.SudokuLocation);
                }
            }
        }

        private void rbtnCustom_CheckedChanged(object sender, EventArgs e)
        {
            panelSudoKu.Visible = !rbtnCustom.Checked;
        }

        /// <summary>
        /// The bars start 4 scaled pixels past the widest of the four row labels, and each value
        /// label ends 32 scaled pixels from the control's right edge. At unit scale, with the
        /// widest label ending at 110 and a control 286 wide, a 29-wide percent label lands at 225
        /// and the bar is 225 − 114 − 16 = 95 wide.
        /// </summary>
        private void UpdateLayout()
        {
            int labelMarginLeft = DpiHelper.GetScaledValue(4, ScaleXY.X);
            int labelMarginRight = DpiHelper.GetScaledValue(8, ScaleXY.X);
            int progressbarMarginRight = DpiHelper.GetScaledValue(16, ScaleXY.X);
            int labelMarginProgressbar = DpiHelper.GetScaledValue(32, ScaleXY.X);
            int top;
            this.SuspendLayout();
            int progressbarStartX = Math.Max(labSize.Right, Math.Max(labRotate.Right, Math.Max(labTransparency.Right, labLocation.Right))) + labelMarginLeft;

            top = panelSize.Height / 2;
            labSize.Top = top - labTransparency.Height / 2;
            lblSizePercent.Top = top - lblSizePercent.Height / 2;
            lblSizePercent.Left = Width - labelMarginProgressbar - lblSizePercent.Width;
            imageSizeProgressBar.Left = progressbarStartX;
            imageSizeProgressBar.Width = lblSizePercent.Left - imageSizeProgressBar.Left - progressbarMarginRight;

            top = panelRotate.Height / 2;
            labRotate.Top = top - labRotate.Height / 2;
            lblRotateDegree.Top = top - lblRotateDegree.Height / 2;
            lblRotateDegree.Left = Width - labelMarginProgressbar - lblRotateDegree.Width;
            rotateBar.Left = progressbarStartX;
            rotateBar.Width = lblRotateDegree.Left - rotateBar.Left - progressbarMarginRight;

            top = panelTransparency.Height / 2;
            labTransparency.Top = top - labTransparency.Height / 2;
            lblTransPercent.Top = top - lblTransPercent.Height / 2;
            lblTransPercent.Left = Width - labelMarginProgressbar - lblTransPercent.Width;
            transProgressBar.Left = progressbarStartX;
            transProgressBar.Width = lblTransPercent.Left - transProgressBar.Left - progressbarMarginRight;

            // The radio buttons and the checkbox line up with the bars' left edge.
            rbtnTile.Left = rbtnSudoku.Left = rbtnCustom.Left = progressbarStartX;

            // Centers the grid horizontally within its panel.
            sudoku.Left = (panelSudoKu.Width - sudoku.Width) / 2;
            ckBoxApplyAll.Left = progressbarStartX;
            this.ResumeLayout();
        }

        /// <summary>
        /// Label widths change with the new AutoSize text, so the layout must be recomputed after
        /// setting the text.
        /// </summary>
        private void OnLanguageChanged()
        {
            labSize.Text = LangEx.Get("Size");

            labRotate.Text = LangEx.Get("Rotate");

            labTransparency.Text = LangEx.Get("Transparency");

            labLocation.Text = LangEx.Get("Location");

            rbtnCustom.Text = LangEx.Get("Custom");

            rbtnSudoku.Text = LangEx.Get("Sudoku");

            rbtnTile.Text = LangEx.Get("Tile");

            ckBoxApplyAll.Text = LangEx.Get("ApplyAll");

            UpdateLayout();
        }
    }
}
