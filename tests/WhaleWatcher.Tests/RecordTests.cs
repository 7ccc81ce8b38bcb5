/*
 * Tests that game records are read into a move-node tree, written back out and merged. The records
 * come as CSA text in several byte encodings, and as JSON in the shape a live relay service
 * writes. Each test loads with KifuReader.LoadFrom, walks the selected line with MainLine and
 * compares each node's CSA move, duration, comments and PV entries. Node 0 is the root and has no
 * move, so lists taken per node have one entry more than the lists of moves. The last test checks
 * that merging keeps the nodes already in the tree and the branch the viewer has selected.
 */
using System.Text;
using Ragnarok.Utility;
using WhaleLibrary.Core;
using WhaleLibrary.File;
using WhaleLibrary.File.Csa;
using WhaleLibrary.Model;
using Xunit;

namespace WhaleWatcher.Tests;

public class RecordTests
{
    /// <summary>
    /// A `'*` comment line and a `'**` PV line attach to the node of the move just before them.
    /// Here that is -3334FU, which is nodes[2]. A time given on its own line (T12) counts the same
    /// as one given after a comma.
    /// </summary>
    private const string Csa = """
        'CSA encoding=SHIFT_JIS
        V2.2
        N+先手太郎
        N-後手花子
        $EVENT:第1期テスト戦
        $START_TIME:2024/05/01 10:00:00
        PI
        +
        +7776FU
        T12
        -3334FU,T6
        '*次は角交換
        '**候補手 候補1 評価値 35 読み筋 ▲２二角成(88)△同銀(31)
        +8822UM,T30
        %TORYO
        """;

    /// <summary>
    /// Follows the selected child from the root down, so the root comes first. For the record above
    /// this gives five nodes: root, three moves and the resignation.
    /// </summary>
    private static List<MoveNode> MainLine(MoveNodeTree tree) => tree.VisitSelectedNodes().ToList();

    /// <summary>
    /// Drops nodes without a move, which here is only the root, so the strings line up with
    /// nodes[1] onward.
    /// </summary>
    private static IEnumerable<string> CsaMoves(IEnumerable<MoveNode> nodes) =>
        nodes.Where(e => e.Move != null).Select(e => e.Move!.ToCsa());

    /// <summary>
    /// Prepends the encoding's byte-order mark, so the reader has to find the encoding from the
    /// preamble. The Shift_JIS and plain UTF-8 forms carry no mark.
    /// </summary>
    private static byte[] WithBom(Encoding encoding, string text) =>
        encoding.GetPreamble().Concat(encoding.GetBytes(text)).ToArray();

    [Fact]
    public void CsaRecordIsReadInEachEncoding()
    {
        // The same record in five byte forms; every form must give the same tree.
        var files = new[]
        {
            Ragnarok.Util.SJisEncoding.GetBytes(Csa), new UTF8Encoding(false).GetBytes(Csa),
            WithBom(Encoding.UTF8, Csa), WithBom(Encoding.Unicode, Csa), WithBom(Encoding.BigEndianUnicode, Csa),
        };
        foreach (var file in files)
        {
            var tree = KifuReader.LoadFrom(file);
            Assert.Equal(("先手太郎", "後手花子", "第1期テスト戦", "2024/05/01 10:00:00"),
                (tree.Header.BlackName, tree.Header.WhiteName, tree.Header["EventName"], tree.Header["START_TIME"]));

            var nodes = MainLine(tree);
            Assert.Equal(new[] { "+7776FU", "-3334FU", "+8822UM", "%TORYO" }, CsaMoves(nodes));
            // The root has no time, T12 and T6 belong to the first two moves, T30 to the third,
            // and the resignation has none.
            Assert.Equal(new[] { 0, 12, 6, 30, 0 }, nodes.Select(e => (int)e.Duration.TotalSeconds));
            // %TORYO comes after Black's third move, so it is a resignation by White, the side to
            // move.
            Assert.Equal((SpecialMoveType.Resign, Colour.White), (nodes[4].Move!.SpecialMoveType, nodes[4].Move!.Colour));
            Assert.Equal("次は角交換", Assert.Single(nodes[2].CommentList));
            var pv = Assert.Single(nodes[2].PVInfoList);
            // The PV's 同銀 is read back with the square of the previous PV move written out, so the
            // expected text reads ２二銀.
            Assert.Equal((35, "▲２二角成(88)△２二銀(31)"), (pv.Value, string.Concat(pv.MoveList)));
        }
    }

