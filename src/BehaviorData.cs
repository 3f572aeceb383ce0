/*
 * Records usage events: the constants are event keys, and the AddCount and AddUse methods turn a
 * key and its value into a one-item JSON payload and hand it to SubmitUserBehaviorService. Each
 * payload carries the key's value, App.ShortVersion and a UTC timestamp in Unix seconds.
 * GetSectionString and GetResolutionString map raw counts and pixel lengths to bucket labels,
 * which can be passed as values to AddUse. The class keeps no state, so calls need no particular
 * order.
 */
using Zenvitor.CommUtilities.Native;
using System;

namespace Zenvitor.WatermarkRemover
{
    static class BehaviorData
    {
        // 1、tab点击
        /// <summary>
        /// 图片无水印
        /// </summary>
        public const string image_no_mark_tab_clicked = "image_no_mark_tab_clicked";

        /// <summary>
        /// 图片加水印
        /// </summary>
        public const string image_add_mark_tab_clicked = "image_add_mark_tab_clicked";

        /// <summary>
        /// 视频无水印
        /// </summary>
        public const string video_no_mark_tab_clicked = "video_no_mark_tab_clicked";

        /// <summary>
        /// 视频加水印
        /// </summary>
        public const string video_add_mark_tab_clicked = "video_add_mark_tab_clicked";

        /// <summary>
        /// 短视频下载
        /// </summary>
        public const string short_video_download_tab_clicked = "short_video_download_tab_clicked";

        /// <summary>
        /// 短视频链接解析成功
        /// </summary>
        public const string short_video_link_parsed = "short_video_link_parsed";

        // 2、"全部优化"点击
        public const string click_pictureAddMark_applyAll = "click_pictureAddMark_applyAll";
        public const string click_videoAddMark_applyAll = "click_videoAddMark_applyAll";
        public const string click_pictureRemoveMark_applyAll = "click_pictureRemoveMark_applyAll";
        public const string click_videoRemoveMark_applyAll = "click_videoRemoveMark_applyAll";

        // 3、水印去除任务资源数量
        public const string pictureLocalRemove_success = "pictureLocalRemove_success";
        public const string pictureLocalRemove_failed = "pictureLocalRemove_failed";
        public const string pictureAIRemove_success = "pictureAIRemove_success";
        public const string pictureAIRemove_failed = "pictureAIRemove_failed";

        public const string click_pictureRemoveMark_number = "click_pictureRemoveMark_number";
        public const string click_videoRemoveMark_number = "click_videoRemoveMark_number";

        // 3、水印添加任务资源数量
        public const string click_pictureAddMark_number = "click_pictureAddMark_number";
        public const string click_videoAddMark_number = "click_videoAddMark_number";

        // 4、媒体输出分辨率
        /// <summary>
        /// 图片加水印输出分辨率
        /// </summary>
        public const string click_pictureAddMark_resolution = "click_pictureAddMark_resolution";

        /// <summary>
        /// 视频加水印输出分辨率
        /// </summary>
        public const string click_videoAddMark_resolution = "click_videoAddMark_resolution";

        /// <summary>
        /// 图片去水印输出分辨率
        /// </summary>
        public const string click_pictureRemoveMark_resolution = "click_pictureRemoveMark_resolution";

        /// <summary>
        /// 视频去水印输出分辨率
        /// </summary>
        public const string click_videoRemoveMark_resolution = "click_videoRemoveMark_resolution";

        #region 提交行为数据

        /// <summary>
        /// 计数
        /// </summary>
        public static void AddCount(string key, int value = 1)
        {
            // A null or empty key, or a value of zero or less, is dropped silently and nothing is
            // sent. For example, AddCount(click_pictureRemoveMark_number, 0) does nothing.
            if (!string.IsNullOrEmpty(key) && value > 0)
            {
                SubmitData(FormatData(key, value));
            }
        }

        /// <summary>
        /// 使用
        /// </summary>
        public static void AddUse(string key, string value)
        {
            // Both the key and the value must be non-empty, or the call sends nothing.
            if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
            {
                SubmitData(FormatData(key, value));
            }
        }

