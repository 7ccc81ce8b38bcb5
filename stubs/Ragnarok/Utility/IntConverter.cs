// Stand-in for the Ragnarok library (the maker's own, not available): IntConverter and NumberType.
using System;
using System.Text;

namespace Ragnarok.Utility
{
    /// <summary>
    /// 数字の書き方です。
    /// </summary>
    public enum NumberType
    {
        /// <summary>
        /// 十・百・千・万などの位を使う漢数字(例: 十二, 三百五)
        /// </summary>
        KanjiWideNumber,
    }

    /// <summary>
    /// 整数を文字列にします。
    /// </summary>
    public static class IntConverter
    {
        private static readonly string[] Digits = { "", "一", "二", "三", "四", "五", "六", "七", "八", "九" };
        private static readonly string[] SmallUnits = { "", "十", "百", "千" };
        private static readonly string[] LargeUnits = { "", "万", "億" };

        /// <summary>
        /// 整数を指定した書き方の文字列にします。
        /// </summary>
        public static string Convert(NumberType type, int value)
        {
            switch (type)
            {
                case NumberType.KanjiWideNumber:
                    return ToKanji(value);
                default:
                    throw new ArgumentOutOfRangeException(nameof(type));
            }
        }

        private static string ToKanji(int value)
        {
            if (value == 0)
            {
                return "〇";
            }
            long n = Math.Abs((long)value);
            var result = "";
            for (int group = 0; n > 0; group++, n /= 10000)
            {
                var part = GroupToKanji((int)(n % 10000));
                if (part.Length > 0)
                {
                    result = part + LargeUnits[group] + result;
                }
            }
            return (value < 0 ? "マイナス" : "") + result;
        }

        /// <summary>
        /// 0から9999までを漢数字にします。十・百・千の前の「一」は書きません。
        /// </summary>
        private static string GroupToKanji(int value)
        {
            var sb = new StringBuilder();
            for (int pos = 3; pos >= 0; pos--)
            {
                int d = value / (int)Math.Pow(10, pos) % 10;
                if (d == 0)
                {
                    continue;
                }
                if (d != 1 || pos == 0)
                {
                    sb.Append(Digits[d]);
                }
                sb.Append(SmallUnits[pos]);
            }
            return sb.ToString();
        }
    }
}