    [Fact]
    public void CsaRecordIsWrittenAndReadBack()
    {
        // 二枚落ち(上手から指す)の局面はP1～P9の行で書かれます。
        var tree = KifuReader.LoadFrom("""
            V2.2
            N+下手
            N-上手
            $EVENT:駒落ち戦
            PI82HI22KA
            -
            -5142OU,T3
            '**候補手 候補1 評価値 -120 読み筋 ▲７六歩(77)△５一玉(42)
            +7776FU,T10
            '*上手の玉が
            '*動いた
            -4232OU,T5
            """);
        // The nodes are root, -5142OU, +7776FU and -4232OU. The PV after the first move belongs to
        // nodes[1], and both comment lines belong to nodes[2].
        var nodes = MainLine(tree);
        // 選ばれていない変化は書かれません。
        tree.AddNode(nodes[1], Move.CreateMove(Piece.Pawn, SquareUtil.Create(2, 7), SquareUtil.Create(2, 6)));

        // CSA is written to a string, so the round trip needs no file.
        using var writer = new StringWriter();
        KifuWriter.Save(writer, tree, KifuFormat.Csa);
        // Only the selected line is compared, so the branch added on nodes[1] must not appear in
        // what is read back.
        var read = MainLine(KifuReader.LoadFrom(writer.ToString()));

        // The handicap position has to survive the round trip, and White must still be the first
        // to move.
        Assert.True(Board.BoardEquals(nodes[0].Board, read[0].Board, true));
        Assert.Equal(CsaMoves(nodes), CsaMoves(read));
        Assert.Equal(nodes.Select(e => e.Duration), read.Select(e => e.Duration));
        // Two separate comment lines stay as two entries, in their order.
        Assert.Equal(new[] { "上手の玉が", "動いた" }, read[2].CommentList);
        var pv = Assert.Single(read[1].PVInfoList);
        Assert.Equal((-120, "▲７六歩(77)△５一玉(42)"), (pv.Value, string.Concat(pv.MoveList)));

        // P+、P-の行だけの局面は空の盤から始めます。00ALは駒箱の残り(玉を除く)です。
        var pieces = KifuReader.LoadFrom("V2.2\nP-11OU\nP+22KI\nP+00FU\nP-00AL\n+\n+0012FU\n");
        // The board the record starts from; the root node holds it.
        var start = pieces.RootNode!.Board!;
        // Square 5,9 stays empty because no PI line filled the board. P+00FU gives Black one pawn
        // in hand. P-00AL then gives White every piece still in the box: 18 pawns minus Black's
        // one leaves 17.
        Assert.Equal((Piece.None, Piece.Gold, 1, 17), (start[5, 9], start[2, 2], start.GetHand(Piece.Pawn),
            start.GetHand(PieceUtil.With(Piece.Pawn, Colour.White))));
        // The record's only move drops Black's pawn from hand.
        Assert.Equal(new[] { "+0012FU" }, CsaMoves(MainLine(pieces)));
    }

    [Fact]
    public void JsonRecordOfTheLiveServiceIsLoaded()
    {
        // 中継サービスが書くJSON(配列の最初の対局)です。駒打ちは移動元が0、投了は駒の種類がありません。
        var json = """
            [{"_id":"6631a2f0c1d2e3f4a5b6c7d8","starttime":"2024-05-01T10:00:00+09:00","event":"第1期テスト戦 第1局",
              "player1":"先手太郎","player2":"後手花子","side":"先手","end_mark":"","gametype":"チェスクロック",
              "timelimit":360,"countdown":60,"lunchtime_start":"2024/05/01 12:10","lunchtime_end":"2024/05/01 13:00",
              "kif":[
                {"num":1,"time":1714525260000,"spend":60,"type":"FU","frX":7,"frY":7,"toX":7,"toY":6,"prmt":false},
                {"num":2,"time":1714525290000,"spend":30,"type":"FU","frX":3,"frY":3,"toX":3,"toY":4,"prmt":false},
                {"num":3,"time":1714525410000,"spend":120,"type":"KAKU","frX":8,"frY":8,"toX":2,"toY":2,"prmt":true},
                {"num":4,"time":1714525455000,"spend":45,"type":"GIN","frX":3,"frY":1,"toX":2,"toY":2,"prmt":false},
                {"num":5,"time":1714525515000,"spend":60,"type":"KAKU","frX":0,"frY":0,"toX":4,"toY":5,"prmt":false},
                {"num":6,"time":1714525600000,"spend":85,"type":""}]}]
            """;
        // The JSON arrives as UTF-8 bytes without a byte-order mark, and the reader must tell it
        // from CSA.
        var tree = KifuReader.LoadFrom(new UTF8Encoding(false).GetBytes(json));

        Assert.Equal(("先手太郎", "後手花子", "第1期テスト戦 第1局"),
            (tree.Header.BlackName, tree.Header.WhiteName, tree.Header["EventName"]));
        // timelimit 360 (minutes) gives 6 hours, and countdown 60 (seconds) gives 1 minute.
        Assert.Equal((TimeSpan.FromHours(6), TimeSpan.FromMinutes(1)), (tree.Header.AllotedTime, tree.Header.ByoyomiTime));
        var nodes = MainLine(tree);
        // A source of 0,0 makes a drop (+0045KA). prmt true turns KAKU into UM. The last entry,
        // with an empty type, becomes %TORYO.
        Assert.Equal(new[] { "+7776FU", "-3334FU", "+8822UM", "-3122GI", "+0045KA", "%TORYO" }, CsaMoves(nodes));
        // Each move takes its spend field, and the root gets 0.
        Assert.Equal(new[] { 0, 60, 30, 120, 45, 60, 85 }, nodes.Select(e => (int)e.Duration.TotalSeconds));
        // The time field is in milliseconds; divided by 1000 it must equal the Unix seconds given
        // here.
        Assert.Equal(TimeUtil.UnixTimeToDateTime(1714525260), nodes[1].Timestamp);
        // The sixth entry comes after five moves, so White resigns.
        Assert.Equal(Colour.White, nodes[6].Move!.Colour);
    }

