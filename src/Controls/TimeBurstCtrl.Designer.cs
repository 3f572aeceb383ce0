namespace Zenvitor.WatermarkRemover.Controls
{
    partial class TimeBurstCtrl
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.txtBurstBegin = new System.Windows.Forms.MaskedTextBox();
            this.txtBurstEnd = new System.Windows.Forms.MaskedTextBox();
            this.lblBurst = new System.Windows.Forms.Label();
            this.imgBtn = new Zenvitor.WatermarkRemover.Controls.ImageButton();
            this.SuspendLayout();
            // 
            // txtBurstBegin
            // 
            this.txtBurstBegin.BackColor = System.Drawing.Color.White;
            this.txtBurstBegin.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtBurstBegin.Location = new System.Drawing.Point(18, 28);
            this.txtBurstBegin.Mask = "00:00:00.000";
            this.txtBurstBegin.Name = "txtBurstBegin";
            this.txtBurstBegin.PromptChar = ' ';
            this.txtBurstBegin.Size = new System.Drawing.Size(80, 14);
            this.txtBurstBegin.TabIndex = 0;
            this.txtBurstBegin.Text = "000000000";
            this.txtBurstBegin.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtBurstBegin_KeyDown);
            this.txtBurstBegin.Leave += new System.EventHandler(this.txtBurstBegin_Leave);
            // 
            // txtBurstEnd
            // 
            this.txtBurstEnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBurstEnd.BackColor = System.Drawing.Color.White;
            this.txtBurstEnd.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtBurstEnd.Location = new System.Drawing.Point(215, 28);
            this.txtBurstEnd.Mask = "00:00:00.000";
            this.txtBurstEnd.Name = "txtBurstEnd";
            this.txtBurstEnd.PromptChar = ' ';
            this.txtBurstEnd.Size = new System.Drawing.Size(80, 14);
            this.txtBurstEnd.TabIndex = 1;
            this.txtBurstEnd.Text = "000000000";
            this.txtBurstEnd.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtBurstEnd_KeyDown);
            this.txtBurstEnd.Leave += new System.EventHandler(this.txtBurstEnd_Leave);
            // 
            // lblBurst
            // 
            this.lblBurst.AutoSize = true;
            this.lblBurst.Location = new System.Drawing.Point(20, 2);
            this.lblBurst.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblBurst.Name = "lblBurst";
            this.lblBurst.Size = new System.Drawing.Size(35, 12);
            this.lblBurst.TabIndex = 3;
            this.lblBurst.Text = "Burst";
            // 
            // imgBtn
            // 
            this.imgBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.imgBtn.BackColor = System.Drawing.Color.Transparent;
            this.imgBtn.ImageDown = null;
            this.imgBtn.ImageHover = null;
            this.imgBtn.ImageNormal = null;
            this.imgBtn.ImageSize = new System.Drawing.Size(30, 30);
            this.imgBtn.IsChecked = false;
            this.imgBtn.Location = new System.Drawing.Point(260, 2);
            this.imgBtn.Name = "imgBtn";
            this.imgBtn.Size = new System.Drawing.Size(20, 15);
            this.imgBtn.TabIndex = 2;
            this.imgBtn.Visible = false;
            this.imgBtn.Click += new System.EventHandler(this.imgBtn_Click);
            // 
            // TimeBurstCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.lblBurst);
            this.Controls.Add(this.imgBtn);
            this.Controls.Add(this.txtBurstEnd);
            this.Controls.Add(this.txtBurstBegin);
            this.Name = "TimeBurstCtrl";
            this.Size = new System.Drawing.Size(300, 52);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MaskedTextBox txtBurstBegin;
        private System.Windows.Forms.MaskedTextBox txtBurstEnd;
        private ImageButton imgBtn;
        private System.Windows.Forms.Label lblBurst;
    }
}
