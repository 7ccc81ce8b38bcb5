/*
 * Shows a modal dialog that collects the watch-mode settings (kifu source, polling interval, three
 * option flags) and the analysis engine choices, pre-filled from the view model. On OK it checks
 * that no engine slot is null, that the source is not blank and that the interval is at least 1,
 * then writes everything into the shared settings and saves them. A failed check sets DialogResult
 * to None, so the dialog stays open. Cancelling, or closing with any result other than OK, reloads
 * the settings and disconnects the engines.
 */
using Ragnarok;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace WhaleWatcher.View.Dialog;

/// <summary>
/// 観戦ダイアログ。
/// </summary>
public partial class WatchDialog : Form
{
    #region -Fields-
    /// <summary>
    /// Taken from the model; OK writes and saves it, cancel reloads it.
    /// </summary>
    readonly Settings settings;
    /// <summary>
    /// Set once OK's save or cancel's cleanup succeeds; after that both handlers return at once, so
    /// closing after the cancel button does not reload and disconnect a second time.
    /// </summary>
    bool processed = false;
    #endregion -Fields-

    #region Constructors
    /// <summary>
    /// 通常のコンストラクタです。
    /// </summary>
    public WatchDialog(ViewModel.WatchDialogViewModel model)
    {
        if (model == null)
            throw new ArgumentNullException(nameof(model));
        InitializeComponent();

        WhaleLibrary.View.ViewUtil.InitializeForm(this);

        // The "WD_" prefix must match the one okButton_Click uses to build the engine setting
        // keys.
        this.enginesControl.Init(model, "WD_");
        this.settings = model.Settings;

        this.selectWatchUrlButton.Click += SelectWatchUrlButton_Click;

        this.watchUrlTextBox.Text = model.KifuUrl;
        // The model value is clamped to the 1–600 range because NumericUpDown rejects a Value
        // outside it; for example 0 becomes 1 and 900 becomes 600.
        this.watchIntervalUpDown.Value = Ragnarok.MathEx.MathUtil.Between(
            this.watchIntervalUpDown.Minimum, this.watchIntervalUpDown.Maximum, model.WatchIntervalSeconds);
        this.initAtStartCheckBox.Checked = model.IsInitKifuAtStart;
        this.analyzeIsLatestOnlyCheckBox.Checked = model.IsAnalyzeLatestOnly;
        this.watchAutoEndCheckBox.Checked = model.IsModeAutoEnd;
        // The text box is stretched to the right edge of the live-kifu button, which is then
        // hidden, so it fills that gap.
        this.watchUrlTextBox.Width = this.selectLiveKifuButton.Right - this.watchUrlTextBox.Left;
        this.selectLiveKifuButton.Visible = false;

        // A saved position of (0,0) counts as "none", and the default start position is kept.
        if (settings.WD_DialogPosition != new System.Drawing.Point(0, 0))
        {
            this.StartPosition = FormStartPosition.Manual;
            this.Location = settings.WD_DialogPosition;
        }

        Ragnarok.Log.Info("WatchDialog initialized");
    }
    #endregion Constructors

    #region -Properties-
    public List<WhaleLibrary.Usi.UsiEngine?> EngineList
    {
        get { return enginesControl.EngineList; }
    }
    #endregion Properties

    #region -Form event handler-
    void SelectWatchUrlButton_Click(object? sender, EventArgs e)
    {
        try
        {
            using var d = new OpenFileDialog()
            {
                DefaultExt = ".kif",
                Title = "棋譜ファイルの選択",
                Multiselect = false,
                RestoreDirectory = false,
                Filter = "Kif Files(*.kif,*.ki,*.csa)|*.kif;*.ki2;*.csa|All files (*.*)|*.*",
                FilterIndex = 0,
                DereferenceLinks = false,
            };
            if (d.ShowDialog() != DialogResult.OK) return;
            this.watchUrlTextBox.Text = d.FileName;
        }
        catch(Exception ex)
        {
            Ragnarok.Forms.DialogUtil.ShowError(ex, "棋譜ファイルの読み込みに失敗しました。(￣ω￣;)");
        }
    }

