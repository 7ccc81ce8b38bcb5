/*
 * Drives the application's mode switching on the shared TheWhale state the way the menus and the
 * board do. It then checks the mode type, the edit mode, the node tree and which commands can
 * execute. Every step that touches the UI runs through fixture.Invoke, and each action that should
 * open message boxes is wrapped in Answer, whose count is asserted as 1 where a box should appear
 * and 0 where none should. The constructor saves the tree's root and current node, the file path
 * and the edit mode, then sets a fresh root board and leaves any mode. Dispose restores all of
 * these and deletes the temporary file, so each test starts from the same idle position.
 */
using Ragnarok.Forms.Input;
using WhaleLibrary;
using WhaleLibrary.Command;
using WhaleLibrary.Core;
using WhaleLibrary.File;
using WhaleLibrary.File.Csa;
using WhaleLibrary.Model;
using WhaleWatcher.AppModes;
using WhaleWatcher.Command;
using Xunit;

namespace WhaleWatcher.Tests;

/// <summary>
/// The modes as the program runs them: started and left through <see cref="AppMode.NextMode"/>
/// and the menu commands, whose enabled state the current mode decides. Moves and edits are made
/// on the tree as the board's mouse handling makes them. Message boxes the commands open are
/// answered from a timer on the UI thread, as a user would answer them.
/// </summary>
[Collection("TheWhale")]
public sealed class ModeTests : IDisposable
{
    /// <summary>
    /// Shared by the TheWhale collection, so these tests run one at a time with others that use the
    /// same global state.
    /// </summary>
    private readonly TheWhaleFixture fixture;
    /// <summary>
    /// Saved before the constructor's reset and written back by Dispose, so each test leaves the
    /// application as it found it.
    /// </summary>
    private readonly MoveNode root;
    private readonly MoveNode curr;
    private readonly string filePath;
    private readonly EditMode editMode;
    /// <summary>
    /// A new name per test instance; the Guid "N" format gives 32 hex digits without hyphens. Only
    /// the input-mode test writes this file, and File.Delete does not throw when the file was never
    /// created.
    /// </summary>
    private readonly string path = Path.Combine(Path.GetTempPath(), $"input-{Guid.NewGuid():N}.kif");

    public ModeTests(TheWhaleFixture fixture)
    {
        this.fixture = fixture;
        var tree = TheWhale.NodeTree;
        (root, curr) = (tree.RootNode!, tree.CurrNode!);
        (filePath, editMode) = (TheWhale.MainViewModel.RepresentFilePath, TheWhale.MainViewModel.EditMode);
        // A new Board as root leaves no moves to save, and NextMode(null, true) ends whatever mode
        // an earlier test left, so no mode is current when a test begins.
        fixture.Invoke(() =>
        {
            tree.SetRootBoard(new Board());
            AppMode.NextMode(null, true);
        });
    }

    public void Dispose()
    {
        // The mode is left first because leaving edit mode sets EditMode back to Play; assigning
        // the saved edit mode afterwards keeps that reset from overwriting it.
        fixture.Invoke(() =>
        {
            AppMode.NextMode(null, true);
            var tree = TheWhale.NodeTree;
            tree.SetRootNode(root);
            tree.SetCurrNode(curr);
            TheWhale.MainViewModel.RepresentFilePath = filePath;
            TheWhale.MainViewModel.EditMode = editMode;
        });
        File.Delete(path);
    }

    private static Piece W(Piece piece) => PieceUtil.With(piece, Colour.White);
    /// <summary>
    /// Square numbers are file then rank digits: M(Piece.Pawn, 77, 76) is Black's pawn from 7七 to
    /// 7六, which the input-mode test reads back as "+7776FU".
    /// </summary>
    private static Move M(Piece piece, int src, int dst) => Move.CreateMove(piece, (Square)src, (Square)dst);

    private int Answer(DialogResult answer, Action action) => fixture.Answer(answer, action);

