using System;
using System.Runtime.InteropServices;

namespace Zenvitor.WatermarkRemover.WXFFMPEG
{
    /// <summary>
    /// The native media library's device-level calls.
    /// </summary>
    internal static class WXMediaLib
    {
        internal const string DllName = @"WXMedia.dll";

        /// <summary>Starts the library's log, written to logFile.</summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern void WXDeviceInitMirror(string logFile);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void WXDeviceDeinitMirror();
    }
}
