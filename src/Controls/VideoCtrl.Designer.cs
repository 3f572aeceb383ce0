using Zenvitor.CommUtilities;

namespace Zenvitor.WatermarkRemover.Controls
{
    partial class VideoCtrl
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
            this.components = new System.ComponentModel.Container();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.imgBtnClose = new ImageButton();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.toolTip.ShowAlways = true;
            // 
            // imgBtnClose
            // 
            this.imgBtnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.imgBtnClose.BackColor = System.Drawing.Color.Transparent;
            this.imgBtnClose.ImageDown = null;
            this.imgBtnClose.ImageHover = null;
            this.imgBtnClose.ImageNormal = null;
            this.imgBtnClose.ImageSize = new System.Drawing.Size(30, 30);
            this.imgBtnClose.Location = new System.Drawing.Point(104, 0);
            this.imgBtnClose.Name = "imgBtnClose";
            this.imgBtnClose.Size = new System.Drawing.Size(16, 16);
            this.imgBtnClose.TabIndex = 0;
            this.imgBtnClose.Click += new System.EventHandler(this.imgBtnClose_Click);
            // 
            // VideoCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.imgBtnClose);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Name = "VideoCtrl";
            this.Size = new System.Drawing.Size(120, 120);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ToolTip toolTip;
        private ImageButton imgBtnClose;
    }
}
