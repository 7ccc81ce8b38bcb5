/*
 * Lets the user choose up to four analysis engines and the number of reading lines, while the
 * engines start in the background. OK is refused while any selector has no engine. Otherwise the
 * overridable Apply writes the line count back to the settings. Any close other than OK
 * disconnects every selected engine, so engines stay running only when the caller accepts the
 * dialog.
 */
using WhaleLibrary;
using WhaleLibrary.Usi;
using WhaleWatcher.ViewModel;

namespace WhaleWatcher.View.Dialog;

/// <summary>
/// 検討に使うエンジンと読み筋の数を選ぶダイアログです。
/// </summary>
public class AnalyzeDialog : Form
{
    private readonly AnalyzeDialogViewModel model;

    public AnalyzeDialog(AnalyzeDialogViewModel model)
    {
        this.model = model ?? throw new ArgumentNullException(nameof(model));
        InitializeComponent();
        WhaleLibrary.View.ViewUtil.InitializeForm(this);

        // 最初のエンジンだけを選んでおきます。
        var first = model.EngineDataList.FirstOrDefault();
        // Only control 0 preselects the first registered engine. The others get Guid.Empty, and
        // EngineSelectControl.Init falls back to the first entry of EngineDataListWithNone when an
        // ID is not found. With no registered engines, control 0 also gets Guid.Empty.
        this.enginesControl.Init(model.EngineDataListWithNone, n => (n == 0 && first != null) ? first.Id : Guid.Empty);
        // The saved count is bounded by the control's Minimum and Maximum (1 and 10), because
        // assigning an out-of-range Value to a NumericUpDown throws.
        this.multiPVUpDown.Value = Ragnarok.MathEx.MathUtil.Between(
            this.multiPVUpDown.Minimum, this.multiPVUpDown.Maximum, model.Settings.AS_AnalyzeMultiPVCount);
    }

    /// <summary>
    /// 起動したエンジンのリスト。「なし」を選んだところは UsiNullEngine です。
    /// </summary>
    public List<UsiEngine?> EngineList => this.enginesControl.EngineList;

    /// <summary>
    /// OKのときに、ダイアログの値をViewModelや設定に移します。
    /// </summary>
    protected virtual void Apply()
    {
        this.model.Settings.AS_AnalyzeMultiPVCount = (int)this.multiPVUpDown.Value;
    }

