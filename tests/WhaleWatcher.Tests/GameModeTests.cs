using Ragnarok.Forms.Bindings;
using Ragnarok.MathEx;
using WhaleLibrary;
using WhaleLibrary.Core;
using WhaleLibrary.Effect;
using WhaleLibrary.Usi;
using WhaleLibrary.View.OpenGL;
using WhaleLibrary.ViewModel;
using WhaleWatcher.AppModes;
using WhaleWatcher.ViewModel;
using Xunit;

namespace WhaleWatcher.Tests;

/// <summary>
/// Local games (対局): the dialog's view model starts the players as its OK does, and the game
/// mode plays them on the program's board, with fairy-stockfish as the engine.
/// </summary>
[Collection("TheWhale")]
public sealed class GameModeTests : IDisposable
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
    private readonly TheWhaleFixture fixture;
    private readonly Settings settings = new() { FileName = $"game-{Guid.NewGuid():N}.config" };
    private readonly List<string> debugLines = new();
    private GLShogiElement element = null!;
    private TestContainer container = null!;

    /// <summary>
    /// A container twice the logical screen, sending mouse input in pixels as the control does.
    /// </summary>
    private sealed class TestContainer : GLContainer
    {
        public TestContainer() => Size = new Size(1280, 720);

        public void Drag(PointF from, PointF to)
        {
            OnMouseDown(Args(from));
            OnMouseUp(Args(to));
        }

        private static MouseEventArgs Args(PointF p) => new(MouseButtons.Left, 1, (int)(p.X * 2), (int)(p.Y * 2), 0);
    }

    /// <summary>
    /// Joins the board as MainForm and TheApp.SetMainForm do: the element on the record tree in
    /// a container, its edit mode and clocks bound to the models, the effect manager, the 対局 tab.
    /// </summary>
    public GameModeTests(TheWhaleFixture fixture)
    {
        this.fixture = fixture;
        settings.Reload();
        settings.GM_IsShowGameOverMessage = false;
        TheWhale.DebugViewModel.DebugTextChanged += OnDebugText;
        fixture.Invoke(() =>
        {
            TheWhale.NodeTree.SetRootBoard(new Board());
            container = new TestContainer();
            element = new GLShogiElement(TheWhale.NodeTree) { BaseScale = new Point3d(640, 360, 1) };
            container.GLElements.Add(element);
            var bindings = new BindingsCollection(container);
            var model = TheWhale.MainViewModel;
            var timeManager = TheWhale.TimeManager;
            bindings.Add(element, nameof(element.EditMode), model, nameof(model.EditMode));
            bindings.Add(element, nameof(element.BlackTotalTime), timeManager, nameof(timeManager.BlackLimitTime));
            bindings.Add(element, nameof(element.WhiteTotalTime), timeManager, nameof(timeManager.WhiteLimitTime));
            TheWhale.ShogiElement = element;
            TheWhale.EffectManager = new EffectManager(TheWhale.Settings);
            element.EffectManager = TheWhale.EffectManager;
            TheApp.TabControl = new TabControl();
            TheApp.TabControl.TabPages.Add(new TabPage { Name = "gamePage" });
        });
    }

    public void Dispose()
    {
        TheWhale.DebugViewModel.DebugTextChanged -= OnDebugText;
        fixture.Invoke(() =>
        {
            AppMode.NextMode(null, true);
            TheWhale.TimeManager.StopThinkingTime();
            TheWhale.MainViewModel.EditMode = EditMode.Normal;
            TheWhale.MainViewModel.CanMakeMoveByGui = true;
            TheWhale.ShogiElement = null!;
            TheWhale.EffectManager = null!;
            TheApp.TabControl.Dispose();
            container.Dispose();
            TheWhale.NodeTree.SetRootBoard(new Board());
        });
    }

    private void OnDebugText(object? sender, DebugTextEventArgs e)
    {
        lock (debugLines)
            debugLines.AddRange(e.AddedLines ?? new List<string>());
    }

    private static UsiEngineData FairyStockfish() =>
        UsiEngineData.CreateEngine(new UsiConnectData("/usr/games/fairy-stockfish"));

    private static UsiTimeData Time(double allotedSeconds, double byoyomiSeconds) => new()
    {
        AllotedTime = TimeSpan.FromSeconds(allotedSeconds),
        ByoyomiTime = TimeSpan.FromSeconds(byoyomiSeconds),
    };

    /// <summary>
    /// Starts the game as the dialog's OK and the command after it do, on the UI thread.
    /// </summary>
    private AppGameMode StartGame(bool useBoardType, UsiEngineData black, UsiEngineData white)
    {
        var viewModel = new NormalGameDialogViewModel(settings, useBoardType)
        {
            BlackEngineData = black,
            WhiteEngineData = white,
        };
        fixture.Invoke(() =>
        {
            viewModel.StartEngines();
            AppGameMode.GotoGameMode(viewModel.BlackEngine!, viewModel.WhiteEngine!, viewModel.Settings);
        });
        return Assert.IsType<AppGameMode>(AppMode.Current);
    }

    /// <summary>
    /// あなた, the first of the dialog's players.
    /// </summary>
    private UsiEngineData You => new NormalGameDialogViewModel(settings, false).EngineDataList[0];

    private static void WaitUntil(Func<bool> condition)
    {
        var limit = DateTime.Now + Wait;
        while (!condition())
        {
            Assert.True(DateTime.Now < limit, "timed out");
            Thread.Sleep(20);
        }
    }

    /// <summary>
    /// Waits until the clock of the side runs, with the board taking mouse moves if a player is
    /// to move.
    /// </summary>
    private static void WaitForTurn(Colour turn, bool isPlayer = false) => WaitUntil(() =>
        TheWhale.TimeManager.ActiveTurn == turn &&
        (!isPlayer || TheWhale.MainViewModel.CanMakeMoveByGui));

    private static void WaitForModeEnd() => WaitUntil(() => AppMode.CurrentType == AppModeType.None);

    /// <summary>
    /// Drags a piece on the board with the mouse, as seen from Black.
    /// </summary>
    private void Drag(int fromFile, int fromRank, int toFile, int toRank) => fixture.Invoke(() =>
    {
        PointF At(int file, int rank) => new(
            element.BoardSquareBounds.Left + (9 - file + 0.5f) * element.SquareSize.Width,
            element.BoardSquareBounds.Top + (rank - 0.5f) * element.SquareSize.Height);
        container.Drag(At(fromFile, fromRank), At(toFile, toRank));
    });

    private static List<Move> MainLine() =>
        TheWhale.NodeTree.VisitSelectedNodes().Skip(1).Select(e => e.Move!).ToList();

    /// <summary>
    /// From the current position the game ends by itself, and both engines are told the result:
    /// Black mates with a gold drop, or White, left without a legal move, resigns.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TwoEnginesPlayFromTheCurrentPositionToTheEnd(bool whiteHasNoMove)
    {
        var board = new Board(false);
        board[5, 9] = Piece.King;
        if (whiteHasNoMove)
        {
            board.Turn = Colour.White;
            board[1, 1] = Piece.WhiteKing;
            board[1, 3] = Piece.Gold;
            board[3, 2] = Piece.Gold;
        }
        else
        {
            board[5, 1] = Piece.WhiteKing;
            board[5, 3] = Piece.Pawn;
            board.SetHand(Piece.Gold, 1);
        }
        fixture.Invoke(() => TheWhale.NodeTree.SetRootBoard(board));
        settings.GM_TimeData = Time(0, 0.5);
        settings.GM_IsComputerTimeoutAsLose = false;

        StartGame(false, FairyStockfish(), FairyStockfish());
        WaitForModeEnd();

        Assert.Equal(whiteHasNoMove
            ? new[] { Move.CreateSpecial(SpecialMoveType.Resign, Colour.White) }
            : new[] { Move.CreateDrop(Piece.Gold, Square.SQ52), Move.CreateSpecial(SpecialMoveType.CheckMate, Colour.White) },
            MainLine());
        lock (debugLines)
        {
            Assert.Contains("先手> gameover win", debugLines);
            Assert.Contains("後手> gameover lose", debugLines);
        }
    }

    /// <summary>
    /// From a chosen start position the record starts again from 平手; 終了 interrupts the game
    /// after some moves.
    /// </summary>
    [Fact]
    public void TwoEnginesPlayFromTheChosenStartPositionUntilStopped()
    {
        var board = new Board(false);
        board[5, 1] = Piece.WhiteKing;
        board[5, 9] = Piece.King;
        fixture.Invoke(() => TheWhale.NodeTree.SetRootBoard(board));
        settings.GM_TimeData = Time(0, 0.3);
        settings.GM_IsComputerTimeoutAsLose = false;

        var mode = StartGame(true, FairyStockfish(), FairyStockfish());
        WaitUntil(() => TheWhale.NodeTree.MoveCount >= 4);
        fixture.Invoke(mode.OnStopMode);
        WaitForModeEnd();

        var moves = MainLine();
        Assert.True(Board.BoardEquals(new Board(), TheWhale.NodeTree.RootNode!.Board, true));
        Assert.True(new Board().CanMoveList(moves.Take(moves.Count - 1)));
        Assert.Equal(SpecialMoveType.Interrupt, moves.Last().SpecialMoveType);
        Assert.True(moves.Count >= 5);
    }

    /// <summary>
    /// The user plays on the board against the engine: 待った is refused before a move of the
    /// user's, takes back two plies after one, すぐ指す makes the engine answer at once, 投了 ends
    /// the game.
    /// </summary>
    [Fact]
    public void TheUserPlaysOnTheBoardTakesBackAndResigns()
    {
        settings.GM_TimeData = Time(600, 0);
        settings.GM_UseTimeData2 = true;
        settings.GM_TimeData2 = Time(0, 30);
        settings.GM_IsPlayerTimeoutAsLose = false;
        settings.GM_IsComputerTimeoutAsLose = false;

        var mode = StartGame(true, You, FairyStockfish());
        WaitForTurn(Colour.Black, true);
        fixture.Invoke(() =>
        {
            Assert.Equal(TimeSpan.FromMinutes(10), element.BlackTotalTime);
            Assert.Equal(TimeSpan.Zero, element.WhiteTotalTime);
            Assert.Throws<InvalidOperationException>(mode.OnMulligan);
        });

        void PlayAndAnswer(int fromFile, int fromRank, int toFile, int toRank)
        {
            Drag(fromFile, fromRank, toFile, toRank);
            Assert.Equal(1, TheWhale.NodeTree.MoveCount);
            var started = DateTime.Now;
            fixture.Invoke(mode.OnImmediateMove);
            WaitForTurn(Colour.Black, true);
            Assert.Equal(2, TheWhale.NodeTree.MoveCount);
            Assert.True(DateTime.Now - started < TimeSpan.FromSeconds(10));
        }

        PlayAndAnswer(7, 7, 7, 6);
        fixture.Invoke(mode.OnMulligan);
        WaitForTurn(Colour.Black, true);
        Assert.Equal(0, TheWhale.NodeTree.MoveCount);
        PlayAndAnswer(2, 7, 2, 6);
        fixture.Invoke(mode.OnResign);
        WaitForModeEnd();

        var moves = MainLine();
        Assert.Equal(3, moves.Count);
        Assert.Equal(Move.CreateMove(Piece.Pawn, Square.SQ27, Square.SQ26), moves[0]);
        Assert.Equal(Colour.White, moves[1].Colour);
        Assert.Equal(Move.CreateSpecial(SpecialMoveType.Resign, Colour.Black), moves[2]);
        Assert.Single(TheWhale.NodeTree.RootNode!.Children);
        Assert.Equal(Colour.None, TheWhale.TimeManager.ActiveTurn);
    }

    /// <summary>
    /// An engine that moves in time plays on, whatever the other side's clock shows. The user who
    /// does not move within the byoyomi loses on time when timeout is a loss; otherwise the game
    /// goes on until 終了.
    /// </summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheUsersTimeRunningOutLosesOnlyWhenTimeoutIsALoss(bool timeoutIsLoss)
    {
        settings.GM_TimeData = Time(0, 5);
        settings.GM_UseTimeData2 = true;
        settings.GM_TimeData2 = Time(0, 1);
        settings.GM_IsPlayerTimeoutAsLose = timeoutIsLoss;
        settings.GM_IsComputerTimeoutAsLose = true;

        var mode = StartGame(true, FairyStockfish(), You);
        void EngineMovesAtOnce()
        {
            WaitForTurn(Colour.Black);
            fixture.Invoke(mode.OnImmediateMove);
            WaitUntil(() => AppMode.CurrentType == AppModeType.None ||
                TheWhale.TimeManager.ActiveTurn == Colour.White && TheWhale.MainViewModel.CanMakeMoveByGui);
            Assert.Equal(AppModeType.Game, AppMode.CurrentType);
        }

        EngineMovesAtOnce();
        if (timeoutIsLoss)
        {
            WaitForModeEnd();
            Assert.Equal(Move.CreateSpecial(SpecialMoveType.TimeUp, Colour.White), MainLine().Last());
            Assert.Equal(2, MainLine().Count);
            return;
        }
        Thread.Sleep(1300);
        Drag(3, 3, 3, 4);
        EngineMovesAtOnce();
        fixture.Invoke(mode.OnStopMode);
        WaitForModeEnd();

        var moves = MainLine();
        Assert.Equal(4, moves.Count);
        Assert.Equal(Move.CreateMove(PieceUtil.With(Piece.Pawn, Colour.White), Square.SQ33, Square.SQ34), moves[1]);
        Assert.Equal(Move.CreateSpecial(SpecialMoveType.Interrupt, Colour.White), moves[3]);
    }

    /// <summary>
    /// Two users on the board: the fourth same position is a draw by repetition, or a loss of the
    /// side that checked throughout.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheFourthSamePositionEndsTheGame(bool checkThroughout)
    {
        Board board;
        (int, int, int, int)[] cycle;
        if (checkThroughout)
        {
            board = new Board(false) { Turn = Colour.White };
            board[5, 1] = Piece.WhiteKing;
            board[5, 5] = Piece.Rook;
            board[9, 9] = Piece.King;
            cycle = new[] { (5, 1, 4, 1), (5, 5, 4, 5), (4, 1, 5, 1), (4, 5, 5, 5) };
        }
        else
        {
            board = new Board();
            cycle = new[] { (5, 9, 5, 8), (5, 1, 5, 2), (5, 8, 5, 9), (5, 2, 5, 1) };
        }
        fixture.Invoke(() => TheWhale.NodeTree.SetRootBoard(board));
        settings.GM_TimeData = Time(600, 0);
        settings.GM_IsPlayerTimeoutAsLose = false;

        StartGame(false, You, You);
        WaitForTurn(board.Turn, true);
        for (var i = 0; i < 12; i++)
        {
            var (fromFile, fromRank, toFile, toRank) = cycle[i % 4];
            Drag(fromFile, fromRank, toFile, toRank);
        }
        WaitForModeEnd();

        var moves = MainLine();
        Assert.Equal(13, moves.Count);
        Assert.Equal(checkThroughout
            ? Move.CreateSpecial(SpecialMoveType.OuteSennichite, Colour.White)
            : Move.CreateSpecial(SpecialMoveType.Sennichite, Colour.Black), moves.Last());
    }
}
