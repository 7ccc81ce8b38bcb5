/*
 * Plays whole CSA games against a GameServer created in the test: the program's CSA game mode is
 * started as the connect dialog starts it and logs in as one side, while a Player logs in over its
 * own TCP socket and plays the other. The constructor gives each test a fresh settings file,
 * board, tab page and effect manager; Dispose ends the mode, closes any message box, waits for
 * posted UI work and restores the global state the field initialisers saved. Each test creates the
 * server and Player, calls StartMode, then Agree, then plays, polling the program's state with
 * Until.
 */
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using CsaServer;
using WhaleLibrary;
using WhaleLibrary.Core;
using WhaleLibrary.Effect;
using WhaleLibrary.File.Csa;
using WhaleLibrary.Model;
using WhaleLibrary.Usi;
using WhaleLibrary.View.OpenGL;
using WhaleWatcher.AppModes;
using WhaleWatcher.Command;
using WhaleWatcher.ViewModel;
using Xunit;

namespace WhaleWatcher.Tests;

/// <summary>
/// Games on the stand-in CSA server: the mode started as the dialog's OK starts it, the other side
/// played by the test over its own socket.
/// </summary>
[Collection("TheWhale")]
public sealed class CsaGameTests : IDisposable
{
    /// <summary>
    /// One limit for every wait: socket reads, Until polling and the posted tasks waited on in
    /// Dispose.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);
    private readonly TheWhaleFixture fixture;
    private readonly Settings settings;
    /// <summary>
    /// These fields take a snapshot of global state before the test changes it, and Dispose puts
    /// each value back.
    /// </summary>
    private readonly EffectManager oldEffectManager = TheWhale.EffectManager;
    private readonly string blackName = TheWhale.NodeTree.Header.BlackName;
    private readonly string whiteName = TheWhale.NodeTree.Header.WhiteName;
    private readonly Colour viewSide = TheWhale.MainViewModel.ViewSide;
    private readonly EditMode editMode = TheWhale.MainViewModel.EditMode;
    private readonly bool canMakeMoveByGui = TheWhale.MainViewModel.CanMakeMoveByGui;
    private readonly bool canAutoPlay = TheWhale.AutoPlayManager.CanAutoPlay;
    /// <summary>
    /// Tasks started by Post; Dispose waits on them so that no UI action outlives the test.
    /// </summary>
    private readonly List<Task> posted = new();

    public CsaGameTests(TheWhaleFixture fixture)
    {
        this.fixture = fixture;
        // A unique temporary config file keeps these settings apart from any other test's.
        this.settings = new Settings { FileName = Path.Combine(Path.GetTempPath(), $"csa-{Guid.NewGuid():N}.config") };
        this.settings.Reload();
        // On the UI thread, the mode is given what it touches: a tab control with a page named
        // gamePage, and a board element in a container whose new EffectManager is also installed
        // globally.
        fixture.Invoke(() =>
        {
            TheWhale.NodeTree.SetRootBoard(new Board());
            TheApp.TabControl = new TabControl();
            TheApp.TabControl.TabPages.Add(new TabPage { Name = "gamePage" });
            var element = new GLShogiElement(TheWhale.NodeTree);
            new GLContainer().GLElements.Add(element);
            element.EffectManager = TheWhale.EffectManager = new EffectManager(new SettingsBase());
        });
    }

