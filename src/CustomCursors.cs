/*
 * Builds two custom mouse cursors from embedded bitmaps when the class is first used, through the
 * native CreateIconIndirect call. Each cursor uses a fully transparent 32×32 mask and the resource
 * bitmap as its color image, with a fixed hotspot. If building a cursor fails, the failure is
 * logged and that property stays null, so callers must check for null.
 */
using Zenvitor.WinAPI;
using log4net;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Zenvitor.WatermarkRemover
{
    public static class CustomCursors
    {
        private static ILog log;

        /// <summary>
        /// The logger must be assigned before LoadCustomCursors, because CreateCursor's catch block
        /// writes to it.
        /// </summary>
        static CustomCursors()
        {
            log = LogManager.GetLogger(typeof(CustomCursors));
            LoadCustomCursors();
        }

        public static Cursor Cross { get; private set; }
        public static Cursor Brush { get; private set; }

        private static void LoadCustomCursors()
        {
            // The hotspots are pixel offsets inside the 32×32 cell: (12, 12) for the cross and (4,
            // 28) near the bottom-left for the brush.
            Cross = CreateCursor(ResMgr.Table.CursorCross as Bitmap, 32, 12, 12);
            Brush = CreateCursor(ResMgr.Table.CursorBrush as Bitmap, 32, 4, 28);
        }

        /// <summary>
        /// The mask is square at width × width, created with the resource bitmap's resolution and
        /// filled with Color.Transparent. fIcon = false makes CreateIconIndirect build a cursor
        /// that honours the hotspot. A null or non-Bitmap resource throws inside the try, which
        /// leads to the null return.
        /// </summary>
        private static Cursor CreateCursor(Bitmap cursorBmp, int width, int xHotspot, int yHotspot)
        {
            try
            {
                using (var emptyBmp = ImageHelper.CreateEmptyBitmap(width, width, PixelFormat.Format32bppArgb, Color.Transparent, cursorBmp.HorizontalResolution, cursorBmp.VerticalResolution))
                {
                    IconInfo iconInfo = new IconInfo();
                    iconInfo.xHotspot = xHotspot;
                    iconInfo.yHotspot = yHotspot;
                    iconInfo.fIcon = false;
                    iconInfo.hbmMask = emptyBmp.GetHbitmap();
                    iconInfo.hbmColor = cursorBmp.GetHbitmap();
                    var cursor = new Cursor(User32.CreateIconIndirect(ref iconInfo));
                    Introp.Win32.DeleteObject(iconInfo.hbmMask);
                    Introp.Win32.DeleteObject(iconInfo.hbmColor);
                    return cursor;
                }
            }
            catch (Exception ex)
            {
                log.Warn("Failed to load custom cursor, " + ex.Message);
                return null;
            }
        }
    }
}
