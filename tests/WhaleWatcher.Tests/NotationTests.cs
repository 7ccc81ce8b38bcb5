/*
 * Checks the notation converters in both directions. It covers KIF engine comments to PV data and
 * back, Japanese move text to moves and back to the shortest text, CSA moves, boards and game
 * summaries, and BOD board text. Each test builds its own positions, through Play for a legal
 * sequence from the initial position or Golds for black golds beside two kings, so no state is
 * shared.
 */
using WhaleLibrary.Core;
using WhaleLibrary.File;
using WhaleLibrary.File.Csa;
using WhaleLibrary.File.Kif;
using WhaleLibrary.Model;
using WhaleWatcher.Csa;
using Xunit;

namespace WhaleWatcher.Tests;

public class NotationTests
{
    /// <summary>
    /// Fails with the move text as the message when a move is refused.
    /// </summary>
    private static Board Play(params string[] csaMoves)
    {
        var board = new Board();
        foreach (var csa in csaMoves)
        {
            Assert.True(board.DoMove(board.CsaToMove(csa)!), csa);
        }
        return board;
    }

    /// <summary>
    /// 先手の金を二枚、指定の升に置いた局面を作ります。
    /// </summary>
    private static Board Golds(params (int file, int rank)[] squares)
    {
        // false is withInitPos, so the board starts empty; the kings on 5一 and 1九 give both sides
        // a king.
        var board = new Board(false);
        board[5, 1] = Piece.WhiteKing;
        board[1, 9] = Piece.King;
        // Each tuple is file then rank: (4, 9) is 4九.
        foreach (var (file, rank) in squares) board[file, rank] = Piece.Gold;
        return board;
    }

    [Fact]
    public void EngineCommentBecomesPVAndBack()
    {
        var board = new Board();
        var line = "*候補手 候補1 時間 00:01.5 エンジン Fairy　Stockfish 深さ 12/20 ノード数 123456 評価値 85 読み筋 ▲７六歩(77)△３四歩(33)▲２二角成(88)";

        var pv = KifPVInfo.Parse(board, line)!;
        // 候補1 is read as Index 0, 12/20 keeps only 12 as the depth, and 00:01.5 becomes 1.5
        // seconds.
        Assert.Equal(0, pv.Index);
        Assert.Equal(85, pv.Value);
        Assert.Equal("12", pv.Depth);
        Assert.Equal(TimeSpan.FromSeconds(1.5), pv.AnalyzeTime);
        Assert.Equal(new[] { "+7776FU", "-3334FU", "+8822UM" }, pv.MoveList.Select(m => m.ToCsa()));
        // Parsing resolves the moves without playing them: the board still equals the initial
        // position.
        Assert.True(Board.BoardEquals(new Board(), board, true));

        var comment = KifPVInfo.ToComment(pv, 0)!;
        // The comment's first character is dropped before parsing again; moves, score and engine
        // name must survive the trip.
        var again = KifPVInfo.Parse(board, comment.Substring(1))!;
        Assert.Equal(pv.MoveList, again.MoveList);
        Assert.Equal(pv.Score!.Value, again.Score!.Value);
        Assert.Equal(pv.EngineName, again.EngineName);

        // 詰みの評価値とバージョン1の形式
        var mate = KifPVInfo.Parse(board, "*候補手 候補2 MATE +7 読み筋 ▲７六歩(77)")!;
        Assert.True(mate.Score!.IsMateWin);
        Assert.Equal(7, mate.Score.Mate);
        // The older form with only a score and moves: "* -120" gives a value of -120.
        Assert.Equal(-120, KifPVInfo.Parse(board, "* -120 ７六歩")!.Value);
        Assert.Null(KifPVInfo.Parse(board, "*ただのコメント"));
    }