    public void Dispose()
    {
        fixture.Invoke(() =>
        {
            // Ending the mode and then closing leftover message boxes lets posted actions that
            // wait on a box return before the wait below.
            AppMode.NextMode(null, true);
            Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList().ForEach(f => f.Close());
        });
        // Waits at most Wait, so a task still blocked does not hang the test run.
        Task.WaitAll(posted.ToArray(), Wait);
        fixture.Invoke(() =>
        {
            TheWhale.TimeManager.StopThinkingTime();
            TheWhale.GameModel.BlackEngine = null;
            TheWhale.GameModel.WhiteEngine = null;
            TheWhale.NodeTree.Header.BlackName = blackName;
            TheWhale.NodeTree.Header.WhiteName = whiteName;
            TheWhale.MainViewModel.ViewSide = viewSide;
            TheWhale.MainViewModel.EditMode = editMode;
            TheWhale.MainViewModel.CanMakeMoveByGui = canMakeMoveByGui;
            TheWhale.AutoPlayManager.CanAutoPlay = canAutoPlay;
            TheWhale.NodeTree.SetRootBoard(new Board());
            TheWhale.EffectManager = oldEffectManager;
        });
    }

    /// <summary>
    /// The test's side of a game: a client logged in on the stand-in server.
    /// </summary>
    private sealed class Player : IDisposable
    {
        private readonly TcpClient tcp;
        private readonly StreamReader reader;
        private readonly StreamWriter writer;

        public Player(int port, string name)
        {
            // ReceiveTimeout makes a read throw after Wait instead of blocking forever when the
            // server stays silent.
            tcp = new TcpClient("127.0.0.1", port) { ReceiveTimeout = (int)Wait.TotalMilliseconds };
            reader = new StreamReader(tcp.GetStream(), new UTF8Encoding(false));
            // Lines end in a bare LF and go out at once; UTF-8 is used without a byte order mark.
            writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
            Send($"LOGIN {name} pass");
            Assert.Equal($"LOGIN:{name} OK", reader.ReadLine());
        }

        /// <summary>
        /// The moves (with their times) relayed by the server since the game started.
        /// </summary>
        public List<string> Moves { get; } = new();

        public void Send(string line) => writer.WriteLine(line);

        /// <summary>
        /// Agrees to the game summary and waits for the start; returns the side given to us.
        /// </summary>
        public char Agree()
        {
            var turn = ' ';
            // Reads the summary up to its END line and takes the side from Your_Turn:, whose
            // character at index 10 is + or -.
            for (var line = reader.ReadLine(); line != "END Game_Summary"; line = reader.ReadLine())
            {
                if (line!.StartsWith("Your_Turn:")) turn = line[10];
            }
            Send("AGREE");
            // After AGREE the START line is checked but not kept.
            Assert.StartsWith("START:", reader.ReadLine());
            return turn;
        }

        public string ReadUntil(Func<string, bool> match)
        {
            while (true)
            {
                // A closed connection ends the read with an IOException instead of a null line.
                var line = reader.ReadLine() ?? throw new IOException("closed");
                // Every move line seen is kept, whether it matches or not, so Moves holds the
                // whole game in order.
                if (line[0] == '+' || line[0] == '-') Moves.Add(line);
                if (match(line)) return line;
            }
        }

        /// <summary>
        /// Plays a move and waits for its echo.
        /// </summary>
        public void Play(string move)
        {
            Send(move);
            // The relayed move is followed by a comma and its time; waiting for it keeps the
            // Player in step with the server.
            ReadUntil(l => l.StartsWith(move + ","));
        }

        public void Dispose() => tcp.Close();
    }

    /// <summary>
    /// Runs the action on the UI thread without waiting, as the action may end in a message box.
    /// </summary>
    private void Post(Action action) => posted.Add(Task.Run(() => fixture.Invoke(action)));

    /// <summary>
    /// Starts the mode as the dialog's OK does: the view model filled in, the chosen engine started.
    /// </summary>
    private void StartMode(int port, string login, UsiEngineData engineData, bool isSuccessive, bool isShowGameOverMessage)
    {
        var vm = new CsaGameDialogViewModel(settings, settings.CD_CsaConnectData)
        {
            ServerAddress = "127.0.0.1",
            ServerPortString = port.ToString(),
            LoginName = login,
            Password = "pass",
            IsSuccessive = isSuccessive,
            IsShowGameOverMessage = isShowGameOverMessage,
        };
        // The port text must pass the dialog's own check before the mode is built from the view
        // model.
        Assert.True(vm.ValidateServerPort());
        var engine = UsiEngineHolder.Create(engineData, "CSA");
        // Set on the UI thread without waiting, so the test can go on to play the other side.
        Post(() => AppMode.NextMode(new AppCsaGameMode(vm.ConnectData, engine, vm.IsSuccessive, vm.IsShowGameOverMessage), false));
    }

