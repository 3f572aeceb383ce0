using System;
using System.Runtime.InteropServices;

namespace Zenvitor.WatermarkRemover.WXFFMPEG
{
    /// <summary>Playback speed, in hundredths of the normal speed.</summary>
    public enum AVSpeed
    {
        Slow = 50,
        Normal = 100,
        Fast = 125,
        Faster = 150,
    }

    /// <summary>A decoded frame: 32-bit BGRA pixels, stride width * 4.</summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void VideoDataCallbck(IntPtr buf, int width, int height);

    /// <summary>A player event (36: end of the media); the strings are UTF-16.</summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    public delegate void WXFfmpegOnEvent(IntPtr ctx, string wszID, uint iEvent, string wszMsg);

    /// <summary>A decoded frame with its time in ms.</summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void WXFfmpegOnVideoDataTime(IntPtr buf, int width, int height, long ms);

    /// <summary>
    /// The native media library's player. Every call but Create takes the player handle and
    /// returns without harm for a zero handle.
    /// </summary>
    internal static class WXPlayLib
    {
        const string DllName = WXMediaLib.DllName;

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern IntPtr WXFfplayCreate(string type, string file, AVSpeed speed, long seekMs);

        /// <summary>1 open, 2 playing, 3 paused, 4 stopped; 0 for no player.</summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int WXFfplayGetState(IntPtr play);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool WXFfplayStart(IntPtr play);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void WXFfplayPause(IntPtr play);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void WXFfplayResume(IntPtr play);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void WXFfplayRefresh(IntPtr play);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void WXFfplayStop(IntPtr play);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void WXFfplayDestroy(IntPtr play);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void WXFfplaySeek(IntPtr play, long ms);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void WXFfplaySetVolume(IntPtr play, int volume);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void WXFfplaySpeed(IntPtr play, int speed);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern long WXFfplayGetCurrTime(IntPtr play);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern long WXFfplayGetTotalTime(IntPtr play);

        /// <summary>Writes the picture at the current time to file (JPEG quality, 1..100).</summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern int WXFfplayShotPicture(IntPtr play, string file, int quality);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void WXFfplaySetView(IntPtr play, IntPtr hwnd);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void WXFfplaySetVideoCB(IntPtr play, VideoDataCallbck callback);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void WXFfplaySetEventCb(IntPtr play, WXFfmpegOnEvent callback);
    }

    /// <summary>
    /// The native media library's file information.
    /// </summary>
    internal static class WXMediaInfoLib
    {
        const string DllName = WXMediaLib.DllName;

        /// <summary>Zero, with err set, for a file that is not a video.</summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern IntPtr WXMediaInfoCreate(string file, ref int err);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int WXMediaInfoGetAudioChannelNumber(IntPtr info);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int WXMediaInfoGetVideoChannelNumber(IntPtr info);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int WXMediaInfoGetVideoWidth(IntPtr info);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int WXMediaInfoGetVideoHeight(IntPtr info);

        /// <summary>Duration in ms.</summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern long WXMediaInfoGetFileDuration(IntPtr info);

        /// <summary>Writes the first frame to file; 0 on success.</summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern int WXMediaInfoGetPicture(IntPtr info, string file);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void WXMediaInfoDestroy(IntPtr info);
    }
}
