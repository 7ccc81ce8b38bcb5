/*
 * Reads game records in KIF, KI2 and CSA text through KifuReader, writes them through KifuWriter,
 * and checks the trees that result. The checks cover headers, the main line and branches, times,
 * comments and engine reading lines, special moves, handicaps, and the round trip between formats.
 * Csa turns nodes into CSA move strings, skipping nodes without a move such as the root. Dump
 * flattens a tree so two trees can be compared whole, optionally ignoring times.
 */
using System.Text;
using Ragnarok;
using WhaleLibrary.Core;
using WhaleLibrary.File;
using WhaleLibrary.File.Csa;
using WhaleLibrary.File.Kif;
using WhaleLibrary.Model;
using Xunit;

namespace WhaleWatcher.Tests;

public class KifuFileTests
{
    /// <summary>
    /// A full record: header lines, a comment before play, move times, an engine reading line, a
    /// promotion, a resignation and a branch at move 3.
    /// </summary>
    private const string Kif = @"# ---- 棋譜ファイル ----
開始日時：2024/05/01 10:00:00
棋戦：テスト棋戦
場所：東京
表題：第1局
手合割：平手
先手：先手太郎
後手：後手花子
手数----指手---------消費時間--
*対局前のコメント
   1 ７六歩(77)   ( 0:16/00:00:16)
   2 ３四歩(33)   ( 0:05/00:00:05)
**候補手 候補1 エンジン Fairy　Stockfish 深さ 10/12 評価値 -35 読み筋 ▲２六歩(27)△８四歩(83)
   3 ２二角成(88) ( 1:02/00:01:18)+
*角交換
   4 同　銀(31)   ( 0:03/00:00:08)
   5 投了         ( 0:10/00:01:28)
まで4手で後手の勝ち

変化：3手
   3 ６六歩(67)   ( 0:20/00:00:36)
   4 ８四歩(83)   ( 0:01/00:00:06)
";

    private static MoveNodeTree Read(string text) => KifuReader.LoadFrom(text);

    private static string[] Csa(IEnumerable<MoveNode> nodes) =>
        nodes.Where(e => e.Move != null).Select(e => e.Move!.ToCsa()).ToArray();

    /// <summary>
    /// ノードを深さ優先の順に、手数、指し手、消費時間、コメント、読み筋で書き並べます。
    /// </summary>
    private static string Dump(MoveNodeTree tree, bool withTime) => string.Join("\n",
        tree.VisitNodes().Select(e => $"{e.MoveCount} {e.Move} {(withTime ? e.Duration : TimeSpan.Zero)} " +
            string.Join("|", e.CommentList) + " " + string.Join("|", e.PVInfoList.Select(p => KifPVInfo.ToComment(p, null)))));

