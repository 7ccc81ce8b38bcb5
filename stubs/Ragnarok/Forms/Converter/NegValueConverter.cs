// Stand-in for the Ragnarok library (the maker's own, not available): NegValueConverter.
using System;
using Ragnarok.Forms.Bindings;

namespace Ragnarok.Forms.Converter
{
    /// <summary>
    /// 真偽値を反転します。
    /// </summary>
    public class NegValueConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType)
        {
            return !(value is true);
        }

        public object? ConvertBack(object? value, Type sourceType)
        {
            return !(value is true);
        }
    }
}
