/*
 * Builds one shared set of GDI+ fonts from the system caption font family, with a generic
 * sans-serif set as fallback. Every property is assigned once, in the static constructor, on the
 * first access to any member, and is only read after that. The point-sized fonts scale with screen
 * DPI, while the two Fixed fonts are sized in pixels and do not.
 */
using System.Drawing;

namespace Zenvitor.WatermarkRemover
{
    internal static class Fonts
    {
        /// <summary>
        /// The number in each name mostly matches the pixel height at 96 DPI: the point size is
        /// three quarters of it, so Font12 is 9 pt, and 9 × 96 / 72 = 12 px. Font22 is the
        /// exception at 16 pt, which is about 21.3 px.
        /// </summary>
        public static Font Font9 { get; private set; }
        public static Font Font10 { get; private set; }
        public static Font Font11 { get; private set; }
        public static Font Font12 { get; private set; }
        public static Font Font12Bold { get; private set; }
        public static Font Font12Underline { get; private set; }
        public static Font Font13 { get; private set; }
        public static Font Font14 { get; private set; }
        public static Font Font14Italic { get; private set; }
        public static Font Font14Bold { get; private set; }
        public static Font Font16 { get; private set; }
        public static Font Font16Bold { get; private set; }
        public static Font Font18 { get; private set; }
        public static Font Font22Bold { get; private set; }
        public static Font Font22 { get; private set; }
        public static Font Font24 { get; private set; }
        public static Font Font24Bold { get; private set; }
        public static Font Font32 { get; private set; }
        public static Font FixedFont10 { get; private set; }
        public static Font FixedFont12 { get; private set; }

        /// <summary>
        /// The static constructor runs once, so callers share these Font instances for the life of
        /// the process.
        /// </summary>
        static Fonts()
        {
            InitializeFonts();
        }

        /// <summary>
        /// Either branch assigns all twenty properties, so after this method no property is left
        /// null unless the fallback itself throws.
        /// </summary>
        private static void InitializeFonts()
        {
            try
            {
                // All point-sized fonts reuse the caption font's family and differ only in size
                // and style.
                Font9 = new Font(SystemFonts.CaptionFont.FontFamily, 7, FontStyle.Regular, GraphicsUnit.Point);
                Font10 = new Font(SystemFonts.CaptionFont.FontFamily, 7.5F, FontStyle.Regular, GraphicsUnit.Point);
                Font11 = new Font(SystemFonts.CaptionFont.FontFamily, 8, FontStyle.Regular, GraphicsUnit.Point);
                Font12 = new Font(SystemFonts.CaptionFont.FontFamily, 9, FontStyle.Regular, GraphicsUnit.Point);
                Font12Bold = new Font(SystemFonts.CaptionFont.FontFamily, 9, FontStyle.Bold, GraphicsUnit.Point);
                Font12Underline = new Font(SystemFonts.CaptionFont.FontFamily, 9, FontStyle.Underline, GraphicsUnit.Point);
                Font13 = new Font(SystemFonts.CaptionFont.FontFamily, 10, FontStyle.Regular, GraphicsUnit.Point);
                Font14 = new Font(SystemFonts.CaptionFont.FontFamily, 10.5F, FontStyle.Regular, GraphicsUnit.Point);
                Font14Italic = new Font(SystemFonts.CaptionFont.FontFamily, 10.5F, FontStyle.Italic, GraphicsUnit.Point);
                Font14Bold = new Font(SystemFonts.CaptionFont.FontFamily, 10.5F, FontStyle.Bold, GraphicsUnit.Point);
                Font16 = new Font(SystemFonts.CaptionFont.FontFamily, 12, FontStyle.Regular, GraphicsUnit.Point);
                Font16Bold = new Font(SystemFonts.CaptionFont.FontFamily, 12, FontStyle.Bold, GraphicsUnit.Point);
                Font18 = new Font(SystemFonts.CaptionFont.FontFamily, 13.5F, FontStyle.Regular, GraphicsUnit.Point);
                Font22Bold = new Font(SystemFonts.CaptionFont.FontFamily, 16, FontStyle.Bold, GraphicsUnit.Point);
                Font22 = new Font(SystemFonts.CaptionFont.FontFamily, 16, FontStyle.Regular, GraphicsUnit.Point);
                Font24 = new Font(SystemFonts.CaptionFont.FontFamily, 18, FontStyle.Regular, GraphicsUnit.Point);
                Font24Bold = new Font(SystemFonts.CaptionFont.FontFamily, 18, FontStyle.Bold, GraphicsUnit.Point);
                Font32 = new Font(SystemFonts.CaptionFont.FontFamily, 24, FontStyle.Regular, GraphicsUnit.Point);

                // GraphicsUnit.Pixel makes these 10 and 12 pixels tall whatever the DPI, unlike
                // the point-sized fonts above.
                FixedFont10 = new Font(SystemFonts.CaptionFont.FontFamily, 10, FontStyle.Regular, GraphicsUnit.Pixel);
                FixedFont12 = new Font(SystemFonts.CaptionFont.FontFamily, 12, FontStyle.Regular, GraphicsUnit.Pixel);
            }
            catch
            {
                // Any exception in the block above, at any step, lands here, and every property is
                // reassigned from the generic sans-serif family. Fonts already built before the
                // failure are overwritten.
                Font9 = new Font(FontFamily.GenericSansSerif, 7, FontStyle.Regular, GraphicsUnit.Point);
                Font10 = new Font(FontFamily.GenericSansSerif, 7.5F, FontStyle.Regular, GraphicsUnit.Point);
                Font11 = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Regular, GraphicsUnit.Point);
                Font12 = new Font(FontFamily.GenericSansSerif, 9, FontStyle.Regular, GraphicsUnit.Point);
                Font12Bold = new Font(FontFamily.GenericSansSerif, 9, FontStyle.Bold, GraphicsUnit.Point);
                Font12Underline = new Font(FontFamily.GenericSansSerif, 9, FontStyle.Underline, GraphicsUnit.Point);
                Font13 = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Regular, GraphicsUnit.Point);
                Font14 = new Font(FontFamily.GenericSansSerif, 10.5F, FontStyle.Regular, GraphicsUnit.Point);
                Font14Italic = new Font(FontFamily.GenericSansSerif, 10.5F, FontStyle.Italic, GraphicsUnit.Point);
                Font14Bold = new Font(FontFamily.GenericSansSerif, 10.5F, FontStyle.Bold, GraphicsUnit.Point);
                Font16 = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Regular, GraphicsUnit.Point);
                Font16Bold = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold, GraphicsUnit.Point);
                Font18 = new Font(FontFamily.GenericSansSerif, 13.5F, FontStyle.Regular, GraphicsUnit.Point);
                Font22Bold = new Font(FontFamily.GenericSansSerif, 16, FontStyle.Bold, GraphicsUnit.Point);
                Font22 = new Font(FontFamily.GenericSansSerif, 16, FontStyle.Regular, GraphicsUnit.Point);
                Font24 = new Font(FontFamily.GenericSansSerif, 18, FontStyle.Regular, GraphicsUnit.Point);
                Font24Bold = new Font(FontFamily.GenericSansSerif, 18, FontStyle.Bold, GraphicsUnit.Point);
                Font32 = new Font(FontFamily.GenericSansSerif, 24, FontStyle.Regular, GraphicsUnit.Point);

                FixedFont10 = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Regular, GraphicsUnit.Pixel);
                FixedFont12 = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Regular, GraphicsUnit.Pixel);
            }
        }
    }
}
