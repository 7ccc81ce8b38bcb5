/*
 * Checks that the debug text model splits input into lines, marks each line with a prefix and a
 * direction sign, trims the list once it passes its maximum, and reports both additions and
 * clearing through its change event.
 */
using WhaleLibrary.ViewModel;
using Xunit;

namespace WhaleWatcher.Tests;

public class DebugViewModelTests
{
    [Fact]
    public void LinesAreSplitPrefixedAndTrimmedPastTheMaximum()
    {
        var model = new DebugViewModel { MaximumLineCount = 3, ShrinkLineCount = 2 };
        var events = new List<DebugTextEventArgs>();
        model.DebugTextChanged += (_, e) => events.Add(e);

        // The trailing newline leaves no empty third line, but the empty input two calls below
        // still adds one line. The false flag gives "<" and true gives ">".
        model.AddLine("usiok\r\nreadyok\n", "E", false);
        model.AddLine("go", "E", true);
        model.AddLine("", "E", true);
        model.AddLine("bestmove 7g7f", "E", false);

        Assert.Equal(new[] { "E< usiok", "E< readyok" }, events[0].AddedLines);
        // Trace: usiok, readyok and go make three lines, which is still within the maximum. Adding
        // the empty line makes four, so the list drops to two and keeps go and the empty line. The
        // bestmove line then brings it back to three.
        Assert.Equal(new[] { "E> go", "E> ", "E< bestmove 7g7f" }, model.Lines);

        model.Clear();
        Assert.Empty(model.Lines);
        Assert.True(events.Last().IsCleared);
    }
}
