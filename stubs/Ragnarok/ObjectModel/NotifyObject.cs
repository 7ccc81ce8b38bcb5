// Stand-in for the Ragnarok library (the maker's own, not available): NotifyObject.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;
using Ragnarok.Utility;

namespace Ragnarok.ObjectModel
{
    /// <summary>
    /// プロパティ値をキーごとに保持し、値が変わったときに変更通知を出すオブジェクトです。
    /// </summary>
    /// <remarks>
    /// <see cref="DependOnAttribute"/>が付いたプロパティは、依存先の変更通知を受けて
    /// 自身の変更通知を出します。他のモデルのプロパティへの依存は
    /// <see cref="AddDependModel"/>で登録したモデルに対して働きます。
    /// 派生クラスは DataContract として設定ファイルに保存できます(値は派生クラスのDataMemberで)。
    /// </remarks>
    [DataContract]
    public class NotifyObject : INotifyPropertyChanged
    {
        /// <summary>
        /// 型ごとの依存関係の表です。
        /// </summary>
        private sealed class DependMap
        {
            /// <summary>同じオブジェクトのプロパティ名 → それに依存するプロパティ名</summary>
            public readonly Dictionary<string, List<string>> Self = new Dictionary<string, List<string>>();
            /// <summary>他のモデルの型とプロパティ名 → それに依存するプロパティ名</summary>
            public readonly List<(Type Type, string Name, string Property)> Foreign = new List<(Type, string, string)>();
        }

        private static readonly ConcurrentDictionary<Type, DependMap> dependMaps =
            new ConcurrentDictionary<Type, DependMap>();

        private object syncRoot;
        private object valueLock;
        private Dictionary<string, object?> values;
        private Dictionary<string, List<PropertyChangedEventHandler>> handlers;
        private DependMap dependMap;

        /// <summary>
        /// プロパティ値が変更されたときに呼ばれます。
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        public NotifyObject()
        {
            Initialize();
        }

        /// <summary>
        /// 設定ファイルなどから復元されるときは、コンストラクタの代わりにここで初期化します。
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            this.syncRoot = new object();
            this.valueLock = new object();
            this.values = new Dictionary<string, object?>();
            this.handlers = new Dictionary<string, List<PropertyChangedEventHandler>>();
            this.dependMap = dependMaps.GetOrAdd(GetType(), CreateDependMap);
        }

        /// <summary>
        /// 同期用のオブジェクトを取得します。<see cref="LazyLock"/>もこれをロックします。
        /// </summary>
        public object SyncRoot => this.syncRoot;

        /// <summary>
        /// 値を取得します。キーを省略すると呼び出し元のメンバー名がキーになります。
        /// </summary>
        public T GetValue<T>([CallerMemberName] string key = null!)
        {
            object? value;
            lock (this.valueLock)
            {
                if (!this.values.TryGetValue(key, out value))
                {
                    value = GetDefaultValue(key, typeof(T));
                }
            }
            return (value is null) ? default! : (T)value;
        }

        /// <summary>
        /// 呼び出し元のメンバー名をキーにして値を設定します。
        /// </summary>
        public void SetValue(object? value, [CallerMemberName] string key = null!)
        {
            SetValueInternal(key, value, value?.GetType() ?? typeof(object));
        }

        /// <summary>
        /// キーを指定して値を設定します。
        /// </summary>
        public void SetValue<T>(string key, T value)
        {
            SetValueInternal(key, value, typeof(T));
        }

        /// <summary>
        /// 値が変わったときだけ保存し、変更通知を出します。
        /// </summary>
        private void SetValueInternal(string key, object? value, Type type)
        {
            lock (this.valueLock)
            {
                var old = this.values.TryGetValue(key, out var v) ? v : GetDefaultValue(key, type);
                this.values[key] = value;
                if (Equals(old, value))
                {
                    return;
                }
            }
            RaisePropertyChanged(key);
        }

