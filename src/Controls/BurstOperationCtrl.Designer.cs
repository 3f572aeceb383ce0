namespace Zenvitor.WatermarkRemover.Controls
{
    partial class BurstOperationCtrl
    {
        private System.ComponentModel.IContainer components = null;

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
            this.pnlTop = new System.Windows.Forms.Panel();
            this.labBurst = new System.Windows.Forms.Label();
            this.labSelector = new System.Windows.Forms.Label();
            this.btnBurst = new ImageButton();
            this.btnSelector = new ImageButton();
            this.pnlPreview = new System.Windows.Forms.Panel();
            this.ckBoxApplyAll = new System.Windows.Forms.CheckBox();
            this.labPreview = new System.Windows.Forms.Label();
            this.btnPreview = new CheckButton();
            this.pnlBurst = new System.Windows.Forms.Panel();
            this.defaultBurstCtrl = new TimeBurstCtrl();
            this.pnlTop.SuspendLayout();
            this.pnlPreview.SuspendLayout();
            this.pnlBurst.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlTop
            // 
            this.pnlTop.Controls.Add(this.labBurst);
            this.pnlTop.Controls.Add(this.labSelector);
            this.pnlTop.Controls.Add(this.btnBurst);
            this.pnlTop.Controls.Add(this.btnSelector);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Margin = new System.Windows.Forms.Padding(2);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(254, 90);
            this.pnlTop.TabIndex = 0;
            this.pnlTop.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlTop_Paint);
            // 
            // labBurst
            // 
            this.labBurst.AutoSize = true;
            this.labBurst.Location = new System.Drawing.Point(187, 64);
            this.labBurst.Name = "labBurst";
            this.labBurst.Size = new System.Drawing.Size(53, 12);
            this.labBurst.TabIndex = 3;
            this.labBurst.Text = "labBurst";
            // 
            // labSelector
            // 
            this.labSelector.AutoSize = true;
            this.labSelector.Location = new System.Drawing.Point(28, 64);
            this.labSelector.Name = "labSelector";
            this.labSelector.Size = new System.Drawing.Size(71, 12);
            this.labSelector.TabIndex = 2;
            this.labSelector.Text = "labSelector";
            // 
            // btnBurst
            // 
            this.btnBurst.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBurst.ImageDown = null;
            this.btnBurst.ImageHover = null;
            this.btnBurst.ImageNormal = null;
            this.btnBurst.ImageSize = new System.Drawing.Size(30, 30);
            this.btnBurst.IsChecked = false;
            this.btnBurst.Location = new System.Drawing.Point(173, 14);
            this.btnBurst.Name = "btnBurst";
            this.btnBurst.Size = new System.Drawing.Size(44, 44);
            this.btnBurst.TabIndex = 1;
            this.btnBurst.Click += new System.EventHandler(this.btnBurst_Click);
            // 
            // btnSelector
            // 
            this.btnSelector.ImageDown = null;
            this.btnSelector.ImageHover = null;
            this.btnSelector.ImageNormal = null;
            this.btnSelector.ImageSize = new System.Drawing.Size(30, 30);
            this.btnSelector.IsChecked = false;
            this.btnSelector.Location = new System.Drawing.Point(43, 14);
            this.btnSelector.Name = "btnSelector";
            this.btnSelector.Size = new System.Drawing.Size(44, 44);
            this.btnSelector.TabIndex = 0;
            this.btnSelector.Click += new System.EventHandler(this.btnSelector_Click);
            // 
            // pnlPreview
            // 
            this.pnlPreview.Controls.Add(this.ckBoxApplyAll);
            this.pnlPreview.Controls.Add(this.labPreview);
            this.pnlPreview.Controls.Add(this.btnPreview);
            this.pnlPreview.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlPreview.Location = new System.Drawing.Point(0, 214);
            this.pnlPreview.Margin = new System.Windows.Forms.Padding(2);
            this.pnlPreview.Name = "pnlPreview";
            this.pnlPreview.Size = new System.Drawing.Size(254, 37);
            this.pnlPreview.TabIndex = 2;
            // 
            // ckBoxApplyAll
            // 
            this.ckBoxApplyAll.AutoSize = true;
            this.ckBoxApplyAll.Dock = System.Windows.Forms.DockStyle.Right;
            this.ckBoxApplyAll.Location = new System.Drawing.Point(182, 0);
            this.ckBoxApplyAll.Name = "ckBoxApplyAll";
            this.ckBoxApplyAll.Size = new System.Drawing.Size(72, 37);
            this.ckBoxApplyAll.TabIndex = 3;
            this.ckBoxApplyAll.Text = "ApplyAll";
            this.ckBoxApplyAll.UseVisualStyleBackColor = true;
            this.ckBoxApplyAll.Click += new System.EventHandler(this.ckBoxApplyAll_Click);
            // 
            // labPreview
            // 
            this.labPreview.AutoSize = true;
            this.labPreview.Location = new System.Drawing.Point(45, 22);
            this.labPreview.Name = "labPreview";
            this.labPreview.Size = new System.Drawing.Size(65, 12);
            this.labPreview.TabIndex = 3;
            this.labPreview.Text = "labPreview";
            // 
            // btnPreview
            // 
            this.btnPreview.AutoScroll = true;
            this.btnPreview.CheckText = "";
            this.btnPreview.ImageDown = null;
            this.btnPreview.ImageNormal = null;
            this.btnPreview.Location = new System.Drawing.Point(0, 0);
            this.btnPreview.Margin = new System.Windows.Forms.Padding(2);
            this.btnPreview.Name = "btnPreview";
            this.btnPreview.Size = new System.Drawing.Size(34, 34);
            this.btnPreview.TabIndex = 2;
            this.btnPreview.IsCheckedChanged += new System.EventHandler(this.btnPreview_CheckedChanged);
            // 
            // pnlBurst
            // 
            this.pnlBurst.AutoScroll = true;
            this.pnlBurst.BackColor = System.Drawing.Color.White;
            this.pnlBurst.Controls.Add(this.defaultBurstCtrl);
            this.pnlBurst.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlBurst.Location = new System.Drawing.Point(0, 90);
            this.pnlBurst.Margin = new System.Windows.Forms.Padding(2);
            this.pnlBurst.Name = "pnlBurst";
            this.pnlBurst.Size = new System.Drawing.Size(254, 124);
            this.pnlBurst.TabIndex = 1;
            // 
            // defaultBurstCtrl
            // 
            this.defaultBurstCtrl.BurstIndex = 0;
            this.defaultBurstCtrl.CanClose = true;
            this.defaultBurstCtrl.IsChooseBurst = false;
            this.defaultBurstCtrl.IsSelected = false;
            this.defaultBurstCtrl.Location = new System.Drawing.Point(0, 0);
            this.defaultBurstCtrl.Margin = new System.Windows.Forms.Padding(2);
            this.defaultBurstCtrl.MaxTime = 0L;
            this.defaultBurstCtrl.Name = "defaultBurstCtrl";
            this.defaultBurstCtrl.TabIndex = 1;
            this.defaultBurstCtrl.TimeBegin = 0L;
            this.defaultBurstCtrl.TimeEnd = 0L;
            this.defaultBurstCtrl.TitleIndex = 0;
            // 
            // BurstOperationCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.pnlBurst);
            this.Controls.Add(this.pnlPreview);
            this.Controls.Add(this.pnlTop);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "BurstOperationCtrl";
            this.Size = new System.Drawing.Size(254, 251);
            this.SizeChanged += new System.EventHandler(this.BurstOperationCtrl_SizeChanged);
            this.pnlTop.ResumeLayout(false);
            this.pnlTop.PerformLayout();
            this.pnlPreview.ResumeLayout(false);
            this.pnlPreview.PerformLayout();
            this.pnlBurst.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel pnlTop;
        private ImageButton btnBurst;
        private ImageButton btnSelector;
        private CheckButton btnPreview;
        private System.Windows.Forms.Panel pnlPreview;
        private TimeBurstCtrl defaultBurstCtrl;
        private System.Windows.Forms.Panel pnlBurst;
        private System.Windows.Forms.Label labBurst;
        private System.Windows.Forms.Label labSelector;
        private System.Windows.Forms.Label labPreview;
        private System.Windows.Forms.CheckBox ckBoxApplyAll;
    }
}
