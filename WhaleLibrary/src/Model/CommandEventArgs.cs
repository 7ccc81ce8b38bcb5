namespace WhaleLibrary.Model {
    using System;

    /// <summary>
    /// コマンドイベントで渡されるイベント データを表します。
    /// </summary>
    public sealed class CommandEventArgs : EventArgs {
        /// <summary>
        /// <see cref="CommandEventArgs"/>の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="command">コマンド名。</param>
        /// <param name="ex">エラー情報。</param>
        public CommandEventArgs(string command, Exception? ex) {
            this.Command = command;
            // A null ex means the command completed without error.
            this.Error = ex;
        }

        /// <summary>
        /// コマンド名を取得します。
        /// </summary>
        public string Command { get; private set; }

        /// <summary>
        /// エラー情報を取得します。
        /// </summary>
        public Exception? Error { get; private set; }
    }
}