    [Fact]
    public void ShiftJisKifWithBranchTimesAndEngineComment()
    {
        // The bytes are Shift_JIS, so LoadFrom must read that encoding from bytes alone.
        var bytes = Util.SJisEncoding.GetBytes(Kif);
        var tree = KifuReader.LoadFrom(bytes);

        Assert.Equal(("先手太郎", "後手花子"), (tree.Header.BlackName, tree.Header.WhiteName));
        // The event name line is stored under the key EventName, while the start time keeps its
        // Japanese key.
        Assert.Equal(("テスト棋戦", "2024/05/01 10:00:00"), (tree.Header["EventName"], tree.Header["開始日時"]));
        var root = tree.RootNode!;
        Assert.True(Board.BoardEquals(new Board(), root.Board, true));
        Assert.Equal(new[] { "対局前のコメント" }, root.CommentList);

        // The selected path starts with the root, so main[1] is move 1, main[3] is the bishop
        // exchange with 62 s used and 78 s in total, and main[5] is the resignation.
        var main = root.VisitSelectedNodes().ToList();
        Assert.Equal(new[] { "+7776FU", "-3334FU", "+8822UM", "-3122GI" }, Csa(main).Take(4));
        Assert.Equal(SpecialMoveType.Resign, main[5].Move!.SpecialMoveType);
        Assert.Equal((TimeSpan.FromSeconds(62), TimeSpan.FromSeconds(78)), (main[3].Duration, main[3].TotalDuration));
        Assert.Equal(new[] { "角交換" }, main[3].CommentList);

        // The double-star line after move 2 becomes reading data on that node rather than a
        // comment.
        var pv = Assert.Single(main[2].PVInfoList);
        Assert.Equal((-35, "Fairy　Stockfish", "10"), (pv.Value, pv.EngineName, pv.Depth));
        Assert.Equal(new[] { "+2726FU", "-8384FU" }, pv.MoveList.Select(e => e.ToCsa()));
        Assert.Empty(main[2].CommentList);

        // The branch for move 3 is the node's second child; the main line stays first.
        Assert.Equal(2, main[2].Children.Count);
        var branch = main[2].Children[1].VisitSelectedNodes().ToList();
        Assert.Equal(new[] { "+6766FU", "-8384FU" }, Csa(branch));
        // The branch's total of 36 s comes from its own time column, not from the main line's.
        Assert.Equal(TimeSpan.FromSeconds(36), branch[0].TotalDuration);

        // 反則勝ちは相手の反則負け、入玉勝ちは持将棋の宣言、七枚落ちは左右の銀のどちらかを落とします。
        var illegalTree = Read("   1 ７六歩(77)\n   2 反則勝ち\n");
        var illegal = illegalTree.RootNode!.VisitSelectedNodes().Last().Move!;
        using var illegalKif = new StringWriter();
        KifuWriter.Save(illegalKif, illegalTree, KifuFormat.Kif);
        Assert.Contains("   2 反則勝ち", illegalKif.ToString());
        var declared = Read("   1 ７六歩(77)\n   2 入玉勝ち\n").RootNode!.VisitSelectedNodes().Last().Move!;
        Assert.Equal((SpecialMoveType.IllegalMove, Colour.Black, SpecialMoveType.Jishogi, Colour.White),
            (illegal.SpecialMoveType, illegal.Colour, declared.SpecialMoveType, declared.Colour));
        Assert.Equal((Piece.None, Piece.None),
            (Read("手合割：左七枚落ち\n").RootNode!.Board![3, 1], Read("手合割：右七枚落ち\n").RootNode!.Board![7, 1]));

        // CSA形式では同じ意味のキーワードで書き、キーワードのないKIF形式の項目(表題)は書きません。
        using var csa = new StringWriter();
        KifuWriter.Save(csa, tree, KifuFormat.Csa);
        // CSA has its own start time keyword, and the title has no CSA keyword, so it is dropped.
        Assert.Contains("$START_TIME:2024/05/01 10:00:00", csa.ToString());
        Assert.DoesNotContain("表題", csa.ToString());
        var again = Read(csa.ToString());
        // Reading the CSA text back restores the event name and gives the place under the key
        // SITE.
        Assert.Equal(("テスト棋戦", "東京"), (again.Header["EventName"], again.Header["SITE"]));
        using var kif = new StringWriter();
        KifuWriter.Save(kif, again, KifuFormat.Kif);
        // Writing KIF again turns the CSA start time back into its Japanese header line.
        Assert.Contains("開始日時：2024/05/01 10:00:00", kif.ToString());
    }

