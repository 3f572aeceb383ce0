using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace Zenvitor.WatermarkRemover
{
    static class ImageHelper
    {
        public static Bitmap CreateEmptyBitmap(int width, int height, PixelFormat format, Color fill, float dpiX, float dpiY)
        {
            var bmp = new Bitmap(width, height, format);
            bmp.SetResolution(dpiX, dpiY);
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(fill);
            }
            return bmp;
        }

        public static string GetImageFileFilter() => "Image files|*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.tif;*.tiff|All files|*.*";

        /// <summary>
        /// Reads the picture into memory, so the file stays free; null when it can't be read.
        /// </summary>
        public static Image ReadFromFile(string file)
        {
            try
            {
                if (string.IsNullOrEmpty(file) || !File.Exists(file)) return null;
                using (var stream = new MemoryStream(File.ReadAllBytes(file)))
                using (var image = Image.FromStream(stream))
                {
                    return new Bitmap(image);
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>Writes the picture to a temporary PNG file; null on failure.</summary>
        public static string SaveImageToTempFile(Image image)
        {
            try
            {
                string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
                image.Save(file, ImageFormat.Png);
                return file;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The picture to use for a mark: the file itself, or a copy in the temporary folder scaled
        /// down so that its longer edge is maxEdge; empty when the file is no picture.
        /// </summary>
        public static string ResizeIfNeeded(string file, int maxEdge)
        {
            using (var image = ReadFromFile(file))
            {
                if (image == null) return "";
                if (Math.Max(image.Width, image.Height) <= maxEdge) return file;
                float scale = (float)maxEdge / Math.Max(image.Width, image.Height);
                using (var small = new Bitmap(Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale)), PixelFormat.Format32bppArgb))
                {
                    using (var g = Graphics.FromImage(small))
                    {
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.DrawImage(image, 0, 0, small.Width, small.Height);
                    }
                    return SaveImageToTempFile(small) ?? "";
                }
            }
        }
    }
}
