/*
 * Supplies the shared drawing objects for a dimmed, disabled look: an ImageAttributes that halves
 * an image's alpha when drawn, and a half-opaque white brush to paint over an area. Both are
 * created once in the static constructor and shared by all callers, so callers must not dispose or
 * modify them.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Zenvitor.WatermarkRemover
{
    internal static class DisableMask
    {
        private static readonly ImageAttributes disabledImgAttr;
        private static readonly Brush disabledMaskBrush;

        public static ImageAttributes DisabledImgAttr
        {
            get { return disabledImgAttr; }
        }

        public static Brush DisabledMaskBrush
        {
            get { return disabledMaskBrush; }
        }

        static DisableMask()
        {
            disabledImgAttr = new ImageAttributes();
            // White at alpha 128 of 255 lets about half of whatever is underneath show through.
            disabledMaskBrush = new SolidBrush(Color.FromArgb(128, 255, 255, 255));
            // An identity matrix except the alpha scale of 0.5, so an opaque pixel is drawn at
            // alpha 127.5 and a pixel at alpha 100 at 50, with its colors unchanged.
            float[][] matrixItems =
            {
            new float[]{1, 0, 0, 0, 0},
            new float[]{0, 1, 0, 0, 0},
            new float[]{0, 0, 1, 0, 0},
            new float[]{0, 0, 0, 0.5f, 0},
            new float[]{0, 0, 0, 0, 1}
            };
            DisabledImgAttr.SetColorMatrix(new ColorMatrix(matrixItems));
        }
    }
}
