/*
 * Exercises the broadcast design from several sides. A design is saved to a separate file and
 * loaded back, controls and dialog tabs write into the model they are bound to, and the design
 * window draws its frame and win-rate bar and redraws when the evaluation changes. The settings
 * dialog is also checked to pass nothing on until Apply. Tests share TheWhaleFixture through the
 * collection and run all UI work through fixture.Invoke. Each instance gets a fresh temporary
 * directory, so the design.config files and images a test writes never meet another test's.
 */
using System.Drawing.Imaging;
using WhaleLibrary;
using WhaleLibrary.Core;
using WhaleLibrary.Effect;
using WhaleWatcher.Model;
using WhaleWatcher.View.Control;
using WhaleWatcher.View.Dialog;
using WhaleWatcher.ViewModel;
using Xunit;

namespace WhaleWatcher.Tests;

/// <summary>
/// The broadcast design (its file, its dialog, its window) and the settings dialog.
/// </summary>
[Collection("TheWhale")]
public sealed class DesignTests : IDisposable
{
    private readonly TheWhaleFixture fixture;
    /// <summary>
    /// A GUID in the name gives every test instance its own directory.
    /// </summary>
    private readonly string dir = Path.Combine(Path.GetTempPath(), $"design-{Guid.NewGuid():N}");

    public DesignTests(TheWhaleFixture fixture)
    {
        this.fixture = fixture;
        // The directory must exist before NewDesign points a design at a file inside it.
        Directory.CreateDirectory(dir);
    }

    /// <summary>
    /// The recursive delete removes every file the test wrote, including any saved design.config.
    /// </summary>
    public void Dispose() => Directory.Delete(dir, true);

    /// <summary>
    /// A design as the program keeps it, loaded from its own (here missing) design.config.
    /// </summary>
    private DesignViewModel NewDesign()
    {
        // FileName is set before Reload, so the design reads from, and later saves to, the
        // temporary directory. Because no file exists there yet, the design starts from the values
        // a missing file yields.
        var design = new DesignViewModel { FileName = Path.Combine(dir, "design.config") };
        design.Reload();
        return design;
    }

    /// <summary>
    /// Walks the control tree depth first, each child before its own children, so queries reach
    /// controls nested in tab pages and group boxes.
    /// </summary>
    private static IEnumerable<Control> All(Control parent) =>
        parent.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

    /// <summary>
    /// Controls.Find searches all descendants by Name, and Single throws unless exactly one
    /// matches, so a renamed or duplicated control fails here.
    /// </summary>
    private static T Find<T>(Control parent, string name) where T : Control =>
        (T)parent.Controls.Find(name, true).Single();

