/*
 * Loads game settings and engine choices from the view model into the controls. On OK it writes
 * them back, starts both engines and saves the settings. The engine lists, the start-board list
 * and two time-control pairs are filled in the constructor, and the second pair is editable only
 * while its check box is set. If starting fails, the dialog shows an error and stays open, so
 * BlackEngine and WhiteEngine are read only after a successful OK.
 */
using Ragnarok.Forms;
using Ragnarok.Utility;
using WhaleLibrary.Core;
using WhaleLibrary.Usi;
using WhaleWatcher.ViewModel;

namespace WhaleWatcher.View.Dialog;

/// <summary>
/// 対局ダイアログ。先手・後手の対局者と持ち時間を選び、OKで対局者のエンジンを起動します。
/// </summary>
public sealed class NormalGameDialog : Form
{
    private readonly NormalGameDialogViewModel viewModel;

    public NormalGameDialog(NormalGameDialogViewModel viewModel)
    {
        this.viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
        InitializeComponent();
        WhaleLibrary.View.ViewUtil.InitializeForm(this);

        var settings = viewModel.Settings;
        // The title and whether the start-board list can be changed both follow UseBoardType.
        Text = viewModel.UseBoardType ? "指定局面から対局" : "現局面から対局";
        blackEngineComboBox.Items.AddRange(viewModel.EngineDataList.ToArray());
        whiteEngineComboBox.Items.AddRange(viewModel.EngineDataList.ToArray());
        blackEngineComboBox.SelectedItem = viewModel.BlackEngineData;
        whiteEngineComboBox.SelectedItem = viewModel.WhiteEngineData;
        boardTypeComboBox.Items.AddRange(EnumUtil.GetWrappedValues<BoardType>().ToArray());
        // The enum value is used as the list index, which requires the wrapped values to be listed
        // in order starting at 0.
        boardTypeComboBox.SelectedIndex = (int)settings.GM_StartBoard.BoardType;
        boardTypeComboBox.Enabled = viewModel.UseBoardType;
        SetTime(settings.GM_TimeData, allotedUpDown, byoyomiUpDown);
        SetTime(settings.GM_TimeData2, allotedUpDown2, byoyomiUpDown2);
        // Setting Checked to true fires the CheckedChanged handler, which enables the second time
        // pair that the designer left disabled.
        useTimeData2CheckBox.Checked = settings.GM_UseTimeData2;
        playerTimeoutCheckBox.Checked = settings.GM_IsPlayerTimeoutAsLose;
        computerTimeoutCheckBox.Checked = settings.GM_IsComputerTimeoutAsLose;
        gameOverMessageCheckBox.Checked = settings.GM_IsShowGameOverMessage;
    }

    /// <summary>
    /// OKで起動した先手・後手のエンジン
    /// </summary>
    public UsiEngine BlackEngine => viewModel.BlackEngine!;
    public UsiEngine WhiteEngine => viewModel.WhiteEngine!;

    private static void SetTime(UsiTimeData data, NumericUpDown alloted, NumericUpDown byoyomi)
    {
        // Values above the control's maximum are capped: 720 minutes of alloted time shows as 600,
        // and 4000 seconds of byoyomi shows as 3600.
        alloted.Value = Math.Min(alloted.Maximum, (decimal)data.AllotedTime.TotalMinutes);
        byoyomi.Value = Math.Min(byoyomi.Maximum, (decimal)data.ByoyomiTime.TotalSeconds);
    }

    /// <summary>
    /// Converts back: 90 in the alloted box and 30 in the byoyomi box become 90 minutes and 30
    /// seconds.
    /// </summary>
    private static UsiTimeData GetTime(NumericUpDown alloted, NumericUpDown byoyomi) => new()
    {
        AllotedTime = TimeSpan.FromMinutes((double)alloted.Value),
        ByoyomiTime = TimeSpan.FromSeconds((double)byoyomi.Value),
    };