    private static void Run(ICommand command) => CommandUtil.ExecuteCommand(command);

    /// <summary>
    /// One CanExecute(null) per command, in the order given, so an expected array lines up with the
    /// command list.
    /// </summary>
    private static bool[] Enabled(params ICommand[] commands) => commands.Select(c => c.CanExecute(null)).ToArray();

    [Fact]
    public void EnteringEditModeAsksToSaveTheMovesAndMakesTheShownPositionTheRoot()
    {
        var tree = TheWhale.NodeTree;
        fixture.Invoke(() =>
        {
            // Two moves then an undo: the record keeps both moves, but the board shows the
            // position after 7六 with White to move.
            tree.DoMove(M(Piece.Pawn, 77, 76));
            tree.DoMove(M(W(Piece.Pawn), 33, 34));
            Run(LibCommands.MoveUndo);
        });
        // Copied before any mode runs, to compare with the root board after the switch.
        var shown = tree.Board!.Clone(false);

        // Cancel: the mode is refused, disposed, and nothing changes.
        var refused = new AppEditMode();
        // Passing the instance straight to NextMode lets the test check the refused mode itself;
        // its one question is answered Cancel.
        Assert.Equal(1, Answer(DialogResult.Cancel, () => AppMode.NextMode(refused, false)));
        Assert.True(refused.IsDisposed);
        Assert.Equal((AppModeType.None, EditMode.Play), (AppMode.CurrentType, TheWhale.MainViewModel.EditMode));
        // NodeListCount includes the root, so three nodes means both moves, the undone one too,
        // are still in the record.
        Assert.Equal(2, tree.NodeListCount - 1);

        // No: the record is dropped and the shown position becomes a root without history.
        Assert.Equal(1, Answer(DialogResult.No, () => Run(Commands.StartEditMode)));
        Assert.Equal((AppModeType.Edit, EditMode.Edit), (AppMode.CurrentType, TheWhale.MainViewModel.EditMode));
        Assert.True(AppMode.Current!.IsModeStarted);
        Assert.Same(tree.RootNode, tree.CurrNode);
        Assert.Empty(tree.RootNode!.Children);
        // The position after 7六 is kept even though the moves that led to it are gone.
        Assert.True(Board.BoardEquals(shown, tree.Board, true));
        Assert.Null(tree.Board!.LastMove);
    }

    [Fact]
    public void EditModeAndTheIdleStateEnableEachOthersCommands()
    {
        ICommand[] commands =
        {
            Commands.StopEditMode, Commands.StopMode, LibCommands.SetNoHandicapBoard, LibCommands.FlipTurn,
            Commands.StartEditMode, LibCommands.LoadFile, LibCommands.MoveUndo, Commands.Resign,
        };
        bool[] idle = { }, edit = { };
        // One move on the tree, so the idle state has something to undo and starting edit mode
        // will ask to save it.
        fixture.Invoke(() => TheWhale.NodeTree.DoMove(M(Piece.Pawn, 77, 76)));
        fixture.Invoke(() => idle = Enabled(commands));
        Assert.Equal(1, Answer(DialogResult.No, () => Run(Commands.StartEditMode)));
        // A move made while editing; MoveUndo still shows as disabled in the edit array.
        fixture.Invoke(() => TheWhale.NodeTree.DoMove(M(W(Piece.Pawn), 33, 34)));
        fixture.Invoke(() => edit = Enabled(commands));

        // Idle: only StartEditMode, LoadFile and MoveUndo are enabled; Resign stays false in both
        // states.
        Assert.Equal(new[] { false, false, false, false, true, true, true, false }, idle);
        // Editing turns the mode's own four commands on and StartEditMode, LoadFile and MoveUndo
        // off.
        Assert.Equal(new[] { true, true, true, true, false, false, false, false }, edit);

        // Busy work disables everything the mode would enable.
        fixture.Invoke(() =>
        {
            TheWhale.MainViewModel.SetBusy(true);
            edit = Enabled(commands);
            // Cleared inside the same UI-thread call, so later tests see the application not busy.
            TheWhale.MainViewModel.SetBusy(false);
        });
        Assert.DoesNotContain(true, edit);
    }