    [Fact]
    public void DesignFileSavedAndLoadedBackRestoresTheDesignAndPadsAShortCandidateList()
    {
        var design = NewDesign();
        // The edits cover a rectangle, a point, a font's family, size and style, and a colour with
        // a non-opaque alpha, so each kind of setting is round-tripped.
        design.BoardRect!.X = 200;
        design.LastMovePos!.Y = 77;
        design.WinRateFont!.FontFamilyName = "Serif";
        design.WinRateFont.FontSize = 42.5f;
        design.WinRateFont.FontStyle = FontStyle.Italic;
        design.BlackWinRateTextColor = Color.FromArgb(200, 1, 2, 3);
        // Only two candidates are given, and the second borrows the first's look by ordinal.
        design.CandidateModelList = new() { new(1) { Header = "最善", TextPosY = 5, Color = Color.Red }, new(2) { UseSameAsOrdinal = 1 } };
        design.CandidateModelList[0].Font.FontSize = 20;

        var file = Path.Combine(dir, "layout.xml");
        design.Save(file);
        // The design file is written; the design's own store stays design.config.
        Assert.True(File.Exists(file));
        Assert.Equal(Path.Combine(dir, "design.config"), design.FileName);
        // Neither Reload on a missing file nor Save to another path created the design's own
        // store.
        Assert.False(File.Exists(design.FileName));

        // A fresh design loads the file, so no value can survive from the object that saved it.
        var loaded = NewDesign();
        loaded.Load(file);
        Assert.Equal(200, loaded.BoardRect!.X);
        // Height was never set, so 720 is the value the starting design carried into the file.
        Assert.Equal(720, loaded.BoardRect.Height);
        Assert.Equal(77, loaded.LastMovePos!.Y);
        Assert.Equal("Serif", loaded.WinRateFont!.FontFamilyName);
        Assert.Equal(42.5f, loaded.WinRateFont.FontSize);
        Assert.Equal(FontStyle.Italic, loaded.WinRateFont.FontStyle);
        // Colours are compared by ToArgb, because Color equality also compares whether a colour is
        // named, and a colour read back from a file need not match a named one.
        Assert.Equal(Color.FromArgb(200, 1, 2, 3).ToArgb(), loaded.BlackWinRateTextColor.ToArgb());

        // The two saved candidates come back, padded with empty entries to five.
        var list = loaded.CandidateModelList!;
        Assert.Equal(5, list.Count);
        // Ordinal 1 comes from the constructor argument, and the font size of 20 shows that nested
        // font settings are saved too.
        Assert.Equal(("最善", 1, 5, 20f), (list[0]!.Header, list[0].Ordinal, list[0].TextPosY, list[0].Font.FontSize));
        Assert.Equal(Color.Red.ToArgb(), list[0].Color.ToArgb());
        Assert.Equal(1, list[1]!.UseSameAsOrdinal);
        // The padding entries are null, not default candidates.
        Assert.All(list.Skip(2), Assert.Null);
        // Load reads the given file but leaves the design's own store where it was.
        Assert.Equal(Path.Combine(dir, "design.config"), loaded.FileName);

        // A file that is not a design file is refused, and the design stays.
        var kif = Path.Combine(dir, "record.kif");
        // This is a KIF record header line, valid text but no design.
        File.WriteAllText(kif, "手合割：平手\n");
        // ThrowsAny accepts any exception type, so the test fixes only that the load fails, not
        // how.
        Assert.ThrowsAny<Exception>(() => loaded.Load(kif));
        // The values loaded before the failed load are still in place.
        Assert.Equal(200, loaded.BoardRect.X);
    }

    [Fact]
    public void CandidateControlAndLastMoveTabChangeTheModelTheyAreBoundTo()
    {
        // The controls are created, edited and disposed on the UI thread the fixture runs.
        fixture.Invoke(() =>
        {
            using var control = new CandidateControl();
            var candidate = new CandidateModel(3);
            control.BindModel(candidate, 2);

            // Setting a control's value directly is enough, because the binding writes to the
            // candidate with no confirm step.
            Find<NumericUpDown>(control, "headerXNumericUpDown").Value = 321;
            Find<TextBox>(control, "headerTextBox").Text = "次善";
            Find<ComboBox>(control, "familyComboBox").Text = "Serif";
            // Style index 1 maps to Bold, as the assertion shows.
            Find<ComboBox>(control, "styleComboBox").SelectedIndex = 1;
            Assert.Equal((321, "次善", "Serif", FontStyle.Bold),
                (candidate.HeaderPosX, candidate.Header, candidate.Font.FontFamilyName, candidate.Font.FontStyle));

            // The third candidate may borrow the first's or the second's look; then its own is locked.
            var useSame = Find<ComboBox>(control, "useSameAsOrdinalComboBox");
            // For the third candidate the box offers three entries, and selecting index 2 sets
            // UseSameAsOrdinal to 2.
            Assert.Equal(3, useSame.Items.Count);
            useSame.SelectedIndex = 2;
            Assert.Equal(2, candidate.UseSameAsOrdinal);
            // While the candidate borrows another's look, its colour button and font control are
            // disabled.
            Assert.False(Find<Button>(control, "colorButton").Enabled);
            Assert.False(Find<FontControl>(control, "fontControl").Enabled);

            using var tab = new DesignSettingDialogLastMoveTab();
            var design = NewDesign();
            tab.BindModel(design);
            // The group box stays disabled until the show box is checked, as the assertion after
            // the edits confirms.
            Assert.False(Find<GroupBox>(tab, "settingGroupBox").Enabled);
            Find<CheckBox>(tab, "isShowCheckBox").Checked = true;
            Find<CheckBox>(tab, "isShowPrefixCheckBox").Checked = false;
            // The spin box accepts a value below zero, and it reaches LastMovePos unchanged.
            Find<NumericUpDown>(tab, "xNumericUpDown").Value = -5;
            Assert.Equal((true, false, -5), (design.IsShowLastMove, design.IsShowLastMovePrefix, design.LastMovePos!.X));
            Assert.True(Find<GroupBox>(tab, "settingGroupBox").Enabled);
        });
    }

