/*
 * Converts colon-separated time text to milliseconds and back.
 */
using System;
using System.Globalization;

namespace Zenvitor.WatermarkRemover
{
    static class TimeHelper
    {
        /// <summary>"HH:mm:ss.fff" (or a shorter tail of it) to milliseconds; 0 for text that is no time.</summary>
        public static long TimeConvert(string text)
        {
            long ms = 0;
            var parts = (text ?? "").Trim().Split(':');
            try
            {
                foreach (var part in parts)
                {
                    // Each earlier part counts 60 of the next: "01:02:03.5" gives 1000, then
                    // 62000, then 62000*60+3500 = 3,723,500 ms.
                    ms = ms * 60 + (long)Math.Round(double.Parse(part, CultureInfo.InvariantCulture) * 1000);
                }
                return ms;
            }
            catch
            {
                // Any part that does not parse, including the empty text that null or blank input
                // becomes, gives 0.
                return 0;
            }
        }

        /// <summary>Milliseconds as "HH:mm:ss.fff" (12 characters) or "HH:mm:ss".</summary>
        public static string MillisecondsToFormattedTime(long ms, bool withMs)
        {
            // Negative input is treated as 0, and hours are total hours, not wrapped at 24.
            var t = TimeSpan.FromMilliseconds(Math.Max(0, ms));
            string text = string.Format("{0:00}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds);
            return withMs ? text + "." + t.Milliseconds.ToString("000") : text;
        }
    }
}
