// Stand-in for the Ragnarok library (the maker's own, not available): ExecutedRelayEventArgs and CanExecuteRelayEventArgs.
using System;

namespace Ragnarok.Forms.Input
{
    /// <summary>
    /// コマンド実行時のイベントデータです。
    /// </summary>
    public class ExecutedRelayEventArgs : EventArgs
    {
        public ExecutedRelayEventArgs(object? parameter)
        {
            Parameter = parameter;
        }

        /// <summary>
        /// コマンドの引数を取得します。
        /// </summary>
        public object? Parameter { get; }
    }

    /// <summary>
    /// コマンドの実行可否を問い合わせるときのイベントデータです。
    /// </summary>
    public class CanExecuteRelayEventArgs : EventArgs
    {
        public CanExecuteRelayEventArgs(ICommand command, object? parameter)
        {
            Command = command;
            Parameter = parameter;
        }

        /// <summary>
        /// 問い合わせ中のコマンドを取得します。
        /// </summary>
        public ICommand Command { get; }

        /// <summary>
        /// コマンドの引数を取得します。
        /// </summary>
        public object? Parameter { get; }

        /// <summary>
        /// コマンドが実行できるかどうかを取得または設定します。最初はtrueです。
        /// </summary>
        public bool CanExecute { get; set; } = true;
    }
}
