/*
 * Drives the analysis, record-review (lookback) and watch modes through the same calls the dialogs
 * make after OK, using a real fairy-stockfish engine. WithApp gives each test fresh settings in a
 * temporary file, an analysis tab page, a board element with its effect manager, the engine at the
 * head of the engine list and the given record. It runs the body, then ends any mode and restores
 * every shared value it saved. Work on application state goes through fixture.Invoke, Until polls
 * conditions the same way, and engine traffic is gathered from debug-text events into engineLines.
 * The xUnit collection keeps these tests from running in parallel with others sharing the same
 * fixture.
 */
using Ragnarok.MathEx;
using WhaleLibrary;
using WhaleLibrary.Core;
using WhaleLibrary.Effect;
using WhaleLibrary.File;
using WhaleLibrary.Model;
using WhaleLibrary.Usi;
using WhaleLibrary.Usi.Engine;
using WhaleLibrary.View.OpenGL;
using WhaleLibrary.ViewModel;
using WhaleWatcher.AppModes;
using WhaleWatcher.View.Dialog;
using WhaleWatcher.ViewModel;
using Xunit;

namespace WhaleWatcher.Tests;

/// <summary>
/// 検討、棋譜解析、観戦の各モードを、ダイアログのOKのあとと同じ道筋で、fairy-stockfishを使って動かします。
/// </summary>
[Collection("TheWhale")]
public class AnalysisModeTests
{
    /// <summary>
    /// The engine must be installed at this path, because every test starts it through engineData.
    /// </summary>
    private const string FairyStockfish = "/usr/games/fairy-stockfish";
    /// <summary>
    /// Until gives up after this long; at 50 ms per check that is about 400 checks.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

    /// <summary>
    /// Three moves from the even position, so the tree holds four nodes including the root, as the
    /// lookback test asserts.
    /// </summary>
    private const string Kif = "手合割：平手\n手数----指手---------消費時間--\n" +
        "   1 ７六歩(77)   ( 0:01/00:00:01)\n   2 ３四歩(33)   ( 0:01/00:00:01)\n   3 ２六歩(27)   ( 0:01/00:00:02)\n";
    /// <summary>
    /// Moves four and five, in the same column layout, are appended to the file during the watch
    /// test so the record grows from three moves to five.
    /// </summary>
    private const string TwoMoreMoves = "   4 ８四歩(83)   ( 0:01/00:00:02)\n   5 ２五歩(26)   ( 0:01/00:00:03)\n";

    private readonly TheWhaleFixture fixture;
    /// <summary>
    /// xUnit builds a new instance for each test, so each test inserts and removes its own
    /// engineData. The tests expect the name given to UsiEngineHolder.Create as the prefix of
    /// logged lines, as in "FS1&gt; go infinite".
    /// </summary>
    private readonly UsiEngineData engineData = UsiEngineData.CreateEngine(new UsiConnectData(FairyStockfish));
    /// <summary>
    /// Filled by the debug-text handler and read by EngineGot, and both take this lock.
    /// </summary>
    private readonly List<string> engineLines = new();
    /// <summary>
    /// Set inside WithApp on the fixture's thread; MouseAt reads its board geometry.
    /// </summary>
    private GLShogiElement element = null!;

    public AnalysisModeTests(TheWhaleFixture fixture) => this.fixture = fixture;

