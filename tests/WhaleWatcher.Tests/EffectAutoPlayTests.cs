/*
 * Drives the effect manager and the auto-play machinery against a real board element.
 * RecordingElement keeps every effect the element is given, so tests can look effects up by the
 * data file they come from and compare their coordinates with square centres. ShowBoard and Moved
 * set up a position the way the program shows it and report a move to the effect manager on the UI
 * thread. Other tests check that settings flags raise property changes, that a PV auto-play steps
 * the board and puts it back, and how the picker chooses among plays.
 */
using Ragnarok.Extra.Effect;
using Ragnarok.MathEx;
using WhaleLibrary;
using WhaleLibrary.Core;
using WhaleLibrary.Effect;
using WhaleLibrary.Model;
using WhaleLibrary.View.OpenGL;
using Xunit;

namespace WhaleWatcher.Tests;

[Collection("TheWhale")]
public class EffectAutoPlayTests
{
    private readonly TheWhaleFixture fixture;

    public EffectAutoPlayTests(TheWhaleFixture fixture) => this.fixture = fixture;

    /// <summary>
    /// The board element, keeping a list of the effects it is given.
    /// </summary>
    private sealed class RecordingElement : GLShogiElement
    {
        public RecordingElement(MoveNodeTree tree) : base(tree) { }

        public List<EffectObject> Given { get; } = new();

        /// <summary>
        /// The effect is recorded first, then handed to the base element so it is processed as
        /// usual.
        /// </summary>
        public override void AddEffect(EffectObject effect)
        {
            Given.Add(effect);
            base.AddEffect(effect);
        }

        /// <summary>
        /// An effect's Name holds the local path of its data file resolved against DataDir, so
        /// matching builds the same path from the table entry.
        /// </summary>
        public EffectObject[] Named(EffectInfo info) =>
            Given.Where(e => e.Name == new Uri(TheWhale.DataDir, info.Path).LocalPath).ToArray();

        /// <summary>
        /// File 9 is the leftmost column and rank 1 the top row. For example, SQ24 is 7.5 square
        /// widths from the left edge and 3.5 square heights from the top.
        /// </summary>
        public Point3d Center(Square square) => new(
            BoardSquareBounds.Left + (9.5 - square.GetFile()) * SquareSize.Width,
            BoardSquareBounds.Top + (square.GetRank() - 0.5) * SquareSize.Height,
            0.0);
    }

    /// <summary>
    /// Shows the board as the program does: the element in a container, with its effect manager.
    /// </summary>
    private static RecordingElement ShowBoard(Board board)
    {
        // The root board is set before the element is built, because the element takes the tree in
        // its constructor.
        TheWhale.NodeTree.SetRootBoard(board);
        var element = new RecordingElement(TheWhale.NodeTree);
        new GLContainer().GLElements.Add(element);
        // A fresh SettingsBase with effects and castle mode forced on keeps the results
        // independent of the shared settings.
        element.EffectManager = new EffectManager(new SettingsBase())
        {
            UseEffect = true,
            InTheCastleEffectEnabledMode = true,
        };
        return element;
    }

    private static Board Position(params (Piece Piece, Square Square)[] pieces)
    {
        var board = new Board(false);
        // Each listed piece is placed at its file and rank; the turn and hands are left as new
        // Board(false) has them.
        foreach (var (piece, square) in pieces)
            board[square.GetFile(), square.GetRank()] = piece;
        return board;
    }

