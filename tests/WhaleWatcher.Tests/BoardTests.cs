/*
 * Checks the shogi Board model through small scripted positions: the initial set-up, playing,
 * resigning and undoing moves, refusing illegal moves, spotting check, mate and pawn-drop mate,
 * comparing positions, flipping the board and validating hand-built set-ups. The helpers W, M and
 * D build White pieces, board moves and drops from two-digit square numbers, file digit first, so
 * 77 is board[7, 7]. Every test builds its own Board, so no state passes from one test to another.
 */
using WhaleLibrary.Core;
using Xunit;

namespace WhaleWatcher.Tests;

public class BoardTests
{
    /// <summary>
    /// Bare Piece values are Black's: the opening's first move is Black's Piece.Pawn, and White
    /// pieces come from PieceUtil.With.
    /// </summary>
    private static Piece W(Piece piece) => PieceUtil.With(piece, Colour.White);
    /// <summary>
    /// The integer is cast straight to Square, so 12 is file 1, rank 2, the square that board[1, 2]
    /// reads.
    /// </summary>
    private static Move M(Piece piece, int src, int dst, bool promote = false) =>
        Move.CreateMove(piece, (Square)src, (Square)dst, promote);
    private static Move D(Piece piece, int dst) => Move.CreateDrop(piece, (Square)dst);

    [Fact]
    public void OpeningIsPlayedAndUndone()
    {
        // The default constructor lays out the initial position, so every pawn is on the board and
        // GetLeavePieceCount, which counts a kind found neither on the board nor in a hand, is 0.
        var board = new Board();
        Assert.True(board.Validate());
        Assert.Equal(Piece.WhiteKing, board[5, 1]);
        Assert.Equal(W(Piece.Rook), board[8, 2]);
        Assert.Equal(Piece.Bishop, board[8, 8]);
        Assert.Equal(0, board.GetLeavePieceCount(Piece.Pawn));
        Assert.Equal(Square.Empty, board.PrevMovedSquare);

        var opening = new List<Move>
        {
            M(Piece.Pawn, 77, 76), M(W(Piece.Pawn), 33, 34), M(Piece.Bishop, 88, 22, true),
        };
        // CanMoveList tries the whole sequence from the current position but leaves the board as
        // it was, as the comparison with a fresh Board below shows.
        Assert.True(board.CanMoveList(opening));
        // Without 3四歩 it is White to move and the White pawn on 3三 still blocks the bishop's
        // diagonal, so the pair is refused.
        Assert.False(board.CanMoveList(new List<Move> { opening[0], opening[2] }));
        Assert.True(Board.BoardEquals(new Board(), board, true));

        // DoMove writes the captured piece into the move object it is given, which is how
        // opening[2].TookPiece gets its value.
        Assert.All(opening, move => Assert.True(board.DoMove(move)));
        Assert.Equal(W(Piece.Bishop), opening[2].TookPiece);
        Assert.Equal(Piece.Horse, board[2, 2]);
        // The captured White bishop joins Black's hand as a Black piece.
        Assert.Equal(1, board.GetHand(Piece.Bishop));
        Assert.Equal((3, Colour.White, Square.SQ22), (board.MoveCount, board.Turn, board.PrevMovedSquare));
        Assert.Equal(M(Piece.Bishop, 88, 22, true), board.LastMove);

        // 投了は最後の手としてだけ指せ、その後の手は取り除く指定があるときだけ指せる。
        var resign = Move.CreateSpecial(SpecialMoveType.Resign, Colour.White);
        Assert.True(board.DoMove(resign));
        // The resignation is recorded but moves no piece, so the last moved square stays 2二.
        Assert.Equal(Square.SQ22, board.PrevMovedSquare);
        var next = M(W(Piece.Silver), 31, 22);
        Assert.False(board.DoMove(next));
        // CanMove still accepts the move; only DoMove with its default flags refuses a move after
        // a special move.
        Assert.True(board.CanMove(next));
        Assert.True(board.DoMove(next, MoveFlags.DoMoveDefault | MoveFlags.AutoRemoveSpecialMove));
        // White's silver from 3一 takes the promoted bishop, which reaches White's hand unpromoted.
        Assert.Equal(Piece.Horse, next.TookPiece);
        Assert.Equal(1, board.GetHand(W(Piece.Bishop)));

        // TheWhale.OnBoardChanged のように、複製を一手戻すと指す前の局面になる。
        var before = board.Clone(true);
        Assert.Equal(next, before.Undo());
        // The resignation was dropped when next was played, so one undo returns to White to move
        // after 3 moves, not 4.
        Assert.Equal((Colour.White, 3), (before.Turn, before.MoveCount));
        Assert.Equal(Piece.Horse, before[2, 2]);
        Assert.Equal(0, before.GetHand(W(Piece.Bishop)));
        Assert.Equal(W(Piece.Silver), board[2, 2]);
        Assert.Null(board.Clone(false).Undo());
        Assert.Equal(opening[2], before.Undo());

        // Undo returns null once the history is empty, which stops the loop at the initial
        // position.
        while (before.Undo() != null) { }
        Assert.True(Board.BoardEquals(new Board(), before, true));
        Assert.Equal(0, before.MoveCount);
    }

