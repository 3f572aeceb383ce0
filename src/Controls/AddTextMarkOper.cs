/*
 * Edits the selected text mark's settings. Each user change is passed on through one event per
 * setting. Most editors then also uncheck apply to all through OnEdited. UpdateShowingProperties
 * loads a mark into the editors with propertyChangedSuspended set, so the editors' own change
 * handlers stay quiet while it fills them. The layout is laid out again on every resize and
 * language change, lining all editors up after the widest label.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Zenvitor.WatermarkRemover.Controls
{
    /// <summary>
    /// The settings of the selected text mark: text, font, size, bold, italic, colour, rotation,
    /// opacity, layout (custom, one of nine cells, tiled) and apply to all. Each user edit raises
    /// its event and unchecks apply to all; UpdateShowingProperties shows a mark without raising any.
    /// </summary>
    public class AddTextMarkOper : UserControl
    {
        /// <summary>
        /// While true, change handlers only update their labels and panels and raise nothing, so
        /// loading a mark is not echoed back to it.
        /// </summary>
        private bool propertyChangedSuspended;

        public event Action<bool> AllCheckedChanged = b => { };
        public event Action<string> MarkTextMarkContentChanged = s => { };
        public event Action<Color> MarkTextMarkColorChanged = c => { };
        public event Action<FontFamily> MarkTextMarkFontFamilyChanged = f => { };
        public event Action<int> MarkTextMarkTextSizeChanged = i => { };
        public event Action<bool> MarkTextMarkItalicChanged = b => { };
        public event Action<bool> MarkTextMarkBoldChanged = b => { };
        public event Action<int> RotateChanged = i => { };
        public event Action<int> TransparencyChanged = i => { };
        public event Action<bool> SudokuChecked = b => { };
        public event Action<bool> TileChecked = b => { };
        public event Action<Sudoku.Locations> SudokuLocationChanged = l => { };

        public AddTextMarkOper()
        {
            InitializeComponent();
            // The font list holds the names of the fonts installed when the control is built.
            cbFont.Items.AddRange(FontFamily.Families.Select(f => f.Name).ToArray());
            btnBold.SetImages(ResMgr.Table.BoldNormal, ResMgr.Table.BoldDown);
            btnItalic.SetImages(ResMgr.Table.LeanNormal, ResMgr.Table.LeanDown);
            OnLanguageChanged();
            LanguageHelper.LanguageChanged += OnLanguageChanged;
            SizeChanged += (c, e) => UpdateLayout();
            sudoku.SudokuLocationChanged += OnSudokuLocationChanged;
            rotateBar.PercentValueChanged += OnRotateChanged;
            transProgressBar.PercentValueChanged += OnTransparencyChanged;
        }

        /// <summary>Unchecks apply to all after a user edit, as AddImageMarkOperCtrl does.</summary>
        private void OnEdited()
        {
            // If the box was checked, unchecking it already raises AllCheckedChanged(false)
            // through its handler. The call below raises it again, even when the box was already
            // unchecked.
            ckBoxApplyAll.Checked = false;
            AllCheckedChanged(false);
        }

        private void txtContent_TextChanged(object sender, EventArgs e)
        {
            if (!propertyChangedSuspended)
            {
                MarkTextMarkContentChanged(txtContent.Text);
                OnEdited();
            }
        }

        private void cbFont_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A null selection, as when a mark's font is not in the list, raises nothing.
            if (!propertyChangedSuspended && cbFont.SelectedItem != null)
            {
                MarkTextMarkFontFamilyChanged(new FontFamily((string)cbFont.SelectedItem));
                OnEdited();
            }
        }

        private void numSize_ValueChanged(object sender, EventArgs e)
        {
            if (!propertyChangedSuspended)
            {
                MarkTextMarkTextSizeChanged((int)numSize.Value);
                OnEdited();
            }
        }

        private void btnBold_IsCheckedChanged(object sender, EventArgs e)
        {
            if (!propertyChangedSuspended)
            {
                MarkTextMarkBoldChanged(btnBold.IsChecked);
                OnEdited();
            }
        }

        private void btnItalic_IsCheckedChanged(object sender, EventArgs e)
        {
            if (!propertyChangedSuspended)
            {
                MarkTextMarkItalicChanged(btnItalic.IsChecked);
                OnEdited();
            }
        }

        private void btnColor_Click(object sender, EventArgs e)
        {
            // The dialog opens on the current colour. Cancelling changes nothing and raises
            // nothing.
            using (var dlg = new ColorDialog { Color = btnColor.BackColor })
            {
                if (dlg.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    btnColor.BackColor = dlg.Color;
                    MarkTextMarkColorChanged(dlg.Color);
                    OnEdited();
                }
            }
        }

        private void OnRotateChanged()
        {
            // The label is updated even while suspended, so it matches a loaded mark's rotation.
            lblRotateDegree.Text = rotateBar.PercentValue + "°";
            if (!propertyChangedSuspended)
            {
                RotateChanged(rotateBar.PercentValue);
                OnEdited();
            }
        }

        private void OnTransparencyChanged()
        {
            lblTransPercent.Text = transProgressBar.PercentValue + "%";
            if (!propertyChangedSuspended)
            {
                TransparencyChanged(transProgressBar.PercentValue);
                OnEdited();
            }
        }

        private void OnSudokuLocationChanged()
        {
            if (!propertyChangedSuspended)
            {
                SudokuLocationChanged(sudoku.SudokuLocation);
                OnEdited();
            }
        }

        public void UpdateShowingProperties(TextMarker marker)
        {
            // The editors' own change handlers raise nothing while the fields are filled, so
            // loading a mark does not push its values back or uncheck apply to all.
            propertyChangedSuspended = true;
            try
            {
                txtContent.Text = marker.Content ?? "";
                cbFont.SelectedItem = marker.TextFontFamily?.Name;
                // NumericUpDown throws when the value falls outside its 6 to 500 range, so the
                // mark's TextSize must lie within it.
                numSize.Value = marker.TextSize;
                btnBold.IsChecked = marker.IsBold;
                btnItalic.IsChecked = marker.IsItalic;
                btnColor.BackColor = marker.TextColor;
                rotateBar.PercentValue = marker.RotateDegree;
                transProgressBar.PercentValue = marker.Transparency;
                // The apply-to-all handler is not guarded by the flag, so this line raises
                // AllCheckedChanged whenever the value changes.
                ckBoxApplyAll.Checked = marker.IsApplyAllChecked;
                sudoku.SudokuLocation = marker.SudokuLocation;
                rbtnSudoku.Checked = marker.IsSudokuChosen;
                rbtnTile.Checked = marker.IsTileLayout;
                // Custom is checked only when the mark is neither in one of the nine cells nor
                // tiled.
                rbtnCustom.Checked = !marker.IsSudokuChosen && !marker.IsTileLayout;
            }
            finally
            {
                // The flag is cleared even if a setter throws, so later user edits are still
                // reported.
                propertyChangedSuspended = false;
            }
        }

        private void ckBoxApplyAll_CheckedChanged(object sender, EventArgs e)
        {
            // Raised for every change, both from the user and from code such as OnEdited or
            // UpdateShowingProperties.
            AllCheckedChanged(ckBoxApplyAll.Checked);
        }

        public void SetCkVisibility(bool visibility)
        {
            ckBoxApplyAll.Visible = visibility;
        }

        private void rbtnTile_CheckedChanged(object sender, EventArgs e)
        {
            // Visibility is set outside the guard, so the nine-cell panel follows a loaded mark
            // too. When the choice moves between two buttons, both handlers run.
            panelSudoKu.Visible = !rbtnTile.Checked;
            if (!propertyChangedSuspended)
            {
                TileChecked(rbtnTile.Checked);
                OnEdited();
            }
        }

        private void rbtnSudoku_CheckedChanged(object sender, EventArgs e)
        {
            panelSudoKu.Visible = rbtnSudoku.Checked;
            if (!propertyChangedSuspended)
            {
                SudokuChecked(rbtnSudoku.Checked);
                if (rbtnSudoku.Checked)
                {
                    // Choosing the nine-cell layout also sends the currently selected cell, so the
                    // mark is placed at once.
                    SudokuLocationChanged(sudoku.SudokuLocation);
                }
            }
        }

        private void rbtnCustom_CheckedChanged(object sender, EventArgs e)
        {
            panelSudoKu.Visible = !rbtnCustom.Checked;
        }

        private void UpdateLayout()
        {
            int labelMarginLeft = DpiHelper.GetScaledValue(4, ScaleXY.X);
            int marginRight = DpiHelper.GetScaledValue(16, ScaleXY.X);
            int labelMarginProgressbar = DpiHelper.GetScaledValue(32, ScaleXY.X);
            int spacing = DpiHelper.GetScaledValue(8, ScaleXY.X);
            this.SuspendLayout();
            // Editors start after the widest label plus a gap, since the labels size themselves to
            // the translated text. For example, a widest right edge of 70 with a gap of 4 gives
            // 74.
            int startX = new[] { labText, labFont, labSize, labRotate, labTransparency, labLocation }.Max(l => l.Right) + labelMarginLeft;

            txtContent.Left = cbFont.Left = numSize.Left = startX;
            txtContent.Width = cbFont.Width = Width - startX - marginRight;
            btnBold.Left = numSize.Right + spacing;
            btnItalic.Left = btnBold.Right + spacing;
            btnColor.Left = btnItalic.Right + spacing;

            lblRotateDegree.Left = Width - labelMarginProgressbar - lblRotateDegree.Width;
            rotateBar.Left = startX;
            // Each bar fills the space from startX to its value label, less the right margin. For
            // example, a width of 286, a label 30 wide and margins of 32 and 16 put the label at
            // 224 and give the bar 224 - 74 - 16 = 134.
            rotateBar.Width = lblRotateDegree.Left - rotateBar.Left - marginRight;
            lblTransPercent.Left = Width - labelMarginProgressbar - lblTransPercent.Width;
            transProgressBar.Left = startX;
            transProgressBar.Width = lblTransPercent.Left - transProgressBar.Left - marginRight;

            rbtnTile.Left = rbtnSudoku.Left = rbtnCustom.Left = ckBoxApplyAll.Left = startX;
            // The nine-cell picker is centred in its panel.
            sudoku.Left = (panelSudoKu.Width - sudoku.Width) / 2;
            this.ResumeLayout();
        }

        private void OnLanguageChanged()
        {
            labText.Text = LangEx.Get("Text");
            labFont.Text = LangEx.Get("Font");
            labSize.Text = LangEx.Get("Size");
            labRotate.Text = LangEx.Get("Rotate");
            labTransparency.Text = LangEx.Get("Transparency");
            labLocation.Text = LangEx.Get("Location");
            rbtnCustom.Text = LangEx.Get("Custom");
            rbtnSudoku.Text = LangEx.Get("Sudoku");
            rbtnTile.Text = LangEx.Get("Tile");
            ckBoxApplyAll.Text = LangEx.Get("ApplyAll");
            // New text changes the auto-sized labels' widths, so the columns are measured again.
            UpdateLayout();
        }

        #region Component Designer generated code
        private System.ComponentModel.IContainer components = null;
        private Panel panelText, panelFont, panelSize, panelRotate, panelTransparency, panelLocation, panelSudoKu, panelApplyAll;
        private Label labText, labFont, labSize, labRotate, labTransparency, labLocation, lblRotateDegree, lblTransPercent;
        private TextBox txtContent;
        private ComboBox cbFont;
        private NumericUpDown numSize;
        private CheckButton btnBold, btnItalic;
        private Button btnColor;
        private PercentBar rotateBar, transProgressBar;
        private RadioButton rbtnCustom, rbtnSudoku, rbtnTile;
        private Sudoku sudoku;
        private CheckBox ckBoxApplyAll;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Top-docked panels stack starting from the last control in the collection.
        /// InitializeComponent therefore adds them in reverse, so the text panel shows first and
        /// apply to all shows last.
        /// </summary>
        private static Panel NewPanel(int height, params Control[] controls)
        {
            var panel = new Panel { Dock = DockStyle.Top, Height = height, BackColor = Color.Transparent };
            panel.Controls.AddRange(controls);
            return panel;
        }

        private void InitializeComponent()
        {
            this.labText = new Label { AutoSize = true, Location = new Point(15, 14) };
            this.txtContent = new TextBox { Location = new Point(81, 10), Size = new Size(180, 21) };
            this.txtContent.TextChanged += new EventHandler(this.txtContent_TextChanged);
            this.labFont = new Label { AutoSize = true, Location = new Point(15, 10) };
            this.cbFont = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(81, 6), Size = new Size(180, 20) };
            this.cbFont.SelectedIndexChanged += new EventHandler(this.cbFont_SelectedIndexChanged);
            this.labSize = new Label { AutoSize = true, Location = new Point(15, 10) };
            this.numSize = new NumericUpDown { Minimum = 6, Maximum = 500, Value = 36, Location = new Point(81, 6), Size = new Size(56, 21) };
            this.numSize.ValueChanged += new EventHandler(this.numSize_ValueChanged);
            this.btnBold = new CheckButton { Location = new Point(145, 6), Size = new Size(22, 22), Cursor = Cursors.Hand };
            this.btnBold.IsCheckedChanged += new EventHandler(this.btnBold_IsCheckedChanged);
            this.btnItalic = new CheckButton { Location = new Point(175, 6), Size = new Size(22, 22), Cursor = Cursors.Hand };
            this.btnItalic.IsCheckedChanged += new EventHandler(this.btnItalic_IsCheckedChanged);
            this.btnColor = new Button { Location = new Point(205, 6), Size = new Size(22, 22), FlatStyle = FlatStyle.Flat, BackColor = Color.White, Cursor = Cursors.Hand };
            this.btnColor.Click += new EventHandler(this.btnColor_Click);
            this.labRotate = new Label { AutoSize = true, Location = new Point(15, 14) };
            this.rotateBar = new PercentBar { MinValue = 0, MaxValue = 359, Location = new Point(81, 15), Size = new Size(140, 12), BackColor = Color.Transparent };
            this.lblRotateDegree = new Label { AutoSize = true, Location = new Point(258, 14), Text = "0°" };
            this.labTransparency = new Label { AutoSize = true, Location = new Point(15, 11) };
            this.transProgressBar = new PercentBar { MinValue = 0, MaxValue = 100, Location = new Point(81, 11), Size = new Size(140, 12), BackColor = Color.Transparent };
            this.transProgressBar.PercentValue = 100;
            this.lblTransPercent = new Label { AutoSize = true, Location = new Point(247, 11), Text = "100%" };
            this.labLocation = new Label { AutoSize = true, Location = new Point(15, 11) };
            this.rbtnCustom = new RadioButton { AutoSize = true, Location = new Point(97, 11), Checked = true };
            this.rbtnCustom.CheckedChanged += new EventHandler(this.rbtnCustom_CheckedChanged);
            this.rbtnSudoku = new RadioButton { AutoSize = true, Location = new Point(97, 44) };
            this.rbtnSudoku.CheckedChanged += new EventHandler(this.rbtnSudoku_CheckedChanged);
            this.rbtnTile = new RadioButton { AutoSize = true, Location = new Point(97, 77) };
            this.rbtnTile.CheckedChanged += new EventHandler(this.rbtnTile_CheckedChanged);
            this.sudoku = new Sudoku { Location = new Point(75, 15), Size = new Size(152, 96) };
            this.ckBoxApplyAll = new CheckBox { AutoSize = true, Location = new Point(97, 20), UseVisualStyleBackColor = true };
            this.ckBoxApplyAll.CheckedChanged += new EventHandler(this.ckBoxApplyAll_CheckedChanged);

            this.panelText = NewPanel(41, labText, txtContent);
            this.panelFont = NewPanel(34, labFont, cbFont);
            this.panelSize = NewPanel(34, labSize, numSize, btnBold, btnItalic, btnColor);
            this.panelRotate = NewPanel(39, labRotate, rotateBar, lblRotateDegree);
            this.panelTransparency = NewPanel(32, labTransparency, transProgressBar, lblTransPercent);
            this.panelLocation = NewPanel(114, labLocation, rbtnCustom, rbtnSudoku, rbtnTile);
            this.panelSudoKu = NewPanel(135, sudoku);
            this.panelSudoKu.Visible = false;
            this.panelApplyAll = NewPanel(67, ckBoxApplyAll);

            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.AddRange(new Control[] { panelApplyAll, panelSudoKu, panelLocation, panelTransparency, panelRotate, panelSize, panelFont, panelText });
            this.Name = "AddTextMarkOper";
            this.Size = new Size(286, 496);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
