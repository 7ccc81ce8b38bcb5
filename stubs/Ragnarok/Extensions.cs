// Stand-in for the Ragnarok library (the maker's own, not available): event, collection and object extensions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Ragnarok
{
    /// <summary>
    /// イベントを発行するための拡張メソッドです。
    /// </summary>
    public static class EventExtensions
    {
        /// <summary>
        /// ハンドラがなくても呼べる形でイベントを発行します。
        /// ハンドラの例外はログに残し、残りのハンドラも呼びます。
        /// </summary>
        public static void SafeRaiseEvent(this EventHandler? handler, object? sender, EventArgs e)
        {
            if (handler is null)
            {
                return;
            }
            foreach (EventHandler h in handler.GetInvocationList())
            {
                SafeInvoke(() => h(sender, e));
            }
        }

        /// <summary>
        /// ハンドラがなくても呼べる形でイベントを発行します。
        /// ハンドラの例外はログに残し、残りのハンドラも呼びます。
        /// </summary>
        public static void SafeRaiseEvent<T>(this EventHandler<T>? handler, object? sender, T e)
        {
            if (handler is null)
            {
                return;
            }
            foreach (EventHandler<T> h in handler.GetInvocationList())
            {
                SafeInvoke(() => h(sender, e));
            }
        }

        /// <summary>
        /// ハンドラがあればイベントを発行します。例外はそのまま伝わります。
        /// </summary>
        public static void RaiseEvent<T>(this EventHandler<T>? handler, object? sender, T e)
        {
            handler?.Invoke(sender, e);
        }

        private static void SafeInvoke(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                ex.ThrowIfFatal();
                Log.ErrorException(ex, "イベントハンドラで例外が発生しました。");
            }
        }
    }

    /// <summary>
    /// コレクションの拡張メソッドです。
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// すべての要素に処理を行います。
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// 要素とその位置から新しい値を作ります。
        /// </summary>
        public static IEnumerable<TResult> SelectWithIndex<T, TResult>(this IEnumerable<T> source, Func<T, int, TResult> selector)
        {
            return source.Select(selector);
        }

        /// <summary>
        /// すべての要素に、その位置とともに各処理を行います。
        /// </summary>
        public static void ForEachWithIndex<T>(this IEnumerable<T> source, params Action<T, int>[] actions)
        {
            int index = 0;
            foreach (var item in source)
            {
                foreach (var action in actions)
                {
                    action(item, index);
                }
                index++;
            }
        }

        /// <summary>
        /// 要素数を指定した数にします。足りない分は fill で埋め、多い分は末尾から除きます。
        /// </summary>
        public static void Resize<T>(this List<T> list, int count, T fill)
        {
            if (list.Count > count)
            {
                list.RemoveRange(count, list.Count - count);
            }
            while (list.Count < count)
            {
                list.Add(fill);
            }
        }

        /// <summary>
        /// 中身を指定した要素で置き換えます。
        /// </summary>
        public static void Assign<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            var newItems = items.ToArray();
            collection.Clear();
            foreach (var item in newItems)
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// 条件に合う要素を削除し、1つでも削除したかどうかを返します。
        /// </summary>
        public static bool RemoveIf<T>(this List<T> list, Predicate<T> match)
        {
            return list.RemoveAll(match) > 0;
        }
    }

    /// <summary>
    /// オブジェクトの拡張メソッドです。
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// 非公開のものを含め、名前で指定したプロパティに値を設定します。
        /// </summary>
        public static void SetPropertyValue(this object target, string propertyName, object? value)
        {
            var property = target.GetType().GetProperty(
                propertyName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (property is null)
            {
                throw new ArgumentException($"プロパティ'{propertyName}'がありません。", nameof(propertyName));
            }
            property.SetValue(target, value, null);
        }

        /// <summary>
        /// オブジェクトに処理を行い、そのオブジェクトを返します。
        /// </summary>
        public static T Apply<T>(this T target, Action<T> action)
        {
            action(target);
            return target;
        }
    }
}