    /// <summary>
    /// The engine is read from a fixed path; tests where the user moves on the board use
    /// CreatePlayer instead.
    /// </summary>
    private static UsiEngineData FairyStockfish => UsiEngineData.CreateEngine(new UsiConnectData("/usr/games/fairy-stockfish"));

    private static void Until(Func<bool> condition)
    {
        // Polls every 50 ms and fails the test once Wait has passed.
        var deadline = DateTime.Now + Wait;
        while (!condition())
        {
            Assert.True(DateTime.Now < deadline, "timed out");
            Thread.Sleep(50);
        }
    }

    /// <summary>
    /// Waits for the message box the program shows, closes it and returns its text (Mono's box
    /// keeps it in msgbox_text).
    /// </summary>
    private string AwaitMessageBox()
    {
        Form? box = null;
        Until(() =>
        {
            // OpenForms is read on the UI thread and copied before the search; the box is found by
            // its type name.
            fixture.Invoke(() => box = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm"));
            return box != null;
        });
        // The text comes from the box's private field by reflection, and the box is then closed
        // through Invoke on its own thread.
        var text = (string)box!.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(box)!;
        box.Invoke(new Action(box.Close));
        return text;
    }

    /// <summary>
    /// The selected line of the shared tree, with nodes that have no move left out.
    /// </summary>
    private static List<MoveNode> MainLine() => TheWhale.NodeTree.VisitSelectedNodes().Where(n => n.Move != null).ToList();

    private static Move? LastMove() => MainLine().LastOrDefault()?.Move;

    /// <summary>
    /// Waits until the user's side may move on the board, then moves as the board does.
    /// </summary>
    private void UserMoves(string csa)
    {
        // The user is White in every game that uses this helper, so it waits for White to move
        // with board input allowed, turns the CSA text into a Move on the current board and plays
        // it as a drag would.
        Until(() => TheWhale.MainViewModel.CanMakeMoveByGui && TheWhale.NodeTree.Board!.Turn == Colour.White);
        Post(() => Assert.True(TheWhale.NodeTree.DoMove(TheWhale.NodeTree.Board!.CsaToMove(csa)!)));
    }

    [Fact]
    public void TheEngineGameIsRecordedWithTheServersTimesAndTheNextGameFollows()
    {
        // A successive game with the engine logged in as whale; the Player logs in first and gets
        // Black.
        using var server = new GameServer(0, 0, 1, 256);
        using var black = new Player(server.Port, "tester");
        StartMode(server.Port, "whale", FairyStockfish, true, false);
        // first is kept so that the next game can be told apart by its new mode object.
        Until(() => AppMode.Current is AppCsaGameMode);
        var first = AppMode.Current;
        Assert.Equal('+', black.Agree());
        foreach (var move in new[] { "+9796FU", "+1716FU" })
        {
            // After each Black move the loop waits for the engine's White reply.
            black.Play(move);
            black.ReadUntil(l => l[0] == '-');
        }
        black.Send("%TORYO");
        // The server answers a resignation with #LOSE to the side that resigned.
        black.ReadUntil(l => l == "#LOSE");

        // The game is recorded before the next one, on a new connection, replaces the board.
        Until(() => LastMove()?.IsSpecialMove == true && AppMode.Current != first);
        var nodes = MainLine();
        // The first four nodes are each side's two moves, compared in CSA form and, below, by the
        // time the server gave each move; the resignation follows as Black's fifth node.
        Assert.Equal(black.Moves.Select(m => m.Split(',')[0]), nodes.Take(4).Select(n => n.Move!.ToCsa()));
        // The part after the comma loses its first character, the T of the CSA time field, and the
        // rest is read as whole seconds.
        Assert.Equal(black.Moves.Select(m => TimeSpan.FromSeconds(int.Parse(m.Split(',')[1].Substring(1)))), nodes.Take(4).Select(n => n.Duration));
        Assert.Equal(Move.CreateSpecial(SpecialMoveType.Resign, Colour.Black), nodes[4].Move);
        Assert.Equal(5, nodes.Count);
        // The header names come from the two login names.
        Assert.Equal("tester", TheWhale.NodeTree.Header.BlackName);
        Assert.Equal("whale", TheWhale.NodeTree.Header.WhiteName);

        using var next = new Player(server.Port, "tester2");
        // The server picks the side in the next game, so when the Player is White the resignation
        // waits for the engine's first move.
        var side = next.Agree();
        if (side == '-') next.ReadUntil(l => l[0] == '+');
        next.Send("%TORYO");
        next.ReadUntil(l => l == "#LOSE");
        Until(() => LastMove()?.IsSpecialMove == true);
        // The resignation's colour and White's name follow whichever side tester2 was given.
        Assert.Equal(side == '+' ? Colour.Black : Colour.White, LastMove()!.Colour);
        Assert.Equal(side == '+' ? "whale" : "tester2", TheWhale.NodeTree.Header.WhiteName);
    }

    [Theory]
    [InlineData("TIME_UP")]
    [InlineData("MAX_MOVES")]
    [InlineData("KACHI")]
    [InlineData("RESIGN")]
    public void TheUsersGameEndsAsTheServerSaysAndIsShown(string ending)
    {
        // The server's arguments change only for TIME_UP and MAX_MOVES, so that the server itself
        // brings about each ending.
        using var server = new GameServer(0, 0, ending == "TIME_UP" ? 1 : 10, ending == "MAX_MOVES" ? 2 : 256);
        using var black = new Player(server.Port, "tester");
        StartMode(server.Port, "you", UsiEngineData.CreatePlayer(), false, true);
        black.Agree();
        // A WhiteEngine set shows the mode is running with the user as White; before Black's first
        // move Resign is unavailable but StopMode is not.
        Until(() => TheWhale.GameModel.WhiteEngine != null);
        Assert.False(Commands.Resign.CanExecute(null));
        Assert.True(Commands.StopMode.CanExecute(null));
        SpecialMoveType expected;
        string blacksResult;
        switch (ending)
        {
            case "TIME_UP":
                // Black never moves and loses on time.
                expected = SpecialMoveType.TimeUp;
                blacksResult = "#LOSE";
                break;
            case "MAX_MOVES":
                // One move by each side, after which the server ends the game and sends #CENSORED.
                black.Play("+9796FU");
                UserMoves("-9394FU");
                expected = SpecialMoveType.MaxMoves;
                blacksResult = "#CENSORED";
                break;
            case "KACHI":
                // Black declares a win and the server awards it.
                black.Send("%KACHI");
                expected = SpecialMoveType.Jishogi;
                blacksResult = "#WIN";
                break;
            default:
                black.Play("+9796FU");
                Until(() => TheWhale.MainViewModel.CanMakeMoveByGui);
                Assert.True(Commands.Resign.CanExecute(null));
                // Once Black has moved, the user may resign through the command.
                Commands.Resign.Execute(null);
                expected = SpecialMoveType.Resign;
                blacksResult = "#WIN";
                break;
        }
        Assert.Equal(blacksResult, black.ReadUntil(l => l is "#WIN" or "#LOSE" or "#CENSORED"));

        // Closing the box lets the mode end, and the clock must be stopped by then.
        Assert.NotEmpty(AwaitMessageBox());
        Until(() => AppMode.CurrentType == AppModeType.None);
        // The clock stops with the game.
        Assert.Equal(Colour.None, TheWhale.TimeManager.ActiveTurn);
        var last = LastMove()!;
        Assert.Equal(expected, last.SpecialMoveType);
        // The ending move is recorded for the side to move.
        Assert.Equal(TheWhale.NodeTree.Board!.Turn, last.Colour);
        // Apart from the ending, the record holds exactly the moves the server relayed.
        Assert.Equal(black.Moves.Select(m => m.Split(',')[0]), MainLine().Where(n => !n.Move!.IsSpecialMove).Select(n => n.Move!.ToCsa()));
    }

    [Fact]
    public void StoppingMidGameStopsTheClockAndEndsTheRecordAsInterrupted()
    {
        using var server = new GameServer(0, 600, 10, 256);
        using var black = new Player(server.Port, "tester");
        StartMode(server.Port, "you", UsiEngineData.CreatePlayer(), false, true);
        black.Agree();
        black.Play("+9796FU");
        // Stopping while White's clock runs must stop that clock and record an interruption by
        // White.
        Until(() => TheWhale.TimeManager.ActiveTurn == Colour.White);
        Post(() => Commands.StopMode.Execute(null));

        Until(() => AppMode.CurrentType == AppModeType.None);
        Assert.Equal(Colour.None, TheWhale.TimeManager.ActiveTurn);
        Assert.Equal(Move.CreateSpecial(SpecialMoveType.Interrupt, Colour.White), LastMove());
    }

    [Fact]
    public void AMoveTheEngineEndsWithAfterResigningIsDropped()
    {
        // 600 seconds give the engine a long think, so the resignation comes while it thinks.
        using var server = new GameServer(0, 600, 10, 256);
        using var black = new Player(server.Port, "tester");
        StartMode(server.Port, "whale", FairyStockfish, false, true);
        black.Agree();
        black.Play("+7776FU");
        // Resign becomes available while the engine is still thinking on its reply.
        Until(() => Commands.Resign.CanExecute(null));
        Commands.Resign.Execute(null);
        Assert.Equal("#WIN", black.ReadUntil(l => l is "#WIN" or "#LOSE"));

        Assert.StartsWith("投了により", AwaitMessageBox());
        Until(() => AppMode.CurrentType == AppModeType.None);
        // Only the resignation box appears: once it is closed and the mode has ended, no other box
        // is open.
        fixture.Invoke(() => Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.GetType().Name == "MessageBoxForm"));
    }

