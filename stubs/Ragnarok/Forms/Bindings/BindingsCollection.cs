// Stand-in for the Ragnarok library (the maker's own, not available): BindingsCollection.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;

namespace Ragnarok.Forms.Bindings
{
    /// <summary>
    /// 任意のオブジェクトのプロパティ(ターゲット)を、モデルのプロパティ(ソース)に結び付けます。
    /// </summary>
    /// <remarks>
    /// ターゲットはコントロールに限らず、ToolStripItemやDataGridViewColumnなど何でも構いません。
    /// ソースの変更は<see cref="INotifyPropertyChanged"/>で受け、オーナーのUIスレッドでターゲットに伝えます。
    /// TwoWayのときは、ターゲットの「プロパティ名+Changed」イベントか
    /// <see cref="INotifyPropertyChanged"/>でターゲットの変更を受け、ソースに伝えます。
    /// 値の受け渡しに失敗したときは例外を投げず、ログに残します。
    /// </remarks>
    public class BindingsCollection
    {
        private readonly Control owner;
        private readonly List<BindingItem> items = new List<BindingItem>();

        /// <summary>
        /// ターゲットの更新をそのUIスレッドで行うオーナーを指定します。
        /// </summary>
        public BindingsCollection(Control owner)
        {
            this.owner = owner ?? throw new ArgumentNullException(nameof(owner));
            owner.Disposed += (_, __) => Clear();
        }

        /// <summary>
        /// TwoWayで結び付けます。
        /// </summary>
        public void Add(object target, string targetPropertyName, object source, string sourcePropertyName)
        {
            AddCore(target, targetPropertyName, source, sourcePropertyName, BindingMode.TwoWay, null, null, null, null);
        }

        /// <summary>
        /// 向きを指定して結び付けます。
        /// </summary>
        public void Add(object target, string targetPropertyName, object source, string sourcePropertyName,
                        BindingMode mode)
        {
            AddCore(target, targetPropertyName, source, sourcePropertyName, mode, null, null, null, null);
        }

        /// <summary>
        /// 値を変換しながらTwoWayで結び付けます。
        /// </summary>
        public void Add(object target, string targetPropertyName, object source, string sourcePropertyName,
                        IValueConverter converter)
        {
            AddCore(target, targetPropertyName, source, sourcePropertyName, BindingMode.TwoWay, converter, null, null, null);
        }

        /// <summary>
        /// 向きを指定し、値を変換しながら結び付けます。
        /// </summary>
        public void Add(object target, string targetPropertyName, object source, string sourcePropertyName,
                        BindingMode mode, IValueConverter converter)
        {
            AddCore(target, targetPropertyName, source, sourcePropertyName, mode, converter, null, null, null);
        }

        /// <summary>
        /// 向きを指定し、ソースの値を書式で文字列にしてターゲットに伝えます。
        /// </summary>
        public void Add(object target, string targetPropertyName, object source, string sourcePropertyName,
                        BindingMode mode, string format)
        {
            AddCore(target, targetPropertyName, source, sourcePropertyName, mode, null, format, null, null);
        }

        /// <summary>
        /// 値を変換しながらTwoWayで結び付けます。
        /// </summary>
        /// <param name="valueChanged">ソースの値が変わったとき、ターゲットへの反映の後にUIスレッドで呼ばれます。</param>
        /// <param name="convert">(ソース, 値)からターゲットの値を作ります。指定すれば<paramref name="converter"/>より優先します。</param>
        public void Add(object target, string targetPropertyName, object source, string sourcePropertyName,
                        IValueConverter? converter, EventHandler? valueChanged, Func<object, object, object?>? convert)
        {
            AddCore(target, targetPropertyName, source, sourcePropertyName, BindingMode.TwoWay, converter, null, valueChanged, convert);
        }