    private void useTimeData2CheckBox_CheckedChanged(object? sender, EventArgs e)
    {
        // Both second-pair boxes follow the check box together.
        allotedUpDown2.Enabled = byoyomiUpDown2.Enabled = useTimeData2CheckBox.Checked;
    }

    private void okButton_Click(object? sender, EventArgs e)
    {
        try
        {
            var settings = viewModel.Settings;
            settings.GM_TimeData = GetTime(allotedUpDown, byoyomiUpDown);
            // The second time pair is written whether or not its check box is set.
            settings.GM_TimeData2 = GetTime(allotedUpDown2, byoyomiUpDown2);
            settings.GM_UseTimeData2 = useTimeData2CheckBox.Checked;
            // These casts expect an item to be selected in each list.
            settings.GM_StartBoard.BoardType = ((EnumWrapper<BoardType>)boardTypeComboBox.SelectedItem).Value;
            settings.GM_IsPlayerTimeoutAsLose = playerTimeoutCheckBox.Checked;
            settings.GM_IsComputerTimeoutAsLose = computerTimeoutCheckBox.Checked;
            settings.GM_IsShowGameOverMessage = gameOverMessageCheckBox.Checked;
            viewModel.BlackEngineData = (UsiEngineData)blackEngineComboBox.SelectedItem;
            viewModel.WhiteEngineData = (UsiEngineData)whiteEngineComboBox.SelectedItem;
            // Settings are written to the object before the engines start, but Save runs only
            // after StartEngines returns, so a failure leaves them unsaved.
            viewModel.StartEngines();
            settings.Save();
        }
        catch (Exception ex)
        {
            // 閉じずに、別の対局者を選べるようにします。
            DialogResult = DialogResult.None;
            DialogUtil.ShowError(ex, "対局者の起動に失敗しました(￣ω￣;)");
        }
    }