    [Fact]
    public void ALoginTheServerRefusesIsShownAsAConnectionError()
    {
        using var server = new GameServer(0, 0, 1, 256);
        // The name you is already logged in, so the mode's login with the same name is refused.
        using var taken = new Player(server.Port, "you");
        StartMode(server.Port, "you", UsiEngineData.CreatePlayer(), false, false);

        var text = AwaitMessageBox();
        Assert.StartsWith("CSAサーバーへの接続に失敗しました", text);
        Assert.Contains("LOGIN:incorrect", text);
        // The waiting dialog must be gone after the failure.
        fixture.Invoke(() => Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is View.Dialog.CsaWaitDialog));
    }

    [Fact]
    public void TheServerClosingMidGameIsShownWhenTheNextMoveCannotBeSent()
    {
        using var server = new GameServer(0, 0, 10, 256);
        using var black = new Player(server.Port, "tester");
        StartMode(server.Port, "you", UsiEngineData.CreatePlayer(), false, false);
        black.Agree();
        black.Play("+9796FU");
        Until(() => TheWhale.MainViewModel.CanMakeMoveByGui);
        // The server closes while the user is to move, leaving the client with a dead connection.
        server.Dispose();
        // Time for the client to see the connection end.
        Thread.Sleep(500);
        // The user's move is the next thing the client must send, so the failure shows at that
        // point.
        UserMoves("-9394FU");

        var text = AwaitMessageBox();
        Assert.StartsWith("思考結果が正しくありません", text);
        Assert.Contains("CSAサーバーとの接続が切れています。", text);
    }
}
