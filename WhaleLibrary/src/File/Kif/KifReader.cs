/*
 * Reads KIF and KI2 records line by line into a MoveNodeTree. Header lines, a board diagram, hand
 * lines and turn lines build the start position in bod, or a handicap name chooses one. The first
 * move or comment calls Path, which fixes the root board and starts the list of nodes for the line
 * of play being read. Move lines add a node after the one for the previous move number, and a 変化
 * line cuts that list back so the next move branches from an earlier point. Position lines after
 * that point, and any unrecognised line, raise FileFormatException with the line number.
 */
namespace WhaleLibrary.File.Kif;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Ragnarok.Utility;
using WhaleLibrary.Core;
using WhaleLibrary.Model;

/// <summary>
/// KIF形式とKI2形式の棋譜を読み込みます。
/// </summary>
public sealed class KifReader : IKifuReader
{
    /// <summary>
    /// KIF形式の指し手の行("   1 ７六歩(77)   ( 0:16/00:00:16)")です。
    /// </summary>
    private static readonly Regex MoveLineRegex = new(@"^\s*(?<no>[0-9]+)\s+(?<move>.*)$");

    /// <summary>
    /// 指し手の後ろの消費時間("( 0:16/00:00:16)"の一手の時間)です。
    /// </summary>
    private static readonly Regex TimeRegex = new(@"^\s*\(\s*(?<time>[0-9]+:[0-9]+)\s*/");

    /// <summary>
    /// KIF形式、KI2形式の棋譜にだけある行の始まりです。
    /// </summary>
    private static readonly string[] Markers =
    {
        "手合割：", "先手：", "後手：", "下手：", "上手：", "手数----", "先手の持駒：", "後手の持駒：", "変化：", "▲", "△", "☗", "☖",
    };

    /// <summary>
    /// 局面図と持駒に書かれる駒の文字と、その駒です。
    /// </summary>
    private const string PieceChars = "・歩香桂銀金角飛玉と杏圭全馬龍王竜";
    /// <summary>
    /// This array runs parallel to PieceChars: the character at index k stands for PieceValues[k].
    /// So 玉 and 王 both give King, 龍 and 竜 both give Dragon, and ・ at index 0 is an empty square.
    /// </summary>
    private static readonly Piece[] PieceValues =
    {
        Piece.None, Piece.Pawn, Piece.Lance, Piece.Knight, Piece.Silver, Piece.Gold, Piece.Bishop, Piece.Rook, Piece.King,
        Piece.ProPawn, Piece.ProLance, Piece.ProKnight, Piece.ProSilver, Piece.Horse, Piece.Dragon, Piece.King, Piece.Dragon,
    };

    /// <summary>
    /// 持駒の枚数の漢数字です(添字が枚数)。
    /// </summary>
    private static readonly string[] Numbers = Enumerable.Range(0, 19)
        .Select(n => n == 0 ? "" : IntConverter.Convert(NumberType.KanjiWideNumber, n))
        .ToArray();

    /// <summary>
    /// 手合割ごとに、平手の局面から上手(後手)が落とす駒の升です。
    /// </summary>
    private static readonly Dictionary<string, string> Handicaps = new()
    {
        ["平手"] = "", ["香落ち"] = "11", ["右香落ち"] = "91", ["角落ち"] = "22", ["飛車落ち"] = "82",
        ["飛香落ち"] = "82 11", ["二枚落ち"] = "82 22", ["三枚落ち"] = "82 22 11", ["四枚落ち"] = "82 22 11 91",
        ["五枚落ち"] = "82 22 11 91 81", ["左五枚落ち"] = "82 22 11 91 21", ["六枚落ち"] = "82 22 11 91 81 21",
        ["左七枚落ち"] = "82 22 11 91 81 21 31", ["右七枚落ち"] = "82 22 11 91 81 21 71",
        ["八枚落ち"] = "82 22 11 91 81 21 71 31", ["十枚落ち"] = "82 22 11 91 81 21 71 31 61 41",
    };

    /// <summary>
    /// KIF形式、KI2形式にだけある行(ヘッダ、局面図、指し手)があれば読み込めます。
    /// </summary>
    public bool CanHandle(TextReader reader)
    {
        string? line;
        while ((line = reader.ReadLine()) != null)
        {
            var text = line.Trim();
            // A marker at the start of a trimmed line is enough on its own; otherwise a numbered
            // line must also parse as a move.
            if (Markers.Any(e => text.StartsWith(e, StringComparison.Ordinal))) return true;
            var m = MoveLineRegex.Match(line);
            if (m.Success && ShogiParser.ParseMove(m.Groups["move"].Value, false) != null) return true;
        }
        return false;
    }

