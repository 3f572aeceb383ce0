/*
 * Holds a short-video service reply: a status code, an error message, and a data block with video
 * URL, cover URL and description.
 */
namespace Zenvitor.WatermarkRemover.Models
{
    public class DormemexShortVideo
    {
        public int status { get; set; }
        public ShortVideoData data { get; set; }
        public string error { get; set; }
    }
    public class ShortVideoData
    {
        public string video_url { get; set; }
        public string cover_url { get; set; }
        public string description { get; set; }
    }
}
