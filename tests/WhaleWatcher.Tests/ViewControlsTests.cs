/*
 * Tests the kifu list, analysis grid, evaluation graph and window-placement helper by hosting each
 * control on a real form and running the work through the shared fixture's Invoke. WithRecord
 * loads the record parsed from Kif into the global TheWhale.NodeTree. It runs each test step in
 * its own Invoke and then restores the previous root and current node. Because these tests change
 * shared TheWhale state, the class joins the "TheWhale" collection, so xUnit runs it one test at a
 * time with the other classes in that collection.
 */
using WhaleLibrary;
using WhaleLibrary.Core;
using WhaleLibrary.File;
using WhaleLibrary.Model;
using WhaleLibrary.View;
using Xunit;

namespace WhaleWatcher.Tests;

[Collection("TheWhale")]
public class ViewControlsTests
{
    /// <summary>
    /// The main line has four moves, each followed by one candidate line scored 300, 500, 800 and
    /// 1200. The third move is marked with + and has a variation under 変化：3手 that replaces it.
    /// </summary>
    private const string Kif = @"手合割：平手
手数----指手---------消費時間--
   1 ７六歩(77)   ( 0:16/00:00:16)
**候補手 候補1 評価値 300 読み筋 △３四歩(33)
   2 ３四歩(33)   ( 0:05/00:00:05)
**候補手 候補1 評価値 500 読み筋 ▲２六歩(27)
   3 ２六歩(27)   ( 1:02/00:01:18)+
**候補手 候補1 評価値 800 読み筋 △８四歩(83)
   4 ８四歩(83)   ( 0:03/00:00:08)
**候補手 候補1 評価値 1200 読み筋 ▲２五歩(26)

変化：3手
   3 ６六歩(67)   ( 0:20/00:00:36)
";

    private readonly TheWhaleFixture fixture;

    public ViewControlsTests(TheWhaleFixture fixture)
    {
        this.fixture = fixture;
    }

    /// <summary>
    /// 棋譜を読み込んだときと同じように記録をTheWhale.NodeTreeに載せ、コントロールを表示したフォームで
    /// 処理を行い、最後に元の記録に戻します。UIスレッドの順番待ちの処理を通すため、各段階は別々に呼びます。
    /// </summary>
    private void WithRecord<T>(Func<T> create, params Action<T, MoveNodeTree>[] steps) where T : Control
    {
        var tree = TheWhale.NodeTree;
        // These locals are assigned inside the Invoke lambdas and read by later lambdas, so they
        // need to be declared outside all of them.
        MoveNode oldRoot = null!, oldCurr = null!;
        Form form = null!;
        T control = null!;
        fixture.Invoke(() =>
        {
            (oldRoot, oldCurr) = (tree.RootNode!, tree.CurrNode!);
            control = create();
            control.Dock = DockStyle.Fill;
            form = new Form { ClientSize = new Size(400, 300) };
            form.Controls.Add(control);
            form.Show();
            // The record is set only after the control is on a shown form, so each test checks how
            // the control responds to the tree changing.
            tree.SetRootNode(KifuReader.LoadFrom(Kif).RootNode!);
        });
        try
        {
            // Each step gets its own Invoke, so UI work queued by one step is handled before the
            // next step's assertions run.
            foreach (var step in steps)
                fixture.Invoke(() => step(control, tree));
        }
        finally
        {
            // The root and the current node are restored separately, so the shared tree ends up
            // exactly as it was before the test.
            fixture.Invoke(() =>
            {
                form.Dispose();
                tree.SetRootNode(oldRoot);
                tree.SetCurrNode(oldCurr);
            });
        }
    }