    void selectLiveKifuButton_Click(object? sender, EventArgs e)
    {
        try
        {
            using var d = new LiveKifuListDialog();
            d.SetKifuList(DateTime.Now);
            if (d.ShowDialog() != DialogResult.OK) return;
            var g = d.SelectedGame;
            if (g == null) return;
            this.watchUrlTextBox.Text = $"https://shogilive.herokuapp.com/shows/{g.Id}";
        }
        catch(Exception ex)
        {
            Ragnarok.Forms.DialogUtil.ShowError(ex, "棋譜リストの表示に失敗しました。(￣ω￣;)");
        }
    }

    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);
        // Closing by the title bar or by Esc goes through the same cleanup as the cancel button.
        if (this.DialogResult != DialogResult.OK)
            cancelButton_Click(null, null!);
    }

    void okButton_Click(object? sender, EventArgs e)
    {
        if (processed) return;

        // IndexOf finds the first slot whose engine is null; the message numbers slots from 1, so
        // index 0 is shown as the first engine.
        int i = this.EngineList.IndexOf(null);
        if (i >= 0)
        {
            WhaleLibrary.TheWhale.ShowError(
                $"{i + 1}番目の検討エンジンの初期化に失敗しました。{Environment.NewLine}他のエンジンを選んでください。");
            // Overrides the button's DialogResult of OK so that the form does not close.
            this.DialogResult = DialogResult.None;
            return;
        }

        var url = this.watchUrlTextBox.Text;
        var interval = (int)this.watchIntervalUpDown.Value;
        if (string.IsNullOrWhiteSpace(url))
        {
            WhaleLibrary.TheWhale.ShowError("棋譜取得先のURLが設定されていません。");
            this.DialogResult = DialogResult.None;
            return;
        }
        if (interval < 1)
        {
            WhaleLibrary.TheWhale.ShowError("棋譜の取得間隔が短すぎます。");
            this.DialogResult = DialogResult.None;
            return;
        }

        try
        {
            string settingPrefix = "WD_";
            this.settings.SetValue(settingPrefix + "DialogPosition", this.Location);
            // Four engine slots are assumed, giving keys WD_SelectedEngineId1 to
            // WD_SelectedEngineId4 and WD_SelectedEngineName1 to WD_SelectedEngineName4.
            for (var n = 0; n < 4; n++)
            {
                var ec = this.enginesControl.EngineSelectControls[n];
                this.settings.SetValue($"{settingPrefix}SelectedEngineId{n + 1}", ec.SelectedEngineId);
                this.settings.SetValue($"{settingPrefix}SelectedEngineName{n + 1}", ec.EngineName);
            }
            this.settings.WD_KifuUrl = url;
            this.settings.WD_WatchIntervalSeconds = interval;
            this.settings.WD_IsInitKifuAtStart = initAtStartCheckBox.Checked;
            this.settings.WD_IsAnalyzeLatestOnly = analyzeIsLatestOnlyCheckBox.Checked;
            this.settings.WD_IsModeAutoEnd = watchAutoEndCheckBox.Checked;
            // processed is set only after Save returns; if anything throws, the dialog stays open
            // and OK can be retried.
            this.settings.Save();

            // OK!
            processed = true;
        }
        catch (Exception ex)
        {
            Ragnarok.Forms.DialogUtil.ShowError(ex, "ダイアログの開始に失敗しました。");
            this.DialogResult = DialogResult.None;
        }
    }

    void cancelButton_Click(object? sender, EventArgs e)
    {
        if (processed) return;

        try
        {
            // Discards any changes to the settings that were not saved.
            this.settings.Reload();

            this.enginesControl.EngineSelectControls.ForEach(g => g.DisconnectEngine());

            processed = true;
        }
        catch (Exception ex)
        {
            // The failure is only logged, and processed stays false, so a later close tries the
            // cleanup again.
            Ragnarok.Log.ErrorException(ex, "ダイアログのキャンセルに失敗しました。");
        }
    }
    #endregion Form event handler
}
