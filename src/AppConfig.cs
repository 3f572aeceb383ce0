/*
 * Holds the program's settings as static properties, each starting from a built-in default.
 * LoadConfig reads every value from config.ini under the "Settings" section, using the property's
 * own name as the key. When a key is absent, the current value is kept, so defaults survive a
 * first run. SaveConfig writes the same seven keys back. The main window handle is read and
 * written apart from these two calls.
 */
using System;
using System.IO;

namespace Zenvitor.WatermarkRemover
{
    /// <summary>
    /// The program's settings, kept in config.ini under the user's data folder through Ini.
    /// </summary>
    static class AppConfig
    {
        const string Section = "Settings";

        public static string UserAppDataPath { get; } = CreateUserAppDataPath();

        /// <summary>
        /// Static fields start in the order they are written, so UserAppDataPath is built and its
        /// folder created before this path is joined.
        /// </summary>
        static Ini ini = new Ini(Path.Combine(UserAppDataPath, "config.ini"));

        public static string AppLanguage { get; set; } = "";

        public static string AppType { get; private set; } = "";

        public static string OutputDir { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Watermark Remover");

        /// <summary>The longest edge, in pixels, that an image mark keeps.</summary>
        public static int OutputResolution { get; set; } = 1920;

        public static string VideoViewOpenDir { get; set; } = "";

        public static int ConvertConcurrent { get; set; } = 2;

        /// <summary>The address of the cloud service that removes watermarks from pictures.</summary>
        public static string AiDelogoUrl { get; set; } = "https://cloud.example/app/aimage";

        /// <summary>
        /// Directory.CreateDirectory does nothing when the folder already exists, so every start
        /// can call it.
        /// </summary>
        static string CreateUserAppDataPath()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Zenvitor", "WatermarkRemover");
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// A null type is stored as "", so IsVelreDex and SaveConfig never meet null.
        /// </summary>
        public static void SetAppType(string appType) => AppType = appType ?? "";

        /// <summary>
        /// Runs before the settings are read elsewhere; until it runs, every property still holds
        /// its default.
        /// </summary>
        public static void LoadConfig()
        {
            AppLanguage = ini.Get(Section, nameof(AppLanguage), AppLanguage);
            AppType = ini.Get(Section, nameof(AppType), AppType);
            OutputDir = ini.Get(Section, nameof(OutputDir), OutputDir);
            OutputResolution = ini.Get(Section, nameof(OutputResolution), OutputResolution);
            VideoViewOpenDir = ini.Get(Section, nameof(VideoViewOpenDir), VideoViewOpenDir);
            ConvertConcurrent = ini.Get(Section, nameof(ConvertConcurrent), ConvertConcurrent);
            AiDelogoUrl = ini.Get(Section, nameof(AiDelogoUrl), AiDelogoUrl);
        }

        public static void SaveConfig()
        {
            ini.Write(Section, nameof(AppLanguage), AppLanguage);
            ini.Write(Section, nameof(AppType), AppType);
            ini.Write(Section, nameof(OutputDir), OutputDir);
            ini.Write(Section, nameof(OutputResolution), OutputResolution);
            ini.Write(Section, nameof(VideoViewOpenDir), VideoViewOpenDir);
            ini.Write(Section, nameof(ConvertConcurrent), ConvertConcurrent);
            ini.Write(Section, nameof(AiDelogoUrl), AiDelogoUrl);
        }

        /// <summary>Kept in the file at once, so that a second start can find the running window.</summary>
        public static void SetMainWindowHandle(int handle) => ini.Write(Section, "MainWindowHandle", handle);

        /// <summary>
        /// Returns 0 when no handle has been stored.
        /// </summary>
        public static int GetMainWindowHandle() => ini.Get(Section, "MainWindowHandle", 0);
    }
}
