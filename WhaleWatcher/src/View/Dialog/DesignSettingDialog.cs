/*
 * Builds a tabbed editor for a design model. Each tab adds rows through SettingPanel that bind
 * either to a model property by name or to a nested position, rectangle or font object, so edits
 * reach the model while the dialog is open. Each non-null candidate row gets its own page, and the
 * thinking-time and last-move pages are separate controls bound to the same model. The model is
 * saved when the form closes, whichever way it is closed.
 */
using WhaleLibrary.View;
using WhaleWatcher.View.Control;
using WhaleWatcher.ViewModel;
using VM = WhaleWatcher.ViewModel.DesignViewModel;

namespace WhaleWatcher.View.Dialog;

/// <summary>
/// 配信画面のデザインを編集するダイアログです。変更はその場でデザインに反映し、閉じるときに保存します。
/// </summary>
public sealed class DesignSettingDialog : Form
{
    public DesignSettingDialog(DesignViewModel model)
    {
        // The null check comes before InitializeComponent, so no controls are built for a null
        // model.
        if (model is null)
        {
            throw new ArgumentNullException(nameof(model));
        }
        InitializeComponent();
        ViewUtil.InitializeForm(this);

        var panel = SettingPanel.AddTab(this.tabControl, "背景画像");
        panel.AddText("枠の画像：", model, nameof(VM.FrameImagePath));
        panel.AddText("白の勝率バーの画像：", model, nameof(VM.WhiteBarImagePath));
        panel.AddText("先手番の画像：", model, nameof(VM.BlackTurnImagePath));
        panel.AddText("後手番の画像：", model, nameof(VM.WhiteTurnImagePath));

        panel = SettingPanel.AddTab(this.tabControl, "勝率");
        panel.AddCheck("勝率を表示する", model, nameof(VM.IsShowWinRateValue));
        panel.AddCheck("バーの長さの先後を入れ替える", model, nameof(VM.BlackWhiteFlipped));
        panel.AddCheck("白のバーを切らずにずらす", model, nameof(VM.IsSlideBar));
        panel.AddCheck("バーを横向きにする", model, nameof(VM.IsBarHorizontal));
        // The null-forgiving operators mean these nested objects must already exist on the model
        // when the dialog is built.
        panel.AddPoint("先手の勝率の位置：", model.BlackWinRatePos!);
        panel.AddPoint("後手の勝率の位置：", model.WhiteWinRatePos!);
        panel.AddColor("先手の勝率の色：", model, nameof(VM.BlackWinRateTextColor));
        panel.AddColor("後手の勝率の色：", model, nameof(VM.WhiteWinRateTextColor));
        panel.AddFont(model.WinRateFont!);

        panel = SettingPanel.AddTab(this.tabControl, "盤面");
        panel.AddCheck("盤面を表示する", model, nameof(VM.IsShowBoard));
        panel.AddRect(model.BoardRect!);
        // Opacity is limited to the range 0 to 1.
        panel.AddNumber("盤の不透明度：", model, nameof(VM.BoardOpacity), 0, 1, 2);
        panel.AddText("盤画像：", model, nameof(VM.BoardImagePath));
        panel.AddText("駒台画像：", model, nameof(VM.PieceBoxImagePath));
        panel.AddText("駒画像：", model, nameof(VM.PieceImagePath));

        panel = SettingPanel.AddTab(this.tabControl, "候補手");
        panel.AddCheck("指し手に先後の印を付ける", model, nameof(VM.IsShowCandidatePrefix));
        // Limited to 0 through 5; DesignForm treats 0 as showing every row.
        panel.AddNumber("表示する候補手の数(0ならすべて)：", model, nameof(VM.CandidateCount), 0, 5);
        // The index is taken before null rows are skipped, so page titles keep each row's position
        // in the list, and the same index is passed to BindModel.
        foreach (var (candidate, index) in (model.CandidateModelList ?? new()).Select((x, i) => (x, i)))
        {
            // 短いファイルを読んだときに足される空の項目には、編集するものがありません。
            if (candidate is null)
            {
                continue;
            }
            var control = new CandidateControl();
            control.BindModel(candidate, index);
            SettingPanel.AddPage(this.tabControl, $"第{index + 1}候補手", control);
        }

        panel = SettingPanel.AddTab(this.tabControl, "残り時間");
        panel.AddCheck("残り時間を表示する", model, nameof(VM.IsShowRemainingTime));
        panel.AddText("表示形式：", model, nameof(VM.RemainingTimeFormat));
        panel.AddText("秒読みの表示形式：", model, nameof(VM.ByoyomiRemainingTimeFormat));
        panel.AddPoint("先手の位置：", model.BlackRemainingTimePos!);
        panel.AddPoint("後手の位置：", model.WhiteRemainingTimePos!);
        panel.AddColor("表示色：", model, nameof(VM.RemainingTimeColor));
        panel.AddColor("秒読みの表示色：", model, nameof(VM.ByoyomiRemainingTimeColor));
        panel.AddFont(model.RemainingTimeFont!);

        this.thinkingTimeTab.BindModel(model);
        SettingPanel.AddPage(this.tabControl, "思考時間", this.thinkingTimeTab);

        panel = SettingPanel.AddTab(this.tabControl, "前の手の思考時間");
        panel.AddCheck("前の手の思考時間を表示する", model, nameof(VM.IsShowLastThinkTime));
        panel.AddText("表示形式(MINで合計分数)：", model, nameof(VM.LastThinkTimeFormat));
        panel.AddPoint("表示位置：", model.LastThinkTimePos!);
        panel.AddColor("表示色：", model, nameof(VM.LastThinkTimeColor));
        panel.AddFont(model.LastThinkTimeFont!);

        this.lastMoveTab.BindModel(model);
        SettingPanel.AddPage(this.tabControl, "前の手", this.lastMoveTab);

        panel = SettingPanel.AddTab(this.tabControl, "手数");
        panel.AddCheck("手数を表示する", model, nameof(VM.IsShowMoveCount));
        // Allows -999 through 999; DesignForm adds this value to the move count it shows.
        panel.AddNumber("手数に足す数：", model, nameof(VM.MoveCountOffset), -999, 999);
        panel.AddPoint("表示位置：", model.MoveCountPos!);
        panel.AddColor("表示色：", model, nameof(VM.MoveCountColor));
        panel.AddFont(model.MoveCountFont!);

        panel = SettingPanel.AddTab(this.tabControl, "カーソル");
        panel.AddCheck("マウスカーソルを表示する", model, nameof(VM.IsShowCursor));
        panel.AddText("カーソルの画像：", model, nameof(VM.CursorImagePath));

        // Saving on FormClosed covers the close button, Escape and the window's close box alike.
        FormClosed += (_, __) => model.Save();
    }

