/*
 * Reads the screen DPI once, in the static constructor, from a Graphics made on a 1x1 bitmap, and
 * scales 96-DPI layout values by DPI/96 on each axis. StrFormat holds shared text alignments.
 */
using System.Drawing;

namespace Zenvitor.WatermarkRemover
{
    public enum ScaleXY { X, Y }

    /// <summary>
    /// Scales sizes laid out for 96 DPI to the screen's DPI, on each axis by its own factor.
    /// </summary>
    public class DpiHelper
    {
        static readonly float dpiX, dpiY;

        static DpiHelper()
        {
            using (var g = Graphics.FromImage(new Bitmap(1, 1)))
            {
                dpiX = g.DpiX;
                dpiY = g.DpiY;
            }
        }

        /// <summary>
        /// True when either axis is above the 96 DPI base.
        /// </summary>
        public static bool Scaled => dpiX > 96 || dpiY > 96;

        /// <summary>
        /// Adds 0.5 before truncating, so positive values round to the nearest integer: 13 at 120
        /// DPI is 16.25 and gives 16; 16 at 144 DPI is exactly 24.
        /// </summary>
        public static int GetScaledValue(int value, ScaleXY xy = ScaleXY.X) => (int)(GetScaledValue((float)value, xy) + 0.5f);

        public static float GetScaledValue(float value, ScaleXY xy) => value * (xy == ScaleXY.X ? dpiX : dpiY) / 96f;

        public static Size GetScaledSize(int width, int height) => new Size(GetScaledValue(width, ScaleXY.X), GetScaledValue(height, ScaleXY.Y));

        public static SizeF GetScaledSizeF(float width, float height) => new SizeF(GetScaledValue(width, ScaleXY.X), GetScaledValue(height, ScaleXY.Y));
    }

    public static class StrFormat
    {
        public static readonly StringFormat BothCentered = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };

        public static readonly StringFormat VCenteredHLeft = new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center };
    }
}
