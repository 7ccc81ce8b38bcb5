// Stand-in for the Ragnarok library (the maker's own, not available): IValueConverter.
using System;

namespace Ragnarok.Forms.Bindings
{
    /// <summary>
    /// バインディングでソースとターゲットの間の値を変換します。
    /// </summary>
    public interface IValueConverter
    {
        /// <summary>
        /// ソースの値をターゲットのプロパティの型に変換します。
        /// </summary>
        object? Convert(object? value, Type targetType);

        /// <summary>
        /// ターゲットの値をソースのプロパティの型に戻します。
        /// </summary>
        object? ConvertBack(object? value, Type sourceType);
    }
}
