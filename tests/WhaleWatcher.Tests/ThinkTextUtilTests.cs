/*
 * Checks the display texts ThinkTextUtil builds from search results. A value becomes a phrase
 * naming the side ahead, with the number in full-width brackets. A mate names the winner and the
 * move count when it is known. Bounds become "--", "++" or nothing. Node counts switch to 万 and 億
 * units with one decimal, and a zero-based index becomes a rank word.
 */
using WhaleLibrary.Core;
using WhaleLibrary.ViewModel;
using Xunit;

namespace WhaleWatcher.Tests;

public class ThinkTextUtilTests
{
    [Theory]
    [InlineData(100, "互角（100）")]
    [InlineData(500, "先手有利（500）")]
    [InlineData(-1000, "後手優勢（-1000）")]
    [InlineData(-1600, "後手勝勢（-1600）")]
    public void ValueScoresNameTheSideAhead(int value, string expected)
    {
        // The values are from Black's view. The cases place 100 in the even band and -1600 past
        // the band that holds -1000.
        Assert.Equal(expected, ThinkTextUtil.ScoreToText(Score.CreateValue(Colour.Black, value)));
    }

    [Fact]
    public void MateScoresNameTheWinnerAndTheMoveCount()
    {
        // White's "mated in 5" is Black's win; an unknown count leaves the number out.
        Assert.Equal("先手勝ち（5手詰み）", ThinkTextUtil.ScoreToText(Score.ParseMate("-5", Colour.White, ScoreBound.Exact)!.Absolute));
        Assert.Equal("後手勝ち（詰み）", ThinkTextUtil.ScoreToText(Score.ParseMate("+", Colour.White, ScoreBound.Exact)!.Absolute));
    }

    [Fact]
    public void BoundsNodesAndRanksBecomeShortTexts()
    {
        Assert.Equal("--", ThinkTextUtil.BoundToText(ScoreBound.Upper));
        Assert.Equal("++", ThinkTextUtil.BoundToText(ScoreBound.Lower));
        Assert.Equal("", ThinkTextUtil.BoundToText(ScoreBound.Exact));

        // Below ten thousand the count is written unchanged.
        Assert.Equal("9999", ThinkTextUtil.NodesToText(9999));
        // 123456 / 10,000 = 12.3456, shown with one decimal as 12.3万.
        Assert.Equal("12.3万", ThinkTextUtil.NodesToText(123456));
        Assert.Equal("2.5億", ThinkTextUtil.NodesToText(250000000));

        Assert.Equal("最善手", ThinkTextUtil.IndexToRank(0));
        Assert.Equal("次善手", ThinkTextUtil.IndexToRank(1));
        Assert.Equal("三番手", ThinkTextUtil.IndexToRank(2));
        // The rank word is built from index + 1 from the third rank on, so 11 gives 十二番手.
        Assert.Equal("十二番手", ThinkTextUtil.IndexToRank(11));
    }
}