    [Fact]
    public void IllegalMovesAreRefused()
    {
        // Each refused move below breaks one rule of this position: the White rook on 5二 pins the
        // silver to the king, the White lance on 4一 covers the 4 file, and the pawn on 9七 blocks
        // the lance and fills the 9 file.
        var board = new Board(false);
        board[5, 9] = Piece.King;
        board[5, 8] = Piece.Silver;
        board[5, 2] = W(Piece.Rook);
        board[4, 1] = W(Piece.Lance);
        board[9, 1] = Piece.WhiteKing;
        board[1, 2] = Piece.Pawn;
        board[9, 9] = Piece.Lance;
        board[9, 7] = Piece.Pawn;
        board[3, 3] = Piece.Gold;
        board.SetHand(Piece.Pawn, 1);
        Assert.True(board.Validate());

        var refused = new (string rule, Move move)[]
        {
            ("手番", M(W(Piece.Rook), 52, 53)),
            ("駒の動き", M(Piece.Silver, 58, 68)),
            ("飛び越し", M(Piece.Lance, 99, 96)),
            ("味方の駒を取る", M(Piece.King, 59, 58)),
            ("違う駒", M(Piece.Gold, 58, 57)),
            ("敵陣の外で成る", M(Piece.Pawn, 97, 96, true)),
            ("行き所のない駒", M(Piece.Pawn, 12, 11)),
            ("持っていない駒", D(Piece.Gold, 55)),
            ("駒のある升に打つ", D(Piece.Pawn, 33)),
            ("二歩", D(Piece.Pawn, 94)),
            ("一段目の歩", D(Piece.Pawn, 21)),
            ("ピンされた駒", M(Piece.Silver, 58, 47)),
            ("利きに玉を動かす", M(Piece.King, 59, 49)),
        };
        // The copy keeps history so that, after the loop, the comparison proves no refused move
        // changed the board.
        var copy = board.Clone(true);
        foreach (var (rule, move) in refused)
        {
            Assert.False(board.CanMove(move), rule);
            Assert.False(board.DoMove(move), rule);
        }
        Assert.True(Board.BoardEquals(copy, board, true));

        // A pawn reaching rank 1 must promote, while a silver reaching rank 7 need not; with the
        // promote flag the same pawn move is legal.
        Assert.True(Board.IsPromoteForce(M(Piece.Pawn, 12, 11)));
        Assert.False(Board.IsPromoteForce(M(Piece.Silver, 58, 57)));
        Assert.True(board.CanMove(M(Piece.Pawn, 12, 11, true)));
        // On 5七 the silver still stands between the rook and the king, so the pin allows it.
        Assert.True(board.CanMove(M(Piece.Silver, 58, 57)));
        // No Black pawn stands on the 2 file, so dropping there is not a double pawn.
        Assert.True(board.CanMove(D(Piece.Pawn, 25)));

        // 指す側の手番を調べない指定なら後手の手も指せ、自動で成る指定なら成りになる。
        Assert.True(board.DoMove(M(W(Piece.Rook), 52, 53), MoveFlags.CheckChecked));
        var forced = M(Piece.Pawn, 12, 11);
        Assert.True(board.DoMove(forced, MoveFlags.NoPlayer | MoveFlags.AutoPromote | MoveFlags.AllValidation));
        // DoMove sets IsPromote on the move object it was given, so the caller sees the promotion
        // chosen for it.
        Assert.True(forced.IsPromote);
        Assert.Equal(Piece.ProPawn, board[1, 1]);
    }

    [Fact]
    public void CheckAndMateAreDetectedAndPawnDropMateRefused()
    {
        // The White king on 1一 is hemmed in by its own knight on 2一, the Black knight on 2四 guards
        // 1二, and the optional gold on 3三 covers 2二, the only other square next to the king.
        Board Position(bool withGold)
        {
            var board = new Board(false);
            board[1, 1] = Piece.WhiteKing;
            board[2, 1] = W(Piece.Knight);
            board[2, 4] = Piece.Knight;
            board[5, 9] = Piece.King;
            if (withGold) board[3, 3] = Piece.Gold;
            return board;
        }

        var drop = D(Piece.Pawn, 12);
        var mated = Position(true);
        mated.SetHand(Piece.Pawn, 1);
        // With the gold the dropped pawn would mate, so both CanMove and DoMove refuse it.
        Assert.False(mated.CanMove(drop));
        Assert.False(mated.DoMove(drop));

        // 金がなければ玉が2二に逃げられるので、打ち歩詰めではない。
        var escape = Position(false);
        escape.SetHand(Piece.Pawn, 1);
        Assert.True(escape.DoMove(drop));
        // Called without an argument, IsChecked here reports on White, the side to move after the
        // drop.
        Assert.True(escape.IsChecked());
        Assert.False(escape.IsChecked(Colour.Black));
        Assert.False(escape.IsCheckMated());

        // 盤上の歩を突いて詰めるのは反則ではない。
        var pushed = Position(true);
        // A pawn on 1三 pushed to 1二 gives the same mate by a board move.
        pushed[1, 3] = Piece.Pawn;
        Assert.False(pushed.IsChecked(Colour.White));
        Assert.True(pushed.DoMove(M(Piece.Pawn, 13, 12)));
        Assert.True(pushed.IsChecked());
        Assert.True(pushed.IsCheckMated());
        Assert.Equal(Square.SQ11, pushed.GetKing(Colour.White));
        // A board without that king answers Square.Empty.
        Assert.Equal(Square.Empty, new Board(false).GetKing(Colour.Black));
    }

