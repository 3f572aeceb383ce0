/*
 * Image watermark layer that draws Image once into ActualBounds or repeatedly over a checkerboard
 * of tiles. When Transparency is below 100, it is applied as an opacity percentage through a color
 * matrix. SizePercent rescales the layer from its initial size, keeping the aspect ratio and
 * keeping it inside the owner. The code treats the owner as a unit square, with Left, Top, Width
 * and Height as fractions of OwnerSize.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

namespace Zenvitor.WatermarkRemover
{
    public class ImageMarker : Marker
    {
        /// <summary>
        /// Bounds for SizePercent; values outside 10 to 800 are clamped to them.
        /// </summary>
        public static int MinSizePercent => 10;

        public static int MaxSizePercent => 800;

        public Image Image { get; set; }

        public override bool IsValid => Image != null;


        int sizePercent = 100;

        public int SizePercent
        {
            get { return sizePercent; }
            set
            {
                // A percent that cannot fit is still stored, but Width and Height then keep their
                // previous values.
                var percent = Math.Max(MinSizePercent, Math.Min(MaxSizePercent, value));
                if (sizePercent != percent)
                {
                    sizePercent = percent;
                    var size = TrySizeByPercent();
                    if (!size.IsEmpty)
                    {
                        Width = size.Width;
                        Height = size.Height;
                    }
                }
            }
        }

        protected override void DrawContent(Graphics graphics)
        {
            if (Image == null) return;
            if(IsTileLayout)
            {
                var tileRects = GetTileRects();
                foreach (var item in tileRects)
                {
                    // 100 means fully opaque, so the plain DrawImage overload is used. Otherwise
                    // each tile gets a fresh ImageAttributes that is disposed right after drawing.
                    if (Transparency == 100)
                        graphics.DrawImage(Image, item);
                    else
                    {
                        var atts = GetAlphaImgAttr();
                        var targetRect = new Rectangle((int)item.Left, (int)item.Top, (int)item.Width, (int)item.Height);
                        graphics.DrawImage(Image, targetRect, 0, 0, Image.Width, Image.Height, GraphicsUnit.Pixel, atts);
                        atts.Dispose();
                    }

                }
            }
            else
            {
                if (Transparency == 100)
                    graphics.DrawImage(Image, ActualBounds);
                else
                {
                    var atts = GetAlphaImgAttr();
                    graphics.DrawImage(Image, ActualBounds, 0, 0, Image.Width, Image.Height, GraphicsUnit.Pixel, atts);
                    atts.Dispose();
                }
            }
        }

        protected override void OnExporting(Marker exportMarker)
        {
            base.OnExporting(exportMarker);
            var imgMarker = exportMarker as ImageMarker;
            if (imgMarker != null)
            {
                // The exported marker shares the same Image object.
                imgMarker.Image = this.Image;
            }
        }

        /// <summary>
        /// Steps by one and a half times the marker size in each direction and keeps only cells
        /// whose row and column have the same parity. Example: Width 0.2 and Height 0.1 give steps
        /// of 0.3 and 0.15, so 4 columns and 7 rows, of which 14 cells are kept.
        /// </summary>
        protected override RectangleF[] GetTileRects()
        {
            var scaleX = Width * 1.5;
            var scaleY = Height * 1.5;
            var rects = new List<RectangleF>();
            var tileRowCount = Convert.ToInt32(Math.Ceiling(1 / scaleY));
            var tileColCount = Convert.ToInt32(Math.Ceiling(1 / scaleX));
            for (int j = 0; j < tileColCount; j++)
            {
                for (int i = 0; i < tileRowCount; i++)
                {
                    if (j % 2 != 0 && i % 2 == 0 ||
                        j % 2 == 0 && i % 2 != 0)
                        continue;

                    rects.Add(new RectangleF((float)(OwnerSize.Width * j * scaleX), (float)(OwnerSize.Height * i * scaleY),
                        OwnerSize.Width * Width, OwnerSize.Height * Height));
                }
            }
            return rects.ToArray();
        }

        private ImageAttributes GetAlphaImgAttr()
        {
            // Transparency acts as opacity: the matrix scales only the alpha channel by
            // Transparency/100, so 40 draws the image at 40 percent, and negative values become 0.
            // The caller disposes the result.
            var alpha = Math.Max(0, Transparency);
            var matrix = new float[][] {
                       new float[]
                         {1, 0, 0, 0, 0},
                       new float[]
                         {0, 1, 0, 0, 0},
                       new float[]
                         {0, 0, 1, 0, 0},
                       new float[]
                         {0, 0, 0, alpha/100f, 0},
                       new float[]
                         {0, 0, 0, 0, 1}};
            var att = new ImageAttributes();
            att.SetColorMatrix(new ColorMatrix(matrix), ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            return att;
        }

        /// <summary>
        /// 尝试根据比例得到宽高
        /// </summary>
        /// <returns></returns>
        private SizeF TrySizeByPercent()
        {
            // First scales the width from InitialWidth, capped at the right edge, and derives the
            // height from the current aspect ratio. If that height passes the bottom edge, it
            // scales the height instead. Example: Left 0.5, Top 0.8, Width 0.2, Height 0.1,
            // InitialWidth 0.2, InitialHeight 0.1 and 300 percent give width 0.5 and height 0.25,
            // which is too tall. The height then becomes 0.2 and the width 0.4.
            var width = Math.Min(1 - Left, InitialWidth * sizePercent / 100);
            var height = Height * width / Width;
            if (height <= 1 - Top)
                return new SizeF(width, height);
            else
            {
                height = Math.Min(1 - Top, InitialHeight * sizePercent / 100);
                width = Width * height / Height;
                if (width <= 1 - Left)
                    return new SizeF(width, height);
            }
            // An empty size tells SizePercent to leave the current size unchanged.
            return SizeF.Empty;
        }
    }
}