        private static void SubmitData(string str)
        {
            // FormatData returns an empty string when formatting throws, so this check stops a
            // failed payload from being submitted.
            if (!string.IsNullOrEmpty(str))
            {
                SubmitUserBehaviorService.SubmitUserBehaviorData(str, "", "");
            }
        }

        private static string FormatData(string key, int value)
        {
            try
            {
                // The number goes into the JSON without quotes. For example, key
                // click_videoAddMark_number with value 3 gives
                // {"items":[{"click_videoAddMark_number":3,"app_version":V,"timestamp":T}]}.
                var jKeyValue = string.Format("\"{0}\":{1}", key, value);
                // ShortVersion is written as is, without quotes, so it appears in the JSON exactly
                // as its string form reads.
                var jVersionValue = string.Format("\"app_version\":{0}", App.ShortVersion);
                var jTimestampValue = string.Format("\"timestamp\":{0}", GetTimeStamp().ToString());

                //返回组合好的JSON数据
                return string.Format("{{\"items\":[{{{0},{1},{2}}}]}}", jKeyValue, jVersionValue, jTimestampValue);
            }
            catch
            {
            }

            // This is reached only when one of the string.Format calls above throws. The empty
            // result then makes SubmitData skip the send.
            return "";
        }

        private static string FormatData(string key, string value)
        {
            try
            {
                // Unlike the int overload, this one wraps the value in quotes, so labels such as
                // "11_20" arrive as JSON strings.
                var jKeyValue = string.Format("\"{0}\":\"{1}\"", key, value);
                var jVersionValue = string.Format("\"app_version\":{0}", App.ShortVersion);
                var jTimestampValue = string.Format("\"timestamp\":{0}", GetTimeStamp().ToString());

                //返回组合好的JSON数据
                return string.Format("{{\"items\":[{{{0},{1},{2}}}]}}", jKeyValue, jVersionValue, jTimestampValue);
            }
            catch
            {
            }

            return "";
        }

        private static long GetTimeStamp()
        {
            // The result is the number of seconds since the Unix epoch in UTC. Convert.ToInt64
            // rounds the fractional seconds to the nearest whole number (ties to even) rather than
            // cutting them off.
            return Convert.ToInt64(
                (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds);
        }

        /// <summary>
        /// 将Count转化为数量区间 + 字符标识
        /// </summary>
        /// <param name="count"></param>
        /// <returns>区间字符串</returns>
        public static string GetSectionString(int count)
        {
            // Each range includes both of its ends. For example, 15 gives "11_20", 100 gives
            // "41_100" and 101 gives "100_". A count of 0 or below falls through to "0".
            if (count >= 1 && count <= 5)
            {
                return "1_5";
            }
            else if (count >= 6 && count <= 10)
            {
                return "6_10";
            }
            else if (count >= 11 && count <= 20)
            {
                return "11_20";
            }
            else if (count >= 21 && count <= 40)
            {
                return "21_40";
            }
            else if (count >= 41 && count <= 100)
            {
                return "41_100";
            }
            else if (count > 100)            
            {
                return "100_";
            }
            else
            {
                return "0";
            }
        }

        /// <summary>
        /// 将MaxLength转化为小于720、720—1080、1080—2048、2048—4000、不小于4000 + 字符标识
        /// </summary>
        /// <param name="maxLength">如果是图片为maxHeight，如果是视频则是maxWidth</param>
        /// <returns>分辨率区间字符串</returns>
        public static string GetResolutionString(int maxLength)
        {
            // Each band includes its lower bound and excludes its upper one. For example, 719
            // gives "_720", 1080 gives "1080_2k", 2048 gives "2k_4k" and 4000 gives "4k_".
            // Negative lengths also give "_720".
            if (maxLength < 720)
            {
                return "_720";
            }
            else if (maxLength >= 720 && maxLength < 1080)
            {
                return "720_1080";
            }
            else if (maxLength >= 1080 && maxLength < 2048)
            {
                return "1080_2k";
            }
            else if (maxLength >= 2048 && maxLength < 4000)
            {
                return "2k_4k";
            }
            else if (maxLength >= 4000)
            {
                return "4k_";
            }
            else
            {
                return "_720";
            }
        }
        #endregion
    }
}