    [Fact]
    public void RepetitionComparesPositionsNotHistory()
    {
        var board = new Board();
        var moves = new[]
        {
            M(Piece.Rook, 28, 38), M(W(Piece.Rook), 82, 72), M(Piece.Rook, 38, 28), M(W(Piece.Rook), 72, 82),
        };
        Assert.True(board.DoMove(moves[0]));
        Assert.False(Board.BoardEquals(new Board(), board, true));
        Assert.All(moves.Skip(1), move => Assert.True(board.DoMove(move)));
        // The move history and count are not compared: the board equals a fresh one although
        // MoveCount is 4.
        Assert.True(Board.BoardEquals(new Board(), board, true));
        Assert.Equal(4, board.MoveCount);

        var turned = board.Clone(true);
        turned.Turn = Colour.White;
        Assert.False(Board.BoardEquals(board, turned, true));
        // With true, the side to move and the hands are compared; with false, a different turn is
        // ignored.
        Assert.True(Board.BoardEquals(board, turned, false));

        var withHand = board.Clone(false);
        withHand.SetHand(W(Piece.Pawn), 1);
        Assert.False(Board.BoardEquals(board, withHand, true));
    }

    [Fact]
    public void FlipPiecesTurnsTheBoardAndSwapsHands()
    {
        var board = new Board();
        board.DoMove(M(Piece.Pawn, 77, 76));
        board.DoMove(M(W(Piece.Pawn), 33, 34));
        board.DoMove(M(Piece.Bishop, 88, 22, true));

        // The board is turned 180 degrees with colours swapped: Black's horse on 2二 becomes
        // White's on 8八, White's pawn on 3四 becomes Black's on 7六, and the empty 8八 maps onto 2二.
        var flipped = board.FlipPieces();
        Assert.Equal(W(Piece.Horse), flipped[8, 8]);
        Assert.Equal(Piece.Pawn, flipped[7, 6]);
        Assert.Equal(Piece.None, flipped[2, 2]);
        Assert.Equal((0, 1), (flipped.GetHand(Piece.Bishop), flipped.GetHand(W(Piece.Bishop))));
        Assert.Equal(board.Turn, flipped.Turn);
        Assert.True(flipped.Validate());
        // Flipping twice restores the original, turn and hands included.
        Assert.True(Board.BoardEquals(board, flipped.FlipPieces(), true));
    }

    [Fact]
    public void HandBuiltBoardValidates()
    {
        // LibCommands の詰将棋用配置と同じく、後手玉だけを置き、残りを後手の持ち駒にする。
        var board = new Board(withInitPos: false);
        // The leave count covers both colours of a kind, so on an empty board all 18 pawns are
        // left.
        Assert.Equal(18, board.GetLeavePieceCount(W(Piece.Pawn)));
        board[5, 1] = Piece.WhiteKing;
        // Each White raw type except the king takes every piece of its kind still left into
        // White's hand, which then reaches the maximum count.
        foreach (var piece in PieceUtil.RawTypes(Colour.White).Where(f => f != Piece.WhiteKing))
        {
            board.SetHand(piece, board.GetHand(piece) + board.GetLeavePieceCount(piece));
            Assert.Equal(Board.GetMaxPieceCount(piece), board.GetHand(piece));
        }
        Assert.True(board.Validate());
        // Only the Black king stays out, neither on the board nor in a hand.
        Assert.Equal(1, board.GetLeavePieceCount(Piece.King));

        // The knight and pawn cases cut White's hand by as many pieces as they put on the board,
        // so totals stay right and only the named rule is broken.
        var broken = new (string rule, Action<Board> edit)[]
        {
            ("駒が多すぎる", b => b[5, 5] = Piece.Pawn),
            ("玉が二枚", b => b[5, 1] = b[5, 9] = Piece.King),
            ("行き所のない駒", b => { b.SetHand(W(Piece.Knight), 3); b[5, 8] = W(Piece.Knight); }),
            ("二歩", b => { b.SetHand(W(Piece.Pawn), 16); b[5, 5] = b[5, 3] = W(Piece.Pawn); }),
        };
        foreach (var (rule, edit) in broken)
        {
            // A fresh history-free copy for each edit keeps one case's change out of the next.
            var b = board.Clone(false);
            edit(b);
            Assert.False(b.Validate(), rule);
        }
    }
}