    #region Windows フォーム デザイナーで生成されたコード
    private void InitializeComponent()
    {
        this.blackLabel = new Label();
        this.blackEngineComboBox = new ComboBox();
        this.whiteLabel = new Label();
        this.whiteEngineComboBox = new ComboBox();
        this.boardTypeLabel = new Label();
        this.boardTypeComboBox = new ComboBox();
        this.allotedLabel = new Label();
        this.allotedUpDown = new NumericUpDown();
        this.byoyomiLabel = new Label();
        this.byoyomiUpDown = new NumericUpDown();
        this.useTimeData2CheckBox = new CheckBox();
        this.allotedUpDown2 = new NumericUpDown();
        this.byoyomiUpDown2 = new NumericUpDown();
        this.playerTimeoutCheckBox = new CheckBox();
        this.computerTimeoutCheckBox = new CheckBox();
        this.gameOverMessageCheckBox = new CheckBox();
        this.okButton = new Button();
        this.cancelButton = new Button();
        ((System.ComponentModel.ISupportInitialize)this.allotedUpDown).BeginInit();
        ((System.ComponentModel.ISupportInitialize)this.byoyomiUpDown).BeginInit();
        ((System.ComponentModel.ISupportInitialize)this.allotedUpDown2).BeginInit();
        ((System.ComponentModel.ISupportInitialize)this.byoyomiUpDown2).BeginInit();
        this.SuspendLayout();
        //
        // blackLabel
        //
        this.blackLabel.AutoSize = true;
        this.blackLabel.Location = new Point(12, 15);
        this.blackLabel.Name = "blackLabel";
        this.blackLabel.Text = "先手";
        //
        // blackEngineComboBox
        //
        this.blackEngineComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.blackEngineComboBox.Location = new Point(90, 12);
        this.blackEngineComboBox.Name = "blackEngineComboBox";
        this.blackEngineComboBox.Size = new Size(260, 20);
        this.blackEngineComboBox.TabIndex = 0;
        //
        // whiteLabel
        //
        this.whiteLabel.AutoSize = true;
        this.whiteLabel.Location = new Point(12, 43);
        this.whiteLabel.Name = "whiteLabel";
        this.whiteLabel.Text = "後手";
        //
        // whiteEngineComboBox
        //
        this.whiteEngineComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.whiteEngineComboBox.Location = new Point(90, 40);
        this.whiteEngineComboBox.Name = "whiteEngineComboBox";
        this.whiteEngineComboBox.Size = new Size(260, 20);
        this.whiteEngineComboBox.TabIndex = 1;
        //
        // boardTypeLabel
        //
        this.boardTypeLabel.AutoSize = true;
        this.boardTypeLabel.Location = new Point(12, 71);
        this.boardTypeLabel.Name = "boardTypeLabel";
        this.boardTypeLabel.Text = "開始局面";
        //
        // boardTypeComboBox
        //
        this.boardTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.boardTypeComboBox.Location = new Point(90, 68);
        this.boardTypeComboBox.Name = "boardTypeComboBox";
        this.boardTypeComboBox.Size = new Size(260, 20);
        this.boardTypeComboBox.TabIndex = 2;
        //
        // allotedLabel
        //
        this.allotedLabel.AutoSize = true;
        this.allotedLabel.Location = new Point(12, 101);
        this.allotedLabel.Name = "allotedLabel";
        this.allotedLabel.Text = "持ち時間(分)";
        //
        // allotedUpDown
        //
        this.allotedUpDown.Location = new Point(115, 98);
        this.allotedUpDown.Maximum = 600;
        this.allotedUpDown.Name = "allotedUpDown";
        this.allotedUpDown.Size = new Size(70, 19);
        this.allotedUpDown.TabIndex = 3;
        //
        // byoyomiLabel
        //
        this.byoyomiLabel.AutoSize = true;
        this.byoyomiLabel.Location = new Point(195, 101);
        this.byoyomiLabel.Name = "byoyomiLabel";
        this.byoyomiLabel.Text = "秒読み(秒)";
        //
        // byoyomiUpDown
        //
        this.byoyomiUpDown.Location = new Point(280, 98);
        this.byoyomiUpDown.Maximum = 3600;
        this.byoyomiUpDown.Name = "byoyomiUpDown";
        this.byoyomiUpDown.Size = new Size(70, 19);
        this.byoyomiUpDown.TabIndex = 4;
        //
        // useTimeData2CheckBox
        //
        this.useTimeData2CheckBox.AutoSize = true;
        this.useTimeData2CheckBox.Location = new Point(12, 127);
        this.useTimeData2CheckBox.Name = "useTimeData2CheckBox";
        this.useTimeData2CheckBox.TabIndex = 5;
        this.useTimeData2CheckBox.Text = "後手は別";
        this.useTimeData2CheckBox.CheckedChanged += new EventHandler(this.useTimeData2CheckBox_CheckedChanged);
        //
        // allotedUpDown2
        //
        this.allotedUpDown2.Enabled = false;
        this.allotedUpDown2.Location = new Point(115, 126);
        this.allotedUpDown2.Maximum = 600;
        this.allotedUpDown2.Name = "allotedUpDown2";
        this.allotedUpDown2.Size = new Size(70, 19);
        this.allotedUpDown2.TabIndex = 6;
        //
        // byoyomiUpDown2
        //
        this.byoyomiUpDown2.Enabled = false;
        this.byoyomiUpDown2.Location = new Point(280, 126);
        this.byoyomiUpDown2.Maximum = 3600;
        this.byoyomiUpDown2.Name = "byoyomiUpDown2";
        this.byoyomiUpDown2.Size = new Size(70, 19);
        this.byoyomiUpDown2.TabIndex = 7;
        //
        // playerTimeoutCheckBox
        //
        this.playerTimeoutCheckBox.AutoSize = true;
        this.playerTimeoutCheckBox.Location = new Point(12, 157);
        this.playerTimeoutCheckBox.Name = "playerTimeoutCheckBox";
        this.playerTimeoutCheckBox.TabIndex = 8;
        this.playerTimeoutCheckBox.Text = "あなたの時間切れを負けにする";
        //
        // computerTimeoutCheckBox
        //
        this.computerTimeoutCheckBox.AutoSize = true;
        this.computerTimeoutCheckBox.Location = new Point(12, 181);
        this.computerTimeoutCheckBox.Name = "computerTimeoutCheckBox";
        this.computerTimeoutCheckBox.TabIndex = 9;
        this.computerTimeoutCheckBox.Text = "コンピューターの時間切れを負けにする";
        //
        // gameOverMessageCheckBox
        //
        this.gameOverMessageCheckBox.AutoSize = true;
        this.gameOverMessageCheckBox.Location = new Point(12, 205);
        this.gameOverMessageCheckBox.Name = "gameOverMessageCheckBox";
        this.gameOverMessageCheckBox.TabIndex = 10;
        this.gameOverMessageCheckBox.Text = "終局時にメッセージを表示する";
        //
        // okButton
        //
        this.okButton.DialogResult = DialogResult.OK;
        this.okButton.Location = new Point(194, 236);
        this.okButton.Name = "okButton";
        this.okButton.Size = new Size(75, 25);
        this.okButton.TabIndex = 11;
        this.okButton.Text = "OK";
        this.okButton.Click += new EventHandler(this.okButton_Click);
        //
        // cancelButton
        //
        this.cancelButton.DialogResult = DialogResult.Cancel;
        this.cancelButton.Location = new Point(275, 236);
        this.cancelButton.Name = "cancelButton";
        this.cancelButton.Size = new Size(75, 25);
        this.cancelButton.TabIndex = 12;
        this.cancelButton.Text = "キャンセル";
        //
        // NormalGameDialog
        //
        this.AcceptButton = this.okButton;
        this.CancelButton = this.cancelButton;
        this.ClientSize = new Size(362, 273);
        this.Controls.Add(this.blackLabel);
        this.Controls.Add(this.blackEngineComboBox);
        this.Controls.Add(this.whiteLabel);
        this.Controls.Add(this.whiteEngineComboBox);
        this.Controls.Add(this.boardTypeLabel);
        this.Controls.Add(this.boardTypeComboBox);
        this.Controls.Add(this.allotedLabel);
        this.Controls.Add(this.allotedUpDown);
        this.Controls.Add(this.byoyomiLabel);
        this.Controls.Add(this.byoyomiUpDown);
        this.Controls.Add(this.useTimeData2CheckBox);
        this.Controls.Add(this.allotedUpDown2);
        this.Controls.Add(this.byoyomiUpDown2);
        this.Controls.Add(this.playerTimeoutCheckBox);
        this.Controls.Add(this.computerTimeoutCheckBox);
        this.Controls.Add(this.gameOverMessageCheckBox);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.cancelButton);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "NormalGameDialog";
        this.ShowInTaskbar = false;
        ((System.ComponentModel.ISupportInitialize)this.allotedUpDown).EndInit();
        ((System.ComponentModel.ISupportInitialize)this.byoyomiUpDown).EndInit();
        ((System.ComponentModel.ISupportInitialize)this.allotedUpDown2).EndInit();
        ((System.ComponentModel.ISupportInitialize)this.byoyomiUpDown2).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private Label blackLabel = null!;
    private ComboBox blackEngineComboBox = null!;
    private Label whiteLabel = null!;
    private ComboBox whiteEngineComboBox = null!;
    private Label boardTypeLabel = null!;
    private ComboBox boardTypeComboBox = null!;
    private Label allotedLabel = null!;
    private NumericUpDown allotedUpDown = null!;
    private Label byoyomiLabel = null!;
    private NumericUpDown byoyomiUpDown = null!;
    private CheckBox useTimeData2CheckBox = null!;
    private NumericUpDown allotedUpDown2 = null!;
    private NumericUpDown byoyomiUpDown2 = null!;
    private CheckBox playerTimeoutCheckBox = null!;
    private CheckBox computerTimeoutCheckBox = null!;
    private CheckBox gameOverMessageCheckBox = null!;
    private Button okButton = null!;
    private Button cancelButton = null!;
    #endregion
}
