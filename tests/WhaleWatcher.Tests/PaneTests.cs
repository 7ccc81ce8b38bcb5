/*
 * Builds the real side-pane controls on the UI thread and drives the shared models behind them:
 * the node tree, the debug log, the game model and an engine's think reports. It then reads what
 * the controls show, finding inner controls by name with Find. Each test saves the shared values
 * it changes and restores them in finally, so later tests in the TheWhale collection see the
 * models unchanged.
 */
using WhaleLibrary;
using WhaleLibrary.Core;
using WhaleLibrary.Model;
using WhaleLibrary.Usi;
using WhaleLibrary.Usi.Engine;
using WhaleLibrary.View;
using Xunit;

namespace WhaleWatcher.Tests;

/// <summary>
/// The side panes of MainForm's tabs (対局, コメント, デバッグログ) on the library's shared models.
/// </summary>
[Collection("TheWhale")]
public class PaneTests
{
    private readonly TheWhaleFixture fixture;

    public PaneTests(TheWhaleFixture fixture) => this.fixture = fixture;

    /// <summary>
    /// Searches all nested controls; Single throws, failing the test, when the name matches none or
    /// several.
    /// </summary>
    private static T Find<T>(Control parent, string name) where T : Control =>
        (T)parent.Controls.Find(name, true).Single();

    /// <summary>
    /// An engine whose think reports are info lines given by the test.
    /// </summary>
    private sealed class ReportingEngine : UsiEngine
    {
        public ReportingEngine() : base(Guid.NewGuid(), UsiEngineType.Computer) { }
        /// <summary>
        /// Parses a USI info line against the given board and adds it through AddThinkReport, the
        /// path the bound pane observes; the hooks below do nothing.
        /// </summary>
        public void Report(Board board, string info) => AddThinkReport(UsiThinkReport.Parse(this, board, info));
        protected override void OnGoState(UsiEngineState state) { }
        protected override void OnStartThink(UsiStartThinkData data) { }
        protected override void OnPonderHit() { }
        protected override void OnMoveImmediate() { }
        protected override void OnGameOver(GameResult result) { }
    }

    [Fact]
    public void TheCommentPaneShowsTheCurrentNodesPVLinesThenItsComments()
    {
        fixture.Invoke(() =>
        {
            var tree = TheWhale.NodeTree;
            var (root, curr) = (tree.RootNode!, tree.CurrNode!);
            using var control = new CommentControl();
            var text = Find<TextBox>(control, "commentTextBox");
            try
            {
                tree.SetRootBoard(new Board());
                var board = new Board();
                // Both moves are built from the initial position, before 7六 is played on this
                // board.
                var (move76, move26) = (board.UsiToMove("7g7f")!, board.UsiToMove("2g2f")!);
                Assert.True(board.DoMove(move76));
                var pv = new List<Move> { board.UsiToMove("3c3d")!, board.UsiToMove("8c8d")! };
                var withPV = tree.AddNode(tree.RootNode!, move76, new MoveNodeData(null, commentList: new List<string> { "好手", "次は角道" },
                    pvInfoList: new List<PVInfo> { new PVInfo { Score = Score.CreateValue(Colour.White, -120), MoveList = pv } }))!;
                var commentOnly = tree.AddNode(tree.RootNode!, move26, new MoveNodeData(null, commentList: new List<string> { "飛車先" }))!;

                tree.SetCurrNode(withPV);
                // The PV line comes first, written as "* 120" for the -120 given from White, then
                // a blank line and each comment on its own line.
                Assert.Equal(string.Join(Environment.NewLine, $"* 120 {pv[0]}{pv[1]}", "", "好手", "次は角道"), text.Text);
                tree.SetCurrNode(commentOnly);
                Assert.Equal("飛車先", text.Text);
                tree.SetCurrNode(tree.RootNode!);
                // The root has neither PV nor comment, so the pane is emptied.
                Assert.Equal("", text.Text);
            }
            finally
            {
                // Restored even when a check fails, since the whole collection shares the tree.
                tree.SetRootNode(root);
                tree.SetCurrNode(curr);
            }
        });
    }

