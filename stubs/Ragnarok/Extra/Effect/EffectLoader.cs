// Stand-in for the Ragnarok library (the maker's own, not available): the effect loader and EffectArgumentAttribute.
// Effect definition files are not read: an effect is made for its path with the arguments of its parameter,
// lives a fixed time and draws nothing.
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Ragnarok.Extra.Effect
{
    /// <summary>
    /// エフェクトに渡す引数となるプロパティを表します。
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public sealed class EffectArgumentAttribute : Attribute
    {
        /// <summary>
        /// 引数の既定値を指定します。文字列はプロパティの型に変換されます。
        /// </summary>
        public EffectArgumentAttribute(object? defaultValue = null)
        {
            DefaultValue = defaultValue;
        }

        /// <summary>
        /// 引数の既定値を取得します。
        /// </summary>
        public object? DefaultValue { get; }
    }

    /// <summary>
    /// エフェクトを読み込みます。
    /// </summary>
    public static class EffectLoader
    {
        /// <summary>
        /// 読み込んだエフェクトの寿命です。
        /// </summary>
        private static readonly TimeSpan Lifetime = TimeSpan.FromSeconds(1);

        /// <summary>
        /// パラメータの引数を与えたエフェクトを作ります。
        /// </summary>
        public static ShogiObject Load(string path, object? param) =>
            Create(path, param?.GetType(), p => p.GetValue(param, null));

        /// <summary>
        /// パラメータの型の既定の引数でエフェクトを作ります。
        /// </summary>
        public static ShogiObject PreLoad(string path, Type paramType) =>
            Create(path, paramType, GetDefaultValue);

        private static ShogiObject Create(string path, Type? paramType, Func<PropertyInfo, object?> getValue)
            => new ShogiObject
            {
                Name = path,
                Duration = Lifetime,
                Arguments = (paramType?.GetProperties() ?? new PropertyInfo[0])
                    .Where(p => p.IsDefined(typeof(EffectArgumentAttribute), true))
                    .ToDictionary(p => p.Name, getValue),
            };

        private static object? GetDefaultValue(PropertyInfo property)
        {
            var value = property.GetCustomAttribute<EffectArgumentAttribute>(true)!.DefaultValue;
            return (value is string text && property.PropertyType != typeof(string))
                ? TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(text)
                : value;
        }
    }
}
