/*
 * Keeps, for the whole process, a list of sections per media file path; each section has a time
 * range in milliseconds and selector rectangles. Sections are matched by Index within one file.
 * AddData inserts or replaces a section, and the UpdateData overloads change a matching section in
 * place. GetDataForConvert packs every file that still has sections into VideoConvertData for the
 * removal job.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Zenvitor.WatermarkRemover
{
    static class SectionDataMgr
    {
        private static Dictionary<string, List<Section>> fileSectionData = new Dictionary<string, List<Section>>();

        /// <summary>
        /// 记录添加遮挡的信息 颜色，key
        /// </summary>
        private static Dictionary<string, List<AddMarkData>> fileAddMarkData = new Dictionary<string, List<AddMarkData>>();

        public static List<VideoConvertData> GetDataForConvert()
        {
            List<VideoConvertData> list = new List<VideoConvertData>();
            // Skips files whose list was emptied by RemoveData(filePath, index); empty keys cannot
            // come from AddData but are skipped as well.
            foreach (var item in fileSectionData)
            {
                if (string.IsNullOrEmpty(item.Key))
                    continue;
                if (item.Value == null || item.Value.Count <= 0)
                    continue;
                list.Add(new VideoConvertData()
                {
                    File = item.Key,
                    Sections = item.Value.ToArray()
                });
            }
            return list;
        }

        /// <summary>
        /// 获取单个文件的片段原始数据
        /// </summary>
        public static Section[] GetSectionDataOfFile(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath) && fileSectionData.ContainsKey(filePath))
            {
                // The array is new, so later adds and removals do not change it, but the Section
                // objects in it are shared with the store. An unknown or empty path gives null,
                // not an empty array.
                return fileSectionData[filePath].ToArray();
            }
            return null;
        }

        public static void AddData(string filePath, Section section)
        {
            if (string.IsNullOrEmpty(filePath) || section == null)
                return;
            if (!fileSectionData.ContainsKey(filePath))
            {
                fileSectionData.Add(filePath, new List<Section>());
            }
            var sections = fileSectionData[filePath];
            // A section whose Index is already present replaces the old object in its slot and
            // keeps the list order; otherwise it is appended. Empty paths and null sections are
            // ignored.
            for (int i = 0; i < sections.Count; i++)
            {
                if (sections[i].Index == section.Index)
                {
                    sections[i] = section;
                    return;
                }
            }
            sections.Add(section);
        }

        public static void UpdateData(string filePath, int index, long timeBegin, long timeEnd)
        {
            if (string.IsNullOrEmpty(filePath))
                return;
            if (fileSectionData.ContainsKey(filePath))
            {
                var sections = fileSectionData[filePath];
                // Changes the stored Section in place, so arrays returned earlier by
                // GetSectionDataOfFile see the new times. An unknown file or Index is ignored.
                foreach (var item in sections)
                {
                    if (item.Index == index)
                    {
                        item.StartTimeMs = timeBegin;
                        item.EndTimeMs = timeEnd;
                        return;
                    }
                }
            }
        }

        public static void UpdateData(string filePath, int index, RectangleF[] rects)
        {
            if (string.IsNullOrEmpty(filePath))
                return;
            if (fileSectionData.ContainsKey(filePath))
            {
                var sections = fileSectionData[filePath];
                foreach (var item in sections)
                {
                    if (item.Index == index)
                    {
                        // Stores the caller's array itself, so later edits to it show through
                        // GetSelectorRects.
                        item.Rects = rects;
                        return;
                    }
                }
            }
        }

        public static RectangleF[] GetSelectorRects(string filePath, int index)
        {
            if (string.IsNullOrEmpty(filePath))
                return null;
            if (fileSectionData.ContainsKey(filePath))
            {
                var sections = fileSectionData[filePath];
                foreach (var item in sections)
                {
                    if (item.Index == index)
                    {
                        return item.Rects;
                    }
                }
            }
            return null;
        }

        public static void RemoveData(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return;
            if (fileSectionData.ContainsKey(filePath))
            {
                fileSectionData.Remove(filePath);
            }
        }
        /// <summary>
        /// Leaves the file's key in place even when its list becomes empty.
        /// </summary>
        public static void RemoveData(string filePath, int index)
        {
            if (string.IsNullOrEmpty(filePath))
                return;
            if (fileSectionData.ContainsKey(filePath))
            {
                fileSectionData[filePath].RemoveAll(s => s.Index == index);
            }
        }
    }
}