        /// <summary>
        /// 向きを指定して結び付けます。
        /// </summary>
        /// <param name="valueChanged">ソースの値が変わったとき、ターゲットへの反映の後にUIスレッドで呼ばれます。</param>
        /// <param name="convert">(ソース, 値)からターゲットの値を作ります。</param>
        public void Add(object target, string targetPropertyName, object source, string sourcePropertyName,
                        BindingMode mode, EventHandler? valueChanged, Func<object, object, object?>? convert)
        {
            AddCore(target, targetPropertyName, source, sourcePropertyName, mode, null, null, valueChanged, convert);
        }

        /// <summary>
        /// すべての結び付けを外します。
        /// </summary>
        public void Clear()
        {
            BindingItem[] list;
            lock (this.items)
            {
                list = this.items.ToArray();
                this.items.Clear();
            }
            foreach (var item in list)
            {
                item.Detach();
            }
        }

        private void AddCore(object target, string targetPropertyName, object source, string sourcePropertyName,
                             BindingMode mode, IValueConverter? converter, string? format,
                             EventHandler? valueChanged, Func<object, object, object?>? convert)
        {
            if (target is null)
            {
                throw new ArgumentNullException(nameof(target));
            }
            if (source is null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            var item = new BindingItem(this.owner, target, FindProperty(target, targetPropertyName),
                                       source, FindProperty(source, sourcePropertyName), mode)
            {
                Converter = converter,
                Format = format,
                ValueChanged = valueChanged,
                Convert = convert,
            };
            lock (this.items)
            {
                this.items.Add(item);
            }
            item.Attach();
        }

        /// <summary>
        /// 派生クラスで隠されたプロパティがあっても、いちばん派生した側のものを取ります。
        /// </summary>
        private static PropertyInfo FindProperty(object obj, string name)
        {
            for (var type = obj.GetType(); type != null; type = type.BaseType)
            {
                var property = type.GetProperty(name,
                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null)
                {
                    return property;
                }
            }
            throw new ArgumentException($"{obj.GetType().Name}にプロパティ'{name}'がありません。", nameof(name));
        }

        /// <summary>
        /// 1つの結び付けです。
        /// </summary>
        private sealed class BindingItem
        {
            private static readonly MethodInfo targetEventMethod =
                typeof(BindingItem).GetMethod(nameof(OnTargetEvent), BindingFlags.NonPublic | BindingFlags.Instance)!;

            private readonly Control owner;
            private readonly object target;
            private readonly PropertyInfo targetProperty;
            private readonly object source;
            private readonly PropertyInfo sourceProperty;
            private readonly BindingMode mode;
            private EventInfo? targetEvent;
            private Delegate? targetHandler;
            private volatile bool detached;
            private bool updatingTarget;

            public BindingItem(Control owner, object target, PropertyInfo targetProperty,
                               object source, PropertyInfo sourceProperty, BindingMode mode)
            {
                this.owner = owner;
                this.target = target;
                this.targetProperty = targetProperty;
                this.source = source;
                this.sourceProperty = sourceProperty;
                this.mode = mode;
            }

            public IValueConverter? Converter { get; set; }
            public string? Format { get; set; }
            public EventHandler? ValueChanged { get; set; }
            public Func<object, object, object?>? Convert { get; set; }

            public void Attach()
            {
                if (this.source is INotifyPropertyChanged notifySource)
                {
                    notifySource.PropertyChanged += OnSourcePropertyChanged;
                }
                if (this.mode == BindingMode.TwoWay)
                {
                    var evt = this.target.GetType().GetEvent(this.targetProperty.Name + "Changed");
                    var handler = evt?.EventHandlerType is Type handlerType
                        ? Delegate.CreateDelegate(handlerType, this, targetEventMethod, false)
                        : null;
                    if (evt != null && handler != null)
                    {
                        evt.AddEventHandler(this.target, handler);
                        this.targetEvent = evt;
                        this.targetHandler = handler;
                    }
                    else if (this.target is INotifyPropertyChanged notifyTarget)
                    {
                        notifyTarget.PropertyChanged += OnTargetPropertyChanged;
                    }
                }
                Marshal(UpdateTarget);
            }

            public void Detach()
            {
                this.detached = true;
                if (this.source is INotifyPropertyChanged notifySource)
                {
                    notifySource.PropertyChanged -= OnSourcePropertyChanged;
                }
                if (this.targetEvent != null)
                {
                    this.targetEvent.RemoveEventHandler(this.target, this.targetHandler);
                }
                if (this.target is INotifyPropertyChanged notifyTarget)
                {
                    notifyTarget.PropertyChanged -= OnTargetPropertyChanged;
                }
            }

            private void OnSourcePropertyChanged(object? sender, PropertyChangedEventArgs e)
            {
                if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != this.sourceProperty.Name)
                {
                    return;
                }
                Marshal(() =>
                {
                    UpdateTarget();
                    if (!this.detached)
                    {
                        this.ValueChanged?.Invoke(this.source, EventArgs.Empty);
                    }
                });
            }

            private void OnTargetEvent(object sender, EventArgs e)
            {
                UpdateSource();
            }

            private void OnTargetPropertyChanged(object? sender, PropertyChangedEventArgs e)
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == this.targetProperty.Name)
                {
                    UpdateSource();
                }
            }

