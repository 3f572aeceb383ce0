/*
 * A borderless layered form that paints its whole window from one off-screen bitmap. Showing,
 * resizing and becoming visible each call UpdateWindowShow, which, under a lock, makes sure the
 * buffer matches the form size. It then lets a subclass draw into it through DrawOnBitmapBuffer
 * and pushes it to the screen with LayeredForm.UpdateLayeredWindow. Updates stop once the form has
 * closed or while it is hidden.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Zenvitor.WatermarkRemover
{
    public class DirectDrawForm : LayeredForm
    {
        /// <summary>
        /// Kept between updates and replaced only when the form size changes.
        /// </summary>
        private Bitmap backImage = null;
        private bool isClosed = false;
        protected bool IsClosed { get { return isClosed; } }

        private System.ComponentModel.IContainer components;
        private object updatingMutex = new object();

        public DirectDrawForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns a copy, so the caller may dispose or change it without touching the live buffer;
        /// null before the first update.
        /// </summary>
        public Bitmap GetBufferedBitmap()
        {
            lock (updatingMutex)
            {
                if (backImage == null) return null;
                return new Bitmap(backImage);
            }
        }

        /// <summary>
        /// The lock keeps two updates, for example one from a worker thread, from drawing into the
        /// same bitmap at once.
        /// </summary>
        public void UpdateWindowShow()
        {
            if (IsClosed || !this.Visible) return;
            lock (updatingMutex)
            {
                UpdateBitmapBuffer();
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            UpdateWindowShow();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // Skipped while minimized, when the form's size does not match its restored layout.
            if (this.Visible && this.WindowState != FormWindowState.Minimized)
            {
                UpdateWindowShow();
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            if (this.Visible)
            {
                UpdateWindowShow();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            isClosed = true;
        }

        /// <summary>
        /// Subclasses draw the whole window here. The bitmap is reused, so earlier drawing stays
        /// unless the override clears it. The base does nothing, so a new buffer stays fully
        /// transparent.
        /// </summary>
        protected virtual void DrawOnBitmapBuffer(Bitmap bitmap)
        {
        }

        /// <summary>
        /// A zero or negative size returns without drawing. A size change drops the old buffer, so
        /// resizing from 300×200 to 320×200 disposes it and allocates a new 320×200 bitmap.
        /// </summary>
        private void UpdateBitmapBuffer()
        {
            var formSize = this.Size;
            if (formSize.Width <= 0 || formSize.Height <= 0) return;
            if (backImage != null && backImage.Size != formSize)
            {
                backImage.Dispose();
                backImage = null;
            }
            if (backImage == null)
            {
                backImage = new Bitmap(formSize.Width, formSize.Height);
            }

            if (backImage != null)
            {
                DrawOnBitmapBuffer(backImage);
                UpdateLayeredWindow(backImage);
            }
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // components is never assigned in this class, so only the base disposal does work
            // here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // DirectDrawForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "DirectDrawForm";
            this.Text = "DirectDrawForm";
            this.ResumeLayout(false);

        }
    }
}
