namespace Zenvitor.WatermarkRemover.Drawing
{
    public enum DrawingMode
    {
        Rect,
        Polygon,
        Brush
    }

    public enum BrushSize
    {
        Brush13,
        Brush21,
        Brush29
    }

    /// <summary>The drawing tool in use, which the region picker reads on each mouse press.</summary>
    public static class DrawingOperHelper
    {
        public static DrawingMode DrawingMode { get; set; } = DrawingMode.Rect;

        public static BrushSize BrushSize { get; set; } = BrushSize.Brush13;
    }
}
