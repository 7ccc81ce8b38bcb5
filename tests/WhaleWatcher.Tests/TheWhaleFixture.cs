using WhaleLibrary;
using Xunit;

namespace WhaleWatcher.Tests;

/// <summary>
/// Starts the library once as the program does: <see cref="TheWhale.Initialize"/> on a UI thread
/// that runs a message loop, so that frame ticks and UIProcess calls arrive there.
/// </summary>
public sealed class TheWhaleFixture : IDisposable
{
    private Control? control;

    public TheWhaleFixture()
    {
        using var ready = new ManualResetEventSlim();
        Exception? error = null;
        var thread = new Thread(() =>
        {
            try
            {
                control = new Control();
                control.CreateControl();
                _ = control.Handle;
                var engineSettings = new EngineSettingsBase();
                engineSettings.Reload();
                TheWhale.Initialize(new SettingsBase(), engineSettings);
            }
            catch (Exception ex)
            {
                error = ex;
            }
            ready.Set();
            if (error == null)
                Application.Run();
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.IsBackground = true;
        thread.Start();
        ready.Wait();
        if (error != null)
            throw error;
    }

    /// <summary>
    /// Runs the action on the UI thread and waits for it.
    /// </summary>
    public void Invoke(Action action) => control!.Invoke(action);

    /// <summary>
    /// Runs the action on the UI thread, answering each message box it opens; returns how many
    /// were opened.
    /// </summary>
    public int Answer(DialogResult answer, Action action)
    {
        var boxes = new HashSet<Form>();
        Invoke(() =>
        {
            using var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (_, __) =>
            {
                foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.Modal && boxes.Add(f)).ToList())
                    box.DialogResult = answer;
            };
            timer.Start();
            action();
        });
        return boxes.Count;
    }

    public void Dispose() => Invoke(() =>
    {
        TheWhale.Uninitialize();
        Application.ExitThread();
    });
}

[CollectionDefinition("TheWhale")]
public sealed class TheWhaleCollection : ICollectionFixture<TheWhaleFixture>
{
}