    [Fact]
    public void LiteralMovesResolveAgainstTheBoard()
    {
        // ５八へは４九と６九の金が動けるので、「右」「左」がなければ決まりません。
        var board = Golds((4, 9), (6, 9));
        var literal = ShogiParser.ParseMove("▲５八金", true)!;
        // Both the 4九 and 6九 golds reach 5八, so the bare text resolves to nothing.
        Assert.Null(board.ConvertMoveFromLiteral(literal, true));
        Assert.Equal(Square.SQ49, board.ConvertMoveFromLiteral(ShogiParser.ParseMove("５八金右", true)!, true)!.SrcSquare);
        Assert.Equal(Square.SQ69, board.ConvertMoveFromLiteral(ShogiParser.ParseMove("58金左", true)!, true)!.SrcSquare);
        // A source square in parentheses picks the gold as 左 does; "58金左" shows that ASCII digits
        // are read too.
        Assert.Equal(Square.SQ69, board.ConvertMoveFromLiteral(ShogiParser.ParseMove("５八金(69)", true)!, true)!.SrcSquare);

        // 棋譜のノードは親の局面で変換します。
        var root = new MoveNode(board, null);
        // GetMove resolves against the node's own board, here the two-gold position.
        var right = root.GetMove(ShogiParser.ParseMove("５八金右", true)!, true)!;
        var after = board.Clone(false);
        Assert.True(after.DoMove(right));
        Assert.Equal("▲５八金右", new MoveNode(right, after, null) { Parent = root }.GetLiteralMove(false)!.ToString());
        Assert.Null(root.GetLiteralMove(false));

        // 「同」は直前の指し手の升です。
        var played = Play("+7776FU", "-3334FU", "+8822UM");
        var same = ShogiParser.ParseMove("△同　銀", true)!;
        Assert.True(same.SameAsOld);
        var move = played.ConvertMoveFromLiteral(same, true)!;
        // 同 targets 2二, where the promoted bishop just moved, and the silver on 3一 is the one that
        // can take there.
        Assert.Equal("-3122GI", move.ToCsa());

        var parsed = "";
        // With false only the first of the two moves is read and parsed receives the text it used;
        // with true the same input gives null.
        Assert.NotNull(ShogiParser.ParseMove("▲７六歩(77)△３四歩(33)", false, ref parsed));
        Assert.Equal("▲７六歩(77)", parsed);
        Assert.Null(ShogiParser.ParseMove("▲７六歩(77)△３四歩(33)", true));
        Assert.Null(ShogiParser.ParseMove("７六", true));
    }

    [Theory]
    [InlineData("４九,６九", "+4958KI", "▲５八金右")]
    [InlineData("４九,６九", "+6958KI", "▲５八金左")]
    [InlineData("５九,４九", "+5958KI", "▲５八金直")]
    [InlineData("４八,５九", "+5958KI", "▲５八金上")]
    [InlineData("５七,５九", "+5758KI", "▲５八金引")]
    [InlineData("４八,５九", "+4858KI", "▲５八金寄")]
    [InlineData("５九", "+5958KI", "▲５八金")]
    public void MovesGetTheShortestUnambiguousWords(string golds, string csa, string expected)
    {
        // Turns each full-width digit and kanji numeral into file and rank: ４九 becomes (4, 9).
        var squares = golds.Split(',').Select(s => ("１２３４５６７８９".IndexOf(s[0]) + 1, "一二三四五六七八九".IndexOf(s[1]) + 1)).ToArray();
        var board = Golds(squares);
        var move = board.CsaToMove(csa)!;

        var literal = board.ConvertLiteralFromMove(move, false)!;
        Assert.Equal(expected, literal.ToString());
        Assert.Equal(move, board.ConvertMoveFromLiteral(ShogiParser.ParseMove(literal.ToString(), true)!, true));
        // true writes the source square instead: for "+4958KI", Substring(1, 2) takes 49, giving
        // ▲５八金(49).
        Assert.Equal($"▲５八金({csa.Substring(1, 2)})", board.ConvertLiteralFromMove(move, true)!.ToString());
    }

    [Fact]
    public void DropsSayUchiOnlyWhenABoardPieceCouldGoThere()
    {
        var board = Golds((4, 9));
        board.SetHand(Piece.Gold, 1);
        var drop = Move.CreateDrop(Piece.Gold, Square.SQ58);
        // The gold on 4九 could also move to 5八, so the drop needs 打; nothing on the board reaches
        // 5五, so that drop needs no word.
        Assert.Equal("▲５八金打", board.ConvertLiteralFromMove(drop, false)!.ToString());
        Assert.Equal("▲５五金", board.ConvertLiteralFromMove(Move.CreateDrop(Piece.Gold, Square.SQ55), false)!.ToString());
        Assert.Equal(drop, board.ConvertMoveFromLiteral(ShogiParser.ParseMove("５八金打", true)!, true));
        // Without 打, "５八金" is read as the board gold's move, while "５五金" can only be the drop.
        Assert.False(board.ConvertMoveFromLiteral(ShogiParser.ParseMove("５八金", true)!, true)!.IsDrop);
        Assert.True(board.ConvertMoveFromLiteral(ShogiParser.ParseMove("５五金", true)!, true)!.IsDrop);
    }

