using WhaleLibrary;
using WhaleLibrary.Effect;
using WhaleLibrary.ViewModel;
using Xunit;

namespace WhaleWatcher.Tests;

public class SettingsTests
{
    [Fact]
    public void UnsetValuesComeFromTheDefaultValueAttributes()
    {
        var settings = new SettingsBase();
        var changed = new List<string?>();
        settings.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

        Assert.Equal(Color.FromArgb(255, 255, 255, 255), settings.BG_BackColor);
        Assert.Equal(EffectFlags.Default, settings.EF_EffectFlag);
        Assert.Equal(ThinkColumnTypes.AnalyzeDefault, settings.AS_AnalyzeVisibleColumns);
        Assert.Equal(0.7, settings.IM_BoardOpacity);
        Assert.Equal("先手", settings.AS_BlackPlayerName);
        Assert.Null(settings.BG_BackgroundImagePath);

        // Setting the default again is no change; another value is.
        settings.AS_BlackPlayerName = "先手";
        settings.AS_BlackPlayerName = "羽生";
        Assert.Equal(new[] { nameof(SettingsBase.AS_BlackPlayerName) }, changed);
    }

    [Fact]
    public void SavedValuesComeBackAfterReload()
    {
        var path = Path.Combine(Path.GetTempPath(), $"settings-{Guid.NewGuid():N}.config");
        try
        {
            var settings = new SettingsBase { FileName = path };
            settings.AS_BlackPlayerName = "羽生";
            settings.BG_BackColor = Color.FromArgb(128, 10, 20, 30);
            settings.EF_EffectFlag = EffectFlags.Move | EffectFlags.Castle;
            settings.SetValue("WD_DialogPosition", new Point(12, 34));
            settings.SetValue("WD_Font", new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold));
            settings.Save();

            // Reload discards what was not saved and tells bindings about it.
            settings.SE_SoundVolume = 90;
            var changed = new List<string?>();
            settings.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
            settings.Reload();
            Assert.Equal(50, settings.SE_SoundVolume);
            Assert.Contains(nameof(SettingsBase.SE_SoundVolume), changed);

            var loaded = new SettingsBase { FileName = path };
            loaded.Reload();
            Assert.Equal("羽生", loaded.AS_BlackPlayerName);
            Assert.Equal(Color.FromArgb(128, 10, 20, 30), loaded.BG_BackColor);
            Assert.Equal(EffectFlags.Move | EffectFlags.Castle, loaded.EF_EffectFlag);
            Assert.Equal(new Point(12, 34), loaded.GetValue<Point>("WD_DialogPosition"));
            Assert.Equal(FontStyle.Bold, loaded.GetValue<Font>("WD_Font").Style);
            Assert.Equal("後手", loaded.AS_WhitePlayerName);
        }
        finally
        {
            File.Delete(path);
        }
    }
}

public class MoveArrowViewModelTests
{
    [Fact]
    public void ArrowVisibilityFollowsTheSettingAcrossModels()
    {
        var settings = new SettingsBase();
        var model = new MoveArrowViewModel(settings) { CanArrowVisibleMode = true };
        var changed = new List<string?>();
        model.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

        // The setting changes on the settings object; the view model re-raises both of its
        // dependent properties, the second through the first.
        settings.AS_UseArrowVisible = !settings.AS_UseArrowVisible;
        Assert.Contains(nameof(MoveArrowViewModel.UseArrowVisible), changed);
        Assert.Contains(nameof(MoveArrowViewModel.IsArrowVisible), changed);
        Assert.Equal(settings.AS_UseArrowVisible, model.IsArrowVisible);

        changed.Clear();
        model.CanArrowVisibleMode = false;
        Assert.Contains(nameof(MoveArrowViewModel.IsArrowVisible), changed);
        Assert.False(model.IsArrowVisible);
    }
}