    /// <summary>
    /// Row i shows move i, with row 0 for the initial position. That is why expected serves both as
    /// the MoveCount and as the selected index: 2 when the GUI may move, and 0 when the click is
    /// refused and the selection goes back.
    /// </summary>
    [Theory]
    [InlineData(true, 2)]
    [InlineData(false, 0)]
    public void KifuListShowsTheRecordAndARowClickMovesTheCurrentNodeOnlyWhenTheGuiMayMove(bool canMove, int expected)
    {
        var model = TheWhale.MainViewModel;
        ListView list = null!;
        WithRecord(() => new KifuControl(),
            (control, tree) =>
            {
                list = (ListView)control.Controls[0];
                // The five rows are the initial position plus the four main-line moves.
                Assert.Equal(5, list.Items.Count);
                // The sub-items are the branch mark, move number, move text and time. The time
                // "0:16" from the record is shown as "00:16".
                Assert.Equal(new[] { "", "1", "▲７六歩(77)", "00:16/00:00:16" }, list.Items[1].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(e => e.Text));
                Assert.Equal("初期局面", list.Items[0].SubItems[2].Text);
                // 分岐のある手には+がつき、本譜は色を変えて表示されます。
                Assert.Equal(("+", Color.IndianRed), (list.Items[3].Text, list.Items[3].ForeColor));

                // The flag is reset in finally so that a failing selection cannot leave the shared
                // model refusing GUI moves in later tests.
                model.CanMakeMoveByGui = canMove;
                try
                {
                    list.Items[2].Selected = true;
                }
                finally
                {
                    model.CanMakeMoveByGui = true;
                }
                Assert.Equal(expected, tree.CurrNode!.MoveCount);
                Assert.Equal(new[] { expected }, list.SelectedIndices.Cast<int>());

                // 変化を選ぶと、その手順が本譜でない色で並びます。
                tree.SetCurrNode(tree.RootNode!.Children[0].Children[0].Children[1]);
            },
            (control, tree) =>
            {
                // With the variation current, the list shows the initial row, moves 1 and 2, and
                // the variation's move 3, which is four rows. That last row uses the list's
                // default colour instead of IndianRed.
                Assert.Equal(4, list.Items.Count);
                Assert.Equal(("▲６六歩(67)", list.ForeColor), (list.Items[3].SubItems[2].Text, list.Items[3].ForeColor));
                Assert.Equal(new[] { 3 }, list.SelectedIndices.Cast<int>());
            });
    }

    [Fact]
    public void AnalyzeTabShowsTheCurrentNodesLinesFromBlacksSide()
    {
        WithRecord(() => new AnalyzeControl(),
            (control, tree) =>
            {
                // Index 1 makes move 1 the current node. Its candidate lines are then replaced
                // with two hand-built entries.
                tree.SetNodeListIndex(1);
                var node = tree.CurrNode!;
                var reply = Move.CreateMove(PieceUtil.With(Piece.Pawn, Colour.White), Square.SQ33, Square.SQ34);
                node.PVInfoList.Clear();
                node.PVInfoList.Add(new PVInfo
                {
                    EngineName = "エンジンA", Index = 0, Depth = "12", SelDepth = "20", Nodes = 123456, Nps = 5000,
                    Score = Score.ParseValue("300", Colour.White, ScoreBound.Lower),
                    MoveList = new List<Move> { reply, Move.CreateMove(Piece.Pawn, Square.SQ27, Square.SQ26) },
                });
                // This entry has no score, depth or node count, so its cells should come out
                // mostly blank.
                node.PVInfoList.Add(new PVInfo { EngineName = "エンジンB", Index = 1, MoveList = new List<Move> { reply } });
                // FireInfoUpdated is what makes the tab refresh. The grid is read in the next
                // step, after that refresh has been handled.
                tree.FireInfoUpdated();
            },
            (control, tree) =>
            {
                var grid = (DataGridView)control.Controls.Find("thinkReportGrid", true).Single();
                string Cell(int row, string column) => grid.Rows[row].Cells[column].FormattedValue?.ToString() ?? "";

                Assert.Equal(2, grid.Rows.Count);
                // 後手から見た+300の下限値は、先手から見た-300の上限値です。
                Assert.Equal(
                    new[] { "エンジンA", "最善手", "12/20", "12.3万", "5000", "後手有利（-300）", "37.7%", "--", "△３四歩(33)", "△３四歩(33) ▲２六歩(27)" },
                    new[] { "EngineColumn", "RankColumn", "DepthColumn", "NodesColumn", "NpsColumn", "ScoreColumn", "WinRateColumn", "ScoreBoundColumn", "MoveColumn", "PVSeqColumn" }
                        .Select(c => Cell(0, c)));
                // The second entry has no score, so both its score cell and its bound cell are
                // empty.
                Assert.Equal(("次善手", "", ""), (Cell(1, "RankColumn"), Cell(1, "ScoreColumn"), Cell(1, "ScoreBoundColumn")));
                Assert.Equal("後手有利（-300）", control.Controls.Find("scoreLabel", true).Single().Text);
            });
    }

