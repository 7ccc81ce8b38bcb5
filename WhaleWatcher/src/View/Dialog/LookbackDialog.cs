/*
 * Extends the analysis dialog with a per-move thinking time and a tail-to-head option, loading
 * both from the model in the constructor and writing them back in Apply.
 */
using WhaleWatcher.ViewModel;

namespace WhaleWatcher.View.Dialog;

/// <summary>
/// 棋譜解析に使うエンジン、読み筋の数、一手ごとの思考時間と解析の向きを選ぶダイアログです。
/// </summary>
public class LookbackDialog : AnalyzeDialog
{
    private readonly LookbackDialogViewModel model;

    public LookbackDialog(LookbackDialogViewModel model) : base(model)
    {
        this.model = model;
        InitializeComponent();
        // The stored seconds are brought into the up-down's range of 1 to 3600 first, since
        // assigning an out-of-range Value throws.
        this.thinkTimeUpDown.Value = Ragnarok.MathEx.MathUtil.Between(
            this.thinkTimeUpDown.Minimum, this.thinkTimeUpDown.Maximum, model.ThinkTimeSeconds);
        this.tailToHeadCheckBox.Checked = model.IsTailToHead;
    }

    protected override void Apply()
    {
        // The base fields are applied first, then this dialog's two settings.
        base.Apply();
        this.model.ThinkTimeSeconds = (int)this.thinkTimeUpDown.Value;
        this.model.IsTailToHead = this.tailToHeadCheckBox.Checked;
    }

    #region デザイナーで生成されたコード
    private void InitializeComponent()
    {
        this.thinkTimeLabel = new Label();
        this.thinkTimeUpDown = new NumericUpDown();
        this.tailToHeadCheckBox = new CheckBox();
        ((System.ComponentModel.ISupportInitialize)this.thinkTimeUpDown).BeginInit();
        this.optionPanel.SuspendLayout();
        this.SuspendLayout();
        //
        // thinkTimeLabel
        //
        this.thinkTimeLabel.Anchor = AnchorStyles.Left;
        this.thinkTimeLabel.AutoSize = true;
        this.thinkTimeLabel.Name = "thinkTimeLabel";
        this.thinkTimeLabel.Text = "一手の思考時間(秒)：";
        //
        // thinkTimeUpDown
        //
        this.thinkTimeUpDown.Maximum = 3600;
        this.thinkTimeUpDown.Minimum = 1;
        this.thinkTimeUpDown.Name = "thinkTimeUpDown";
        this.thinkTimeUpDown.Size = new Size(70, 27);
        this.thinkTimeUpDown.TabIndex = 1;
        this.thinkTimeUpDown.Value = 1;
        //
        // tailToHeadCheckBox
        //
        this.tailToHeadCheckBox.Anchor = AnchorStyles.Left;
        this.tailToHeadCheckBox.AutoSize = true;
        this.tailToHeadCheckBox.Name = "tailToHeadCheckBox";
        this.tailToHeadCheckBox.TabIndex = 2;
        this.tailToHeadCheckBox.Text = "最終手から解析する";
        //
        // optionPanel
        //
        this.optionPanel.Controls.Add(this.thinkTimeLabel);
        this.optionPanel.Controls.Add(this.thinkTimeUpDown);
        this.optionPanel.Controls.Add(this.tailToHeadCheckBox);
        this.optionPanel.WrapContents = false;
        //
        // LookbackDialog
        //
        this.Name = "LookbackDialog";
        this.Text = "棋譜解析ダイアログ";
        ((System.ComponentModel.ISupportInitialize)this.thinkTimeUpDown).EndInit();
        this.optionPanel.ResumeLayout(false);
        this.optionPanel.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private Label thinkTimeLabel = null!;
    private NumericUpDown thinkTimeUpDown = null!;
    private CheckBox tailToHeadCheckBox = null!;
    #endregion
}