    [Fact]
    public void Ki2WithSameAndRelativeWords()
    {
        var tree = Read(@"先手：先手太郎
後手：後手花子
手合割：平手

▲７六歩    △３四歩    ▲２二角成  △同　銀
*角交換
▲５八金右  △５二金左
まで6手で中断
");
        var main = tree.RootNode!.VisitSelectedNodes().ToList();
        // The same-square word resolves to the silver recapturing on 22. The right and left words
        // pick the gold from 49 and the gold from 41.
        Assert.Equal(new[] { "+7776FU", "-3334FU", "+8822UM", "-3122GI", "+4958KI", "-4152KI" }, Csa(main));
        Assert.Equal(new[] { "角交換" }, main[4].CommentList);
        Assert.Equal("後手花子", tree.Header.WhiteName);

        // 1三と3五の銀はどちらも2四に行けるので、成れるのが1三の銀だけでも「引」が要ります。
        var board = new Board(false) { [1, 1] = PieceUtil.With(Piece.King, Colour.White), [5, 9] = Piece.King,
            [1, 3] = Piece.Silver, [3, 5] = Piece.Silver };
        // The board diagram text from ToBod serves as the starting position of the record.
        var silvers = Read(board.ToBod() + "▲２四銀引成\n");
        Assert.Equal(new[] { "+1324NG" }, Csa(silvers.RootNode!.VisitSelectedNodes()));
        using var writer = new StringWriter();
        KifuWriter.Save(writer, silvers, KifuFormat.Ki2);
        Assert.Contains("▲２四銀引成", writer.ToString());
        // Without the retreat word the move is ambiguous and the record is refused.
        Assert.Throws<FileFormatException>(() => Read(board.ToBod() + "▲２四銀成\n"));
    }

    [Fact]
    public void WrittenKifAndKi2ReadBackToTheSameTree()
    {
        var tree = Read(@"手合割：角落ち
上手：上手一郎
下手：下手次郎
手数----指手---------消費時間--
*開始局面
   1 ３四歩(33)   ( 0:05/00:00:05)
   2 ７六歩(77)   ( 0:10/00:00:10)
*下手の初手
**候補手 候補1 評価値 120 読み筋 △４四歩(43)▲２六歩(27)
   3 ４四歩(43)   ( 1:00/00:01:05)
   4 中断         ( 0:00/00:00:10)
変化：2手
   2 ２六歩(27)   ( 0:30/00:00:30)
   3 ８四歩(83)   ( 0:01/00:00:06)
");
        // In a bishop handicap the handicap-giving side moves first, and 22 is left empty.
        Assert.Equal(Colour.White, tree.RootNode!.Board!.Turn);
        Assert.Equal(Piece.None, tree.RootNode.Board[2, 2]);

        foreach (var path in new[] { "record.kif", "record.ki2" })
        {
            // The format is chosen from the file extension.
            var format = KifuWriter.GetFormat(path);
            using var writer = new StringWriter();
            KifuWriter.Save(writer, tree, format);
            var again = Read(writer.ToString());

            Assert.True(Board.BoardEquals(tree.RootNode.Board, again.RootNode!.Board, true), path);
            Assert.Equal(("下手次郎", "上手一郎"), (again.Header.BlackName, again.Header.WhiteName));
            // KIF round-trips the times, while KI2 is compared with times zeroed because it holds
            // none.
            Assert.Equal(Dump(tree, format == KifuFormat.Kif), Dump(again, format == KifuFormat.Kif));
        }
    }

    [Fact]
    public void MalformedRecordsAreRefused()
    {
        // 指せない手、どちらの金か分からない手、後ろに指し手の続く投了
        Assert.Throws<FileFormatException>(() => Read("手合割：平手\n   1 ５五歩(57)\n"));
        Assert.Throws<FileFormatException>(() => Read("▲７六歩 △３四歩 ▲５八金\n"));
        Assert.Throws<FileFormatException>(() => Read("   1 投了\n   2 ３四歩(33)\n"));
        // The other handicap without a board diagram is refused, because no starting position can
        // be built.
        Assert.Throws<FileFormatException>(() => Read("手合割：その他\n   1 ７六歩(77)\n"));
        // CSA形式とJSON形式の棋譜はKIF形式として読まない
        Assert.False(new KifReader().CanHandle(new StringReader("V2.2\nN+先手\nPI\n+\n+7776FU\n")));
        Assert.False(new KifReader().CanHandle(new StringReader("{\"BlackPlayer\": \"先手\"}")));
        // The same check accepts the full KIF sample.
        Assert.True(new KifReader().CanHandle(new StringReader(Kif)));
    }
}