    /// <summary>
    /// 棋譜を読み込みます。変化は「変化：N手」の行から、直前に読んだ手順のN手目の別の手として読みます。
    /// </summary>
    public MoveNodeTree Load(TextReader reader)
    {
        if (reader == null) throw new ArgumentNullException(nameof(reader));

        var tree = new MoveNodeTree();
        var handicap = "平手";
        // bod holds the position built from diagram, hand and turn lines, and is created by the
        // first such line. bodRank counts the diagram rows read so far.
        Board? bod = null;
        var bodRank = 0;
        // 読んでいる手順の、開始局面から各手数までのノードです。最初の指し手かコメントで作ります。
        List<MoveNode>? path = null;
        var lineNo = 0;
        var parsed = "";
        string? line = null;

        // This captures lineNo and line, so the message names whichever line is being processed
        // when it is called.
        FileFormatException Error() => new($"KIF形式の棋譜の{lineNo}行目が正しくありません。({line})");

        // 局面図は指し手より前にだけ書けます。
        Board Bod() => path == null ? (bod ??= new Board(false)) : throw Error();

        List<MoveNode> Path()
        {
            if (path == null)
            {
                // A diagram overrides the handicap name. An unknown handicap throws here, on the
                // first move or comment, or at the end of the file.
                var board = bod ?? CreateHandicap(handicap) ?? throw new FileFormatException($"対応していない手合割です。({handicap})");
                tree.SetRootBoard(board);
                path = new List<MoveNode> { tree.RootNode! };
            }
            return path;
        }

        // number手目の指し手として、その前の手のノードに加えます。
        void AddMove(LiteralMove? lmove, int number, TimeSpan? duration)
        {
            var nodes = Path();
            // number must be from 1 to the path length, so a move cannot skip ahead of what has
            // been read.
            if (lmove == null || number < 1 || number > nodes.Count) throw Error();
            // Cutting the path to number entries leaves the position before that move last. With
            // the root plus five moves (Count 6), move 3 keeps the root, move 1 and move 2, and
            // the new node hangs under move 2.
            nodes.RemoveRange(number, nodes.Count - number);
            var move = nodes[number - 1].GetMove(lmove, true);
            var node = move == null ? null : tree.AddNode(nodes[number - 1], move, new MoveNodeData(duration));
            nodes.Add(node ?? throw Error());
        }

        while ((line = reader.ReadLine()) != null)
        {
            lineNo++;
            var text = line.Trim();
            Match m;
            // Comments go to the last node on the path. Calling Path here also fixes the start
            // position, so a diagram line after a comment is an error.
            if (text.StartsWith("*", StringComparison.Ordinal))
            {
                var nodes = Path();
                var node = nodes[nodes.Count - 1];
                // The comment is the text after the first star, taken from the untrimmed line. A
                // second star marks a possible reading line, which is kept as a plain comment if
                // it does not parse.
                var comment = line.Substring(line.IndexOf('*') + 1);
                var pvInfo = comment.StartsWith("*", StringComparison.Ordinal) ? KifPVInfo.Parse(node.Board!, comment) : null;
                if (pvInfo != null) node.PVInfoList.Add(pvInfo);
                else node.CommentList.Add(comment);
            }
            else if (text.Length == 0 || "#&９".IndexOf(text[0]) >= 0 ||
                new[] { "まで", "手数", "+-" }.Any(e => text.StartsWith(e, StringComparison.Ordinal)))
            {
                // 空行、コメント、しおり、局面図の枠、「まで77手で先手の勝ち」は読み飛ばします。
            }
            else if (text.StartsWith("変化：", StringComparison.Ordinal))
            {
                var nodes = Path();
                // The number is read after 変化： with any trailing 手 removed. The path is then cut
                // so that the next line numbered N branches from move N-1.
                if (!int.TryParse(text.Substring(3).TrimEnd('手'), out var number) || number < 1 || number > nodes.Count)
                    throw Error();
                nodes.RemoveRange(number, nodes.Count - number);
            }
            else if (text[0] == '|')
            {
                var board = Bod();
                // A row needs 19 characters, the bar then nine two-character cells, and at most
                // nine rows are allowed.
                if (text.Length < 19 || ++bodRank > 9) throw Error();
                for (var file = 9; file >= 1; file--)
                {
                    // File 9 is the cell at index 1 and file 1 the cell at 17. A v sign makes the
                    // piece White, and any other sign makes it Black.
                    var i = 1 + (9 - file) * 2;
                    var k = PieceChars.IndexOf(text[i + 1]);
                    if (k < 0) throw Error();
                    board[file, bodRank] = PieceUtil.With(PieceValues[k], text[i] == 'v' ? Colour.White : Colour.Black);
                }
            }
            else if (text is "先手番" or "下手番" or "後手番" or "上手番")
            {
                // Turn lines belong to the start position, so like diagram rows they must come
                // before any move.
                Bod().Turn = text is "後手番" or "上手番" ? Colour.White : Colour.Black;
            }
            else if ((m = MoveLineRegex.Match(line)).Success)
            {
                var moveText = m.Groups["move"].Value;
                var lmove = ShogiParser.ParseMove(moveText, false, ref parsed);
                // The time is matched only on the text after what ParseMove consumed. For ７六歩(77)
                // ( 0:16/00:00:16), 0:16 is read and gives 16 seconds.
                var time = lmove == null ? Match.Empty : TimeRegex.Match(moveText.Substring(parsed.Length));
                AddMove(lmove, int.Parse(m.Groups["no"].Value),
                    time.Success ? KifUtil.ParseDuration(time.Groups["time"].Value) : null);
            }
            else if ("▲△☗☖".IndexOf(text[0]) >= 0)
            {
                // KI2形式では一行に指し手がいくつも並びます。
                for (var rest = text; rest.Length > 0; rest = rest.Substring(parsed.Length).Trim())
                {
                    // Each move is placed after the last node on the path, and rest moves past the
                    // consumed text to the next move.
                    AddMove(ShogiParser.ParseMove(rest, false, ref parsed), Path().Count, null);
                }
            }
            else if (text.IndexOf('：') > 0)
            {
                // The key ends at the first full-width colon.
                var key = text.Substring(0, text.IndexOf('：')).Trim();
                var value = text.Substring(text.IndexOf('：') + 1).Trim();
                switch (key)
                {
                    case "先手": case "下手": tree.Header.BlackName = value; break;
                    case "後手": case "上手": tree.Header.WhiteName = value; break;
                    case "棋戦": tree.Header["EventName"] = value; break;
                    // The handicap is used only if no board diagram is read.
                    case "手合割": handicap = value; break;
                    case "先手の持駒": case "下手の持駒": ParseHand(Bod(), Colour.Black, value); break;
                    case "後手の持駒": case "上手の持駒": ParseHand(Bod(), Colour.White, value); break;
                    // Other keys are kept under their own name, and the writers map them back when
                    // saving.
                    default: tree.Header[key] = value; break;
                }
            }
            else
            {
                throw Error();
            }
        }

        // 指し手のない棋譜でも開始局面は設定します。
        Path();
        return tree;
    }