    #region デザイナーで生成されたコード
    /// <summary>
    /// closeButton is both AcceptButton and CancelButton, so Enter and Escape both close the dialog
    /// with OK.
    /// </summary>
    private void InitializeComponent()
    {
        this.tabControl = new TabControl();
        this.lastMoveTab = new DesignSettingDialogLastMoveTab();
        this.thinkingTimeTab = new DesignSettingDialogThinkingTimeTab();
        this.closeButton = new Button();
        this.SuspendLayout();
        //
        // tabControl
        //
        this.tabControl.Dock = DockStyle.Fill;
        this.tabControl.Multiline = true;
        this.tabControl.Name = "tabControl";
        this.tabControl.TabIndex = 0;
        //
        // lastMoveTab
        //
        this.lastMoveTab.Name = "lastMoveTab";
        //
        // thinkingTimeTab
        //
        this.thinkingTimeTab.Name = "thinkingTimeTab";
        //
        // closeButton
        //
        this.closeButton.DialogResult = DialogResult.OK;
        this.closeButton.Dock = DockStyle.Bottom;
        this.closeButton.Name = "closeButton";
        this.closeButton.Size = new Size(75, 27);
        this.closeButton.TabIndex = 1;
        this.closeButton.Text = "閉じる";
        //
        // DesignSettingDialog
        //
        this.AcceptButton = this.closeButton;
        this.CancelButton = this.closeButton;
        this.ClientSize = new Size(480, 600);
        this.Controls.Add(this.tabControl);
        this.Controls.Add(this.closeButton);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "DesignSettingDialog";
        this.Text = "デザイン設定";
        this.ResumeLayout(false);
    }

    private TabControl tabControl = null!;
    private DesignSettingDialogLastMoveTab lastMoveTab = null!;
    private DesignSettingDialogThinkingTimeTab thinkingTimeTab = null!;
    private Button closeButton = null!;
    #endregion
}