    [Fact]
    public void MalformedCsaIsRefused()
    {
        // Each record breaks exactly one rule, as its trailing note says.
        var records = new[]
        {
            "V2.2\nPI\n+\n+7775FU\n",         // 指せない手
            "V2.2\nPI\n+\n+7776FU\nT1x\n",    // 消費時間が数でない
            "V2.2\nPI\n+7776FU\n",            // 局面に手番がない
            "V2.2\nP1-KY-KE\n+\n",            // 段の行が短い
            "V2.2\nPI\n+\n%TORYO\n+7776FU\n", // 投了の後の手
        };
        // Every one must fail with FileFormatException, never with a partly loaded tree.
        Assert.All(records, record => Assert.Throws<FileFormatException>(() => KifuReader.LoadFrom(record)));
    }

    [Fact]
    public void AMoveOnTheViewBoardLeavesTheRecordsPositionAndStopsStepping()
    {
        // A new tree starts from the standard position.
        var tree = new MoveNodeTree();
        Assert.True(tree.DoMove(Move.CreateMove(Piece.Pawn, SquareUtil.Create(7, 7), SquareUtil.Create(7, 6))));
        // A snapshot of the record's position after Black's first move.
        var position = tree.Board!.Clone(true);

        // A move made only on the viewed board, here White's reply.
        Assert.True(tree.DoMoveView(Move.CreateMove(PieceUtil.With(Piece.Pawn, Colour.White), SquareUtil.Create(3, 3), SquareUtil.Create(3, 4))));
        // The record's own board must not have taken the view move.
        Assert.True(Board.BoardEquals(position, tree.Board, true));
        // Once the view has left the record, stepping back is no longer offered.
        Assert.False(tree.CanUndo);
    }

    [Fact]
    public void LongerRecordIsMergedIntoTheTree()
    {
        // Two moves with times: Black 12 seconds, White 6.
        const string Short = "V2.2\nPI\n+\n+7776FU,T12\n-3334FU,T6\n";
        var tree = KifuReader.LoadFrom(Short);
        var kept = MainLine(tree);
        // 見ている人が検討している変化です。
        var study = tree.AddNode(kept[2], Move.CreateMove(Piece.Pawn, SquareUtil.Create(2, 7), SquareUtil.Create(2, 6)), null, true);
        var longer = KifuReader.LoadFrom(Short + "+8822UM,T30\n-3122GI,T8\n");

        // 観戦モードは中継の棋譜の本譜を取り込みます。
        var end = tree.MergeMainNodes(longer);
        // Follows the main line rather than the selected children, so it reaches the merged moves
        // and not the study branch.
        var main = tree.VisitMainNodes().ToList();
        // The existing nodes are kept as the same objects, not replaced by those of the longer
        // record.
        Assert.Equal(kept, main.Take(3));
        Assert.Equal(new[] { "+8822UM", "-3122GI" }, CsaMoves(main.Skip(3)));
        Assert.Same(main.Last(), end);
        // The last move took 8 seconds. White's total is 6 + 8 = 14.
        Assert.Equal((TimeSpan.FromSeconds(8), TimeSpan.FromSeconds(14)), (end.Duration, end.TotalDuration));
        Assert.Same(study, kept[2].SelectedChild);

        // 木ごとのマージでは変化も加わり、選ばれている変化も写されます。
        var other = KifuReader.LoadFrom(Short);
        // The other tree's nodes, taken before the merge so they can be compared by identity
        // afterwards.
        var otherKept = MainLine(other);
        // Merges the whole tree, branches included, into the other tree.
        other.MergeNodeTree(tree);
        Assert.Equal(otherKept, other.VisitNodes().Take(3));
        // The study branch already existed in the source tree, so it comes first among the
        // children, ahead of the merged main move.
        Assert.Equal(new[] { "+2726FU", "+8822UM" }, CsaMoves(otherKept[2].Children));
        // The merged node keeps its duration of 30 seconds.
        Assert.Equal(TimeSpan.FromSeconds(30), otherKept[2].Children[1].Duration);
        // The source tree's selection of the study branch is copied as well.
        Assert.Equal("+2726FU", otherKept[2].SelectedChild!.Move!.ToCsa());
    }
}
