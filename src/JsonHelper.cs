using Newtonsoft.Json.Linq;

namespace Zenvitor.WatermarkRemover
{
    static class JsonHelper
    {
        /// <summary>Reads a top-level key of a JSON object; false and default(T) when it is not there.</summary>
        public static bool TryGetJsonValue<T>(string json, string key, out T value)
        {
            value = default(T);
            try
            {
                var token = JObject.Parse(json).GetValue(key, System.StringComparison.OrdinalIgnoreCase);
                if (token == null || token.Type == JTokenType.Null) return false;
                value = token.ToObject<T>();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
