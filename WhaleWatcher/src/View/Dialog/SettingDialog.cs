/*
 * Builds the settings form from seven tabs, each filled through a SettingPanel whose rows bind
 * controls by property name to the SettingDialogViewModel, so every edit changes only that view
 * model's copy. Nothing reaches the stored settings until OK is clicked; then okButton_Click calls
 * Apply to write the copy back and save it. Cancel has no handler, so its edits are simply left in
 * the view model.
 */
using Ragnarok.Forms;
using WhaleLibrary;
using WhaleLibrary.Effect;
using WhaleLibrary.View;
using WhaleLibrary.ViewModel;
using WhaleWatcher.ViewModel;
using VM = WhaleWatcher.ViewModel.SettingDialogViewModel;

namespace WhaleWatcher.View.Dialog;

/// <summary>
/// 棋譜、画像、エフェクト、背景、音、自動再生、検討の設定を編集するダイアログです。OKで設定に反映して保存します。
/// </summary>
public sealed class SettingDialog : Form
{
    /// <summary>
    /// The copy that every bound control edits; only Apply moves its values into the settings.
    /// </summary>
    private readonly SettingDialogViewModel viewModel;

    public SettingDialog(SettingDialogViewModel viewModel)
    {
        this.viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
        // Must run before the tabs are added, because it creates tabControl, which is null until
        // then.
        InitializeComponent();
        ViewUtil.InitializeForm(this);

        // Rows appear in the order of the Add calls, and panel is reassigned for each new tab.
        var panel = SettingPanel.AddTab(this.tabControl, "棋譜");
        panel.AddCheck("棋譜を読み込んだ後、最後の局面を表示する", viewModel, nameof(VM.KI_ShowLastBoardAfterLoadingKifu));
        panel.AddCheck("棋譜にコメントを含める", viewModel, nameof(VM.KI_IncludeKifuComment));
        panel.AddCheck("棋譜に読み筋を含める", viewModel, nameof(VM.KI_IncludeKifuReport));

        panel = SettingPanel.AddTab(this.tabControl, "画像");
        // Each combo offers the Title of every entry as a choice, but whatever text ends up in the
        // box is what the property receives.
        panel.AddCombo("駒画像：", viewModel, nameof(VM.IM_PieceImageFileName), MainViewModel.PieceImageDataList.Select(x => x.Title));
        panel.AddCombo("盤画像：", viewModel, nameof(VM.IM_BoardImageFileName), MainViewModel.BoardImageDataList.Select(x => x.Title));
        panel.AddCombo("駒台画像：", viewModel, nameof(VM.IM_PieceBoxImageFileName), MainViewModel.PieceBoxImageDataList.Select(x => x.Title));
        // Range 0 to 1 with two decimals; SettingPanel steps such a spin box by 0.05.
        panel.AddNumber("盤の不透明度：", viewModel, nameof(VM.IM_BoardOpacity), 0, 1, 2);

        panel = SettingPanel.AddTab(this.tabControl, "エフェクト");
        panel.AddCheck("エフェクトを使用する", viewModel, nameof(VM.EF_UseEffect));
        // The five flag boxes share EF_EffectFlag, and each one sets or clears only its own bit,
        // so checking Teban and Move leaves both bits set.
        panel.AddFlag("直前の指し手のマス", viewModel, nameof(VM.EF_EffectFlag), EffectFlags.PrevSquare);
        panel.AddFlag("駒の移動可能なマス", viewModel, nameof(VM.EF_EffectFlag), EffectFlags.MovableSquare);
        panel.AddFlag("手番", viewModel, nameof(VM.EF_EffectFlag), EffectFlags.Teban);
        panel.AddFlag("駒を動かしたとき", viewModel, nameof(VM.EF_EffectFlag), EffectFlags.Move);
        panel.AddFlag("囲いの完成", viewModel, nameof(VM.EF_EffectFlag), EffectFlags.Castle);

        panel = SettingPanel.AddTab(this.tabControl, "背景");
        panel.AddCheck("背景エフェクトを使用する", viewModel, nameof(VM.BG_UseBackgroundEffect));
        panel.AddFlag("クジラちゃんの背景", viewModel, nameof(VM.BG_BackgroundEffectFlag), BackgroundEffectFlags.WhaleBackground);
        panel.AddColor("背景色：", viewModel, nameof(VM.BG_BackColor));
        panel.AddText("クジラちゃんの背景画像：", viewModel, nameof(VM.BG_WhaleBackgroundImagePath));
        panel.AddText("背景画像：", viewModel, nameof(VM.BG_BackgroundImagePath));
        panel.AddText("春の背景画像：", viewModel, nameof(VM.BG_SpringImagePath));
        panel.AddText("夏の背景画像：", viewModel, nameof(VM.BG_SummerImagePath));
        panel.AddText("秋の背景画像：", viewModel, nameof(VM.BG_AutumnImagePath));
        panel.AddText("冬の背景画像：", viewModel, nameof(VM.BG_WinterImagePath));

        panel = SettingPanel.AddTab(this.tabControl, "音");
        var soundDir = new Uri(TheWhale.DataDir, "Sound").LocalPath;
        panel.AddCheck("効果音を再生する", viewModel, nameof(VM.SE_UseSound));
        // Every subfolder name under soundDir becomes a choice; with no such folder the list is
        // empty, and a name can still be typed.
        panel.AddCombo("音声セット：", viewModel, nameof(VM.SE_SoundSetTitle),
            Directory.Exists(soundDir) ? Directory.GetDirectories(soundDir).Select(Path.GetFileName) : Enumerable.Empty<string>());
        panel.AddFlag("指し手の読み上げ", viewModel, nameof(VM.SE_SoundFlags), SoundFlags.Move);
        panel.AddFlag("秒読み", viewModel, nameof(VM.SE_SoundFlags), SoundFlags.Countdown);
        panel.AddNumber("音量：", viewModel, nameof(VM.SE_SoundVolume), 0, 100);

        panel = SettingPanel.AddTab(this.tabControl, "自動再生");
        panel.AddCheck("読み筋を自動再生する", viewModel, nameof(VM.AS_UseAutoPlay));
        panel.AddNumber("再生を始めるまでの時間(ミリ秒)：", viewModel, nameof(VM.AP_AutoPlayIntervalMS), 0, 3600000);
        // Each count is limited to 1 through 999 on its own; nothing here compares the minimum
        // with the maximum.
        panel.AddNumber("最小手数：", viewModel, nameof(VM.AP_AutoPlayMinimumMoveCount), 1, 999);
        panel.AddNumber("最大手数：", viewModel, nameof(VM.AP_AutoPlayMaximumMoveCount), 1, 999);
        panel.AddNumber("指し手の間隔(ミリ秒)：", viewModel, nameof(VM.AP_AutoPlayMoveIntervalMS), 0, 60000);
        panel.AddNumber("最初の手までの間隔(ミリ秒)：", viewModel, nameof(VM.AP_AutoPlayBeginningIntervalMS), 0, 60000);
        panel.AddNumber("最後の手の後の間隔(ミリ秒)：", viewModel, nameof(VM.AP_AutoPlayEndingIntervalMS), 0, 60000);

        panel = SettingPanel.AddTab(this.tabControl, "検討");
        panel.AddNumber("候補手の数：", viewModel, nameof(VM.AS_AnalyzeMultiPVCount), 1, 99);
    }

