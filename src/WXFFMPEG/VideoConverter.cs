using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading.Tasks;

namespace Zenvitor.WatermarkRemover.WXFFMPEG
{
    /// <summary>
    /// Burns the marks of AddMarkData into the frames of SrcFile from StartTime to EndTime and
    /// writes them, with the sound, to DstFile. StartConvert draws the marks picture, on the calling
    /// thread since copies of a mark share one Image, and returns; the work and the events run on a
    /// worker thread. StopConvert and Dispose do not wait for it.
    /// </summary>
    internal class VideoConverter : IDisposable
    {
        private log4net.ILog log = log4net.LogManager.GetLogger(typeof(VideoConverter));
        /// <summary>
        /// Ends of conversions are told one at a time, each after its state is set, so that only the
        /// last one to end sees all of them ended.
        /// </summary>
        private static readonly object endLock = new object();
        private volatile bool stopping;
        private WXFfmpegOnProgress progressCallback;

        public string SrcFile { get; set; }

        public string DstFile { get; set; }

        /// <summary>ms</summary>
        public long StartTime { get; set; }

        /// <summary>ms</summary>
        public long EndTime { get; set; }

        public int VideoWidth { get; set; }

        public int VideoHeight { get; set; }

        public AddMarkData AddMarkData { get; set; }

        public ConvertState State { get; private set; } = ConvertState.None;

        public string LastError { get; private set; } = "";

        /// <summary>
        /// (sender, ms converted, ms to convert)
        /// </summary>
        public event Action<VideoConverter, long, long> ConvertTick = (v, c, d) => { };

        public event Action<VideoConverter> ConvertStateChanged = v => { };

        public VideoConverter()
        {
            progressCallback = OnProgress;
        }

        public void StartConvert()
        {
            if (State == ConvertState.Coverting)
            {
                return;
            }
            stopping = false;
            State = ConvertState.Coverting;
            string markFile = null;
            Exception exportError = null;
            try
            {
                markFile = ExportMarks();
            }
            catch (Exception ex)
            {
                exportError = ex;
            }
            Task.Factory.StartNew(() => Convert(markFile, exportError));
        }

        public void StopConvert()
        {
            stopping = true;
        }

        private void Convert(string markFile, Exception exportError)
        {
            int ret = 1;
            try
            {
                if (exportError != null)
                {
                    throw exportError;
                }
                if (!stopping)
                {
                    ret = WXMediaLib.WXFfmpegOverlay(SrcFile, markFile, DstFile, StartTime, EndTime, progressCallback);
                }
                LastError = ret == 2 ? "Not a video: " + SrcFile : ret == 3 ? "Conversion failed (see the media log): " + SrcFile : "";
            }
            catch (Exception ex)
            {
                ret = 3;
                LastError = ex.Message;
                log.ErrorFormat("Error while converting {0}, {1}.", SrcFile, ex);
            }
            finally
            {
                FileDirectoryHelper.TryDelFile(markFile);
            }
            lock (endLock)
            {
                State = ret == 0 ? ConvertState.Completed : ret == 1 ? ConvertState.Stopped : ConvertState.Errored;
                ConvertStateChanged(this);
            }
        }

        /// <summary>
        /// The valid marks, drawn as on screen onto a transparent picture of the frame size, in a
        /// temporary PNG file.
        /// </summary>
        private string ExportMarks()
        {
            using (var bmp = new Bitmap(VideoWidth, VideoHeight, PixelFormat.Format32bppArgb))
            {
                using (var g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.Transparent);
                    foreach (var marker in AddMarkData.Markers.Where(m => m.IsValid))
                    {
                        marker.Export(g, bmp.Size);
                    }
                }
                return ImageHelper.SaveImageToTempFile(bmp) ?? throw new InvalidOperationException("Can not save the marks picture.");
            }
        }

        private int OnProgress(long ms)
        {
            ConvertTick(this, ms, EndTime - StartTime);
            return stopping ? 1 : 0;
        }

        public void Dispose()
        {
            StopConvert();
        }

        public enum ConvertState
        {
            None,
            Coverting,
            Completed,
            Stopped,
            Errored,
        }
    }
}