    [Fact]
    public void TheDebugPaneShowsTheLogsLinesAsTheModelKeepsThemAndClears()
    {
        fixture.Invoke(() =>
        {
            var model = TheWhale.DebugViewModel;
            var (max, shrink) = (model.MaximumLineCount, model.ShrinkLineCount);
            using var control = new DebugControl();
            var list = Find<ListBox>(control, "lineListBox");
            try
            {
                model.Clear();
                model.MaximumLineCount = 3;
                model.ShrinkLineCount = 2;
                model.AddLine("usi", "FS", true);
                // One received text with \r\n and \n endings becomes two lines and no empty one;
                // sent lines get "FS> " and received ones "FS< ".
                model.AddLine("id name X\r\nusiok\n", "FS", false);
                Assert.Equal(new[] { "FS> usi", "FS< id name X", "FS< usiok" }, list.Items.Cast<string>());
                model.AddLine("isready", "FS", true);
                model.AddLine("readyok", "FS", false);
                // Four lines exceed the maximum of 3; the expected lines fit the log being cut
                // back to the newest 2, usiok and isready, before readyok makes three.
                Assert.Equal(new[] { "FS< usiok", "FS> isready", "FS< readyok" }, list.Items.Cast<string>());
                Assert.Equal(model.Lines, list.Items.Cast<string>());

                model.Clear();
                Assert.Empty(list.Items);
            }
            finally
            {
                model.MaximumLineCount = max;
                model.ShrinkLineCount = shrink;
            }
        });
    }

    /// <summary>
    /// A pane is shown for each computer; with none, both are shown. The names follow the engines.
    /// </summary>
    [Theory]
    [InlineData(true, true, false, false)]
    [InlineData(false, false, false, false)]
    [InlineData(true, false, false, true)]
    [InlineData(false, true, true, false)]
    public void TheGamePaneShowsTheGameModelsEnginesWithAPanePerComputer(
        bool blackComputer, bool whiteComputer, bool blackCollapsed, bool whiteCollapsed)
    {
        // A computer engine from connect data or a human player, each given the name to check in
        // its label.
        UsiEngine Create(bool computer, string name) => computer
            ? new UsiComputerEngine(UsiEngineData.CreateEngine(new UsiConnectData("/usr/games/fairy-stockfish")))
            { Name = name }
            : new UsiPlayerEngine(UsiEngineData.CreatePlayer()) { Name = name };

        fixture.Invoke(() =>
        {
            var game = TheWhale.GameModel;
            var (black, white) = (game.BlackEngine, game.WhiteEngine);
            using var control = new InfoControl();
            var split = Find<SplitContainer>(control, "gameSplitContainer");
            try
            {
                game.BlackEngine = Create(blackComputer, "先手エンジン");
                game.WhiteEngine = Create(whiteComputer, "後手エンジン");

                // A computer only on Black collapses Panel2, only on White collapses Panel1; both
                // or neither keeps both panes open.
                Assert.Equal((blackCollapsed, whiteCollapsed), (split.Panel1Collapsed, split.Panel2Collapsed));
                Assert.Equal("先手エンジン", Find<Label>(Find<ThinkControl>(control, "blackThinkControl"), "nameLabel").Text);
                Assert.Equal("後手エンジン", Find<Label>(Find<ThinkControl>(control, "whiteThinkControl"), "nameLabel").Text);
                // Renaming the engine after it is set updates the label at once.
                game.BlackEngine.Name = "改名";
                Assert.Equal("改名", Find<Label>(Find<ThinkControl>(control, "blackThinkControl"), "nameLabel").Text);
            }
            finally
            {
                game.BlackEngine = black;
                game.WhiteEngine = white;
            }
        });
    }

    /// <summary>
    /// Reports are scored from the side to move, so a lead of White's is shown as negative.
    /// </summary>
    [Fact]
    public void AThinkPaneShowsTheEnginesReportsNewestFirstAndClearsOnANewThink()
    {
        fixture.Invoke(() =>
        {
            using var engine = new ReportingEngine();
            using var control = new ThinkControl();
            var list = Find<ListView>(control, "reportListView");
            var board = new Board();
            Assert.True(board.DoMove(board.UsiToMove("7g7f")!));
            // From binding on, each report the engine adds is listed.
            control.BindEngine(engine);

            engine.Report(board, "info depth 1 score cp 30 nodes 40 pv 3c3d");
            engine.Report(board, "info depth 5 seldepth 7 score cp 500 nodes 123456 pv 3c3d 2g2f");
            var row = list.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(e => e.Text);
            var pv = board.UsiToMove("3c3d")!;
            Assert.True(board.DoMove(pv));
            // cp 500 for White shows as 後手有利（-500）, depth 5 and seldepth 7 as 5/7, and 123456
            // nodes as 12.3万. The board was advanced by 3四, so 2g2f is built in the position where
            // it is played.
            Assert.Equal(new[] { "後手有利（-500）", "5/7", "12.3万", $"{pv} {board.UsiToMove("2g2f")}" }, row);
            Assert.Equal(2, list.Items.Count);

            engine.ClearThinkReport();
            Assert.Empty(list.Items);
            // After unbinding, new reports no longer reach the list.
            control.BindEngine(null);
            engine.Report(board, "info depth 1 score cp 30 pv 2g2f");
            Assert.Empty(list.Items);
        });
    }
}
