using System.Collections.Generic;

namespace WhaleLibrary.ViewModel
{
    /// <summary>
    /// デバッグ情報が変更されたときのイベントを表すクラス
    /// </summary>
    public sealed class DebugTextEventArgs : System.EventArgs
    {
        /// <summary>
        /// 初期化する。
        /// </summary>
        /// <param name="addedLines">追加された文字列。nullの場合は文字列がクリアされた</param>
        public DebugTextEventArgs(List<string>? addedLines)
        {
            // Null is how a clear is signalled, so IsCleared must stay tied to this value being
            // null.
            AddedLines = addedLines;
        }

        /// <summary>
        /// 文字列がクリアされたかどうかを表す値を取得する。
        /// </summary>
        public bool IsCleared { get { return AddedLines == null; } }

        /// <summary>
        /// 追加された文字列リストを取得する。
        /// </summary>
        public List<string>? AddedLines { get; private set; }
    }
}
