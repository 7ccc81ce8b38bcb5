using WhaleLibrary;
using WhaleLibrary.ViewModel;
using Xunit;

namespace WhaleWatcher.Tests;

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
