/*
 * Checks the shared clock and the spoken sounds. The xunit collection makes these tests share
 * TheWhale's TimeManager, settings, node tree and sound manager, so they run one after another and
 * the constructor resets the clock before each test. Clock tests start thinking at a time in the
 * past, so elapsed time exists without waiting. Sound tests play with a sound set that has no
 * files and read the wav names back from the log, which shows what would have been spoken and in
 * what order.
 */
using System.Reflection;
using System.Text.RegularExpressions;
using WhaleLibrary;
using WhaleLibrary.Core;
using WhaleLibrary.Effect;
using WhaleLibrary.Model;
using WhaleLibrary.Usi;
using Xunit;

namespace WhaleWatcher.Tests;

[Collection("TheWhale")]
public class TimeSoundTests
{
    /// <summary>
    /// The application-wide time manager, shared with every test in the collection.
    /// </summary>
    private readonly TimeManager time = TheWhale.TimeManager;
    private readonly TheWhaleFixture fixture;

    public TimeSoundTests(TheWhaleFixture fixture)
    {
        this.fixture = fixture;
        // Stops any clock a previous test left running before the next one starts.
        time.StopThinkingTime();
        // Clears the break periods, so only the test that sets them has time taken off.
        time.BreakTimePeriods = new List<TimePeriod>();
    }

    private static TimeSpan S(double seconds) => TimeSpan.FromSeconds(seconds);

    /// <summary>
    /// Polls up to 100 times at 20 ms, about two seconds, then fails if the condition still does
    /// not hold.
    /// </summary>
    private static void WaitUntil(Func<bool> condition)
    {
        for (var i = 0; i < 100 && !condition(); i++) Thread.Sleep(20);
        Assert.True(condition());
    }

