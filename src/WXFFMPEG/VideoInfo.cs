/*
 * Reads one video file's frame size, duration and first frame through a native media-info handle.
 * The constructor only stores the path; Initialize opens the handle and reads width, height and
 * duration; GetFirstImage writes the first frame to a new temporary PNG; Dispose releases the
 * handle. When the library cannot open the file, the handle stays zero, size and duration stay 0
 * and GetFirstImage returns null.
 */
using System;
using System.IO;

namespace Zenvitor.WatermarkRemover.WXFFMPEG
{
    /// <summary>
    /// A video file's frame size, duration and first frame, read through the media library.
    /// </summary>
    class VideoInfo : IDisposable
    {
        /// <summary>
        /// The native handle this object owns; zero means not opened or already released.
        /// </summary>
        private IntPtr info = IntPtr.Zero;

        public VideoInfo(string file)
        {
            FilePath = file;
        }

        public string FilePath { get; }

        public int VideoImageWidth { get; private set; }

        public int VideoImageHeight { get; private set; }

        /// <summary>Duration in ms.</summary>
        public long Duration { get; private set; }

        public void Initialize()
        {
            int err = 0;
            info = WXMediaInfoLib.WXMediaInfoCreate(FilePath, ref err);
            if (info == IntPtr.Zero) return;
            VideoImageWidth = WXMediaInfoLib.WXMediaInfoGetVideoWidth(info);
            VideoImageHeight = WXMediaInfoLib.WXMediaInfoGetVideoHeight(info);
            Duration = WXMediaInfoLib.WXMediaInfoGetFileDuration(info);
        }

        /// <summary>The first frame in a temporary image file, or null.</summary>
        public string GetFirstImage()
        {
            if (info == IntPtr.Zero) return null;
            // Each call writes to a new random file name, which this class does not delete.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            return WXMediaInfoLib.WXMediaInfoGetPicture(info, file) == 0 && File.Exists(file) ? file : null;
        }

        public void Dispose()
        {
            if (info != IntPtr.Zero) WXMediaInfoLib.WXMediaInfoDestroy(info);
            // Zeroing the handle makes a second Dispose do nothing.
            info = IntPtr.Zero;
        }
    }
}
