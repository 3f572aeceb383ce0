/*
 * Two tests of the global settings and the language text. The first saves settings to config.ini
 * in the user data folder, changes the values, reloads them and restores the old directory. The
 * second switches to an unknown language code and expects English text.
 */
using System.IO;
using Xunit;

namespace Zenvitor.WatermarkRemover.Tests
{
    public class StartTests
    {
        [Fact]
        public void SettingIsSavedToTheIniFileAndLoadedBack()
        {
            // Keeps the current directory so the finally block can write it back and leave the
            // real settings file as it was.
            string old = AppConfig.VideoViewOpenDir;
            try
            {
                // Non-ASCII letters check that the text comes through the write and the read
                // unchanged.
                AppConfig.VideoViewOpenDir = "/videos/ünïcode dir";
                AppConfig.ConvertConcurrent = 3;
                AppConfig.SaveConfig();
                string text = File.ReadAllText(Path.Combine(AppConfig.UserAppDataPath, "config.ini"));
                Assert.Contains("VideoViewOpenDir=/videos/ünïcode dir", text);

                // Blanking the values first means the asserts below can pass only if LoadConfig
                // really read them back from the file.
                AppConfig.VideoViewOpenDir = "";
                AppConfig.ConvertConcurrent = 1;
                AppConfig.LoadConfig();
                Assert.Equal("/videos/ünïcode dir", AppConfig.VideoViewOpenDir);
                Assert.Equal(3, AppConfig.ConvertConcurrent);
            }
            finally
            {
                AppConfig.VideoViewOpenDir = old;
                AppConfig.SaveConfig();
            }
        }

        [Fact]
        public void LangExGivesEnglishTextAndFallsBackToEnglish()
        {
            // The test expects an unknown code such as "xx" to fall back to English, with
            // AppConfig.AppLanguage set to "en". It also expects a key with no text to come back
            // as the key itself.
            LanguageHelper.ChangeLanguage("xx");
            Assert.Equal("Select video", LangEx.Get("SelectVideo"));
            Assert.Equal("Clear list", LangEx.Get("ClearList"));
            Assert.Equal("en", AppConfig.AppLanguage);
            Assert.Equal("NoSuchKey", LangEx.Get("NoSuchKey"));
        }
    }
}
