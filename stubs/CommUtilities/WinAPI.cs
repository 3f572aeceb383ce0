// Stand-in for the maker's Windows API wrapper Zenvitor.WinAPI: under X11 there are no cross-process window messages, and user32 cursors do not exist.
using System;
using System.Runtime.InteropServices;

namespace Zenvitor.WinAPI
{
    [StructLayout(LayoutKind.Sequential)]
    public struct IconInfo
    {
        public bool fIcon;
        public int xHotspot;
        public int yHotspot;
        public IntPtr hbmMask;
        public IntPtr hbmColor;
    }

    public static class User32
    {
        [DllImport("user32.dll")]
        public static extern IntPtr CreateIconIndirect(ref IconInfo icon);
    }

    public static class Win32
    {
        public const int WM_COPYDATA = 0x004A;

        /// <summary>Sends text to another process's window as WM_COPYDATA; no window system here carries it, so it reports failure.</summary>
        public static bool SendArgs(IntPtr hwnd, string args) => false;
    }
}

