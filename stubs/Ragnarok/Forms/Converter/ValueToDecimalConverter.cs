// Stand-in for the Ragnarok library (the maker's own, not available): ValueToDecimalConverter.
using System;
using System.Globalization;
using Ragnarok.Forms.Bindings;

namespace Ragnarok.Forms.Converter
{
    /// <summary>
    /// 数値をdecimalに変換し、戻すときは元の数値の型にします(NumericUpDown.Value向け)。
    /// </summary>
    public class ValueToDecimalConverter : IValueConverter
    {
        private readonly Type? sourceType;

        /// <summary>
        /// 戻すときの型にソースのプロパティの型を使います。
        /// </summary>
        public ValueToDecimalConverter()
        {
        }

        /// <summary>
        /// 戻すときの型を指定します。
        /// </summary>
        public ValueToDecimalConverter(Type sourceType)
        {
            this.sourceType = sourceType ?? throw new ArgumentNullException(nameof(sourceType));
        }

        public object? Convert(object? value, Type targetType)
        {
            return value is null ? 0m : System.Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }

        public object? ConvertBack(object? value, Type sourceType)
        {
            var type = this.sourceType ?? sourceType;
            return System.Convert.ChangeType(value ?? 0m, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        }
    }
}
