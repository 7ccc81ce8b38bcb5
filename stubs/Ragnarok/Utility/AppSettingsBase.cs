// Stand-in for the Ragnarok library (the maker's own, not available): AppSettingsBase.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using Ragnarok.ObjectModel;

namespace Ragnarok.Utility
{
    /// <summary>
    /// 設定値をキーごとに保持し、実行ファイルと同じ場所のXMLファイルに保存する基本クラスです。
    /// </summary>
    /// <remarks>
    /// まだ設定されていないキーは、同じ名前のプロパティの<see cref="DefaultValueAttribute"/>の
    /// 値(プロパティの型に変換したもの)になります。各値はその型名とともに
    /// DataContractSerializerで保存するので、読み込み後も同じ型の値に戻ります。
    /// </remarks>
    public class AppSettingsBase : NotifyObject
    {
        private static readonly ConcurrentDictionary<(Type, string), object?> defaultValues =
            new ConcurrentDictionary<(Type, string), object?>();

        public AppSettingsBase()
        {
            FileName = GetType().Name + ".config";
        }

        /// <summary>
        /// 保存先のファイル名を取得または設定します。相対パスは実行ファイルの場所からです。
        /// </summary>
        public string FileName { get; set; }

        private string FilePath => Path.Combine(Log.BaseDirectory, FileName);

        /// <summary>
        /// 設定値をファイルに保存します。
        /// </summary>
        public void Save()
        {
            var root = new XElement("Settings");
            foreach (var pair in GetValues().OrderBy(p => p.Key, StringComparer.Ordinal))
            {
                var element = new XElement("Value", new XAttribute("Key", pair.Key));
                if (pair.Value is not null)
                {
                    var type = pair.Value.GetType();
                    var doc = new XDocument();
                    using (var writer = doc.CreateWriter())
                    {
                        CreateSerializer(type).WriteObject(writer, pair.Value);
                    }
                    element.Add(new XAttribute("Type", type.AssemblyQualifiedName!), doc.Root);
                }
                root.Add(element);
            }
            new XDocument(root).Save(FilePath);
        }

        /// <summary>
        /// 保存されていない変更を捨て、ファイルから設定値を読み直します。設定ファイルでなければ例外を投げます。
        /// </summary>
        public void Reload()
        {
            var oldKeys = GetValues().Keys;
            var loaded = Load();
            ReplaceValues(loaded);

            foreach (var key in oldKeys.Union(loaded.Keys).ToList())
            {
                RaisePropertyChanged(key);
            }
            OnSettingsLoaded(this, new SettingsLoadedEventArgs());
        }

        /// <summary>
        /// 設定値が読み込まれた後に呼ばれます。
        /// </summary>
        protected virtual void OnSettingsLoaded(object sender, SettingsLoadedEventArgs e)
        {
        }

        private Dictionary<string, object?> Load()
        {
            var result = new Dictionary<string, object?>();
            if (!File.Exists(FilePath))
            {
                return result;
            }

            // 設定ファイルでないファイルは読み込まず、今の設定値を残します。
            var doc = XDocument.Load(FilePath);
            if (doc.Root!.Name != "Settings")
            {
                throw new InvalidDataException($"'{FilePath}'は設定ファイルではありません。");
            }

            foreach (var element in doc.Root!.Elements("Value"))
            {
                var key = (string)element.Attribute("Key")!;
                var typeName = (string?)element.Attribute("Type");
                try
                {
                    if (typeName is null)
                    {
                        result[key] = null;
                        continue;
                    }
                    var type = Type.GetType(typeName, true)!;
                    using (var reader = element.Elements().First().CreateReader())
                    {
                        result[key] = CreateSerializer(type).ReadObject(reader);
                    }
                }
                catch (Exception ex)
                {
                    // 読めない値だけを既定値に戻し、ほかの値は読み込みます。
                    ex.ThrowIfFatal();
                    Log.ErrorException(ex, $"設定値'{key}'を読み込めませんでした。");
                }
            }
            return result;
        }

        private static DataContractSerializer CreateSerializer(Type type)
        {
            return new DataContractSerializer(type, new DataContractSerializerSettings
            {
                DataContractResolver = new TypeNameResolver(),
            });
        }

        /// <summary>
        /// 宣言されていない型の値(フォントの中の列挙値など)も、型名を書いて読み書きできるようにします。
        /// </summary>
        private sealed class TypeNameResolver : DataContractResolver
        {
            public override bool TryResolveType(Type type, Type? declaredType, DataContractResolver knownTypeResolver,
                out XmlDictionaryString? typeName, out XmlDictionaryString? typeNamespace)
            {
                if (knownTypeResolver.TryResolveType(type, declaredType, null!, out typeName, out typeNamespace))
                {
                    return true;
                }
                var dictionary = new XmlDictionary();
                typeName = dictionary.Add(XmlConvert.EncodeLocalName(type.FullName!));
                typeNamespace = dictionary.Add(type.Assembly.FullName!);
                return true;
            }

            public override Type? ResolveName(string typeName, string? typeNamespace, Type? declaredType,
                DataContractResolver knownTypeResolver)
            {
                return knownTypeResolver.ResolveName(typeName, typeNamespace, declaredType, null!)
                    ?? Type.GetType(XmlConvert.DecodeName(typeName) + ", " + typeNamespace);
            }
        }

        /// <summary>
        /// キーと同じ名前のプロパティにある<see cref="DefaultValueAttribute"/>の値を返します。
        /// </summary>
        internal override object? GetDefaultValue(string key, Type type)
        {
            var value = defaultValues.GetOrAdd((GetType(), key), k => FindDefaultValue(k.Item1, k.Item2));
            return value ?? base.GetDefaultValue(key, type);
        }

        private static object? FindDefaultValue(Type settingsType, string key)
        {
            var property = settingsType.GetProperty(
                key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var attr = property?.GetCustomAttribute<DefaultValueAttribute>(true);
            if (property is null || attr is null)
            {
                return null;
            }
            return ConvertValue(attr.Value, property.PropertyType);
        }

        /// <summary>
        /// 既定値をプロパティの型に変換します。
        /// </summary>
        private static object? ConvertValue(object? value, Type type)
        {
            if (value is null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (value is string text)
            {
                if (type == typeof(Color) && text.StartsWith("#", StringComparison.Ordinal))
                {
                    // #AARRGGBB 形式
                    return Color.FromArgb(int.Parse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                }
                return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, value);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
