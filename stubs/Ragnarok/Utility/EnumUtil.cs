// Stand-in for the Ragnarok library (the maker's own, not available): EnumUtil and the enum label attribute.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Ragnarok.Utility
{
    /// <summary>
    /// 列挙値の表示名を指定します。
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class LabelAttribute : Attribute
    {
        public LabelAttribute(string label)
        {
            Label = label;
        }

        /// <summary>
        /// 表示名を取得します。
        /// </summary>
        public string Label { get; }
    }

    /// <summary>
    /// 列挙値とその表示名の組です。コンボボックスなどの項目に使います。
    /// </summary>
    public sealed class EnumWrapper<T>
    {
        public EnumWrapper(T value, string label)
        {
            Value = value;
            Label = label;
        }

        /// <summary>
        /// 列挙値を取得します。
        /// </summary>
        public T Value { get; }

        /// <summary>
        /// 表示名を取得します。
        /// </summary>
        public string Label { get; }

        public override string ToString() => Label;
    }

    /// <summary>
    /// 列挙型の便利関数です。
    /// </summary>
    public static class EnumUtil
    {
        /// <summary>
        /// 列挙値の表示名を取得します。<see cref="LabelAttribute"/>がなければ名前を返します。
        /// </summary>
        public static string GetLabel(Enum value)
        {
            // 別名のある値は、表示名の付いた名前を優先します。
            var label = value.GetType()
                .GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => Equals(f.GetValue(null), value))
                .Select(f => f.GetCustomAttribute<LabelAttribute>()?.Label)
                .FirstOrDefault(l => l != null);
            return label ?? value.ToString();
        }

        /// <summary>
        /// 列挙型のすべての値を表示名とともに取得します。別名は1つにまとめます。
        /// </summary>
        public static IEnumerable<EnumWrapper<T>> GetWrappedValues<T>()
            where T : struct, Enum
        {
            return Enum.GetValues(typeof(T))
                .Cast<T>()
                .Distinct()
                .Select(v => new EnumWrapper<T>(v, GetLabel(v)));
        }
    }
}
