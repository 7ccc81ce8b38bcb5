// Stand-in for the Ragnarok library (the maker's own, not available): Point3d.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Ragnarok.MathEx
{
    /// <summary>
    /// 実数の3次元座標です。"x,y,z" の文字列からも作れます。
    /// </summary>
    [TypeConverter(typeof(Point3dConverter))]
    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        /// <summary>
        /// "x,y,z" 形式の文字列から座標を作ります。
        /// </summary>
        public static Point3d Parse(string text)
        {
            var values = text.Split(',')
                .Select(s => double.Parse(s.Trim(), CultureInfo.InvariantCulture))
                .ToArray();
            if (values.Length != 3)
            {
                throw new FormatException($"'{text}'は x,y,z の形式ではありません。");
            }
            return new Point3d(values[0], values[1], values[2]);
        }

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);
    }

    /// <summary>
    /// 文字列と<see cref="Point3d"/>を変換します。
    /// </summary>
    public sealed class Point3dConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
        {
            return (value is string text) ? Point3d.Parse(text) : base.ConvertFrom(context, culture, value);
        }
    }
}