            /// <summary>
            /// オーナーのUIスレッドで処理を行います。そのスレッドにいればその場で行います。
            /// </summary>
            private void Marshal(Action action)
            {
                if (this.detached || this.owner.IsDisposed)
                {
                    return;
                }
                if (this.owner.IsHandleCreated)
                {
                    this.owner.UIProcess(action);
                }
                else
                {
                    FormsUtil.UIProcess(action);
                }
            }

            private void UpdateTarget()
            {
                if (this.detached || !this.targetProperty.CanWrite)
                {
                    return;
                }
                try
                {
                    var value = this.sourceProperty.GetValue(this.source, null);
                    if (this.Convert != null)
                    {
                        value = this.Convert(this.source, value!);
                    }
                    else if (this.Converter != null)
                    {
                        value = this.Converter.Convert(value, this.targetProperty.PropertyType);
                    }
                    if (this.Format != null)
                    {
                        value = string.Format(this.Format, value);
                    }
                    value = Coerce(value, this.targetProperty.PropertyType);

                    if (!Equals(this.targetProperty.GetValue(this.target, null), value))
                    {
                        this.updatingTarget = true;
                        try
                        {
                            this.targetProperty.SetValue(this.target, value, null);
                        }
                        finally
                        {
                            this.updatingTarget = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.ThrowIfFatal();
                    Log.ErrorException(ex, $"{this.sourceProperty.Name}から{this.targetProperty.Name}への値の反映に失敗しました。");
                }
            }

            private void UpdateSource()
            {
                if (this.detached || this.updatingTarget || !this.sourceProperty.CanWrite)
                {
                    return;
                }
                try
                {
                    var value = this.targetProperty.GetValue(this.target, null);
                    if (this.Converter != null)
                    {
                        value = this.Converter.ConvertBack(value, this.sourceProperty.PropertyType);
                    }
                    value = Coerce(value, this.sourceProperty.PropertyType);

                    if (!Equals(this.sourceProperty.GetValue(this.source, null), value))
                    {
                        this.sourceProperty.SetValue(this.source, value, null);
                    }
                }
                catch (Exception ex)
                {
                    ex.ThrowIfFatal();
                    Log.ErrorException(ex, $"{this.targetProperty.Name}から{this.sourceProperty.Name}への値の反映に失敗しました。");
                }
            }

            /// <summary>
            /// 値をプロパティの型に合わせます。
            /// </summary>
            private static object? Coerce(object? value, Type type)
            {
                var underlying = Nullable.GetUnderlyingType(type);
                if (value is null)
                {
                    return type.IsValueType && underlying is null ? Activator.CreateInstance(type) : null;
                }
                if (type.IsInstanceOfType(value))
                {
                    return value;
                }
                var t = underlying ?? type;
                if (t == typeof(string))
                {
                    return value.ToString();
                }
                if (t.IsEnum)
                {
                    return value is string s ? Enum.Parse(t, s) : Enum.ToObject(t, value);
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(t))
                {
                    return System.Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
                }
                return value;
            }
        }
    }
}