    /// <summary>
    /// グラフの青い線(評価値)の点と、赤い線(現在の手数)の点を描いた絵から拾います。
    /// </summary>
    private static (List<Point> Values, List<Point> Current) Draw(GraphControl graph)
    {
        // The control is rendered off-screen at its own size. Every pixel is then tested for exact
        // Blue or exact Red, so anti-aliased or blended pixels are not counted.
        using var bitmap = new Bitmap(graph.Width, graph.Height);
        graph.DrawToBitmap(bitmap, new Rectangle(Point.Empty, graph.Size));
        var (values, current) = (new List<Point>(), new List<Point>());
        for (var x = 0; x < bitmap.Width; x++)
            for (var y = 0; y < bitmap.Height; y++)
            {
                var c = bitmap.GetPixel(x, y).ToArgb();
                if (c == Color.Blue.ToArgb()) values.Add(new Point(x, y));
                if (c == Color.Red.ToArgb()) current.Add(new Point(x, y));
            }
        return (values, current);
    }

    [Fact]
    public void GraphFollowsTheValuesOnTheMainLineAndTheCurrentMove()
    {
        GraphControl graph = null!;
        var middle = 0;
        var firstX = 0;
        WithRecord(() => graph = new GraphControl { BorderStyle = BorderStyle.FixedSingle, TextPadding = new PointF(4, 2) },
            (_, tree) =>
            {
                // The record's scores are all positive, so with middle at half the height, every
                // blue pixel should sit above it (smaller Y).
                middle = graph.Height / 2;
                var (values, current) = Draw(graph);
                Assert.NotEmpty(values);
                Assert.All(values, p => Assert.True(p.Y < middle));
                // The leftmost red pixel marks where the current-move line sits before the current
                // node is moved.
                firstX = current.Min(p => p.X);

                // Index 4 is the last main-line move. Every stored best line is overwritten with
                // White +500, so the blue curve should drop below middle.
                tree.SetNodeListIndex(4);
                foreach (var node in tree.VisitMainNodes().Where(n => n.PVInfoList.Any()))
                    node.PVInfoList[0] = new PVInfo { Score = Score.CreateValue(Colour.White, 500) };
                tree.FireInfoUpdated();
            },
            (_, tree) =>
            {
                var (values, current) = Draw(graph);
                Assert.NotEmpty(values);
                Assert.All(values, p => Assert.True(p.Y > middle));
                // Moving from the start to the fourth move shifts the red marker more than half
                // the control's width to the right.
                Assert.True(current.Min(p => p.X) > firstX + graph.Width / 2);
            });
    }

    [Fact]
    public void WindowPlaceIsRestoredFromTheSettingsAndSavedOnClose()
    {
        fixture.Invoke(() =>
        {
            // Settings are seeded under two keys. LoadLocationAndSize applies them before Show,
            // and closing the form writes its final bounds back under the same keys.
            var settings = new SettingsBase();
            settings.SetValue("AS_MainFormLocation", new Point(40, 30));
            settings.SetValue("AS_MainFormSize", new Size(500, 400));
            using var form = new Form();
            ViewUtil.LoadLocationAndSize(form, settings, "AS_MainFormLocation", "AS_MainFormSize");
            form.Show();
            Assert.Equal(new Rectangle(40, 30, 500, 400), form.Bounds);

            form.Bounds = new Rectangle(60, 50, 450, 350);
            form.Close();
            Assert.Equal((new Point(60, 50), new Size(450, 350)),
                (settings.GetValue<Point>("AS_MainFormLocation"), settings.GetValue<Size>("AS_MainFormSize")));
        });
    }
}
