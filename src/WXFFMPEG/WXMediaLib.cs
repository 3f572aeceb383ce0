using System;
using System.Runtime.InteropServices;

namespace Zenvitor.WatermarkRemover.WXFFMPEG
{
    /// <summary>The ms converted so far; a nonzero answer stops the conversion.</summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int WXFfmpegOnProgress(long ms);

    /// <summary>
    /// The native media library's device-level calls and conversion.
    /// </summary>
    internal static class WXMediaLib
    {
        internal const string DllName = @"WXMedia.dll";

        /// <summary>Starts the library's log, written to logFile.</summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern void WXDeviceInitMirror(string logFile);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void WXDeviceDeinitMirror();

        /// <summary>
        /// Lays picture over every frame of src from startMs to endMs into dst (mp4, sound kept);
        /// returns when done: 0 done, 1 stopped, 2 src is no video, 3 failed.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern int WXFfmpegOverlay(string src, string picture, string dst, long startMs, long endMs, WXFfmpegOnProgress progress);
    }
}
