using System.Reflection;
using Zenvitor.CommUtilities;

namespace Zenvitor.WatermarkRemover
{
    /// <summary>
    /// The product's identity and the limits that follow from the licence state.
    /// </summary>
    static class App
    {
        public const int ProductID = 267;

        public static string Name => "Watermark Remover";

        public static string CommonName => "WatermarkRemover";

        public static string Version => Assembly.GetExecutingAssembly().GetName().Version.ToString(3) + " (" + ShortVersion + ")";

        public static int ShortVersion => 100;

        public static ProductInfo ProductInfo => ProductService.GetProductInfo(ProductID, AppConfig.AppLanguage);

        public static bool StartedByUnlimited { get; set; }

        public static bool IsVelreDex => string.Equals(AppConfig.AppType, "velredex", System.StringComparison.OrdinalIgnoreCase);

        /// <summary>Marks or regions one picture or video may hold: a trial holds fewer.</summary>
        public static int MaxSelectorNum => Account.IsActived ? 10 : 3;
    }
}
