// Stand-in for the Ragnarok library (the maker's own, not available): Util.
using System;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;

namespace Ragnarok
{
    /// <summary>
    /// 雑多な便利関数です。
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Shift_JISのエンコーディングを取得します。
        /// </summary>
        public static Encoding SJisEncoding => Encoding.GetEncoding(932);

        /// <summary>
        /// 回復できない例外なら投げ直します。
        /// </summary>
        public static void ThrowIfFatal(this Exception ex)
        {
            if (ex is OutOfMemoryException ||
                ex is StackOverflowException ||
                ex is AccessViolationException ||
                ex is ThreadAbortException)
            {
                ExceptionDispatchInfo.Capture(ex).Throw();
            }
        }

        /// <summary>
        /// 処理がnullでなければ呼び出します。
        /// </summary>
        /// <param name="catchException">trueなら例外をログに残して握りつぶします。</param>
        public static void SafeCall(Action? action, bool catchException)
        {
            if (action is null)
            {
                return;
            }
            if (!catchException)
            {
                action();
                return;
            }
            try
            {
                action();
            }
            catch (Exception ex)
            {
                ex.ThrowIfFatal();
                Log.ErrorException(ex, "処理中に例外が発生しました。");
            }
        }

        /// <summary>
        /// 半角文字を1、全角文字を2と数えて、指定した幅に収まる先頭部分を切り出します。
        /// </summary>
        public static string HankakuSubstring(string text, int halfWidthCount)
        {
            if (text is null)
            {
                throw new ArgumentNullException(nameof(text));
            }
            int width = 0;
            int i = 0;
            while (i < text.Length)
            {
                int len = char.IsSurrogatePair(text, i) ? 2 : 1;
                int w = IsHankaku(text[i]) ? 1 : 2;
                if (width + w > halfWidthCount)
                {
                    break;
                }
                width += w;
                i += len;
            }
            return text.Substring(0, i);
        }

        /// <summary>
        /// 半角文字(ASCIIと半角カナ)かどうかを調べます。
        /// </summary>
        private static bool IsHankaku(char c)
        {
            return c < 0x80 || (c >= '\uFF61' && c <= '\uFF9F');
        }
    }
}