    [Fact]
    public void BoardSetupCommandsChangeThePositionOnlyInEditMode()
    {
        var tree = TheWhale.NodeTree;
        // Outside edit mode FlipTurn changes nothing: Black stays to move.
        fixture.Invoke(() => Run(LibCommands.FlipTurn));
        Assert.Equal(Colour.Black, tree.Board!.Turn);

        // No Answer wrapper: the reset tree has no moves, so starting edit mode has nothing to
        // ask.
        fixture.Invoke(() => Run(Commands.StartEditMode));
        fixture.Invoke(() => Run(LibCommands.AllPieceToKomaBox));
        // Every piece goes to the piece box: 18 pawns and both kings are counted there, and 5九 is
        // empty.
        Assert.Equal((18, 2, Piece.None), (tree.Board!.GetLeavePieceCount(Piece.Pawn), tree.Board.GetLeavePieceCount(Piece.King), tree.Board[5, 9]));

        fixture.Invoke(() => Run(LibCommands.KomaBoxPieceToWhiteHandBox));
        // The box's pieces go to White's hand: 18 pawns and 2 rooks there, and no pawn left in the
        // box.
        Assert.Equal((18, 2, 0), (tree.Board!.GetHand(W(Piece.Pawn)), tree.Board.GetHand(W(Piece.Rook)), tree.Board.GetLeavePieceCount(Piece.Pawn)));

        fixture.Invoke(() => Run(LibCommands.FlipTurn));
        Assert.Equal(Colour.White, tree.Board!.Turn);

        fixture.Invoke(() => Run(LibCommands.SetNoHandicapBoard));
        Assert.True(Board.BoardEquals(new Board(), tree.Board, true));
        Assert.Equal(AppModeType.Edit, AppMode.CurrentType);
    }

    [Fact]
    public void StopEditModeRefusesAnUnplayablePositionAndKeepsEditing()
    {
        // Black's pawn on 6七 is moved to 7五, giving two black pawns on file 7.
        var nifu = new Board();
        (nifu[6, 7], nifu[7, 5]) = (Piece.None, Piece.Pawn);
        // White's pawn on 4三 is moved to 3五, giving two white pawns on file 3.
        var whiteNifu = new Board();
        (whiteNifu[4, 3], whiteNifu[3, 5]) = (Piece.None, W(Piece.Pawn));
        var twoKings = new Board();
        // Black's king replaces White's on 5一, so Black has two kings and White none.
        twoKings[5, 1] = Piece.King;
        // An empty board where a black gold on 5二 checks White's king on 5一.
        var checkedOther = new Board(withInitPos: false);
        (checkedOther[5, 9], checkedOther[5, 1], checkedOther[5, 2]) = (Piece.King, Piece.WhiteKing, Piece.Gold);

        fixture.Invoke(() => Run(Commands.StartEditMode));
        foreach (var board in new[] { nifu, whiteNifu, twoKings, checkedOther })
        {
            fixture.Invoke(() => TheWhale.NodeTree.SetRootBoard(board));
            // Each refusal opens one message box, answered OK, and leaves both the mode and the
            // very same root board object in place.
            Assert.Equal(1, Answer(DialogResult.OK, () => Run(Commands.StopEditMode)));
            Assert.Equal(AppModeType.Edit, AppMode.CurrentType);
            Assert.Same(board, TheWhale.NodeTree.RootNode!.Board);
        }

        // 終了 goes through the same check.
        fixture.Invoke(() => TheWhale.NodeTree.SetRootBoard(nifu));
        Assert.Equal(1, Answer(DialogResult.OK, () => Run(Commands.StopMode)));
        Assert.Equal((AppModeType.Edit, EditMode.Edit), (AppMode.CurrentType, TheWhale.MainViewModel.EditMode));
    }

