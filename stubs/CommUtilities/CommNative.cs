// Stand-in for the maker's common native UI library (Zenvitor.CommUtilities.Native): it takes what it is given and shows nothing.
using System.Drawing;
using Zenvitor.CommUtilities.Native.Common;

namespace Zenvitor.CommUtilities.Native
{
    public static class CommNative
    {
        public static void Init(CommAppInfo appInfo, CommProductInfo productInfo, CommWindowInfo windowInfo) { }

        public static void UpdateProductInfo(CommProductInfo productInfo, string lang, string appName) { }

        public static void UpdateLanguage(string lang) { }

        public static void Dispose() { }
    }

    /// <summary>Stand-in for the usage statistics upload: logs the data and sends nothing.</summary>
    public static class SubmitUserBehaviorService
    {
        static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SubmitUserBehaviorService));

        public static void SubmitUserBehaviorData(string json, string a, string b)
        {
            // Only json is logged; the other two arguments are ignored.
            log.InfoFormat("User behavior data (not sent): {0}", json);
        }
    }
}

namespace Zenvitor.CommUtilities.Native.Common
{
    public class CommAppInfo
    {
        public int AppID { get; set; }
        public string Name { get; set; }
        public string LocalizedName { get; set; }
        public string AppType { get; set; }
        public string AppVersion { get; set; }
        public string Language { get; set; }
    }

    public class CommProductInfo
    {
        public string HomeUrl { get; set; }
        public string ProductUrl { get; set; }
        public string ForumUrl { get; set; }
        public string FAQUrl { get; set; }
        public string SupportUrl { get; set; }
        public string StoreUrl { get; set; }
    }

    public class CommWindowInfo
    {
        public Icon Icon { get; set; }
    }
}