    private RecordingElement Moved(Board board, Move move)
    {
        // The move is made first, so the element shows the position after it. The manager is then
        // told about the move on the UI thread.
        Assert.True(board.DoMove(move));
        RecordingElement element = null!;
        fixture.Invoke(() =>
        {
            element = ShowBoard(board);
            ((IEffectManager)element.EffectManager!).Moved(move, false);
        });
        return element;
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void MovedGivesTheCaptureOrDropEffectOnTheDestination(bool isDrop)
    {
        // The white pawn on 24 is what the rook takes from 28, and the pawn in hand is what the
        // drop uses on 55.
        var whitePawn = PieceUtil.With(Piece.Pawn, Colour.White);
        var board = Position(
            (Piece.King, Square.SQ59), (Piece.WhiteKing, Square.SQ51),
            (Piece.Rook, Square.SQ28), (whitePawn, Square.SQ24));
        board.SetHand(Piece.Pawn, 1);
        var move = isDrop
            ? Move.CreateDrop(Piece.Pawn, Square.SQ55)
            : Move.CreateMove(Piece.Rook, Square.SQ28, Square.SQ24);

        var element = Moved(board, move);

        var took = element.Named(EffectTable.PieceTook);
        var drop = element.Named(EffectTable.PieceDrop);
        // A capture gives only the took effect and a drop only the drop effect, never both.
        Assert.Equal(isDrop ? 0 : 1, took.Length);
        Assert.Equal(isDrop ? 1 : 0, drop.Length);
        var effect = isDrop ? drop[0] : took[0];
        // The effect is placed at the centre of the destination square, and a capture also carries
        // the taken piece.
        Assert.Equal(element.Center(move.DstSquare), effect.Arguments["Coord"]);
        if (!isDrop)
            Assert.Equal(whitePawn, effect.Arguments["TookPiece"]);
        // The plain move effect is given in both cases.
        Assert.Single(element.Named(EffectTable.PieceMove));
    }

    /// <param name="position">0: the gold move completes Mino, 1: the start position, 2: Mino stands and a pawn moves.</param>
    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    public void MovedShowsTheMinoCastleInPlaceOfTheMoveEffectWhenTheMoveCompletesIt(int position)
    {
        // King on 28, silver on 38 and gold on 49, with a second gold on 58, form the castle. Case
        // 0 brings that gold from 69 by the move, while case 2 already has it on 58 and moves a
        // pawn instead.
        var mino = new[]
        {
            (Piece.King, Square.SQ28), (Piece.Silver, Square.SQ38), (Piece.Gold, Square.SQ49),
            (Piece.WhiteKing, Square.SQ51), (Piece.Pawn, Square.SQ17),
        };
        // In the start position the same gold move from 69 to 58 is legal but forms no castle.
        var board = position == 1 ? new Board()
            : Position(mino.Append((Piece.Gold, position == 0 ? Square.SQ69 : Square.SQ58)).ToArray());
        var move = position == 2
            ? Move.CreateMove(Piece.Pawn, Square.SQ17, Square.SQ16)
            : Move.CreateMove(Piece.Gold, Square.SQ69, Square.SQ58);

        var element = Moved(board, move);

        var castle = element.Named(EffectTable.Castle);
        // When the move completes the castle, exactly one castle effect carries its name.
        if (position == 0)
            Assert.Equal("美濃囲い", Assert.Single(castle).Arguments["CastleName"]);
        else
            Assert.Empty(castle);
        // The castle effect replaces the move effect, so case 0 has none while the others have
        // one.
        Assert.Equal(position == 0 ? 0 : 1, element.Named(EffectTable.PieceMove).Length);
    }

    [Fact]
    public void EffectSwitchesFollowTheSettingsFlags()
    {
        // A separate settings object keeps the shared program settings untouched.
        var settings = new SettingsBase();
        var manager = new EffectManager(settings);
        var changed = new List<string?>();
        manager.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

        // The defaults include the castle flag, so setting the flags to Move alone turns castle
        // off and raises UseCastleEffect. The background flag change likewise raises its own
        // property.
        settings.EF_EffectFlag = EffectFlags.Move;
        settings.BG_BackgroundEffectFlag = BackgroundEffectFlags.WhaleBackground;

        Assert.Contains(nameof(EffectManager.UseCastleEffect), changed);
        Assert.Contains(nameof(EffectManager.UseWhaleBackgroundEffect), changed);
    }

    [Fact]
    public void PVAutoPlayStepsTheBoardOnFramesAndRestoresIt()
    {
        var settings = TheWhale.Settings;
        var manager = TheWhale.AutoPlayManager;
        var tree = TheWhale.NodeTree;
        var pv = new[]
        {
            Move.CreateMove(Piece.Pawn, Square.SQ77, Square.SQ76),
            Move.CreateMove(PieceUtil.With(Piece.Pawn, Colour.White), Square.SQ33, Square.SQ34),
            Move.CreateMove(Piece.Pawn, Square.SQ27, Square.SQ26),
        };
        var end = new Board();
        // The && stops at the first failure, and the successful pass leaves end as the position
        // after all three moves.
        Assert.True(end.CanMoveList(pv) && pv.All(m => end.DoMove(m)));
        var shown = new List<(Move Move, Board Board)>();
        var stopped = new ManualResetEventSlim();
        // A copy of each shown board is kept, because the tree's board goes on changing as play
        // proceeds.
        EventHandler<MakeMoveEventArgs> onChanged = (_, e) => shown.Add((e.Move, e.Board.Clone(false)));
        int shownAtAdd = -1;

        fixture.Invoke(() =>
        {
            // Every interval is zero except 30 ms between moves, and a minimum of one move lets
            // the three-move line qualify.
            settings.AP_AutoPlayIntervalMS = 0;
            settings.AP_AutoPlayBeginningIntervalMS = 0;
            settings.AP_AutoPlayMoveIntervalMS = 30;
            settings.AP_AutoPlayEndingIntervalMS = 0;
            settings.AP_AutoPlayMinimumMoveCount = 1;
            // The shown element is replaced by a recording one, so auto-play drives a board built
            // here.
            TheWhale.ShogiElement = ShowBoard(new Board());
            tree.CurrNodeChanged += onChanged;

            var autoPlay = AutoPlay.CreateForFantasy(tree.Board!, pv);
            // The Stopped handler turns auto-play off and wakes the waiting test thread.
            autoPlay.Stopped += (_, __) =>
            {
                manager.UseAutoPlay = false;
                stopped.Set();
            };
            manager.CanAutoPlay = true;
            manager.UseAutoPlay = true;
            manager.AddAutoPlay(autoPlay);
            // Recorded inside the same Invoke, this count shows whether AddAutoPlay itself showed
            // any move before returning.
            shownAtAdd = shown.Count;
        });

        try
        {
            // The wait runs off the UI thread so the frames can run. It fails after ten seconds.
            Assert.True(stopped.Wait(TimeSpan.FromSeconds(10)));
            fixture.Invoke(() =>
            {
                Assert.Equal(0, shownAtAdd);
                Assert.Equal(pv, shown.Select(e => e.Move));
                Assert.True(Board.BoardEquals(end, shown.Last().Board, true));
                Assert.False(manager.IsPlaying);
                // After playing, the view board is back at the start position and the arrows are
                // gone.
                Assert.True(Board.BoardEquals(new Board(), tree.ViewBoard, true));
                Assert.Null(TheWhale.ShogiElement.AutoPlayArrowList);
            });
        }
        finally
        {
            fixture.Invoke(() =>
            {
                // The cleanup runs even on failure, so the shared tree, manager and element are
                // left without this test's handler, plays or element.
                tree.CurrNodeChanged -= onChanged;
                manager.UseAutoPlay = false;
                manager.StopAndClearAutoPlay(true);
                TheWhale.ShogiElement = null!;
            });
        }
    }

    [Fact]
    public void PickerTakesTheNextPriorityLongEnoughAndCapsIt()
    {
        var settings = TheWhale.Settings;
        // A minimum of 2 rules out the one-move play, and the maximum of 10 becomes the cap on a
        // picked play.
        settings.AP_AutoPlayMinimumMoveCount = 2;
        settings.AP_AutoPlayMaximumMoveCount = 10;
        var moves = new[]
        {
            Move.CreateMove(Piece.Pawn, Square.SQ77, Square.SQ76),
            Move.CreateMove(PieceUtil.With(Piece.Pawn, Colour.White), Square.SQ33, Square.SQ34),
        };
        AutoPlay Play(int priority, int length)
        {
            var play = AutoPlay.CreateForFantasy(new Board(), moves.Take(length));
            play.Priority = priority;
            return play;
        }
        // Priorities 3, 2 and 1 have lengths of 2, 1 and 2 moves.
        var plays = new[] { Play(3, 2), Play(2, 1), Play(1, 2) };
        var picker = new AutoPlayPicker(TheWhale.AutoPlayManager);

        // 2 is shorter than the minimum; after 3 the priorities come round to 1 again.
        var picked = Enumerable.Range(0, 3).Select(_ => picker.Pick(plays)).ToArray();

        // Trace: the first pick is priority 1, and priority 2 is skipped for being one move long.
        // Priority 3 comes next, and after it the order wraps back to 1.
        Assert.Equal(new[] { 1, 3, 1 }, picked.Select(e => e.Priority));
        // A picked play's move count is capped at the maximum of 10.
        Assert.Equal(10, picked[0].MaxMoveCount);
        // The skipped play keeps its own move count of 1.
        Assert.Equal(1, plays[1].MaxMoveCount);
    }
}