    /// <summary>
    /// 手合割の開始局面を作ります。駒落ちでは上手(後手)から指します。知らない手合割ならnullです。
    /// </summary>
    private static Board? CreateHandicap(string name)
    {
        if (!Handicaps.TryGetValue(name, out var squares)) return null;

        var board = new Board();
        // 平手 removes nothing and keeps the board's own turn; every other handicap also gives the
        // first move to White.
        if (squares.Length == 0) return board;
        foreach (var square in squares.Split(' '))
        {
            // Each entry is a file digit and a rank digit, so 角落ち clears square 2-2.
            board[square[0] - '0', square[1] - '0'] = Piece.None;
        }
        board.Turn = Colour.White;
        return board;
    }

    /// <summary>
    /// 「飛　角　金二　歩十八」や「なし」の形式の持駒を読みます。
    /// </summary>
    private static void ParseHand(Board board, Colour colour, string text)
    {
        foreach (var item in text.Split(new[] { ' ', '　' }, StringSplitOptions.RemoveEmptyEntries).Where(e => e != "なし"))
        {
            var k = PieceChars.IndexOf(item[0]);
            // A single character means one piece. Otherwise the count is the index of the suffix
            // in Numbers, and an unknown suffix gives -1, which fails the next check.
            var count = item.Length == 1 ? 1 : Array.IndexOf(Numbers, item.Substring(1));
            // k from 1 to 7 allows only 歩 through 飛, so kings and promoted pieces are rejected.
            if (k < 1 || k > 7 || count < 1) throw new FileFormatException($"持駒の形式が正しくありません。({text})");
            // SetHand sets the count rather than adding to it, so a type listed twice keeps the
            // last count.
            board.SetHand(PieceUtil.With(PieceValues[k], colour), count);
        }
    }
}
