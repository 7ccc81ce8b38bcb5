/*
 * Keeps a capped log of USI traffic lines, each prefixed with a name and a direction marker, and
 * tells listeners what changed. AddLine splits incoming text into lines and trims the oldest
 * entries once the count passes MaximumLineCount. It then raises DebugTextChanged with just the
 * new lines, while Clear swaps in an empty list and raises the event with null. List changes
 * happen under LazyLock, and events are raised after the lock is left.
 */
using Ragnarok;
using Ragnarok.ObjectModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace WhaleLibrary.ViewModel
{
    /// <summary>
    /// USIの通信情報表示向けViewModel
    /// </summary>
    public sealed class DebugViewModel : NotifyObject
    {
        #region コンストラクタ
        public DebugViewModel()
        {
            Lines = new List<string>();
            MaximumLineCount = 5120;
            ShrinkLineCount = 512;
        }
        #endregion

        #region イベント通知
        /// <summary>
        /// デバッグ情報に変更があったときに発生するイベント
        /// </summary>
        public event EventHandler<DebugTextEventArgs>? DebugTextChanged;
        #endregion

        #region プロパティ

        /// <summary>
        /// USIの通信に使用された行数の上限を取得または設定する(デフォルトは5120行)
        /// </summary>
        public int MaximumLineCount
        {
            get { return GetValue<int>(nameof(MaximumLineCount)); }
            set { SetValue(nameof(MaximumLineCount), value); }
        }

        /// <summary>
        /// USIの通信に使用された行数が上限に達した際に削減する行数を取得または設定する(デフォルトは512行)
        /// </summary>
        public int ShrinkLineCount
        {
            get { return GetValue<int>(nameof(ShrinkLineCount)); }
            set { SetValue(nameof(ShrinkLineCount), value); }
        }

        /// <summary>
        /// USIの通信内容のリストを取得する
        /// </summary>
        public List<string> Lines
        {
            get { return GetValue<List<string>>(nameof(Lines)); }
            private set { SetValue(nameof(Lines), value); }
        }
        #endregion

        #region データ操作メソッド

        /// <summary>
        /// USIの通信情報をクリアする
        /// </summary>
        public void Clear()
        {
            using (LazyLock())
            {
                // A new list replaces the old one, so a caller still holding the previous Lines
                // reference keeps its old contents.
                Lines = new List<string>();
            }
            DebugTextChanged.SafeRaiseEvent(this, new DebugTextEventArgs(null));
        }

        /// <summary>
        /// USIの通信情報を予め決められた上限を用いて追加する
        /// </summary>
        /// <param name="line">USIの通信文字列</param>
        public void AddLine(string line, string name, bool isInput)
        {
            List<string> added;
            using (LazyLock())
            {
                // For example, name "engine" with isInput true gives "engine> ", and false gives
                // "engine< "; a null or empty line is logged as the prefix alone.
                var prefix = name + (isInput ? ">" : "<") + " ";
                if (string.IsNullOrEmpty(line))
                    added = new List<string> { prefix };
                else
                {
                    // 最後に改行文字が含まれていると空行が出来るので予め削除
                    var trimmed = line.TrimEnd('\r', '\n', ' ');
                    // The CR LF pair is tried before the single characters so it counts as one
                    // break: text "a", CR LF, "b", LF is first trimmed of the final LF and then
                    // becomes two prefixed entries.
                    added = NewlineRegex
                        .Split(trimmed)
                        .Select(e => (e != null) ? e : string.Empty)
                        .Select(e => prefix + e)
                        .ToList();
                }

                // The check runs before adding, so the list can exceed the limit by the added
                // lines; with the defaults, at 5121 lines the oldest 512 are removed, leaving 4609
                // before the new lines go in.
                if (Lines.Count > MaximumLineCount)
                    Lines.RemoveRange(0, ShrinkLineCount);
                Lines.AddRange(added);
            }
            DebugTextChanged.SafeRaiseEvent(this, new DebugTextEventArgs(added));
        }

        /// <summary>
        /// USIの行区切り文字のドットネット向け正規表現オブジェクトを取得する
        /// </summary>
        private static readonly Regex NewlineRegex = new Regex("\\r\\n|\\r|\\n");

        #endregion

    }
}
