/*
 * Runs a real USI engine from a fixed path, the way the engine list and the game and analysis
 * modes drive it. The helpers turn the engine's callbacks into blocking waits with a 20 second
 * limit, so a hung engine fails the test instead of stopping it. The tests cover saving the
 * engine's options and starting it again with them, thinking under time and node limits, errors
 * and reconnects, the player engine, and parsing info lines. Debug output is collected from
 * TheWhale's shared view model, which is why this class shares the "TheWhale" collection.
 */
using WhaleLibrary;
using WhaleLibrary.Core;
using WhaleLibrary.Model;
using WhaleLibrary.Usi;
using WhaleLibrary.Usi.Engine;
using WhaleLibrary.ViewModel;
using Xunit;

namespace WhaleWatcher.Tests;

/// <summary>
/// The USI engines as the engine list and the modes drive them, with Debian's fairy-stockfish as
/// the engine.
/// </summary>
[Collection("TheWhale")]
public class UsiTests
{
    /// <summary>
    /// The engine binary every test runs, except the one that checks a bad path.
    /// </summary>
    private const string FairyStockfish = "/usr/games/fairy-stockfish";
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

    /// <summary>
    /// "FS" is the prefix the engine's debug lines carry.
    /// </summary>
    private static UsiEngine StartEngine(UsiEngineData? data = null) =>
        UsiEngineHolder.Create(data ?? UsiEngineData.CreateEngine(new UsiConnectData(FairyStockfish)), "FS");

    /// <summary>
    /// Blocks until PrepareGame calls back, and fails on a time-out or on any error it reports.
    /// </summary>
    private static void Prepare(UsiEngine engine)
    {
        using var done = new ManualResetEventSlim();
        Exception? error = null;
        engine.PrepareGame((_, e) => { error = e.Exception; done.Set(); });
        Assert.True(done.Wait(Wait));
        Assert.Null(error);
    }

    /// <summary>
    /// Hands the start action a callback that stores the result and releases the wait, then returns
    /// that result.
    /// </summary>
    private static UsiThinkEventArgs Await(Action<EventHandler<UsiThinkEventArgs>> start)
    {
        using var done = new ManualResetEventSlim();
        UsiThinkEventArgs? result = null;
        start((_, e) => { result = e; done.Set(); });
        Assert.True(done.Wait(Wait));
        return result!;
    }

    [Fact]
    public void AnEngineIsAddedToTheListWithItsOptionsAndStartsWithTheSavedValues()
    {
        // A config file unique to this run, deleted at the end.
        var path = Path.Combine(Path.GetTempPath(), $"engine-{Guid.NewGuid():N}.config");
        var lines = new List<string>();
        // Lines arrive from the engine's threads, so the list is locked both when it is filled and
        // when it is read.
        EventHandler<DebugTextEventArgs> log = (_, e) => { lock (lines) lines.AddRange(e.AddedLines ?? new List<string>()); };
        TheWhale.DebugViewModel.DebugTextChanged += log;
        try
        {
            var settings = new EngineSettingsBase { FileName = path };
            settings.Reload();
            var model = new EngineListModel(settings);
            using (var engine = StartEngine())
            {
                Assert.Equal(UsiEngineState.UsiOk, engine.State);
                // Adding the engine writes it to the settings file, which the new settings object
                // below reads back.
                model.AddData((UsiComputerEngine)engine);
            }

            var saved = new EngineSettingsBase { FileName = path };
            saved.Reload();
            var data = Assert.Single(saved.EngineDataList);
            Assert.StartsWith("Fairy-Stockfish", data.Name);
            Assert.Equal(FairyStockfish, data.ConnectData.ExeFilePath);
            var multiPV = Assert.Single(data.OptionList, e => e.Name == "MultiPV");
            Assert.Equal(UsiOptionType.Spin, multiPV.OptionType);
            Assert.Equal("1", multiPV.Value);

            // MultiPV is changed in the saved data before starting, so the engine must be sent
            // value 2 rather than its default of 1.
            multiPV.Value = "2";
            using (var engine = (UsiComputerEngine)StartEngine(data))
            {
                Prepare(engine);
                Assert.Equal(data.Id, engine.Id);
                Assert.True(engine.HasMultiPV);
            }
            lock (lines)
            {
                // "FS>" marks lines sent to the engine and "FS<" marks lines read from it.
                Assert.Contains("FS> usi", lines);
                Assert.Contains("FS< usiok", lines);
                Assert.Contains("FS> setoption name MultiPV value 2", lines);
                Assert.Contains("FS< readyok", lines);
            }
        }
        finally
        {
            TheWhale.DebugViewModel.DebugTextChanged -= log;
            File.Delete(path);
        }
    }