    /// <summary>
    /// 音声ファイルのないSEセットで鳴らし、ログに残った読みを順に返します。
    /// </summary>
    private static List<string> Played(Action play, SoundFlags flags = SoundFlags.Default)
    {
        var settings = TheWhale.Settings;
        // A unique set title, so the log lines matched later can come only from this call.
        var set = "test-" + Guid.NewGuid().ToString("N");
        settings.SE_SoundSetTitle = set;
        settings.SE_SoundFlags = flags;
        try
        {
            play();
        }
        finally
        {
            // Restores the settings even when play throws, because later tests share them.
            settings.SE_SoundSetTitle = "東北ずん子";
            settings.SE_SoundFlags = SoundFlags.Default;
        }
        // The log is looked for in "logs" beside the entry assembly, falling back to the base
        // directory.
        var dir = Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location) ?? AppDomain.CurrentDomain.BaseDirectory;
        var log = File.ReadAllText(Path.Combine(dir, "logs", "log.txt"));
        // Captures the path part between the set title and ".wav:", which is the word that was
        // spoken.
        return Regex.Matches(log, Regex.Escape(set) + @"[/\\](.+?)\.wav:").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
    }

    [Fact]
    public void AllotedTimeRunsOutIntoByoyomiAndThenTimesOut()
    {
        // 持ち時間1秒、秒読み3秒。対局モードと同じく、指した後の残り時間で時間切れを調べる。
        time.InitThinkTime(Colour.Black, S(1), S(3), null, 0.1, UsiEngineType.Player);
        var black = time.GetTimeData(Colour.Black);

        // Started 1.5 s ago with 1 s allotted, so the clock is already half a second into byoyomi.
        time.StartThinkingTime(Colour.Black, DateTime.Now - S(1.5));
        WaitUntil(() => time.IsBlackByoyomi);
        time.StopThinkingTime();
        // After stopping, the byoyomi is full again at 3 s and the allotted time is used up.
        Assert.Equal(S(3), black.GetRemainingTime());
        Assert.Equal((S(0), S(3), S(2.9)), (black.GetAllotedRemainingTime(), time.BlackRemainingTime, black.GetByoyomiTime(true)));

        // 3.5 s is longer than the 3 s byoyomi, so the move comes too late. The displayed
        // remaining time is held at zero instead of going negative.
        time.StartThinkingTime(Colour.Black, DateTime.Now - S(3.5));
        time.StopThinkingTime();
        Assert.True(black.GetRemainingTime() <= TimeSpan.Zero);
        Assert.Equal(TimeSpan.Zero, time.BlackRemainingTime);
    }

    [Fact]
    public void ServerThinkTimeWithinAllotedLeavesByoyomi()
    {
        // CSA対局はサーバーの消費時間で止める。時計が秒読みに入っていても、その時間が持ち時間の内なら持ち時間に戻る。
        time.InitThinkTime(Colour.White, S(10), S(10), null, 1.0, UsiEngineType.Computer);
        // Started 10.5 s ago with 10 s allotted, so the clock has entered byoyomi before it is
        // stopped.
        time.StartThinkingTime(Colour.White, DateTime.Now - S(10.5));
        WaitUntil(() => time.IsWhiteByoyomi);
        // The server's 9 s is inside the 10 s allotted, so 10 − 9 = 1 s remains and byoyomi is
        // left.
        time.StopThinkingTime(S(9));
        Assert.False(time.IsWhiteByoyomi);
        Assert.Equal((S(9), S(1)), (time.LastThinkTime, time.WhiteRemainingTime));
    }

    [Fact]
    public void BreakPeriodsAreTakenOffTheThinkTime()
    {
        // 5分前に考え始めた。その1分前から1分後まで、3分後から4分後までが休憩で、10分後からの休憩はまだ先。
        var start = DateTime.Now - TimeSpan.FromMinutes(5);
        time.InitThinkTime(Colour.Black, TimeSpan.FromHours(1), TimeSpan.FromMinutes(1));
        // The breaks are given in minutes from the start. (-1,1) takes 1 minute off, (3,4) takes 1
        // more, and (10,20) has not begun.
        time.BreakTimePeriods = new[] { (-1, 1), (3, 4), (10, 20) }
            .Select(p => new TimePeriod(start.AddMinutes(p.Item1), start.AddMinutes(p.Item2))).ToList();
        time.StartThinkingTime(Colour.Black, start);
        time.StopThinkingTime();
        // 5 minutes minus 2 minutes of breaks gives 3 minutes; 60 − 3 leaves 57.
        Assert.Equal(TimeSpan.FromMinutes(3), time.LastThinkTime);
        Assert.Equal(TimeSpan.FromMinutes(57), time.BlackRemainingTime);
    }

    [Theory]
    [InlineData(3, "先手 2 2 角 成")] // ▲２二角成: 角を取って成る
    [InlineData(4, "後手 同 銀")] // △同銀: 取り返す
    public void MoveIsReadOutFromTheSoundSet(int count, string expected)
    {
        // The bishop's third move captures on 22 and promotes, and the silver's fourth move
        // recaptures there, so it is read with 同.
        var moves = new[]
        {
            Move.CreateMove(Piece.Pawn, Square.SQ77, Square.SQ76, false),
            Move.CreateMove(PieceUtil.With(Piece.Pawn, Colour.White), Square.SQ33, Square.SQ34, false),
            Move.CreateMove(Piece.Bishop, Square.SQ88, Square.SQ22, true),
            Move.CreateMove(PieceUtil.With(Piece.Silver, Colour.White), Square.SQ31, Square.SQ22, false),
        };
        // 表示中の棋譜を一手ずつ進めたときに、その手が読み上げられます。
        var tree = TheWhale.NodeTree;
        var (root, curr) = (tree.RootNode!, tree.CurrNode!);
        try
        {
            // Runs on the application's thread through the fixture, since the tree is shared
            // application state.
            fixture.Invoke(() => tree.SetRootBoard(new Board()));
            Assert.All(moves, move => fixture.Invoke(() => Assert.True(tree.DoMove(move))));
            // Places the current node one move before the move under test, so Redo plays exactly
            // that move.
            fixture.Invoke(() => tree.SetNodeListIndex(count - 1));

            Assert.Equal(expected.Split(' '), Played(() => fixture.Invoke(() => tree.Redo())));
            fixture.Invoke(() => tree.Undo());
            // With only countdown sounds enabled, the same move is not read out.
            Assert.Empty(Played(() => fixture.Invoke(() => tree.Redo()), SoundFlags.Countdown));
        }
        finally
        {
            // Puts the shared tree back the way it was, even if an assertion failed.
            fixture.Invoke(() => { tree.SetRootNode(root); tree.SetCurrNode(curr); });
        }
    }

    [Fact]
    public void ByoyomiCountdownReadsEachSecondOnce()
    {
        // 持ち時間0、秒読み10秒。秒読みに入った次の刻みで残り8秒を読み、同じ秒は2度読まない。
        time.InitThinkTime(Colour.Black, TimeSpan.Zero, S(10), null, 0.1, UsiEngineType.Player);
        var words = Played(() =>
        {
            // Started 1.05 s ago, so 8.95 s remain and the first word read is 8.
            time.StartThinkingTime(Colour.Black, DateTime.Now - S(1.05));
            Thread.Sleep(500);
            time.StopThinkingTime();
        });
        Assert.Equal("8", words.FirstOrDefault());
        // The list must have no repeats, which is what "each second once" means.
        Assert.Equal(words.Distinct(), words);
    }

    [Theory]
    [InlineData(UsiEngineType.Null, true, 10, SoundFlags.Default, "10")]
    [InlineData(UsiEngineType.Computer, true, 5, SoundFlags.Default, "")]
    [InlineData(UsiEngineType.Player, false, 5, SoundFlags.Default, "")]
    [InlineData(UsiEngineType.Player, true, 11, SoundFlags.Default, "")]
    [InlineData(UsiEngineType.Player, true, 5, SoundFlags.Move, "")]
    public void CountdownIsReadOnlyInTheLastSecondsOfAPerson(UsiEngineType type, bool isLastTime, int seconds, SoundFlags flags, string expected)
    {
        var sound = TheWhale.SoundManager;
        // Forgets the counts already read, so an earlier test cannot silence this one.
        sound.ClearCountdownSE();
        // The cases show the countdown is read only with the last-time flag, at 10 seconds or
        // fewer, with countdown sounds on, and not for a computer side.
        Assert.Equal(expected, string.Join(" ", Played(() => sound.PlayCountdownSE(Colour.White, type, seconds, isLastTime), flags)));
    }
}
