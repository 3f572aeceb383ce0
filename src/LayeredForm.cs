/*
 * A Windows Forms form that the OS composes from a supplied bitmap rather than through normal
 * painting. Adding the layered extended style in CreateParams is what makes UpdateLayeredWindow
 * take effect. UpdateLayeredWindow copies a bitmap with per-pixel alpha onto the form's screen
 * rectangle, and WndProc stops background erasing and, once the OS composes it, painting.
 * SetTransparent toggles one bit in the window's style value.
 */
using System;
using System.Windows.Forms;
using Zenvitor.WatermarkRemover.Introp;
using System.Drawing;

namespace Zenvitor.WatermarkRemover
{
    public class LayeredForm : Form
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Whether the window system composed the last bitmap. Where it has no layered windows
        /// (X11), the form paints that bitmap itself.
        /// </summary>
        private bool layered;
        private Bitmap unlayeredBitmap;

        #region ctor

        public LayeredForm()
        {
            InitializeComponent();
        }

        #endregion

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;
                // In the designer the flag is left off, so the form still renders there.
                if (!this.DesignMode)
                {
                    createParams.ExStyle |= (int)Win32.ExtendedWindowStyles.WS_EX_LAYERED;
                }
                return createParams;
            }
        }

        protected override void WndProc(ref Message m)
        {
            if ((m.Msg == (int)Win32.WindowsMessages.WM_PAINT || m.Msg == (int)Win32.WindowsMessages.WM_NCPAINT) && layered)
            {
                m.Result = IntPtr.Zero;
            }
            else if (m.Msg == (int)Win32.WindowsMessages.WM_ERASEBKGND)
            {
                // Returning 1 tells Windows the background is already erased, so no default fill
                // is drawn under the layered content.
                m.Result = (IntPtr)1;
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// 更新图层窗口
        /// </summary>
        /// <param name="bitmap">图像</param>
        public void UpdateLayeredWindow(Bitmap bitmap)
        {
            // A GDI bitmap from the given image is selected into a memory DC compatible with the
            // screen. UpdateLayeredWindow then copies it, starting at source (0, 0), to the form's
            // Left/Top at the form's Width × Height. The bitmap should be at least that size;
            // DirectDrawForm always passes one of exactly the form's size.
            if (bitmap == null) return;
            IntPtr oldBitmap = IntPtr.Zero; //使用SelectObject返回的默认位图句柄
            IntPtr tmpHDCDesktop = Win32.GetDC(IntPtr.Zero); //获取屏幕桌面DC
            IntPtr tmpHBitMap = IntPtr.Zero;
            IntPtr tmpMemDC = Win32.CreateCompatibleDC(tmpHDCDesktop);  //创建和指定兼容的新DC
            try
            {
                Win32.Point pptDst = new Win32.Point(this.Left, this.Top);
                Win32.Size psize = new Win32.Size(this.Width, this.Height);
                Win32.BLENDFUNCTION pblend = new Win32.BLENDFUNCTION();
                Win32.Point pptSrc = new Win32.Point(0, 0);
                // The background color passed here has every ARGB component at zero rather than
                // the default.
                tmpHBitMap = bitmap.GetHbitmap(Color.FromArgb(0));   //获取一个GDI位图句柄
                oldBitmap = Win32.SelectObject(tmpMemDC, tmpHBitMap);  //选择字对象到当前设备DC中，并返回系统生成的默认位图对象句柄
                pblend.BlendOp = (byte)Win32.BlendOperations.AC_SRC_OVER;  //表示原图像的透明度和指定的透明度相互影响
                // 255 applies no extra fading, so only the bitmap's own per-pixel alpha controls
                // transparency.
                pblend.SourceConstantAlpha = 255;   //0到255表示透明度,255为不透明
                pblend.AlphaFormat = (int)Win32.AlphaFormatType.AC_SRC_ALPHA;  //设置为Alpha格式,在这里表示逐象素Alpha值
                pblend.BlendFlags = 0;
                layered = Win32.UpdateLayeredWindow(this.Handle, tmpHDCDesktop, ref pptDst, ref psize, tmpMemDC, ref pptSrc, 0, ref pblend, (int)Win32.UpdateLayeredWindowType.ULW_ALPHA);  //更新窗体当前的DC合成后的位图
            }
            finally
            {
                // The previous object is selected back first, so the GDI bitmap is no longer
                // selected into the DC when DeleteObject frees it. The screen DC is then released
                // and the memory DC deleted, even if the update threw.
                if (tmpHBitMap != IntPtr.Zero)
                {
                    Win32.SelectObject(tmpMemDC, oldBitmap);
                    Win32.DeleteObject(tmpHBitMap);
                }
                Win32.ReleaseDC(IntPtr.Zero, tmpHDCDesktop);
                Win32.DeleteDC(tmpMemDC);
            }
            unlayeredBitmap = layered ? null : bitmap;
            if (!layered) Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (unlayeredBitmap != null) e.Graphics.DrawImage(unlayeredBitmap, 0, 0);
        }

        /// <summary>
        /// Reads the window value at index -20, then sets or clears bit 0x20 and writes it back
        /// with all other bits unchanged: a value of 0x100 becomes 0x120 for true and stays 0x100
        /// for false. Reading Handle creates the window if it does not exist yet.
        /// </summary>
        protected void SetTransparent(bool transparent)
        {
            //根据设置不同模式位置
            int exStyle = Win32.GetWindowLong(this.Handle, -20);
            if (transparent)
            {
                Win32.SetWindowLong(this.Handle, -20, exStyle | 0x20);
            }
            else
            {
                Win32.SetWindowLong(this.Handle, -20, exStyle & ~0x20);
            }
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // As in DirectDrawForm, components is never assigned, so this only forwards to the
            // base disposal.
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
            // LayeredForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "LayeredForm";
            this.Text = "LayeredForm";
            this.ResumeLayout(false);

        }
    }
}
