/*
 * Exposes the product's web links, all read from App.ProductInfo each time they are accessed.
 * Purchase adds the short version, plus the app type when AppConfig.AppType is set, as query
 * parameters.
 */
namespace Zenvitor.WatermarkRemover
{
    internal static class Urls
    {
        public static string HomePage { get { return App.ProductInfo.HomeUrl; } }
        /// <summary>
        /// Company returns the same HomeUrl as HomePage.
        /// </summary>
        public static string Company { get { return App.ProductInfo.HomeUrl; } }
        public static string Support { get { return App.ProductInfo.SupportUrl; } }
        public static string Forum { get { return App.ProductInfo.ForumUrl; } }
        public static string Purchase
        {
            get
            {
                var url = App.ProductInfo.StoreUrl;
                // With no app type the link looks like StoreUrl?v=<version>; with one it becomes
                // StoreUrl?apptype=<type>&v=<version>.
                if (string.IsNullOrEmpty(AppConfig.AppType))
                {
                    return string.Concat(url, "?v=", App.ShortVersion.ToString());
                }
                else
                {
                    return string.Format("{0}?apptype={1}&v={2}", url, AppConfig.AppType, App.ShortVersion);
                }
            }
        }
    }
}