    /// <summary>
    /// 起動とメインウィンドウがモードに渡すもの(アプリの設定、検討タブ、盤面要素とエフェクト、
    /// エンジン一覧のfairy-stockfish)と棋譜を用意してテストを行い、モードを終えて元に戻します。
    /// </summary>
    private void WithApp(MoveNodeTree record, Action body)
    {
        var tree = TheWhale.NodeTree;
        var settings = TheWhale.Settings;
        var main = TheWhale.MainViewModel;
        var analyze = TheWhale.AnalyzeViewModel;
        var path = Path.Combine(Path.GetTempPath(), $"analysis-{Guid.NewGuid():N}.config");
        // These values, and those on the next two lines, are saved here and written back in the
        // finally block, so one test's changes do not reach the next.
        var (multiPV, useMultiPV, limit) = (settings.AS_AnalyzeMultiPVCount, analyze.UseMultiPV, analyze.ThinkLimit);
        var (editMode, canMove, arrowMode) = (main.EditMode, main.CanMakeMoveByGui, TheWhale.MoveArrowViewModel.CanArrowVisibleMode);
        var (oldElement, oldEffects, canAutoPlay) = (TheWhale.ShogiElement, TheWhale.EffectManager, TheWhale.AutoPlayManager.CanAutoPlay);
        MoveNode oldRoot = null!, oldCurr = null!;
        // A null AddedLines adds nothing rather than throwing.
        EventHandler<DebugTextEventArgs> log = (_, e) => { lock (engineLines) engineLines.AddRange(e.AddedLines ?? new List<string>()); };
        fixture.Invoke(() =>
        {
            (oldRoot, oldCurr) = (tree.RootNode!, tree.CurrNode!);
            // A new temporary file name keeps whatever this run saves apart from other runs; it is
            // deleted at the end.
            TheApp.Settings = new Settings { FileName = path };
            TheApp.Settings.Reload();
            TheApp.TabControl = new TabControl { TabPages = { new TabPage { Name = "analyzePage" } } };
            // ??= keeps a view model that an earlier test already created.
            TheApp.AppModeViewModel ??= new AppModeViewModel();
            // BaseScale sets the element's logical size, and MouseAt converts board squares to
            // positions within it.
            element = new GLShogiElement(tree) { BaseZOrder = 100, BaseScale = new Point3d(640, 360, 1) };
            new GLContainer().GLElements.Add(element);
            element.EffectManager = new EffectManager(new SettingsBase());
            TheWhale.ShogiElement = element;
            TheWhale.EffectManager = element.EffectManager;
            TheWhale.EngineListModel.EngineDataList.Insert(0, engineData);
            TheWhale.DebugViewModel.DebugTextChanged += log;
            // The record's root replaces the tree's root; the old root and current node were
            // captured above for restoring.
            tree.SetRootNode(record.RootNode!);
        });
        try
        {
            body();
        }
        finally
        {
            fixture.Invoke(() =>
            {
                // Runs even when the body failed, so no mode is left running with the engine that
                // is removed next.
                AppMode.NextMode(null, true);
                TheWhale.DebugViewModel.DebugTextChanged -= log;
                TheWhale.EngineListModel.EngineDataList.Remove(engineData);
                TheWhale.TimeManager.StopThinkingTime();
                (TheWhale.ShogiElement, TheWhale.EffectManager, TheWhale.AutoPlayManager.CanAutoPlay) = (oldElement, oldEffects, canAutoPlay);
                (settings.AS_AnalyzeMultiPVCount, analyze.UseMultiPV, analyze.ThinkLimit) = (multiPV, useMultiPV, limit);
                (main.EditMode, main.CanMakeMoveByGui, TheWhale.MoveArrowViewModel.CanArrowVisibleMode) = (editMode, canMove, arrowMode);
                TheWhale.MoveArrowViewModel.Clear();
                // The root goes back before the current node, because oldCurr belongs to the old
                // root's tree.
                tree.SetRootNode(oldRoot);
                tree.SetCurrNode(oldCurr);
            });
            // File.Delete does nothing when the settings were never written to this path.
            File.Delete(path);
        }
    }

    /// <summary>
    /// UIスレッドで条件を見て、満たされるまで待ちます。
    /// </summary>
    private void Until(Func<bool> condition)
    {
        // Each pass checks the condition through fixture.Invoke and then sleeps 50 ms; met carries
        // the result out of the invoked lambda.
        for (var end = DateTime.Now + Wait; DateTime.Now < end; Thread.Sleep(50))
        {
            var met = false;
            fixture.Invoke(() => met = condition());
            if (met)
                return;
        }
        Assert.Fail("時間内に条件が満たされませんでした。");
    }

    /// <summary>
    /// Matches whole logged lines only, so the prefix and the command must both be exact.
    /// </summary>
    private bool EngineGot(string line)
    {
        lock (engineLines)
            return engineLines.Contains(line);
    }

    /// <summary>
    /// 読み筋があり、どれもその局面から指せる手順かどうかを返します。
    /// </summary>
    private static bool LinesFit(MoveNode node) =>
        node.PVInfoList.Any() && node.PVInfoList.All(e => node.Board!.Clone(false).CanMoveList(e.MoveList));