    [Fact]
    public void StopEditModeTakesTheEditedPositionAsTheNewRootAndFreesTheBoard()
    {
        var tree = TheWhale.NodeTree;
        // Subscribed only after setup, so starting edit mode is not counted.
        var changes = 0;
        EventHandler counter = (_, __) => changes++;
        fixture.Invoke(() =>
        {
            Run(Commands.StartEditMode);
            Run(LibCommands.SetProblemBoard);
            Run(LibCommands.FlipTurn);
            // Set false here so the check below shows that leaving edit mode sets it back to true.
            TheWhale.MainViewModel.CanMakeMoveByGui = false;
            AppMode.ModeChanged += counter;
        });
        var edited = tree.Board!.Clone(false);

        // 0: a playable position stops edit mode without any message box.
        Assert.Equal(0, Answer(DialogResult.OK, () => Run(Commands.StopEditMode)));
        // Removed at once; ModeChanged is static and would otherwise keep counting in later tests.
        AppMode.ModeChanged -= counter;

        Assert.Equal((AppModeType.None, 1), (AppMode.CurrentType, changes));
        Assert.Equal((EditMode.Play, true), (TheWhale.MainViewModel.EditMode, TheWhale.MainViewModel.CanMakeMoveByGui));
        Assert.True(Board.BoardEquals(edited, tree.RootNode!.Board, true));
        // The flipped turn survives, and a NodeListCount of 1 means the new root has no moves
        // after it.
        Assert.Equal((Colour.White, 1), (tree.Board!.Turn, tree.NodeListCount));
    }

    [Fact]
    public void InputModeSavesTheMainLineUpToTheCurrentMoveAfterEachChange()
    {
        var tree = TheWhale.NodeTree;
        // Reads the file back and lists the selected line's moves as CSA text, skipping the root,
        // which has no move.
        string[] Saved() => KifuReader.Load(path).VisitSelectedNodes().Where(n => n.Move != null).Select(n => n.Move!.ToCsa()).ToArray();

        fixture.Invoke(() =>
        {
            // Made before the mode starts, to show that it never reaches the file.
            tree.DoMove(M(Piece.Pawn, 27, 26));
            // The file chosen in the dialog, then the mode, as the dialog's OK starts it.
            TheWhale.MainViewModel.RepresentFilePath = path;
        });
        // One question, answered No; the file then exists but holds no moves, so the earlier 2六
        // move is not written.
        Assert.Equal(1, Answer(DialogResult.No, () => AppMode.NextMode(new AppInputMode(), false)));
        Assert.Empty(Saved());

        fixture.Invoke(() =>
        {
            tree.DoMove(M(Piece.Pawn, 77, 76));
            tree.DoMove(M(W(Piece.Pawn), 33, 34));
        });
        Assert.Equal(new[] { "+7776FU", "-3334FU" }, Saved());
        // While inputting, LoadFile is disabled and MoveUndo stays usable.
        Assert.Equal(new[] { false, true }, Enabled(LibCommands.LoadFile, LibCommands.MoveUndo));

        // A new second move makes a branch; only the line to the current move is written.
        fixture.Invoke(() =>
        {
            Run(LibCommands.MoveUndo);
            tree.DoMove(M(W(Piece.Pawn), 83, 84));
        });
        Assert.Equal(new[] { "+7776FU", "-8384FU" }, Saved());
        // The first move's node now has two children, 3四 and 8四, while the file holds only the
        // line to the current one.
        Assert.Equal(2, tree.RootNode!.Children[0].Children.Count);

        // After the mode ends, moves no longer reach the file.
        fixture.Invoke(() =>
        {
            Run(Commands.StopMode);
            tree.DoMove(M(Piece.Pawn, 27, 26));
        });
        Assert.Equal(AppModeType.None, AppMode.CurrentType);
        Assert.Equal(new[] { "+7776FU", "-8384FU" }, Saved());
    }

