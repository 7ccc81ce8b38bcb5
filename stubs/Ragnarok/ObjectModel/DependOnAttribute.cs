// Stand-in for the Ragnarok library (the maker's own, not available): DependOnAttribute.
using System;

namespace Ragnarok.ObjectModel
{
    /// <summary>
    /// 付けたプロパティが、指定したプロパティの変更時に一緒に変更通知を出すことを表します。
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    public sealed class DependOnAttribute : Attribute
    {
        /// <summary>
        /// 同じオブジェクトのプロパティに依存します。
        /// </summary>
        public DependOnAttribute(string propertyName)
        {
            PropertyName = propertyName;
        }

        /// <summary>
        /// AddDependModelで登録した、指定した型(派生型を含む)のモデルのプロパティに依存します。
        /// </summary>
        public DependOnAttribute(Type dependType, string propertyName)
        {
            DependType = dependType;
            PropertyName = propertyName;
        }

        /// <summary>
        /// 依存先のモデルの型を取得します。同じオブジェクトならnullです。
        /// </summary>
        public Type? DependType { get; }

        /// <summary>
        /// 依存先のプロパティ名を取得します。
        /// </summary>
        public string PropertyName { get; }
    }
}
