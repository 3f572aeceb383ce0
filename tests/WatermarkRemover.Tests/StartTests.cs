using System.IO;
using Xunit;

namespace Zenvitor.WatermarkRemover.Tests
{
    public class StartTests
    {
        [Fact]
        public void SettingIsSavedToTheIniFileAndLoadedBack()
        {
            string old = AppConfig.VideoViewOpenDir;
            try
            {
                AppConfig.VideoViewOpenDir = "/videos/ünïcode dir";
                AppConfig.ConvertConcurrent = 3;
                AppConfig.SaveConfig();
                string text = File.ReadAllText(Path.Combine(AppConfig.UserAppDataPath, "config.ini"));
                Assert.Contains("VideoViewOpenDir=/videos/ünïcode dir", text);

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
        public void IniKeepsOtherKeysAndSectionsWhenOneChanges()
        {
            string file = Path.GetTempFileName();
            var ini = new Ini(file);
            ini.Write("A", "one", 1);
            ini.Write("B", "two", "2");
            ini.Write("A", "three", true);
            ini.Write("A", "one", 11);
            Assert.Equal(11, ini.Get("A", "one", 0));
            Assert.Equal("2", ini.Get("B", "two", ""));
            Assert.True(ini.Get("a", "THREE", false));
            Assert.Equal(5, ini.Get("B", "missing", 5));
            File.Delete(file);
        }

        [Fact]
        public void LangExGivesEnglishTextAndFallsBackToEnglish()
        {
            LanguageHelper.ChangeLanguage("xx");
            Assert.Equal("Select video", LangEx.Get("SelectVideo"));
            Assert.Equal("Clear list", LangEx.Get("ClearList"));
            Assert.Equal("en", AppConfig.AppLanguage);
            Assert.Equal("NoSuchKey", LangEx.Get("NoSuchKey"));
        }
    }
}