    [Fact]
    public void AnalysisFillsTheLinesAndArrowsOfTheCurrentMoveAndFollowsTheMoves()
    {
        WithApp(KifuReader.LoadFrom(Kif), () =>
        {
            var tree = TheWhale.NodeTree;
            var analyze = TheWhale.AnalyzeViewModel;
            var arrows = TheWhale.MoveArrowViewModel;
            // The node after the first move, ▲7六歩.
            var node = tree.RootNode!.Children[0];
            AnalyzeDialog dialog = null!;
            fixture.Invoke(() =>
            {
                // Two lines per position is what the count of 2 for lines and arrows below depends
                // on.
                TheWhale.Settings.AS_AnalyzeMultiPVCount = 2;
                tree.SetCurrNode(node);
                dialog = new AnalyzeDialog(new AnalyzeDialogViewModel(TheApp.Settings));
            });
            // 既定では一つ目のエンジンだけが選ばれ、残りは「なし」です。
            var engines = dialog.EngineList;
            // The first entry is a computer engine because WithApp put fairy-stockfish at index 0
            // of the engine list.
            Assert.IsType<UsiComputerEngine>(engines[0]);
            Assert.All(engines.Skip(1), e => Assert.IsType<UsiNullEngine>(e));
            fixture.Invoke(() =>
            {
                // The engine list was read before the dialog is disposed; the mode receives it
                // just as it would after OK.
                dialog.Dispose();
                AppAnalyzeMode.GotoAnalyzeMode(engines);
            });

            Until(() => node.PVInfoList.Count == 2 && LinesFit(node) && arrows.MoveArrowList?.Count == 2);
            fixture.Invoke(() =>
            {
                Assert.Same(node, analyze.AnalyzeNode);
                Assert.True(analyze.IsSingleMode);
                Assert.Same(node, arrows.TargetNode);
                // Each arrow's move is the first move of the matching line, in the same order.
                Assert.Equal(node.PVInfoList.Select(e => e.MoveList[0]), arrows.MoveArrowList.Select(e => e.Move));
                Assert.False(TheWhale.MainViewModel.IsBusy);
                // 続けて二手進めると、最後の局面が検討されます。
                tree.SetCurrNode(node.Children[0]);
                tree.SetCurrNode(node.Children[0].Children[0]);
            });

            var last = node.Children[0].Children[0];
            Until(() => analyze.AnalyzeNode == last && LinesFit(last) && arrows.TargetNode == last);
            fixture.Invoke(() =>
            {
                // モードを終えたあとに読み筋の数を変えても、終えたモードは検討をやり直しません。
                AppMode.NextMode(null, true);
                analyze.MultiPVCount = 3;
            });
        });
    }

    [Fact]
    public void ANoneSlotBeforeTheEngineLeavesTheThinkLimitStoppingThatEngine()
    {
        WithApp(KifuReader.LoadFrom(Kif), () =>
        {
            var engine = UsiEngineHolder.Create(engineData, "FS");
            fixture.Invoke(() =>
            {
                // A 5000-node limit makes the engine end its search, so the wait below needs
                // "stop" after "go infinite" even though the engine is in the second slot.
                TheWhale.AnalyzeViewModel.ThinkLimit = new ThinkLimit { LimitType = ThinkLimitType.Nodes, Nodes = 5000 };
                AppAnalyzeMode.GotoAnalyzeMode(new[] { new UsiNullEngine(), engine });
            });

            Until(() => EngineGot("FS> go infinite") && EngineGot("FS> stop") && LinesFit(TheWhale.NodeTree.CurrNode!));
        });
    }

    [Fact]
    public void AnalysisStartedFromAnalysisKeepsItsNewEngine()
    {
        WithApp(KifuReader.LoadFrom(Kif), () =>
        {
            var first = UsiEngineHolder.Create(engineData, "FS1");
            var second = UsiEngineHolder.Create(engineData, "FS2");
            fixture.Invoke(() => AppAnalyzeMode.GotoAnalyzeMode(new[] { first }));
            Until(() => EngineGot("FS1> go infinite"));

            // Starting analysis again while analysis is running; the new engine replaces the old
            // one.
            fixture.Invoke(() => AppAnalyzeMode.GotoAnalyzeMode(new[] { second }));
            Until(() => EngineGot("FS2> go infinite"));
            fixture.Invoke(() =>
            {
                Assert.Equal(new[] { second }, TheWhale.AnalyzeViewModel.EngineList);
                // The replaced engine is back in its initial state, so it was shut down.
                Assert.Equal(UsiEngineState.Initial, first.State);
            });
        });
    }

