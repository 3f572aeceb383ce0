/*
 * File chores: deleting, hashing and opening folders, each with every exception swallowed, plus
 * unique output paths and recognising video files by extension. A failed hash comes back as an
 * empty string, and a failed delete or open simply does nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Zenvitor.WatermarkRemover
{
    static class FileDirectoryHelper
    {
        public static void TryDelFile(string file)
        {
            try
            {
                if (!string.IsNullOrEmpty(file) && File.Exists(file)) File.Delete(file);
            }
            catch { }
        }

        public static string ComputeFileMD5(string file)
        {
            try
            {
                using (var md5 = MD5.Create())
                using (var stream = File.OpenRead(file))
                {
                    // Lower-case hex of the 16-byte hash, which is 32 characters.
                    return string.Concat(md5.ComputeHash(stream).Select(b => b.ToString("x2")));
                }
            }
            catch
            {
                return "";
            }
        }

        /// <summary>Opens the folder of fileToSelect (or dir) in the desktop's file manager.</summary>
        public static void OpenDirectory(string dir, string fileToSelect)
        {
            try
            {
                string folder = string.IsNullOrEmpty(fileToSelect) ? dir : Path.GetDirectoryName(fileToSelect);
                // A missing folder does nothing; UseShellExecute hands the folder path to the
                // shell, which opens it in the file manager.
                if (Directory.Exists(folder)) Process.Start(new ProcessStartInfo(folder) { UseShellExecute = true });
            }
            catch { }
        }
    }

    static class FileNameHelper
    {
        /// <summary>
        /// Case-insensitive, like Windows paths. Every path that is returned is added here and
        /// stays, so later calls skip it even before its file exists.
        /// </summary>
        static readonly HashSet<string> takenPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// A path for the converted copy of file in AppConfig.OutputDir that no file has yet and no
        /// earlier call has given.
        /// </summary>
        public static string GetOutputFilePath(string file, string ext)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            string path = Path.Combine(AppConfig.OutputDir, name + "." + ext);
            // File.Exists is checked first and Add runs only when it is false, so a path joins the
            // set only when it is the one returned. Example: clip.mp4 with ext mp4 tries clip.mp4,
            // then clip(1).mp4, then clip(2).mp4.
            for (int i = 1; File.Exists(path) || !takenPaths.Add(path); i++)
            {
                path = Path.Combine(AppConfig.OutputDir, string.Format("{0}({1}).{2}", name, i, ext));
            }
            return path;
        }
    }

    static class VideoFileHelper
    {
        static readonly string[] extensions = { ".mp4", ".mov", ".avi", ".mkv", ".wmv", ".flv", ".webm", ".m4v", ".mpg", ".mpeg", ".3gp", ".ts" };

        public static string GetVideoFileFilter() => "Video files|" + string.Join(";", extensions.Select(e => "*" + e)) + "|All files|*.*";

        /// <summary>
        /// The extension is lower-cased first, so Clip.MP4 matches.
        /// </summary>
        public static bool IsVideoFile(string file) => !string.IsNullOrEmpty(file) && extensions.Contains(Path.GetExtension(file).ToLowerInvariant());
    }
}