    [Fact]
    public void ReturnToMainFollowsTheCurrentMove()
    {
        using var button = new ToolStripButton { Tag = "ReturnToMain" };
        var tree = TheWhale.NodeTree;
        fixture.Invoke(() =>
        {
            // Binds the button by its Tag; each check first raises Idle so the bound command's
            // state is read into Enabled.
            new ToolStripItem[] { button }.BindMenuCommand();
            tree.DoMove(M(Piece.Pawn, 77, 76));
            Application.RaiseIdle(EventArgs.Empty);
            // The only move is on the main line, so there is nothing to return to.
            Assert.False(button.Enabled);

            // A second first move is a branch off the main line.
            tree.SetCurrNode(tree.RootNode!);
            tree.DoMove(M(Piece.Pawn, 27, 26));
            Application.RaiseIdle(EventArgs.Empty);
            Assert.True(button.Enabled);

            // Children[0] is 7六, the main line's first move.
            tree.SetCurrNode(tree.RootNode!.Children[0]);
            Application.RaiseIdle(EventArgs.Empty);
            Assert.False(button.Enabled);
        });
    }

    [Fact]
    public void AnErrorInAModeLeavesItAndReportsIt()
    {
        fixture.Invoke(() => Run(Commands.StartEditMode));
        var mode = AppMode.Current!;

        // One message box, answered OK, and the current edit mode is ended.
        Assert.Equal(1, Answer(DialogResult.OK, () => ModeUtil.OnError(new InvalidOperationException("x"), "対局開始に失敗しました")));

        Assert.Equal(AppModeType.None, AppMode.CurrentType);
        Assert.Equal((false, true), (mode.IsModeStarted, mode.IsDisposed));
        Assert.Equal(EditMode.Play, TheWhale.MainViewModel.EditMode);
    }

    /// <summary>
    /// A mode whose start fails, as one whose engines cannot start.
    /// </summary>
    private sealed class FailingMode : AppMode
    {
        public FailingMode() : base(AppModeType.Analyze) { }
        protected override void OnModeStarted() => throw new InvalidOperationException("engine");
    }

    [Fact]
    public void AModeThatFailsToStartIsLeftAndItsErrorReachesTheCaller()
    {
        var mode = new FailingMode();
        Exception? error = null;
        // Record.Exception catches inside Invoke, so the error is checked here instead of escaping
        // the UI-thread call.
        fixture.Invoke(() => error = Record.Exception(() => AppMode.NextMode(mode, false)));

        Assert.IsType<InvalidOperationException>(error);
        Assert.Equal(AppModeType.None, AppMode.CurrentType);
        Assert.Equal((false, true), (mode.IsModeStarted, mode.IsDisposed));
    }

    [Fact]
    public void GameOverMessageNamesTheWinnerFromTheSideToMove()
    {
        // The colour and result describe one side: Black losing by resignation names White as
        // winner, Black winning by perpetual check names Black, and a draw names nobody.
        Assert.Equal("投了により後手の後手花子さんの勝ちです。",
            ModeUtil.CreateDialogMessage("先手太郎", "後手花子", Colour.Black, GameResult.Lose, GameReason.Resign));
        Assert.Equal("連続王手の千日手により先手の先手太郎さんの勝ちです。",
            ModeUtil.CreateDialogMessage("先手太郎", "後手花子", Colour.Black, GameResult.Win, GameReason.PerpetualCheck));
        Assert.Equal("千日手により引き分けです。",
            ModeUtil.CreateDialogMessage("先手太郎", "後手花子", Colour.White, GameResult.Draw, GameReason.Repetition));
    }
}
