namespace Zenvitor.WatermarkRemover.Controls
{
    partial class AddImageMarkOperCtrl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Panel panelSize;
        private System.Windows.Forms.Panel panelSudoKu;
        private Sudoku sudoku;
        private System.Windows.Forms.Panel panelLocation;
        private System.Windows.Forms.Label labLocation;
        private System.Windows.Forms.RadioButton rbtnCustom;
        private System.Windows.Forms.RadioButton rbtnSudoku;
        private System.Windows.Forms.Panel panelTransparency;
        private System.Windows.Forms.Label labTransparency;
        private PercentBar transProgressBar;
        private System.Windows.Forms.Panel panelRotate;
        private System.Windows.Forms.Label labRotate;
        private System.Windows.Forms.Label labSize;
        private PercentBar imageSizeProgressBar;
        private System.Windows.Forms.Label lblSizePercent;
        private System.Windows.Forms.Label lblTransPercent;
 private System.Windows.Forms.RadioButton rbtnTile;
        private System.Windows.Forms.Label lblRotateDegree;
        private PercentBar rotateBar;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.CheckBox ckBoxApplyAll;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelSize = new System.Windows.Forms.Panel();
            this.lblSizePercent = new System.Windows.Forms.Label();
            this.imageSizeProgressBar = new PercentBar();
            this.labSize = new System.Windows.Forms.Label();
            this.panelSudoKu = new System.Windows.Forms.Panel();
            this.sudoku = new Sudoku();
            this.panelLocation = new System.Windows.Forms.Panel();
            this.labLocation = new System.Windows.Forms.Label();
            this.rbtnCustom = new System.Windows.Forms.RadioButton();
            this.rbtnSudoku = new System.Windows.Forms.RadioButton();
            this.rbtnTile = new System.Windows.Forms.RadioButton();
            this.panelTransparency = new System.Windows.Forms.Panel();
            this.lblTransPercent = new System.Windows.Forms.Label();
            this.labTransparency = new System.Windows.Forms.Label();
            this.transProgressBar = new PercentBar();
            this.panelRotate = new System.Windows.Forms.Panel();
            this.lblRotateDegree = new System.Windows.Forms.Label();
            this.rotateBar = new PercentBar();
            this.labRotate = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.ckBoxApplyAll = new System.Windows.Forms.CheckBox();
            this.panelSize.SuspendLayout();
            this.panelSudoKu.SuspendLayout();
            this.panelLocation.SuspendLayout();
            this.panelTransparency.SuspendLayout();
            this.panelRotate.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelSize
            // 
            this.panelSize.Controls.Add(this.lblSizePercent);
            this.panelSize.Controls.Add(this.imageSizeProgressBar);
            this.panelSize.Controls.Add(this.labSize);
            this.panelSize.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelSize.Location = new System.Drawing.Point(0, 0);
            this.panelSize.Name = "panelSize";
            this.panelSize.Size = new System.Drawing.Size(286, 51);
            this.panelSize.TabIndex = 0;
            // 
            // lblSizePercent
            // 
            this.lblSizePercent.AutoSize = true;
            this.lblSizePercent.Location = new System.Drawing.Point(233, 18);
            this.lblSizePercent.Name = "lblSizePercent";
            this.lblSizePercent.Size = new System.Drawing.Size(29, 12);
            this.lblSizePercent.TabIndex = 2;
            this.lblSizePercent.Text = "100%";
            // 
            // imageSizeProgressBar
            // 
            this.imageSizeProgressBar.BackColor = System.Drawing.Color.Transparent;
            this.imageSizeProgressBar.Location = new System.Drawing.Point(81, 18);
            this.imageSizeProgressBar.MaxValue = 500;
            this.imageSizeProgressBar.MinValue = 10;
            this.imageSizeProgressBar.Name = "imageSizeProgressBar";
            this.imageSizeProgressBar.PercentValue = 100;
            this.imageSizeProgressBar.Size = new System.Drawing.Size(146, 12);
            this.imageSizeProgressBar.TabIndex = 1;
            // 
            // labSize
            // 
            this.labSize.AutoSize = true;
            this.labSize.Location = new System.Drawing.Point(15, 18);
            this.labSize.Name = "labSize";
            this.labSize.Size = new System.Drawing.Size(59, 12);
            this.labSize.TabIndex = 0;
            this.labSize.Text = "labelSize";
            // 
            // panelSudoKu
            // 
            this.panelSudoKu.BackColor = System.Drawing.Color.Transparent;
            this.panelSudoKu.Controls.Add(this.sudoku);
            this.panelSudoKu.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelSudoKu.Location = new System.Drawing.Point(0, 236);
            this.panelSudoKu.Name = "panelSudoKu";
            this.panelSudoKu.Size = new System.Drawing.Size(286, 135);
            this.panelSudoKu.TabIndex = 31;
            // 
            // sudoku
            // 
            this.sudoku.Location = new System.Drawing.Point(75, 15);
            this.sudoku.Name = "sudoku";
            this.sudoku.Size = new System.Drawing.Size(152, 96);
            this.sudoku.SudokuLocation = Zenvitor.WatermarkRemover.Controls.Sudoku.Locations.SecondCenter;
            this.sudoku.TabIndex = 18;
            // 
            // panelLocation
            // 
            this.panelLocation.BackColor = System.Drawing.Color.Transparent;
            this.panelLocation.Controls.Add(this.labLocation);
            this.panelLocation.Controls.Add(this.rbtnCustom);
            this.panelLocation.Controls.Add(this.rbtnSudoku);
            this.panelLocation.Controls.Add(this.rbtnTile);
            this.panelLocation.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelLocation.Location = new System.Drawing.Point(0, 122);
            this.panelLocation.Name = "panelLocation";
            this.panelLocation.Size = new System.Drawing.Size(286, 114);
            this.panelLocation.TabIndex = 30;
            // 
            // labLocation
            // 
            this.labLocation.AutoSize = true;
            this.labLocation.Location = new System.Drawing.Point(15, 11);
            this.labLocation.Name = "labLocation";
            this.labLocation.Size = new System.Drawing.Size(71, 12);
            this.labLocation.TabIndex = 17;
            this.labLocation.Text = "labLocation";
            // 
            // rbtnCustom
            // 
            this.rbtnCustom.AutoSize = true;
            this.rbtnCustom.Location = new System.Drawing.Point(97, 11);
            this.rbtnCustom.Margin = new System.Windows.Forms.Padding(2);
            this.rbtnCustom.Name = "rbtnCustom";
            this.rbtnCustom.Size = new System.Drawing.Size(59, 16);
            this.rbtnCustom.TabIndex = 14;
            this.rbtnCustom.Text = "Custom";
            this.rbtnCustom.CheckedChanged += new System.EventHandler(this.rbtnCustom_CheckedChanged);
            // 
            // rbtnSudoku
            // 
            this.rbtnSudoku.AutoSize = true;
            this.rbtnSudoku.Location = new System.Drawing.Point(97, 44);
            this.rbtnSudoku.Name = "rbtnSudoku";
            this.rbtnSudoku.Size = new System.Drawing.Size(59, 16);
            this.rbtnSudoku.TabIndex = 18;
            this.rbtnSudoku.Text = "Sudoku";
            this.rbtnSudoku.CheckedChanged += new System.EventHandler(this.rbtnSudoku_CheckedChanged);
            // 
            // rbtnTile
            // 
            this.rbtnTile.AutoSize = true;
            this.rbtnTile.Location = new System.Drawing.Point(97, 77);
            this.rbtnTile.Name = "rbtnTile";
            this.rbtnTile.Size = new System.Drawing.Size(47, 16);
            this.rbtnTile.TabIndex = 19;
            this.rbtnTile.Text = "Tile";
            this.rbtnTile.CheckedChanged += new System.EventHandler(this.rbtnTile_CheckedChanged);
            // 
            // panelTransparency
            // 
            this.panelTransparency.BackColor = System.Drawing.Color.Transparent;
            this.panelTransparency.Controls.Add(this.lblTransPercent);
            this.panelTransparency.Controls.Add(this.labTransparency);
            this.panelTransparency.Controls.Add(this.transProgressBar);
            this.panelTransparency.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTransparency.Location = new System.Drawing.Point(0, 90);
            this.panelTransparency.Name = "panelTransparency";
            this.panelTransparency.Size = new System.Drawing.Size(286, 32);
            this.panelTransparency.TabIndex = 29;
            // 
            // lblTransPercent
            // 
            this.lblTransPercent.AutoSize = true;
            this.lblTransPercent.Location = new System.Drawing.Point(247, 11);
            this.lblTransPercent.Name = "lblTransPercent";
            this.lblTransPercent.Size = new System.Drawing.Size(29, 12);
            this.lblTransPercent.TabIndex = 14;
            this.lblTransPercent.Text = "100%";
            // 
            // labTransparency
            // 
            this.labTransparency.AutoSize = true;
            this.labTransparency.Location = new System.Drawing.Point(15, 11);
            this.labTransparency.Name = "labTransparency";
            this.labTransparency.Size = new System.Drawing.Size(95, 12);
            this.labTransparency.TabIndex = 13;
            this.labTransparency.Text = "labTransparency";
            // 
            // transProgressBar
            // 
            this.transProgressBar.BackColor = System.Drawing.Color.Transparent;
            this.transProgressBar.Location = new System.Drawing.Point(116, 11);
            this.transProgressBar.MaxValue = 100;
            this.transProgressBar.MinValue = 0;
            this.transProgressBar.Name = "transProgressBar";
            this.transProgressBar.PercentValue = 0;
            this.transProgressBar.Size = new System.Drawing.Size(138, 12);
            this.transProgressBar.TabIndex = 12;
            // 
            // panelRotate
            // 
            this.panelRotate.BackColor = System.Drawing.Color.Transparent;
            this.panelRotate.Controls.Add(this.lblRotateDegree);
            this.panelRotate.Controls.Add(this.rotateBar);
            this.panelRotate.Controls.Add(this.labRotate);
            this.panelRotate.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelRotate.Location = new System.Drawing.Point(0, 51);
            this.panelRotate.Name = "panelRotate";
            this.panelRotate.Size = new System.Drawing.Size(286, 39);
            this.panelRotate.TabIndex = 28;
            // 
            // lblRotateDegree
            // 
            this.lblRotateDegree.AutoSize = true;
            this.lblRotateDegree.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.lblRotateDegree.Location = new System.Drawing.Point(258, 14);
            this.lblRotateDegree.Name = "lblRotateDegree";
            this.lblRotateDegree.Size = new System.Drawing.Size(23, 12);
            this.lblRotateDegree.TabIndex = 18;
            this.lblRotateDegree.Text = "0°";
            // 
            // rotateBar
            // 
            this.rotateBar.BackColor = System.Drawing.Color.Transparent;
            this.rotateBar.Location = new System.Drawing.Point(114, 15);
            this.rotateBar.MaxValue = 359;
            this.rotateBar.MinValue = 0;
            this.rotateBar.Name = "rotateBar";
            this.rotateBar.PercentValue = 0;
            this.rotateBar.Size = new System.Drawing.Size(140, 12);
            this.rotateBar.TabIndex = 17;
            // 
            // labRotate
            // 
            this.labRotate.AutoSize = true;
            this.labRotate.Location = new System.Drawing.Point(15, 15);
            this.labRotate.Name = "labRotate";
            this.labRotate.Size = new System.Drawing.Size(59, 12);
            this.labRotate.TabIndex = 13;
            this.labRotate.Text = "labRotate";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Controls.Add(this.ckBoxApplyAll);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 371);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(286, 67);
            this.panel1.TabIndex = 32;            // 
            // ckBoxApplyAll
            // 
            this.ckBoxApplyAll.AutoSize = true;
            this.ckBoxApplyAll.Location = new System.Drawing.Point(97, 20);
            this.ckBoxApplyAll.Name = "ckBoxApplyAll";
            this.ckBoxApplyAll.Size = new System.Drawing.Size(72, 16);
            this.ckBoxApplyAll.TabIndex = 14;
            this.ckBoxApplyAll.Text = "ApplyAll";
            this.ckBoxApplyAll.UseVisualStyleBackColor = true;
            this.ckBoxApplyAll.CheckedChanged += new System.EventHandler(this.ckBoxApplyAll_CheckedChanged);
            // 
            // AddImageMarkOperCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panelSudoKu);
            this.Controls.Add(this.panelLocation);
            this.Controls.Add(this.panelTransparency);
            this.Controls.Add(this.panelRotate);
            this.Controls.Add(this.panelSize);
            this.Name = "AddImageMarkOperCtrl";
            this.Size = new System.Drawing.Size(286, 439);
            this.panelSize.ResumeLayout(false);
            this.panelSize.PerformLayout();
            this.panelSudoKu.ResumeLayout(false);
            this.panelLocation.ResumeLayout(false);
            this.panelLocation.PerformLayout();
            this.panelTransparency.ResumeLayout(false);
            this.panelTransparency.PerformLayout();
            this.panelRotate.ResumeLayout(false);
            this.panelRotate.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