    /// <summary>
    /// A game position after two moves, a mate in one by a drop from the hand, and a mated
    /// position, each thought on to a time limit as the game modes do.
    /// </summary>
    [Fact]
    public void TheEngineAnswersGamePositionsWithLegalMovesReportsOrResignation()
    {
        using var engine = StartEngine();
        Prepare(engine);
        var reports = new List<UsiThinkReport>();
        engine.ThinkReportChanged += (_, e) => { if (!e.IsCleared) lock (reports) reports.Add(e.AddedReport); };
        // With no main time and 300 ms of byoyomi, each think ends on its own.
        UsiThinkEventArgs Think(Board board) => Await(cb => engine.StartThink(new UsiStartThinkData
        {
            Board = board,
            BlackTotalTime = TimeSpan.Zero,
            WhiteTotalTime = TimeSpan.Zero,
            Byoyomi = TimeSpan.FromMilliseconds(300),
        }, cb));

        var opening = new Board();
        Assert.True(opening.DoMove(opening.UsiToMove("7g7f")!));
        Assert.True(opening.DoMove(opening.UsiToMove("3c3d")!));
        // The engine gets a copy, so the opening board stays as it was for checking the reported
        // lines.
        var result = Think(opening.Clone(true));
        Assert.True(opening.CanMove(result.Move!));
        Assert.NotEmpty(reports);
        lock (reports)
        {
            // Every reported PV must be playable from the position.
            Assert.All(reports, e => Assert.True(opening.CanMoveList(e.PVSeq)));
            Assert.Contains(reports, e => e.Score != null && e.PVSeq.Count > 1 && e.Nodes > 0 && e.Depth != "");
        }

        // An empty board with White's king on 51 and a Black pawn on 53. Black's gold dropped on
        // 52 is backed by that pawn and mates.
        var mateInOne = new Board(false);
        mateInOne[5, 1] = Piece.WhiteKing;
        mateInOne[5, 3] = Piece.Pawn;
        mateInOne[5, 9] = Piece.King;
        mateInOne.SetHand(Piece.Gold, 1);
        reports.Clear();
        result = Think(mateInOne);
        Assert.Equal(Move.CreateDrop(Piece.Gold, Square.SQ52), result.Move);
        lock (reports)
        {
            Assert.Equal(ScoreType.Mate, reports.Last().Score!.ScoreType);
            Assert.True(reports.Last().Score!.IsMateWin);
        }

        // White to move, with the king on 51 facing a gold on 52 that the gold on 53 protects.
        // White has no legal move.
        var mated = new Board(false) { Turn = Colour.White };
        mated[5, 1] = Piece.WhiteKing;
        mated[5, 2] = Piece.Gold;
        mated[5, 3] = Piece.Gold;
        mated[5, 9] = Piece.King;
        result = Think(mated);
        // With no move to play, the engine resigns: there is no move, the game is lost and the
        // reason is Resign.
        Assert.Null(result.Move);
        Assert.Equal(GameResult.Lose, result.GameResult);
        Assert.Equal(GameReason.Resign, result.GameReason);
    }

    /// <summary>
    /// As the analysis mode does: three lines, an endless search stopped once the nodes reach
    /// the limit.
    /// </summary>
    [Fact]
    public void AnAnalysisWithMultiPVThreeGivesThreeLinesAndStopsAtTheNodeLimit()
    {
        using var engine = (UsiComputerEngine)StartEngine();
        Prepare(engine);
        // Asks for three lines, as the analysis mode does.
        engine.SendMultiPV(3);
        var board = new Board();
        var reports = new List<UsiThinkReport>();
        var stopped = 0;
        var result = Await(cb =>
        {
            engine.ThinkReportChanged += (_, e) =>
            {
                if (e.IsCleared) return;
                lock (reports) reports.Add(e.AddedReport);
                // Reports keep arriving after the limit, so the exchange makes sure StopThink is
                // called only once.
                if (e.AddedReport.Nodes >= 20000 && Interlocked.Exchange(ref stopped, 1) == 0)
                    engine.StopThink(cb);
            };
            engine.StartThinkInfinite(board);
        });

        Assert.True(board.CanMove(result.Move!));
        lock (reports)
        {
            Assert.Equal(new[] { 1, 2, 3 }, reports.Select(e => e.MultiPV).Distinct().OrderBy(e => e));
            // The last report of each line is its final result.
            var lines = reports.GroupBy(e => e.MultiPV).Select(g => g.Last()).ToList();
            Assert.All(lines, e => Assert.True(e.Score != null && board.CanMoveList(e.PVSeq) && e.PVSeq.Count > 0));
            // The three lines must begin with three different moves.
            Assert.Equal(3, lines.Select(e => e.PVSeq[0]).Distinct().Count());
        }
    }

    [Fact]
    public void AWrongExePathIsReportedAsTheErrorOfCreatingTheEngine()
    {
        // A path with no file behind it.
        var data = UsiEngineData.CreateEngine(new UsiConnectData("/nonexistent/engine"));
        // Creating the engine directly throws, and the message names the path.
        var error = Assert.Throws<UsiEngineException>(() => UsiEngineHolder.Create(data, "N"));
        Assert.Contains("/nonexistent/engine", error.Message);

        var holder = new UsiEngineHolder();
        UsiEngineChangedEventArgs? changed = null;
        holder.EngineChanged += (_, e) => changed = e;
        // The holder reports the same error through EngineChanged, without an engine, before
        // StartCreate returns.
        holder.StartCreate(data, "N");
        Assert.IsType<UsiEngineException>(changed?.Exception);
        Assert.Null(changed!.Engine);
        Assert.False(holder.WaitEngine());
    }