    [Fact]
    public void AWatchRefusedAtTheSavePromptLeavesTheAnalysisEngineAndDisposesItsOwn()
    {
        var path = Path.Combine(Path.GetTempPath(), $"watch-{Guid.NewGuid():N}.kif");
        File.WriteAllText(path, Kif);
        try
        {
            WithApp(KifuReader.LoadFrom(Kif), () =>
            {
                var analysis = UsiEngineHolder.Create(engineData, "FS1");
                var watch = UsiEngineHolder.Create(engineData, "FS2");
                fixture.Invoke(() => AppAnalyzeMode.GotoAnalyzeMode(new[] { analysis }));
                Until(() => EngineGot("FS1> go infinite"));

                fixture.Invoke(() =>
                {
                    // 保存の確認にキャンセルと答えます。
                    using var timer = new System.Windows.Forms.Timer { Interval = 50 };
                    // A modal dialog runs its own message loop on the UI thread, so this timer
                    // still ticks and answers Cancel to every modal form; disposing the timer at
                    // the end of the lambda stops it.
                    timer.Tick += (_, __) => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => f.DialogResult = DialogResult.Cancel);
                    timer.Start();
                    TheApp.Settings.WD_KifuUrl = path;
                    // Returns only after the save prompt was cancelled. The mode stays Analyze,
                    // the analysis engine is still running, and the watch engine was never
                    // started.
                    AppWatchMode.GotoWatchMode(new[] { watch }, new WatchDialogViewModel(TheApp.Settings));
                    Assert.Equal(AppModeType.Analyze, AppMode.CurrentType);
                    Assert.Equal(new[] { analysis }, TheWhale.AnalyzeViewModel.EngineList);
                    Assert.NotEqual(UsiEngineState.Initial, analysis.State);
                    Assert.Equal(UsiEngineState.Initial, watch.State);
                });
            });
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void LookbackStoresLinesOnEveryMoveOfTheRecord()
    {
        WithApp(KifuReader.LoadFrom(Kif), () =>
        {
            var tree = TheWhale.NodeTree;
            // Taken before the mode starts: the root plus the three moves, four nodes in all.
            var nodes = tree.VisitSelectedNodes().ToList();
            LookbackDialogViewModel model = null!;
            LookbackDialog dialog = null!;
            fixture.Invoke(() =>
            {
                model = new LookbackDialogViewModel(TheApp.Settings) { ThinkTimeSeconds = 1 };
                dialog = new LookbackDialog(model);
            });
            var engines = dialog.EngineList;
            fixture.Invoke(() =>
            {
                dialog.Dispose();
                // Passes the dialog model's line count, seconds per move and direction, as the
                // dialog's OK would.
                AppLookbackMode.Goto(engines, model.MultiPVCount, model.ThinkTimeSeconds, model.IsTailToHead);
            });

            // 最後の手の思考時間が過ぎると終了のメッセージが出るので、その前にモードを終えます。
            Until(() => tree.CurrNode == nodes.Last() && nodes.Last().PVInfoList.Any());
            fixture.Invoke(() => AppMode.NextMode(null, true));
            // Checked after the mode has ended, so nothing is still writing lines into these
            // nodes.
            Assert.Equal(4, nodes.Count);
            Assert.All(nodes, e => Assert.True(LinesFit(e)));
        });
    }

    [Fact]
    public void ALookbackLeftBeforeItsFirstTickLeavesTheNextLookbackAlone()
    {
        WithApp(KifuReader.LoadFrom(Kif), () =>
        {
            var tree = TheWhale.NodeTree;
            var first = UsiEngineHolder.Create(engineData, "LB1");
            var second = UsiEngineHolder.Create(engineData, "LB2");
            // One second per move, ended below before that second has passed.
            fixture.Invoke(() => AppLookbackMode.Goto(new[] { first }, 1, 1, false));
            Until(() => EngineGot("LB1> go infinite"));

            // 一手目の思考時間が過ぎる前にやめて、思考時間の長い棋譜解析を始めます。
            fixture.Invoke(() =>
            {
                AppMode.NextMode(null, true);
                // Ten seconds per move, so this lookback should not move off the root within the
                // wait below.
                AppLookbackMode.Goto(new[] { second }, 1, 10, false);
            });
            Until(() => EngineGot("LB2> go infinite"));
            // 2.5 s is past the first lookback's one-second step but well short of the second's
            // ten, so a step left over from the first lookback would move the current node.
            Thread.Sleep(2500);
            fixture.Invoke(() => Assert.Same(tree.RootNode, tree.CurrNode));
        });
    }

    [Fact]
    public void WatchFollowsTheGrowingRecordAndReturnsToTheMainLineAfterStudying()
    {
        var path = Path.Combine(Path.GetTempPath(), $"watch-{Guid.NewGuid():N}.kif");
        File.WriteAllText(path, Kif);
        try
        {
            WithApp(new MoveNodeTree(), () =>
            {
                var tree = TheWhale.NodeTree;
                WatchDialogViewModel model = null!;
                WatchDialog dialog = null!;
                fixture.Invoke(() =>
                {
                    var settings = TheApp.Settings;
                    settings.WD_KifuUrl = path;
                    // Slot one is empty and slot two is fairy-stockfish, which is the order
                    // asserted below.
                    settings.WD_SelectedEngineId1 = Guid.Empty;
                    settings.WD_SelectedEngineId2 = engineData.Id;
                    settings.WD_IsAnalyzeLatestOnly = true;
                    model = new WatchDialogViewModel(settings);
                    dialog = new WatchDialog(model);
                });
                var engines = dialog.EngineList;
                Assert.IsType<UsiNullEngine>(engines[0]);
                Assert.IsType<UsiComputerEngine>(engines[1]);
                fixture.Invoke(() =>
                {
                    dialog.Dispose();
                    AppWatchMode.GotoWatchMode(engines, model);
                });
                // The watch mode loads the three moves from the file and follows the newest one.
                Until(() => tree.CurrNode!.MoveCount == 3 && AppMode.CurrentType == AppModeType.Watch);

                File.AppendAllText(path, TwoMoreMoves);
                MoveNode tip = null!;
                // The record has grown to five moves and the automatic replay of the new moves has
                // finished.
                Until(() => (tip = tree.CurrNode!).MoveCount == 5 && !TheWhale.AutoPlayManager.IsPlaying);
                Until(() => TheWhale.AnalyzeViewModel.AnalyzeNode == tip && LinesFit(tip));

                fixture.Invoke(() =>
                {
                    // 検討中は、棋譜の一覧で三手目を選び、盤で本譜と違う手(△４四歩)を指します。
                    TheApp.AppModeViewModel.IsStudying = true;
                    // The node after the third move, two steps back from the newest one.
                    var third = tip.Parent!.Parent!;
                    tree.SetCurrNode(third);
                    element.EditMode = TheWhale.MainViewModel.EditMode; // MainFormのバインディングと同じ
                    // Drags from square 4-3 to 4-4, which is △4四歩 and not the main line's fourth
                    // move, so it adds a variation at move four.
                    element.OnMouseDown(MouseAt(4, 3));
                    element.OnMouseUp(MouseAt(4, 4));
                    Assert.Equal((4, false), (tree.CurrNode!.MoveCount, tree.CurrNode.IsMain));

                    ((AppWatchMode)AppMode.Current!).ReturnToMain();
                    Assert.Same(third, tree.CurrNode);
                    Assert.Same(tip, tree.VisitSelectedNodes().Last());

                    // 検討をやめると変化は消え、最新の手に戻ります。
                    TheApp.AppModeViewModel.IsStudying = false;
                    Assert.Same(tip, tree.CurrNode);
                    Assert.Single(third.Children);
                });

                // 観戦をやめると時計も止まります。
                Assert.NotEqual(Colour.None, TheWhale.TimeManager.ActiveTurn);
                fixture.Invoke(() => AppMode.NextMode(null, true));
                Assert.Equal(Colour.None, TheWhale.TimeManager.ActiveTurn);
            });
        }
        finally
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// 先手から見た盤の升の中心を押すマウスの引数です(論理座標)。
    /// </summary>
    private MouseEventArgs MouseAt(int file, int rank)
    {
        // Files count from 9 on the left, as seen from Black, and the position is the square's
        // centre. For file 4, rank 3: x = Left + (9 - 4 + 0.5) × width = Left + 5.5 widths, and y
        // = Top + 2.5 heights.
        var bounds = element.BoardSquareBounds;
        var size = element.SquareSize;
        return new MouseEventArgs(MouseButtons.Left, 1,
            (int)(bounds.Left + (9 - file + 0.5f) * size.Width), (int)(bounds.Top + (rank - 0.5f) * size.Height), 0);
    }
}