    [Fact]
    public void CsaMovesAndPositionsRoundTrip()
    {
        var board = Play("+7776FU", "-3334FU", "+8822UM", "-3122GI", "+0045KA");
        Assert.Equal("%TORYO", Move.CreateSpecial(SpecialMoveType.Resign, Colour.White).ToCsa());
        // Black drops the bishop it took on 2二 onto 4五.
        Assert.Equal("+0045KA", board.LastMove!.ToCsa());
        // In this position 5九 holds the king, not a gold, so the move is refused.
        Assert.Null(board.CsaToMove("+5958KI"));

        var parser = new CsaBoardParser();
        foreach (var line in board.ToCsa().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
        {
            Assert.True(parser.TryParse(line), line);
        }
        Assert.True(parser.HasBoard);
        Assert.True(Board.BoardEquals(board, parser.Board, true));
        // White's silver took the promoted bishop, so White holds one bishop.
        Assert.Equal(1, parser.Board.GetHand(PieceUtil.With(Piece.Bishop, Colour.White)));

        // 平手の初期局面から駒を落とし、指し手を続けて読む形
        var handicap = new CsaBoardParser();
        // PI with 82HI starts from the initial position without the rook on 8二.
        Assert.True(handicap.TryParse("PI82HI"));
        Assert.True(handicap.TryParse("-"));
        // After "-" puts White to move, White's move with its time is played, giving the turn back
        // to Black.
        Assert.True(handicap.TryParse("-3334FU,T3"));
        Assert.Equal(Piece.None, handicap.Board[8, 2]);
        Assert.Equal(Colour.Black, handicap.Board.Turn);
        Assert.False(new CsaBoardParser().TryParse("P1-KY-KE-XX"));
    }

    [Fact]
    public void CsaGameSummaryGivesNamesTimesAndTheStartBoard()
    {
        var summary = new[]
        {
            "Protocol_Version:1.2", "Game_ID:20261214-001", "Name+:sente", "Name-:gote", "Your_Turn:-",
            "Rematch_On_Draw:NO", "To_Move:+", "BEGIN Time", "Time_Unit:1sec", "Total_Time:600", "Byoyomi:10",
            "END Time", "BEGIN Position",
        }.Concat(new Board().ToCsa().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
         .Concat(new[] { "+7776FU,T12", "END Position" });

        var data = new CsaGameData();
        Assert.All(summary, line => Assert.True(data.TryParseCommand(line), line));
        Assert.Equal("sente", data.BlackName);
        Assert.Equal(Colour.White, data.MyTurn);
        // Total_Time 600 in units of 1sec is 10 minutes; Byoyomi gives 10 seconds.
        Assert.Equal(TimeSpan.FromMinutes(10), data.AllotedTime);
        Assert.Equal(TimeSpan.FromSeconds(10), data.ByoyomiTime);
        // The move after the board rows is played on the start board: the pawn stands on 7六 and
        // White is to move.
        Assert.Equal(Colour.White, data.StartBoard.Turn);
        Assert.Equal(Piece.Pawn, data.StartBoard[7, 6]);

        // 盤面が途中までしかない局面は受け付けません。
        var broken = new CsaGameData();
        Assert.True(broken.TryParseCommand("BEGIN Position"));
        Assert.True(broken.TryParseCommand("P1-KY-KE-GI-KI-OU-KI-GI-KE-KY"));
        // Only row 1 was given, so closing the position fails.
        Assert.False(broken.TryParseCommand("END Position"));
    }

    [Fact]
    public void BodShowsHandsGridAndTurn()
    {
        var board = Play("+7776FU", "-3334FU", "+8822UM", "-3122GI");
        // StringSplitOptions.None keeps empty lines, so the indexes below match line positions in
        // the text.
        var bod = board.ToBod().Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
        Assert.Equal("後手の持駒：角　", bod[0]);
        Assert.Equal("  ９ ８ ７ ６ ５ ４ ３ ２ １", bod[1]);
        // v marks White's pieces; 3一 is empty because that silver went to 2二.
        Assert.Equal("|v香v桂v銀v金v玉v金 ・v桂v香|一", bod[3]);
        Assert.Equal("| ・v飛 ・ ・ ・ ・ ・v銀 ・|二", bod[4]);
        // Each side holds one bishop from the exchange on 2二, and after four moves Black is to
        // move.
        Assert.Equal("先手の持駒：角　", bod[13]);
        Assert.Equal("先手番", bod[14]);
    }
}