    /// <summary>
    /// As leaving a mode does, the engine is disconnected while it starts and while it thinks;
    /// each time it connects, starts and thinks again.
    /// </summary>
    [Fact]
    public void AnEngineDisconnectedWhileStartingOrThinkingStartsAndThinksAgain()
    {
        // Built without the holder, so the test controls each connect and state change itself.
        using var engine = UsiEngineCreator.Create(UsiEngineData.CreateEngine(new UsiConnectData(FairyStockfish)));
        // Connects, waits for usiok and prepares a game; each restart in the test goes through it.
        void Start()
        {
            using var done = new ManualResetEventSlim();
            engine.Connect();
            engine.GoState(UsiEngineState.UsiOk, (_, e) => { if (e.Exception == null) done.Set(); });
            Assert.True(done.Wait(Wait));
            Prepare(engine);
        }

        engine.Connect();
        // The callback is ignored because the disconnect comes while the engine is still starting.
        engine.GoState(UsiEngineState.UsiOk, (_, __) => { });
        engine.Disconnect(true);
        Start();
        engine.StartThinkInfinite(new Board());
        // Disconnects in the middle of an endless search.
        engine.Disconnect(true);
        Start();
        var result = Await(cb => engine.StartThink(new UsiStartThinkData
        {
            Board = new Board(),
            BlackTotalTime = TimeSpan.Zero,
            WhiteTotalTime = TimeSpan.Zero,
            Byoyomi = TimeSpan.FromMilliseconds(300),
        }, cb));
        // After both interruptions the engine must still return a legal move.
        Assert.True(new Board().CanMove(result.Move!));
    }

    [Fact]
    public void ThePlayersMoveOnTheBoardEndsItsThinkAndStoppingItPasses()
    {
        // The player engine stands for a person, whose moves come from the board.
        using var player = StartEngine(UsiEngineData.CreatePlayer());
        Prepare(player);
        var tree = TheWhale.NodeTree;
        tree.SetRootBoard(new Board());
        // Each think gets a copy of the shared tree's current board.
        UsiStartThinkData Data() => new UsiStartThinkData { Board = tree.Board.Clone(false) };

        var result = Await(cb =>
        {
            player.StartThink(Data(), cb);
            // Stopping a player who has not moved ends the think with a pass.
            player.StopThink((_, __) => { });
        });
        Assert.True(result.IsPass);

        var move = tree.Board.UsiToMove("7g7f")!;
        result = Await(cb =>
        {
            player.StartThink(Data(), cb);
            // A move made on the shared tree is what ends the player's think.
            Assert.True(tree.DoMove(move));
        });
        Assert.Equal(move, result.Move);
    }

    /// <summary>
    /// The PV is cut at the first move that cannot be played. In "7f7e 7f7e" the repeat is illegal,
    /// leaving 3 moves. "xyz" cannot be read, leaving 4. P*5e needs a pawn Black does not hold,
    /// leaving 2.
    /// </summary>
    [Theory]
    [InlineData("info depth 5 seldepth 7 score mate 3 nodes 900 pv 7g7f 3c3d 8h2b+", "+3", ScoreBound.Exact, 3)]
    [InlineData("info score mate -2 pv 7g7f", "-2", ScoreBound.Exact, 1)]
    [InlineData("info score mate + pv 7g7f", "+", ScoreBound.Exact, 1)]
    [InlineData("info score cp -35 lowerbound pv 7g7f 3c3d 2g2f", "-35", ScoreBound.Lower, 3)]
    [InlineData("info score cp 120 upperbound pv 7g7f 3c3d 7f7e 7f7e 2g2f", "120", ScoreBound.Upper, 3)]
    [InlineData("info multipv 2 score cp 10 pv 7g7f 3c3d P*5e", "10", ScoreBound.Exact, 2)]
    [InlineData("info score cp 10 pv 7g7f 3c3d 8h2b+ 3a2b xyz 2g2f", "10", ScoreBound.Exact, 4)]
    public void AnInfoLineGivesItsScoreBoundAndThePVUpToTheFirstMoveThatCannotBePlayed(
        string info, string score, ScoreBound bound, int pvCount)
    {
        // Parsed from the standard position, so Black is to move.
        var report = UsiThinkReport.Parse(new UsiNullEngine(), new Board(), info);

        Assert.Equal(score, report.Score!.ToString());
        Assert.Equal(bound, report.Score.Bound);
        // The score keeps the side to move it was given from.
        Assert.Equal(Colour.Black, report.Score.Turn);
        Assert.Equal(pvCount, report.PVSeq.Count);
        // The shortened PV must still be playable from the start.
        Assert.True(new Board().CanMoveList(report.PVSeq));
    }
}