        /// <summary>
        /// まだ設定されていないキーの値を返します。
        /// </summary>
        internal virtual object? GetDefaultValue(string key, Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        /// <summary>
        /// 保持している値の写しを取得します。
        /// </summary>
        internal Dictionary<string, object?> GetValues()
        {
            lock (this.valueLock)
            {
                return new Dictionary<string, object?>(this.values);
            }
        }

        /// <summary>
        /// 保持している値をすべて置き換えます。変更通知は出しません。
        /// </summary>
        internal void ReplaceValues(Dictionary<string, object?> newValues)
        {
            lock (this.valueLock)
            {
                this.values.Clear();
                foreach (var pair in newValues)
                {
                    this.values.Add(pair.Key, pair.Value);
                }
            }
        }

        /// <summary>
        /// <see cref="SyncRoot"/>をロックします。同じスレッドからは何度でも入れます。
        /// </summary>
        public IDisposable LazyLock()
        {
            Monitor.Enter(this.syncRoot);
            return new ActionOnDispose(() => Monitor.Exit(this.syncRoot));
        }

        /// <summary>
        /// 依存するモデルを登録し、その変更通知を
        /// <see cref="DependOnAttribute"/>で型を指定したプロパティに伝えます。
        /// </summary>
        public void AddDependModel(object model)
        {
            if (model is null)
            {
                throw new ArgumentNullException(nameof(model));
            }
            if (model is INotifyPropertyChanged notify)
            {
                notify.PropertyChanged += DependModel_PropertyChanged;
            }
        }

        private void DependModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (sender is null)
            {
                return;
            }
            var visited = new HashSet<string>();
            foreach (var dep in this.dependMap.Foreign)
            {
                if (dep.Name == e.PropertyName && dep.Type.IsInstanceOfType(sender))
                {
                    RaiseChain(dep.Property, visited);
                }
            }
        }

        /// <summary>
        /// 指定した名前のプロパティが変わったときだけ呼ばれるハンドラを追加します。
        /// </summary>
        public void AddPropertyChangedHandler(string propertyName, PropertyChangedEventHandler handler)
        {
            if (handler is null)
            {
                throw new ArgumentNullException(nameof(handler));
            }
            lock (this.handlers)
            {
                if (!this.handlers.TryGetValue(propertyName, out var list))
                {
                    list = new List<PropertyChangedEventHandler>();
                    this.handlers.Add(propertyName, list);
                }
                list.Add(handler);
            }
        }

        /// <summary>
        /// <see cref="AddPropertyChangedHandler"/>で追加したハンドラを削除します。
        /// </summary>
        public void RemovePropertyChangedHandler(string propertyName, PropertyChangedEventHandler handler)
        {
            lock (this.handlers)
            {
                if (this.handlers.TryGetValue(propertyName, out var list))
                {
                    list.Remove(handler);
                }
            }
        }

        /// <summary>
        /// プロパティの変更通知を、依存するプロパティの分も含めて出します。
        /// </summary>
        internal void RaisePropertyChanged(string propertyName)
        {
            RaiseChain(propertyName, new HashSet<string>());
        }

        private void RaiseChain(string propertyName, HashSet<string> visited)
        {
            if (!visited.Add(propertyName))
            {
                return;
            }

            var e = new PropertyChangedEventArgs(propertyName);
            PropertyChanged?.Invoke(this, e);

            PropertyChangedEventHandler[] propertyHandlers;
            lock (this.handlers)
            {
                propertyHandlers = this.handlers.TryGetValue(propertyName, out var registered)
                    ? registered.ToArray()
                    : Array.Empty<PropertyChangedEventHandler>();
            }
            foreach (var handler in propertyHandlers)
            {
                handler(this, e);
            }

            if (this.dependMap.Self.TryGetValue(propertyName, out var dependents))
            {
                foreach (var dependent in dependents)
                {
                    RaiseChain(dependent, visited);
                }
            }
        }

        private static DependMap CreateDependMap(Type type)
        {
            var map = new DependMap();
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var property in type.GetProperties(flags))
            {
                foreach (var attr in property.GetCustomAttributes<DependOnAttribute>(true))
                {
                    if (attr.DependType is null)
                    {
                        if (!map.Self.TryGetValue(attr.PropertyName, out var list))
                        {
                            list = new List<string>();
                            map.Self.Add(attr.PropertyName, list);
                        }
                        list.Add(property.Name);
                    }
                    else
                    {
                        map.Foreign.Add((attr.DependType, attr.PropertyName, property.Name));
                    }
                }
            }
            return map;
        }
    }
}