    private void okButton_Click(object? sender, EventArgs e)
    {
        // Reading EngineList waits for each engine to start, and IndexOf(null) finds the first
        // control whose engine failed.
        int i = EngineList.IndexOf(null);
        if (i >= 0)
        {
            // i + 1 matches the number in the control titles; for example, index 2 is reported as
            // the third engine.
            TheWhale.ShowError($"{i + 1}番目の検討エンジンの初期化に失敗しました。{Environment.NewLine}他のエンジンを選んでください。");
            // okButton has DialogResult.OK, so resetting it to None keeps the dialog open and lets
            // the user choose again.
            this.DialogResult = DialogResult.None;
            return;
        }
        Apply();
    }

    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);
        // Cancel, Escape and the close box all reach this branch, so engines started for a
        // dismissed dialog are always disconnected.
        if (this.DialogResult != DialogResult.OK)
            this.enginesControl.EngineSelectControls.ForEach(c => c.DisconnectEngine());
    }

    #region デザイナーで生成されたコード
    private void InitializeComponent()
    {
        this.mainPanel = new FlowLayoutPanel();
        this.enginesControl = new Control.EnginesControl();
        this.optionPanel = new FlowLayoutPanel();
        this.multiPVLabel = new Label();
        this.multiPVUpDown = new NumericUpDown();
        this.buttonPanel = new FlowLayoutPanel();
        this.okButton = new Button();
        this.cancelButton = new Button();
        this.mainPanel.SuspendLayout();
        this.optionPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)this.multiPVUpDown).BeginInit();
        this.buttonPanel.SuspendLayout();
        this.SuspendLayout();
        //
        // mainPanel
        //
        this.mainPanel.AutoSize = true;
        this.mainPanel.Controls.Add(this.enginesControl);
        this.mainPanel.Controls.Add(this.optionPanel);
        this.mainPanel.Controls.Add(this.buttonPanel);
        this.mainPanel.FlowDirection = FlowDirection.TopDown;
        this.mainPanel.Location = new Point(8, 8);
        this.mainPanel.Name = "mainPanel";
        this.mainPanel.WrapContents = false;
        //
        // enginesControl
        //
        this.enginesControl.Name = "enginesControl";
        this.enginesControl.TabIndex = 0;
        //
        // optionPanel
        //
        this.optionPanel.AutoSize = true;
        this.optionPanel.Controls.Add(this.multiPVLabel);
        this.optionPanel.Controls.Add(this.multiPVUpDown);
        this.optionPanel.Name = "optionPanel";
        this.optionPanel.TabIndex = 1;
        //
        // multiPVLabel
        //
        this.multiPVLabel.Anchor = AnchorStyles.Left;
        this.multiPVLabel.AutoSize = true;
        this.multiPVLabel.Name = "multiPVLabel";
        this.multiPVLabel.Text = "読み筋の数：";
        //
        // multiPVUpDown
        //
        this.multiPVUpDown.Maximum = 10;
        this.multiPVUpDown.Minimum = 1;
        this.multiPVUpDown.Name = "multiPVUpDown";
        this.multiPVUpDown.Size = new Size(60, 27);
        this.multiPVUpDown.TabIndex = 0;
        this.multiPVUpDown.Value = 1;
        //
        // buttonPanel
        //
        this.buttonPanel.Anchor = AnchorStyles.Right;
        this.buttonPanel.AutoSize = true;
        this.buttonPanel.Controls.Add(this.cancelButton);
        this.buttonPanel.Controls.Add(this.okButton);
        this.buttonPanel.FlowDirection = FlowDirection.RightToLeft;
        this.buttonPanel.Name = "buttonPanel";
        this.buttonPanel.TabIndex = 2;
        //
        // okButton
        //
        this.okButton.DialogResult = DialogResult.OK;
        this.okButton.Name = "okButton";
        this.okButton.Size = new Size(94, 32);
        this.okButton.TabIndex = 0;
        this.okButton.Text = "OK";
        this.okButton.Click += new EventHandler(this.okButton_Click);
        //
        // cancelButton
        //
        this.cancelButton.DialogResult = DialogResult.Cancel;
        this.cancelButton.Name = "cancelButton";
        this.cancelButton.Size = new Size(94, 32);
        this.cancelButton.TabIndex = 1;
        this.cancelButton.Text = "キャンセル";
        //
        // AnalyzeDialog
        //
        this.AcceptButton = this.okButton;
        this.AutoSize = true;
        this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.CancelButton = this.cancelButton;
        this.Controls.Add(this.mainPanel);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "AnalyzeDialog";
        this.Padding = new Padding(8);
        this.ShowInTaskbar = false;
        this.Text = "検討ダイアログ";
        this.mainPanel.ResumeLayout(false);
        this.mainPanel.PerformLayout();
        this.optionPanel.ResumeLayout(false);
        this.optionPanel.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)this.multiPVUpDown).EndInit();
        this.buttonPanel.ResumeLayout(false);
        this.buttonPanel.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private FlowLayoutPanel mainPanel = null!;
    private Control.EnginesControl enginesControl = null!;
    protected FlowLayoutPanel optionPanel = null!;
    private Label multiPVLabel = null!;
    private NumericUpDown multiPVUpDown = null!;
    private FlowLayoutPanel buttonPanel = null!;
    private Button okButton = null!;
    private Button cancelButton = null!;
    #endregion
}
