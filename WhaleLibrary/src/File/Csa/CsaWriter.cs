/*
 * Writes a tree as CSA text in a fixed order: version, names, other header items, the start
 * position, then each selected node's move with its time, comments and reading lines.
 */
using System;
using System.IO;
using System.Linq;
using WhaleLibrary.Core;
using WhaleLibrary.File.Kif;
using WhaleLibrary.Model;

namespace WhaleLibrary.File.Csa
{
    /// <summary>
    /// 棋譜をCSA形式(V2.2)で書き出します。
    /// </summary>
    internal static class CsaWriter
    {
        /// <summary>
        /// ヘッダ、開始局面と、選択されている指し手の並びを消費時間、コメント、読み筋とともに書き出します。
        /// CSA形式には変化がないので、ほかの変化は書きません。
        /// </summary>
        public static void Save(TextWriter writer, MoveNodeTree tree)
        {
            var header = tree.Header;
            writer.WriteLine("V2.2");
            if (!string.IsNullOrEmpty(header.BlackName)) writer.WriteLine("N+" + header.BlackName);
            if (!string.IsNullOrEmpty(header.WhiteName)) writer.WriteLine("N-" + header.WhiteName);
            // 名前の決まった項目(対局者名や持ち時間の設定)以外は、CSA形式のキーワードで$の行にします。
            // KIF形式の項目名(日本語の名前)で、CSA形式にキーワードのないものは書きません。
            foreach (var key in header.Keys.Where(_ => typeof(Header).GetProperty(_) == null && header[_] != ""))
            {
                // Each item that is neither empty nor a Header property is renamed: EventName
                // becomes EVENT, a Japanese name becomes its CSA keyword, and anything else is
                // kept as is.
                var name = key == "EventName" ? "EVENT" : CsaUtil.HeaderKeywords.TryGetValue(key, out var keyword) ? keyword : key;
                // Only all-ASCII names are written, so a Japanese key without a keyword is
                // dropped.
                if (name.All(_ => _ < 0x80)) writer.WriteLine($"${name}:{header[key]}");
            }

            var board = tree.RootNode!.Board!;
            // The standard start is written as PI plus a + turn line, and any other board comes
            // from ToCsa.
            writer.Write(Board.BoardEquals(board, new Board(), true) ? "PI" + writer.NewLine + "+" + writer.NewLine : board.ToCsa());
            foreach (var node in tree.VisitSelectedNodes())
            {
                if (node.Move != null)
                {
                    // Time is written as whole seconds, truncated, so 12.9 seconds becomes T12.
                    writer.WriteLine($"{node.Move.ToCsa()},T{(int)node.Duration.TotalSeconds}");
                }
                foreach (var line in node.CommentList.SelectMany(_ => _.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)))
                {
                    // Each comment line is prefixed with '* so that CsaReader strips the star
                    // again when reading.
                    writer.WriteLine("'*" + line);
                }
                for (var i = 0; i < node.PVInfoList.Count; i++)
                {
                    writer.WriteLine("'" + KifPVInfo.ToComment(node.PVInfoList[i], i));
                }
            }
        }
    }
}
