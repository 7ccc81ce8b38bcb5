// Stand-in for the Ragnarok library (the maker's own, not available): CommandUtil.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Ragnarok.Forms.Input
{
    /// <summary>
    /// コマンドの実行と、メニュー項目へのコマンドの結び付けを行います。
    /// </summary>
    public static class CommandUtil
    {
        private sealed class CommandBinding
        {
            public CommandBinding(ToolStripItem item, ICommand command, object? parameter)
            {
                Item = item;
                Command = command;
                Parameter = parameter;
            }

            public ToolStripItem Item { get; }
            public ICommand Command { get; }
            public object? Parameter { get; }

            public void Requery()
            {
                if (Item.IsDisposed)
                {
                    return;
                }
                try
                {
                    Item.Enabled = Command.CanExecute(Parameter);
                }
                catch (Exception ex)
                {
                    // 1つの問い合わせの失敗で、ほかの項目の更新を止めないようにします。
                    ex.ThrowIfFatal();
                    Log.ErrorException(ex, "コマンドの実行可否の問い合わせに失敗しました。");
                    Item.Enabled = false;
                }
            }
        }

        private static readonly List<CommandBinding> bindings = new List<CommandBinding>();
        private static bool isIdleHooked;

        /// <summary>
        /// 実行できるときだけコマンドを実行します。
        /// </summary>
        public static void ExecuteCommand(ICommand command, object? parameter = null)
        {
            if (command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }

        /// <summary>
        /// メニュー項目を、そのTagと同じ名前を持つ型のpublic staticなコマンドに結び付けます。
        /// ドロップダウンの中の項目にも同じことを行い、Tagが無いか対応するコマンドの無い項目は飛ばします。
        /// </summary>
        public static void BindMenuCommand(Type[] types, IEnumerable<ToolStripItem> items, object? parameter)
        {
            foreach (var item in items)
            {
                if (item.Tag is string name && FindCommand(types, name) is ICommand command)
                {
                    AddCommandBinding(item, command, parameter);
                }
                if (item is ToolStripDropDownItem dropDown)
                {
                    BindMenuCommand(types, dropDown.DropDownItems.OfType<ToolStripItem>(), parameter);
                }
            }
        }

        private static ICommand? FindCommand(Type[] types, string name)
        {
            return types
                .Select(t => t.GetField(name, BindingFlags.Public | BindingFlags.Static))
                .Where(f => f != null && typeof(ICommand).IsAssignableFrom(f.FieldType))
                .Select(f => f!.GetValue(null) as ICommand)
                .FirstOrDefault(c => c != null);
        }

        /// <summary>
        /// メニュー項目のクリックでコマンドを実行し、項目の有効・無効をコマンドの実行可否に合わせます。
        /// 実行可否は<see cref="FormsUtil.InvalidateCommand"/>のとき、項目を含むドロップダウンが開くときと、
        /// UIスレッドが入力などの処理を終えて待機に入るときに問い合わせます。
        /// </summary>
        public static void AddCommandBinding(this ToolStripItem item, ICommand command, object? parameter)
        {
            var binding = new CommandBinding(item, command, parameter);
            item.Click += (_, __) => ExecuteCommand(command, parameter);
            item.Disposed += (_, __) =>
            {
                lock (bindings)
                {
                    bindings.Remove(binding);
                }
            };
            if (item.OwnerItem is ToolStripDropDownItem owner)
            {
                owner.DropDownOpening += (_, __) => binding.Requery();
            }
            lock (bindings)
            {
                bindings.Add(binding);
                if (!isIdleHooked)
                {
                    // 局面の移動などで実行可否が変わっても、ツールバーの項目を押せる状態にします。
                    isIdleHooked = true;
                    Application.Idle += (_, __) => RequeryAll();
                }
            }
            binding.Requery();
        }

        /// <summary>
        /// 結び付けたすべての項目の有効・無効を問い合わせ直します。UIスレッドから呼びます。
        /// </summary>
        internal static void RequeryAll()
        {
            CommandBinding[] list;
            lock (bindings)
            {
                list = bindings.ToArray();
            }
            foreach (var binding in list)
            {
                binding.Requery();
            }
        }
    }
}
