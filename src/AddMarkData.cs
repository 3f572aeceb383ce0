namespace Zenvitor.WatermarkRemover
{
    /// <summary>The marks of one video, handed from the screen to the conversion.</summary>
    public class AddMarkData
    {
        public Marker[] Markers { get; set; }
    }

    /// <summary>A time section of a video, with the watermark regions (fractions of the frame) in it.</summary>
    public class Section
    {
        public int Index { get; set; }
        public long StartTimeMs { get; set; }
        public long EndTimeMs { get; set; }
        public System.Drawing.RectangleF[] Rects { get; set; }
    }
}
