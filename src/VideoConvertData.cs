/*
 * Holds one file's conversion inputs: its duration, frame size, the sections to process and the
 * mark data.
 */
namespace Zenvitor.WatermarkRemover
{
    class VideoConvertData
    {
        public string File { get; set; }
        public long Duration { get; set; }
        public int VideoWidth { get; set; }
        public int VideoHeight { get; set; }        

        public Section[] Sections { get; set; }  
        
        public AddMarkData AddMarkData { get; set; }
    }
}
