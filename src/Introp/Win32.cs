/*
 * P/Invoke declarations for drawing a window from a 32-bit bitmap with per-pixel alpha. The window
 * needs WS_EX_LAYERED in its extended style, set through GetWindowLong and SetWindowLong. A memory
 * DC from CreateCompatibleDC then holds the selected bitmap, which UpdateLayeredWindow copies to
 * the screen. The usual release order is to select the previous object back, delete the bitmap and
 * the memory DC, and release the screen DC.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenvitor.WatermarkRemover.Introp
{
    /// <summary>
    /// The user32/gdi32 calls and values that LayeredForm uses.
    /// </summary>
    internal static class Win32
    {
        public enum ExtendedWindowStyles
        {
            WS_EX_LAYERED = 0x80000,
        }

        public enum WindowsMessages
        {
            WM_PAINT = 0x0F,
            WM_ERASEBKGND = 0x14,
            WM_NCPAINT = 0x85,
        }

        public enum BlendOperations : byte
        {
            AC_SRC_OVER = 0,
        }

        public enum AlphaFormatType : byte
        {
            /// <summary>
            /// Together with ULW_ALPHA, this makes UpdateLayeredWindow use each pixel's alpha,
            /// which Windows expects premultiplied into the colour channels.
            /// </summary>
            AC_SRC_ALPHA = 1,
        }

        public enum UpdateLayeredWindowType
        {
            ULW_ALPHA = 2,
        }

        /// <summary>
        /// Sequential layout, so the fields marshal as the native POINT's two 32-bit integers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Point
        {
            public int x;
            public int y;
            public Point(int x, int y) { this.x = x; this.y = y; }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct Size
        {
            public int cx;
            public int cy;
            public Size(int cx, int cy) { this.cx = cx; this.cy = cy; }
        }

        /// <summary>
        /// Pack = 1 keeps the four bytes in the native field order with no padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct BLENDFUNCTION
        {
            public byte BlendOp;
            public byte BlendFlags;
            public byte SourceConstantAlpha;
            public byte AlphaFormat;
        }

        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        public static extern bool UpdateLayeredWindow(IntPtr hwnd, IntPtr hdcDst, ref Point pptDst, ref Size psize, IntPtr hdcSrc, ref Point pptSrc, int crKey, ref BLENDFUNCTION pblend, int dwFlags);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleDC(IntPtr hDC);

        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteDC(IntPtr hdc);
    }
}
