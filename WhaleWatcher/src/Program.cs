/*
 * Starts the app. It loads the three settings stores, hands them to the shared TheWhale and TheApp
 * objects, enters the idle mode, runs the main form's message loop, and on exit shuts TheWhale
 * down and saves the settings.
 */
using System;
using System.Windows.Forms;
using WhaleLibrary;
using WhaleWatcher.AppModes;
using WhaleWatcher.View;
using WhaleWatcher.ViewModel;

namespace WhaleWatcher
{
    /// <summary>
    /// プログラムの開始点です。
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // 設定ファイルの読み込み
            var settings = new Settings();
            settings.Reload();
            var engineSettings = new EngineSettingsBase();
            // Each store is reloaded before TheWhale.Initialize receives it.
            engineSettings.Reload();
            var designViewModel = new DesignViewModel();
            designViewModel.Reload();

            TheWhale.Initialize(settings, engineSettings);
            TheApp.Settings = settings;
            TheApp.AppModeViewModel = new AppModeViewModel();
            TheApp.DesignViewModel = designViewModel;

            // モードなしの状態から始めます。
            AppMode.NextMode(null, false);

            // Blocks until the main form closes; only then are the settings saved, so changes made
            // during the session are kept.
            Application.Run(new MainForm(TheWhale.MainViewModel, TheWhale.NodeTree, TheWhale.TimeManager, TheWhale.SoundManager));

            TheWhale.Uninitialize();
            settings.Save();
            engineSettings.Save();
            designViewModel.Save();
        }
    }
}
