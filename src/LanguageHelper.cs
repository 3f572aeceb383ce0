/*
 * Initialize chooses the saved language, or the system UI language when none is saved, and LangEx
 * loads that table and keeps English beside it. ChangeLanguage reloads the texts and then raises
 * LanguageChanged, so that open windows can refresh their texts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Zenvitor.WatermarkRemover
{
    /// <summary>
    /// Picks the program's language and loads its texts from Lang/&lt;language&gt;.txt beside the
    /// program (key=value lines); English is the fallback for a missing file or key.
    /// </summary>
    static class LanguageHelper
    {
        public const string DefaultLanguage = "en";

        public static event Action LanguageChanged;

        public static void Initialize()
        {
            string lang = string.IsNullOrEmpty(AppConfig.AppLanguage) ? CultureInfo.CurrentUICulture.TwoLetterISOLanguageName : AppConfig.AppLanguage;
            LangEx.Load(lang);
        }

        public static void ChangeLanguage(string lang)
        {
            LangEx.Load(lang);
            LanguageChanged?.Invoke();
        }
    }

    static class LangEx
    {
        static Dictionary<string, string> texts = new Dictionary<string, string>();
        static Dictionary<string, string> english;

        internal static void Load(string lang)
        {
            // English is read once and kept. If the language file is missing, texts becomes the
            // English table itself and the saved language becomes en, so the missing language is
            // not remembered.
            english = english ?? ReadFile(LanguageHelper.DefaultLanguage);
            texts = ReadFile(lang) ?? english;
            AppConfig.AppLanguage = texts == english ? LanguageHelper.DefaultLanguage : lang;
        }

        static Dictionary<string, string> ReadFile(string lang)
        {
            string file = Path.Combine(Path.GetDirectoryName(typeof(LangEx).Assembly.Location), "Lang", lang + ".txt");
            if (string.IsNullOrEmpty(lang) || !File.Exists(file)) return null;
            var table = new Dictionary<string, string>();
            foreach (var line in File.ReadAllLines(file))
            {
                int eq = line.IndexOf('=');
                // Splits at the first '=', so values may contain '='. Lines without '=' or with an
                // empty key are skipped, and a later duplicate key overwrites an earlier one.
                if (eq > 0) table[line.Substring(0, eq)] = line.Substring(eq + 1);
            }
            return table;
        }

        public static string Get(string key)
        {
            if (english == null) Load(AppConfig.AppLanguage);
            if (texts != null && texts.TryGetValue(key, out var text)) return text;
            // Fallback order is the chosen language, then English, then the key itself, so a Start
            // text missing from both shows as Start.
            return english != null && english.TryGetValue(key, out text) ? text : key;
        }
    }
}
