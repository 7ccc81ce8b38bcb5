// Stand-in for the Ragnarok library (the maker's own, not available): MathUtil.
using System;

namespace Ragnarok.MathEx
{
    /// <summary>
    /// 数値計算の便利関数です。
    /// </summary>
    public static class MathUtil
    {
        private static readonly object randomLock = new object();
        private static readonly Random random = new Random();

        /// <summary>
        /// 値を min 以上 max 以下に収めます。min が max より大きいときは max を返します。
        /// </summary>
        public static T Between<T>(T min, T max, T value)
            where T : IComparable<T>
        {
            return Min(Max(value, min), max);
        }

        /// <summary>
        /// 小さい方を返します。
        /// </summary>
        public static T Min<T>(T a, T b)
            where T : IComparable<T>
        {
            return (b.CompareTo(a) < 0) ? b : a;
        }

        /// <summary>
        /// 大きい方を返します。
        /// </summary>
        public static T Max<T>(T a, T b)
            where T : IComparable<T>
        {
            return (b.CompareTo(a) > 0) ? b : a;
        }

        /// <summary>
        /// from から to へ t (0～1) の割合で線形補間します。
        /// </summary>
        public static double InterpLiner(double from, double to, double t)
        {
            return from + (to - from) * t;
        }

        /// <summary>
        /// min 以上 max 未満の乱数を返します。
        /// </summary>
        public static int RandInt(int min, int max)
        {
            lock (randomLock)
            {
                return random.Next(min, max);
            }
        }
    }
}