    /// <summary>
    /// An exception from Apply, including a failed save, is caught and shown rather than escaping
    /// the event handler.
    /// </summary>
    private void okButton_Click(object? sender, EventArgs e)
    {
        try
        {
            this.viewModel.Apply();
        }
        catch (Exception ex)
        {
            DialogUtil.ShowError(ex, "設定の保存に失敗しました(￣ω￣;)");
        }
    }

    #region デザイナーで生成されたコード
    /// <summary>
    /// Cancel is added first and the panel flows right to left, so Cancel sits at the right edge
    /// with OK to its left; AcceptButton and CancelButton let Enter and Esc act as these buttons.
    /// </summary>
    private void InitializeComponent()
    {
        this.tabControl = new TabControl();
        this.buttonPanel = new FlowLayoutPanel();
        this.cancelButton = new Button();
        this.okButton = new Button();
        this.buttonPanel.SuspendLayout();
        this.SuspendLayout();
        //
        // tabControl
        //
        this.tabControl.Dock = DockStyle.Fill;
        this.tabControl.Name = "tabControl";
        this.tabControl.TabIndex = 0;
        //
        // buttonPanel
        //
        this.buttonPanel.AutoSize = true;
        this.buttonPanel.Controls.Add(this.cancelButton);
        this.buttonPanel.Controls.Add(this.okButton);
        this.buttonPanel.Dock = DockStyle.Bottom;
        this.buttonPanel.FlowDirection = FlowDirection.RightToLeft;
        this.buttonPanel.Name = "buttonPanel";
        this.buttonPanel.TabIndex = 1;
        //
        // cancelButton
        //
        this.cancelButton.DialogResult = DialogResult.Cancel;
        this.cancelButton.Name = "cancelButton";
        this.cancelButton.Size = new Size(75, 25);
        this.cancelButton.TabIndex = 1;
        this.cancelButton.Text = "キャンセル";
        //
        // okButton
        //
        this.okButton.DialogResult = DialogResult.OK;
        this.okButton.Name = "okButton";
        this.okButton.Size = new Size(75, 25);
        this.okButton.TabIndex = 0;
        this.okButton.Text = "OK";
        this.okButton.Click += new EventHandler(this.okButton_Click);
        //
        // SettingDialog
        //
        this.AcceptButton = this.okButton;
        this.CancelButton = this.cancelButton;
        this.ClientSize = new Size(560, 420);
        this.Controls.Add(this.tabControl);
        this.Controls.Add(this.buttonPanel);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "SettingDialog";
        this.ShowInTaskbar = false;
        this.Text = "設定";
        this.buttonPanel.ResumeLayout(false);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private TabControl tabControl = null!;
    private FlowLayoutPanel buttonPanel = null!;
    private Button okButton = null!;
    private Button cancelButton = null!;
    #endregion
}
