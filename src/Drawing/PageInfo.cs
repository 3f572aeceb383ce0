/*
 * Holds the sizes, thumbnail file paths, optional image and playback counters for one page. Each
 * constructor fills only its own group of properties and leaves the rest at their defaults.
 */
using System.Drawing;

namespace Zenvitor.WatermarkRemover.Drawing
{
    public class PageInfo
    {
        public PageInfo()
        {
        }

        /// <summary>
        /// This overload sets only the sizes and the three thumbnail paths; Image stays null and
        /// the counters stay zero.
        /// </summary>
        public PageInfo(Size thumbnailSize, Size drawingSize, Size videoSize, string thumbnailNamePath, string thumbnailHighPath, string thumbnailLowPath) : this()
        {
            ThumbnailSize = thumbnailSize;
            VideoSize = videoSize;
            DrawingSize = drawingSize;
            ThumbnailNamePath = thumbnailNamePath;
            ThumbnailHighPath = thumbnailHighPath;
            ThumbnailLowPath = thumbnailLowPath;
        }

        /// <summary>
        /// This overload sets only the sizes and the in-memory image; the path properties stay
        /// null.
        /// </summary>
        public PageInfo(Size thumbnailSize, Size drawingSize, Size videoSize, Image image)
        {
            ThumbnailSize = thumbnailSize;
            DrawingSize = drawingSize;
            VideoSize = videoSize;
            Image = image;
        }

        /// <summary>
        /// This overload sets only the play count; all sizes stay empty.
        /// </summary>
        public PageInfo(int playCount) : this()
        {
            PlayCount = playCount;
        }

        public Size VideoSize { get; set; }

        public Size ThumbnailSize { get; set; }

        public string ThumbnailNamePath { get; set; }

        public string ThumbnailHighPath { get; set; }

        public string ThumbnailLowPath { get; set; }

        public int PlayCount { get; set; }

        /// <summary>
        /// No constructor sets this, so it stays zero unless it is assigned later.
        /// </summary>
        public int PreparePlaySeconds { get; set; }


        public Image Image { get; set; }

        public Size DrawingSize { get; set; }
    }
}
