// Stand-in for the Hnx8.ReadJEnc library (not available): ReadJEnc.JP.GetEncoding.
using System.Linq;
using System.Text;

namespace Hnx8.ReadJEnc
{
    /// <summary>
    /// テキストの文字コードを判別します。
    /// </summary>
    public sealed class ReadJEnc
    {
        /// <summary>
        /// 日本語のテキストを判別するインスタンスです。
        /// </summary>
        public static readonly ReadJEnc JP = new ReadJEnc();

        /// <summary>
        /// BOM(UTF-8、UTF-16)、BOMなしのUTF-8、Shift_JISの順に文字コードを判別し、
        /// 文字列に直します。どれでもなければtextをnullにしてnullを返します。
        /// </summary>
        public Encoding? GetEncoding(byte[] bytes, int length, out string? text)
        {
            foreach (var encoding in new[] { Encoding.UTF8, Encoding.Unicode, Encoding.BigEndianUnicode })
            {
                var bom = encoding.GetPreamble();
                if (length >= bom.Length && bytes.Take(bom.Length).SequenceEqual(bom))
                {
                    text = encoding.GetString(bytes, bom.Length, length - bom.Length);
                    return encoding;
                }
            }

            // 読めないバイト列で例外が出るようにして、UTF-8かどうかを調べます。
            var utf8 = new UTF8Encoding(false, true);
            // The ReadJEnc library also recognises JIS and EUC-JP. Here, JIS text, being
            // seven-bit, passes this strict UTF-8 check and comes back as UTF-8, and EUC-JP is
            // only ever tried as UTF-8 and Shift_JIS.
            try
            {
                text = utf8.GetString(bytes, 0, length);
                return utf8;
            }
            catch (DecoderFallbackException)
            {
            }
            if (IsShiftJis(bytes, length))
            {
                text = Ragnarok.Util.SJisEncoding.GetString(bytes, 0, length);
                return Ragnarok.Util.SJisEncoding;
            }
            text = null;
            return null;
        }

        /// <summary>
        /// 1バイト文字と、先頭バイト(0x81～0x9F、0xE0～0xFC)と後続バイト(0x40～0xFC、0x7Fを除く)の
        /// 組だけでできていればShift_JISとします。
        /// </summary>
        private static bool IsShiftJis(byte[] bytes, int length)
        {
            for (var i = 0; i < length; i++)
            {
                var b = bytes[i];
                if (b < 0x80 || (0xA1 <= b && b <= 0xDF)) continue;
                if (!((0x81 <= b && b <= 0x9F) || (0xE0 <= b && b <= 0xFC)) || ++i >= length) return false;
                if (bytes[i] < 0x40 || bytes[i] == 0x7F || bytes[i] > 0xFC) return false;
            }
            return true;
        }
    }
}
