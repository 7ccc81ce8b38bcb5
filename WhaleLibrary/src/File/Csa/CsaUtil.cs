/*
 * Holds the header keyword table shared by the CSA and KIF writers, and a parser for key:value
 * header text used by CsaReader.
 */
using System;
using System.Collections.Generic;

namespace WhaleLibrary.File.Csa
{
    /// <summary>
    /// CSA形式の文字列を扱う便利メソッドです。
    /// </summary>
    public static class CsaUtil
    {
        /// <summary>
        /// KIF形式のヘッダの項目名と、同じ意味のCSA形式のキーワードです。(棋戦とEVENTはEventNameとして読みます)
        /// </summary>
        internal static readonly Dictionary<string, string> HeaderKeywords = new Dictionary<string, string>
        {
            ["場所"] = "SITE", ["開始日時"] = "START_TIME", ["終了日時"] = "END_TIME",
            ["戦型"] = "OPENING", ["持ち時間"] = "TIME_LIMIT",
        };

        /// <summary>
        /// "Key:Value"形式の行を解析します。
        /// </summary>
        /// <param name="line">解析する行</param>
        /// <param name="isNeedValue">trueなら値が空の行は失敗とします。</param>
        public static KeyValuePair<string, string>? ParseHeaderItem(string line, bool isNeedValue)
        {
            if (string.IsNullOrEmpty(line)) return null;

            var index = line.IndexOf(':');
            // No colon, or a colon as the first character, gives null.
            if (index <= 0) return null;

            var key = line.Substring(0, index).Trim();
            // Only the first colon splits, so TIME_LIMIT:00:30+00 gives the key TIME_LIMIT and the
            // value 00:30+00.
            var value = line.Substring(index + 1).Trim();
            if (isNeedValue && value.Length == 0) return null;

            return new KeyValuePair<string, string>(key, value);
        }
    }
}
