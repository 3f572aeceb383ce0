// Stand-in for the maker's product catalogue service and ad launcher (Zenvitor.CommUtilities): fixed product data, no ads.
namespace Zenvitor.CommUtilities
{
    /// <summary>A product's links, as the native library takes them, and its name.</summary>
    public class ProductInfo : Native.Common.CommProductInfo
    {
        public string Name { get; set; }
    }

    public static class ProductService
    {
        public static string GetCommProductIdentify(int productId) => "product" + productId;

        public static ProductInfo GetProductInfo(int productId, string lang)
        {
            const string home = "https://www.example.com/";
            return new ProductInfo
            {
                Name = "Watermark Remover",
                HomeUrl = home,
                ProductUrl = home + "watermark-remover/",
                ForumUrl = home + "forum/",
                FAQUrl = home + "faq/",
                SupportUrl = home + "support/",
                StoreUrl = home + "store/",
            };
        }
    }

    /// <summary>Stand-in for the ad service: shows nothing.</summary>
    public static class AdvertisementService
    {
        public static void RunActiveExeAsync()
        {
            log4net.LogManager.GetLogger(typeof(AdvertisementService)).Info("Advertisement (stand-in): nothing shown.");
        }
    }
}
