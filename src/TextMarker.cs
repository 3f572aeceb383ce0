/*
 * Text watermark layer that renders Content into an offscreen bitmap using the chosen font, color
 * and style. The bitmap is sized from TextTargetSize and the marker's fractional Width and Height,
 * then scaled into ActualBounds or into each tile. Clone and OnExporting copy the text settings
 * onto another TextMarker. Nothing is drawn when Content is empty.
 */
using log4net;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace Zenvitor.WatermarkRemover
{
    public class TextMarker : Marker
    {
        private ILog log = LogManager.GetLogger(typeof(TextMarker));

        public string Content { get; set; }

        public FontFamily TextFontFamily { get; set; } = SystemFonts.CaptionFont.FontFamily;

        int textSize = 36;

        public int TextSize
        {
            get { return textSize; }
            // Clamped to the range 6 to 500, so 2 becomes 6 and 900 becomes 500.
            set { textSize = Math.Min(Math.Max(value, 6), 500); }
        }

        public Color TextColor { get; set; } = Color.White;

        public Size TextTargetSize { get; set; }

        public bool IsBold { get; set; }

        public bool IsItalic { get; set; }

        public override bool IsValid => !string.IsNullOrEmpty(Content);

        /// <summary>
        /// Expects inMarker to be a TextMarker.
        /// </summary>
        public override void Clone(Marker inMarker)
        {
            base.Clone(inMarker);
            var textMarker = inMarker as TextMarker;
            Content = textMarker.Content;
            TextFontFamily = textMarker.TextFontFamily;
            TextSize = textMarker.TextSize;
            TextColor = textMarker.TextColor;
            IsBold = textMarker.IsBold;
            IsItalic = textMarker.IsItalic;
        }


        protected override void DrawContent(Graphics graphics)
        {
            if (string.IsNullOrEmpty(Content)) return;
            Bitmap textBmp = null;
            try
            {
                if (TextTargetSize.Width > 0 && TextTargetSize.Height > 0)
                {
                    // The bitmap size is TextTargetSize scaled by the fractional Width and Height;
                    // for example, a 1000×800 target with Width 0.3 and Height 0.1 gives 300×80
                    // pixels.
                    textBmp = new Bitmap(
                        (int)(TextTargetSize.Width * Width),
                        (int)(TextTargetSize.Height * Height));
                    using (var g = Graphics.FromImage(textBmp))
                    {
                        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                        // Maps Transparency, an opacity percentage, onto 0 to 255 alpha: 100 gives
                        // 255 and 40 gives 255 - 153 = 102. Values outside 0 to 100 are clamped by
                        // the Min and Max.
                        var color = Color.FromArgb(255 - Math.Max(0, Math.Min(255, (100 - Transparency) * 255 / 100)),
                            TextColor);
                        using (var brush = new SolidBrush(color))
                        using (var font = CreateFont(Size.Empty))
                        {
                            var rect = new Rectangle(0, 0, textBmp.Width, textBmp.Height);
                            g.DrawString(Content, font, brush, rect, StrFormat.BothCentered);
                        }
                    }
                }
                if(IsTileLayout)
                {
                    var tileRects = GetTileRects();
                    foreach (var item in tileRects)
                    {
                        // The same rendered bitmap is stretched into every tile rectangle.
                        graphics.DrawImage(textBmp, item);
                    }
                }
                else
                {
                    graphics.DrawImage(textBmp, ActualBounds);
                }
            }
            catch (Exception ex)
            {
                // Drawing errors are logged instead of thrown, and the finally block still
                // disposes the bitmap.
                log.Error(ex.ToString());
            }
            finally
            {
                textBmp?.Dispose();
            }
        }


        private Font CreateFont(Size targetSize)
        {
            FontStyle style = FontStyle.Regular;
            if (IsBold)
                style |= FontStyle.Bold;
            if (IsItalic)
                style |= FontStyle.Italic;

            var fontSize = (float)TextSize;
            // Scales the size by the owner's height over the target's height; for example,
            // TextSize 36, owner height 1000 and target height 500 give 72.
            if (targetSize.Height > 0)
                fontSize = (float)TextSize * OwnerSize.Height / targetSize.Height;
            return new Font(TextFontFamily, fontSize, style);
        }

        /// <summary>
        /// Unlike Clone, this also copies TextTargetSize, and it skips the copy when exportMarker
        /// is not a TextMarker.
        /// </summary>
        protected override void OnExporting(Marker exportMarker)
        {
            base.OnExporting(exportMarker);
            var textMarker = exportMarker as TextMarker;
            if (textMarker != null)
            {
                textMarker.Content = Content;
                textMarker.TextFontFamily = this.TextFontFamily;
                textMarker.IsBold = IsBold;
                textMarker.IsItalic = IsItalic;
                textMarker.TextColor = TextColor;
                textMarker.TextSize = TextSize;
                textMarker.TextTargetSize = TextTargetSize;
            }
        }
    }
}