    [Fact]
    public void DesignSettingDialogEditsEveryCandidateItHasAndSavesOnClose()
    {
        var design = NewDesign();
        // Saving two candidates and loading them back pads the list to five, three of them null.
        // The dialog must build controls only for the two real ones.
        design.CandidateModelList = new() { new(1), new(2) };
        var file = Path.Combine(dir, "short.xml");
        design.Save(file);
        design.Load(file);

        fixture.Invoke(() =>
        {
            var dialog = new DesignSettingDialog(design);
            Assert.Equal(2, All(dialog).OfType<CandidateControl>().Count());

            // The board page is found by its tab text, and the first spin box on it is taken to
            // drive BoardRect.X, so the assertion also pins that control order.
            var boardPage = All(dialog).OfType<TabPage>().Single(x => x.Text == "盤面");
            All(boardPage).OfType<NumericUpDown>().First().Value = 345;
            Assert.Equal(345, design.BoardRect!.X);

            // Closing the shown dialog is what saves. The design was loaded from short.xml but its
            // store is still design.config, so the fresh design below reads 345 from there.
            dialog.Show();
            dialog.Close();
        });
        var saved = NewDesign();
        Assert.Equal(345, saved.BoardRect!.X);
    }

    [Fact]
    public void DesignFormDrawsTheFrameAndTheWinRateBarAndRedrawsWhenTheEvaluationChanges()
    {
        // Writes a 16 by 9 PNG filled with one colour, used as the frame or the bar image.
        string Png(string name, Color color)
        {
            var path = Path.Combine(dir, name);
            using var bitmap = new Bitmap(16, 9);
            using (var g = Graphics.FromImage(bitmap))
                g.Clear(color);
            bitmap.Save(path, ImageFormat.Png);
            return path;
        }

        var design = NewDesign();
        design.FrameImagePath = Png("frame.png", Color.Red);
        design.WhiteBarImagePath = Png("bar.png", Color.Blue);
        // Turn images, board, win-rate value, cursor and candidates are all turned off, leaving
        // the frame and the bar as the only images set.
        design.BlackTurnImagePath = design.WhiteTurnImagePath = null;
        design.IsShowBoard = design.IsShowWinRateValue = design.IsShowCursor = false;
        design.CandidateModelList = new();

        // The main view model is shared, so its score is kept here and restored in the finally
        // block.
        var viewModel = TheWhale.MainViewModel;
        var oldScore = viewModel.EvaluationScore1;
        DesignForm form = null!;
        var paints = 0;
        // Renders the whole client area into a bitmap and samples the middle row at fraction x of
        // the width. For example, x = 0.75 on a 400-pixel-wide client reads column 300.
        Color At(double x)
        {
            using var bitmap = new Bitmap(form.ClientSize.Width, form.ClientSize.Height);
            form.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
            return bitmap.GetPixel((int)(x * bitmap.Width), bitmap.Height / 2);
        }

        fixture.Invoke(() =>
        {
            // The score is cleared before the form exists, so its first drawing shows the even
            // state.
            viewModel.EvaluationScore1 = null!;
            form = new DesignForm();
            form.SetDesignViewModel(design);
            // The paint count is written on the UI thread and read by the test thread, so it goes
            // through Interlocked and Volatile.
            form.Paint += (_, __) => Interlocked.Increment(ref paints);
            form.Show();
        });
        try
        {
            // Even: the white bar fills the right half of the frame.
            fixture.Invoke(() =>
            {
                Assert.Equal(Color.Red.ToArgb(), At(0.25).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), At(0.75).ToArgb());
            });

            // Black ahead by 1000 (about 84%): the bar shrinks to the right sixth, and the window
            // repaints on its own.
            Thread.Sleep(300);
            fixture.Invoke(() =>
            {
                // The count is reset on the UI thread just before the score changes, so any later
                // paint was caused by that change.
                paints = 0;
                viewModel.EvaluationScore1 = Score.CreateValue(Colour.Black, 1000);
            });
            // The wait runs outside Invoke so the UI thread stays free to repaint. It gives up
            // after three seconds.
            Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref paints) > 0, 3000));
            fixture.Invoke(() =>
            {
                // With the bar reduced to the right sixth, it begins near 0.83 of the width. The
                // 0.75 sample now falls on the frame and the 0.95 sample on the bar.
                Assert.Equal(Color.Red.ToArgb(), At(0.75).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), At(0.95).ToArgb());
            });
        }
        finally
        {
            fixture.Invoke(() =>
            {
                // Runs even when an assertion failed, so the window is closed and the shared score
                // put back.
                form.Close();
                viewModel.EvaluationScore1 = oldScore;
            });
        }
    }

    [Fact]
    public void SettingChangedInTheSettingDialogReachesTheSettingsAndTheEffectManagerOnOk()
    {
        var settings = TheWhale.Settings;
        // These shared settings are kept so the finally block can restore them.
        var (oldFile, oldFlag, oldVolume) = (settings.FileName, settings.EF_EffectFlag, settings.SE_SoundVolume);
        // The store is redirected so that the save done by Apply writes into the temporary
        // directory.
        settings.FileName = Path.Combine(dir, "settings.config");
        settings.EF_EffectFlag = EffectFlags.Default;
        try
        {
            // The manager watches the same settings object the dialog's Apply writes to.
            var manager = new EffectManager(settings);
            var changed = new List<string?>();
            manager.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

            fixture.Invoke(() =>
            {
                var viewModel = new SettingDialogViewModel();
                using var dialog = new SettingDialog(viewModel);
                // The box is found by its label text, and it starts checked because the default
                // flags include Move.
                var check = All(dialog).OfType<CheckBox>().Single(x => x.Text == "駒を動かしたとき");
                Assert.True(check.Checked);
                check.Checked = false;
                viewModel.SE_SoundVolume = 12;
                // Unchecking clears only the Move bit, and only in the view model's copy of the
                // flags.
                Assert.Equal(EffectFlags.Default & ~EffectFlags.Move, viewModel.EF_EffectFlag);

                // Nothing reaches the settings before OK.
                Assert.True(manager.UseMoveEffect);
                Assert.Empty(changed);
                viewModel.Apply();
            });

            // After Apply the manager follows the new flags: the move effect is off while the
            // castle effect stays on.
            Assert.False(manager.UseMoveEffect);
            Assert.True(manager.UseCastleEffect);
            Assert.Contains(nameof(EffectManager.UseMoveEffect), changed);
            Assert.Equal(12, settings.SE_SoundVolume);
            // Reading the file back with a separate settings object shows that Apply saved as well
            // as applied.
            var saved = new SettingsBase { FileName = settings.FileName };
            saved.Reload();
            Assert.Equal((EffectFlags.Default & ~EffectFlags.Move, 12), (saved.EF_EffectFlag, saved.SE_SoundVolume));
        }
        finally
        {
            // The store path is put back last.
            settings.EF_EffectFlag = oldFlag;
            settings.SE_SoundVolume = oldVolume;
            settings.FileName = oldFile;
        }
    }
}
