/*
 * Loads, steps, copies, pastes and saves records through LibCommands, and checks the dialog model
 * that edits the engine list. The constructor snapshots the shown root and current node, a copy of
 * the header, the represented file path and the edit mode. Dispose writes all of them back on the
 * UI thread, so each test can replace the shared tree freely. Load writes the sample record to a
 * per-instance temporary file in Shift_JIS and opens it without a save prompt.
 */
using Ragnarok;
using WhaleLibrary;
using WhaleLibrary.Command;
using WhaleLibrary.File;
using WhaleLibrary.File.Csa;
using WhaleLibrary.Model;
using WhaleLibrary.Usi;
using WhaleLibrary.ViewModel;
using Xunit;

namespace WhaleWatcher.Tests;

/// <summary>
/// The library's menu commands, run on the UI thread as a menu click runs them, on the record
/// tree that <see cref="TheWhale"/> shows. Each test puts the tree, its header (and so the player
/// name settings), the file path and the edit mode back.
/// </summary>
[Collection("TheWhale")]
public sealed class LibCommandsTests : IDisposable
{
    private const string Kif = @"先手：先手太郎
後手：後手花子
手合割：平手
手数----指手---------消費時間--
   1 ７六歩(77)   ( 0:16/00:00:16)
   2 ３四歩(33)   ( 0:05/00:00:05)
   3 ２二角成(88) ( 1:02/00:01:18)
*角交換
   4 同　銀(31)   ( 0:03/00:00:08)
";

    private readonly TheWhaleFixture fixture;
    private readonly MoveNode root;
    private readonly MoveNode curr;
    /// <summary>
    /// A separate header receives a copy, because loads overwrite the tree's header in place.
    /// </summary>
    private readonly Header header = new Header();
    private readonly string filePath;
    private readonly EditMode editMode;
    /// <summary>
    /// A GUID gives each test instance its own record file.
    /// </summary>
    private readonly string path = Path.Combine(Path.GetTempPath(), $"record-{Guid.NewGuid():N}.kif");

    public LibCommandsTests(TheWhaleFixture fixture)
    {
        this.fixture = fixture;
        var tree = TheWhale.NodeTree;
        (root, curr) = (tree.RootNode!, tree.CurrNode!);
        // The header is copied entry by entry now, so later loads cannot change the snapshot.
        header.Overwrite(tree.Header);
        (filePath, editMode) = (TheWhale.MainViewModel.RepresentFilePath, TheWhale.MainViewModel.EditMode);
    }

    public void Dispose()
    {
        fixture.Invoke(() =>
        {
            var tree = TheWhale.NodeTree;
            // The header goes back first, then the root and the current node within it, then the
            // path and the edit mode.
            tree.Header.Overwrite(header);
            tree.SetRootNode(root);
            tree.SetCurrNode(curr);
            TheWhale.MainViewModel.RepresentFilePath = filePath;
            TheWhale.MainViewModel.EditMode = editMode;
        });
        // File.Delete does not throw when the file was never written.
        File.Delete(path);
    }

    /// <summary>
    /// Loads the record as the open-file command does once its save prompt has passed.
    /// </summary>
    private void Load()
    {
        File.WriteAllBytes(path, Util.SJisEncoding.GetBytes(Kif));
        // Skipping the prompt here keeps the test from waiting on a dialog.
        fixture.Invoke(() => LibCommands.LoadKifu(path, askForSave: false));
    }

    [Fact]
    public void LoadKifuFillsTheShownTreeShowsItsLastMoveAndKeepsThePath()
    {
        Load();

        var tree = TheWhale.NodeTree;
        var main = tree.VisitSelectedNodes().Where(e => e.Move != null).Select(e => e.Move!.ToCsa());
        Assert.Equal(new[] { "+7776FU", "-3334FU", "+8822UM", "-3122GI" }, main);
        Assert.Equal(("先手太郎", "後手花子"), (tree.Header.BlackName, tree.Header.WhiteName));
        // Loading copies the black player's name from the header into the settings.
        Assert.Equal("先手太郎", TheWhale.Settings.AS_BlackPlayerName);
        // After loading, the current node is the last move, move 4.
        Assert.Equal(4, tree.MoveCount);
        Assert.Equal(path, TheWhale.MainViewModel.RepresentFilePath);
    }

    [Fact]
    public void TheRecordAndItsPathStayWhenTheSavePromptOrSaveAsIsCancelled()
    {
        Load();
        var dropped = Path.Combine(Path.GetTempPath(), $"dropped-{Guid.NewGuid():N}.kif");
        File.Copy(path, dropped);
        try
        {
            // A dropped file is loaded with the save prompt; cancelled, the open record stays the overwrite target.
            Assert.Equal(1, fixture.Answer(DialogResult.Cancel, () => LibCommands.LoadKifu(dropped)));
            Assert.Equal(path, TheWhale.MainViewModel.RepresentFilePath);

            // Yes to the prompt, then no file chosen in Save As: the caller keeps the record.
            var proceed = true;
            Assert.Equal(2, fixture.Answer(DialogResult.Yes, () => proceed = LibCommands.AskForSave()));
            Assert.False(proceed);
        }
        finally
        {
            File.Delete(dropped);
        }
    }

