// Stand-in for the Ragnarok library (the maker's own, not available): JsonUtil.
using Newtonsoft.Json;

namespace Ragnarok.Utility
{
    /// <summary>
    /// JSONの読み込みを行います。
    /// </summary>
    public static class JsonUtil
    {
        /// <summary>
        /// JSON文字列からオブジェクトを作ります。
        /// </summary>
        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json)!;
        }
    }
}
