/*
 * Reads a CSA record into a MoveNodeTree in one pass. Each line is split into comma-separated
 * statements, and each one goes to the local Read function, which shares the current node and an
 * optional CsaBoardParser with the loop. Names, header items and comments go to the tree or the
 * current node. Position lines go to the parser until the turn line, which replaces the root.
 * Moves and time statements extend and annotate the line of play. Any statement that Read rejects
 * stops loading with a FileFormatException naming the line number.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using WhaleLibrary.File.Kif;
using WhaleLibrary.Model;

namespace WhaleLibrary.File.Csa
{
    /// <summary>
    /// CSA形式(V2.2)の棋譜を読み込みます。
    /// </summary>
    public sealed class CsaReader : IKifuReader
    {
        /// <summary>
        /// CSA形式の文(版、対局者名、ヘッダ、局面、手番、指し手)で始まる行です。
        /// </summary>
        private static readonly Regex StatementRegex =
            new Regex(@"^(V\d|N[+-]|\$\w+:|P[I1-9+-]|[+-]$|[+-]\d{4}[A-Z]{2}|%[A-Z])");

        /// <summary>
        /// コメントと空行を除いた最初の行がCSA形式の文なら読み込めます。
        /// </summary>
        public bool CanHandle(TextReader reader)
        {
            string? line;
            while ((line = reader.ReadLine()) != null)
            {
                // Lines are consumed from the reader as they are checked, so the reader is left
                // after the deciding line.
                line = line.Trim();
                // Only the first non-blank, non-comment line decides, and a text of comments only
                // is rejected.
                if (line.Length > 0 && line[0] != '\'') return StatementRegex.IsMatch(line);
            }
            return false;
        }

        /// <summary>
        /// 棋譜を読み込みます。一行に複数の文があるときは','で区切られています。
        /// </summary>
        public MoveNodeTree Load(TextReader reader)
        {
            if (reader == null) throw new ArgumentNullException(nameof(reader));

            var tree = new MoveNodeTree();
            // node is the last node read. It starts at the root and is replaced by the new root
            // when a position is finished.
            var node = tree.RootNode!;
            CsaBoardParser? parser = null;

            bool Read(string s)
            {
                // Version lines and empty statements are accepted without effect.
                if (s.Length == 0 || s[0] == 'V') return true;
                if (s[0] == '\'')
                {
                    AddComment(node, s.Substring(1));
                    return true;
                }
                if (s[0] == 'T')
                {
                    // A time statement belongs to the move just read, so it fails at the root. T12
                    // sets a duration of 12 seconds, and fractions are accepted.
                    if (node.Move == null || !double.TryParse(s.Substring(1), NumberStyles.Float,
                            CultureInfo.InvariantCulture, out var seconds)) return false;
                    node.OverwriteData(new MoveNodeData(TimeSpan.FromSeconds(seconds)));
                    return true;
                }
                if (s.StartsWith("N+") || s.StartsWith("N-"))
                {
                    if (s[1] == '+') tree.Header.BlackName = s.Substring(2);
                    else tree.Header.WhiteName = s.Substring(2);
                    return true;
                }
                if (s[0] == '$')
                {
                    // An empty value is allowed. EVENT is stored as EventName, and other keywords
                    // such as START_TIME are kept as written.
                    var item = CsaUtil.ParseHeaderItem(s.Substring(1), false);
                    if (item == null) return false;
                    tree.Header[item.Value.Key == "EVENT" ? "EventName" : item.Value.Key] = item.Value.Value;
                    return true;
                }
                if (s[0] == 'P' || s == "+" || s == "-")
                {
                    // 局面は最初の指し手の前にだけ書けます。手番の行で局面が決まります。
                    parser ??= new CsaBoardParser();
                    // Position lines are accepted only while the current node is still the root,
                    // that is, before the first move.
                    if (!node.IsRoot || !parser.TryParse(s)) return false;
                    if (s[0] == 'P') return true;
                    if (!parser.HasBoard) return false;
                    // The turn line ends the position: the finished board becomes a new root
                    // carrying the old root's data, and clearing the parser lets moves be accepted
                    // again.
                    tree.SetRootNode(new MoveNode(parser.Board, node.GetData()));
                    node = tree.RootNode!;
                    parser = null;
                    return true;
                }
                // While a position is open without its turn line, any other statement is an error.
                if (parser != null) return false;

                var move = node.Board!.CsaToMove(s);
                // 知らない特殊な指し手(%KACHIなど)は読み飛ばします。
                if (move == null) return s[0] == '%';
                // The move starts with zero time, and a following T statement overwrites it.
                var next = tree.AddNode(node, move, new MoveNodeData(TimeSpan.Zero));
                if (next == null) return false;
                node = next;
                return true;
            }

            string? line;
            for (var lineNo = 1; (line = reader.ReadLine()) != null; lineNo++)
            {
                line = line.Trim();
                // Comment lines are not split, because a comment may contain commas.
                var statements = line.StartsWith("'") ? new[] { line } : line.Split(',');
                foreach (var statement in statements)
                {
                    if (!Read(statement.Trim()))
                        throw new FileFormatException($"CSA形式の棋譜の{lineNo}行目が正しくありません。({line})");
                }
            }
            // A position that was started but never given a turn line is an error.
            if (parser != null) throw new FileFormatException("CSA形式の棋譜の局面に手番がありません。");
            return tree;
        }

        /// <summary>
        /// コメントをノードに加えます。'*で始まるものはKIF形式のコメント、
        /// '**で始まり読み筋として読めるものは読み筋です。
        /// </summary>
        private static void AddComment(MoveNode node, string text)
        {
            // For a '** comment one star is removed before parsing, matching what KifReader passes
            // for a ** line. A comment starting with '* loses that star, so a comment that
            // CsaWriter writes as '* plus its text reads back unchanged.
            var pvInfo = text.StartsWith("**") ? KifPVInfo.Parse(node.Board!, text.Substring(1)) : null;
            if (pvInfo != null) node.PVInfoList.Add(pvInfo);
            else node.CommentList.Add(text.StartsWith("*") ? text.Substring(1) : text);
        }
    }
}