    [Fact]
    public void StepCommandsMoveTheCurrentNodeOnlyInPlayMode()
    {
        Load();
        var counts = new List<int>();
        fixture.Invoke(() =>
        {
            var tree = TheWhale.NodeTree;
            // In the restored edit mode undo does nothing, so the count stays at 4. Trace in play
            // mode: two undos give 2, redo gives 3, last gives 4, and redo at the end stays 4.
            LibCommands.MoveUndo.Execute(null);
            counts.Add(tree.MoveCount);

            TheWhale.MainViewModel.EditMode = EditMode.Play;
            LibCommands.MoveUndo.Execute(null);
            LibCommands.MoveUndo.Execute(null);
            counts.Add(tree.MoveCount);
            LibCommands.MoveRedo.Execute(null);
            counts.Add(tree.MoveCount);
            LibCommands.GotoLastState.Execute(null);
            counts.Add(tree.MoveCount);
            LibCommands.MoveRedo.Execute(null);
            counts.Add(tree.MoveCount);
        });

        Assert.Equal(new[] { 4, 2, 3, 4, 4 }, counts);
    }

    [Fact]
    public void CopyCommandsPutTheRecordAsCsaAndThePositionAsBodOnTheClipboard()
    {
        Load();
        string csa = "", bod = "";
        fixture.Invoke(() =>
        {
            // The clipboard is written and read on the UI thread, which the Windows clipboard
            // requires.
            LibCommands.CopyKifuAsCsa.Execute(null);
            csa = Clipboard.GetText();
            LibCommands.CopyBoardAsKif.Execute(null);
            bod = Clipboard.GetText();
        });

        Assert.Contains("N+先手太郎", csa);
        Assert.Contains("+7776FU", csa);
        Assert.Contains("-3122GI", csa);
        // After the exchange each side holds a bishop, white's silver has left 31, and black is to
        // move.
        Assert.Contains("後手の持駒：角", bod);
        Assert.Contains("先手の持駒：角", bod);
        Assert.Contains("|v香v桂v銀v金v玉v金 ・v桂v香|一", bod);
        Assert.EndsWith("先手番" + Environment.NewLine, bod);
    }

    [Fact]
    public void PasteKifuReadsAJapaneseRecordFromTheClipboard()
    {
        fixture.Invoke(() =>
        {
            // A fresh tree whose header has an event name shows that pasting replaces the header
            // rather than merging into it.
            LibCommands.SetTree(new MoveNodeTree(), askForSave: false);
            TheWhale.NodeTree.Header["EventName"] = "検証戦";
            Clipboard.SetText(Kif);
            LibCommands.PasteKifu.Execute(null);
        });

        var tree = TheWhale.NodeTree;
        Assert.Equal(("先手太郎", "後手花子"), (tree.Header.BlackName, tree.Header.WhiteName));
        Assert.DoesNotContain("EventName", tree.Header.Keys);
        Assert.Equal(4, tree.VisitSelectedNodes().Count(e => e.Move != null));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void CopiedKifKeepsTheCommentsOnlyWhenTheSettingSaysSo(bool include)
    {
        Load();
        var settings = TheWhale.Settings;
        string kif = "";
        fixture.Invoke(() =>
        {
            // The setting is restored inside the same Invoke, before any assertion can fail.
            settings.KI_IncludeKifuComment = include;
            try
            {
                LibCommands.CopyKifuAsKif.Execute(null);
                kif = Clipboard.GetText();
            }
            finally
            {
                settings.KI_IncludeKifuComment = true;
            }
        });

        Assert.Contains("２二角成(88)", kif);
        // Leaving the comments out affects only the copied text; the tree itself keeps the
        // comment.
        Assert.Equal(include, kif.Contains("*角交換"));
        Assert.Single(TheWhale.NodeTree.VisitNodes(), e => e.CommentList.Contains("角交換"));
    }

    [Fact]
    public void SaveFileOverwritesTheLoadedFileInShiftJis()
    {
        Load();
        // The file is emptied first, so the content read back can only have come from SaveFile
        // writing to the loaded path.
        File.WriteAllText(path, "");

        fixture.Invoke(() => LibCommands.SaveFile.Execute(null));

        var text = Util.SJisEncoding.GetString(File.ReadAllBytes(path));
        Assert.Contains("先手：先手太郎", text);
        Assert.Contains("同　銀(31)", text);
        // Reading the saved file back shows that it is a complete record, not just containing the
        // right text.
        var saved = KifuReader.Load(path);
        Assert.Equal(4, saved.VisitSelectedNodes().Count(e => e.Move != null));
    }

    [Fact]
    public void EngineListDialogModelAddsAndRemovesAnEngineAndTheListSurvivesAReload()
    {
        var model = new EngineListDialogModel(TheWhale.EngineListModel);
        var count = model.EngineDataList.Count;
        // A fresh settings object is reloaded, so only what was saved to disk is seen.
        List<UsiEngineData> Reload()
        {
            var settings = new EngineSettingsBase();
            settings.Reload();
            return settings.EngineDataList;
        }

        // Only the program path is given; the name and the MultiPV option checked below were not
        // supplied here.
        model.AddEngine(new UsiConnectData("/usr/games/fairy-stockfish"));
        var added = model.EngineDataList.Last();
        try
        {
            Assert.Equal(count + 1, model.EngineDataList.Count);
            Assert.StartsWith("Fairy-Stockfish", added.Name);
            var saved = Assert.Single(Reload(), e => e.Id == added.Id);
            Assert.Equal("/usr/games/fairy-stockfish", saved.ConnectData.ExeFilePath);
            Assert.Contains(saved.OptionList, e => e.Name == "MultiPV");
        }
        finally
        {
            // Removal runs in finally, so a failed assertion does not leave the engine in the
            // saved list.
            model.RemoveEngine(model.EngineDataList.IndexOf(added));
        }

        Assert.Equal(count, model.EngineDataList.Count);
        // The removal was saved too, since a reload no longer finds the engine's Id.
        Assert.DoesNotContain(Reload(), e => e.Id == added.Id);
    }
}
