/*
 * Shows a message and a marquee progress bar while a network game is being prepared. It has no
 * control box, so Cancel is the only button the user can use to close it. Cancel raises
 * FormCancelled first and then closes the dialog, unless a handler has already disposed it.
 */
using Ragnarok;

namespace WhaleWatcher.View.Dialog;

/// <summary>
/// 通信対局でエンジンの初期化から対局開始までの間、進み具合を表示するダイアログです。
/// </summary>
public class CsaWaitDialog : Form
{
    public CsaWaitDialog()
    {
        InitializeComponent();
        WhaleLibrary.View.ViewUtil.InitializeForm(this);
    }

    /// <summary>
    /// キャンセルボタンが押されたときに呼ばれます。
    /// </summary>
    public event EventHandler? FormCancelled;

    /// <summary>
    /// 表示する進み具合の文言
    /// </summary>
    public string DialogText
    {
        get => this.messageLabel.Text;
        set => this.messageLabel.Text = value;
    }

    private void CancelButton_Click(object? sender, EventArgs e)
    {
        // The event is raised before Close so that handlers can stop the pending work while the
        // dialog still exists.
        FormCancelled.SafeRaiseEvent(this, EventArgs.Empty);
        // ハンドラがダイアログを閉じていなければここで閉じます。
        if (!IsDisposed)
            Close();
    }

    #region デザイナーで生成されたコード
    private void InitializeComponent()
    {
        this.messageLabel = new Label();
        this.progressBar = new ProgressBar();
        this.cancelButton = new Button();
        this.SuspendLayout();
        //
        // messageLabel
        //
        this.messageLabel.Location = new Point(12, 12);
        this.messageLabel.Name = "messageLabel";
        this.messageLabel.Size = new Size(260, 20);
        this.messageLabel.TextAlign = ContentAlignment.MiddleCenter;
        //
        // progressBar
        //
        this.progressBar.Location = new Point(12, 38);
        this.progressBar.MarqueeAnimationSpeed = 30;
        this.progressBar.Name = "progressBar";
        this.progressBar.Size = new Size(260, 18);
        this.progressBar.Style = ProgressBarStyle.Marquee;
        //
        // cancelButton
        //
        this.cancelButton.Location = new Point(105, 66);
        this.cancelButton.Name = "cancelButton";
        this.cancelButton.Size = new Size(75, 25);
        this.cancelButton.TabIndex = 0;
        this.cancelButton.Text = "キャンセル";
        this.cancelButton.Click += new EventHandler(this.CancelButton_Click);
        //
        // CsaWaitDialog
        //
        this.ClientSize = new Size(284, 101);
        this.ControlBox = false;
        this.Controls.Add(this.messageLabel);
        this.Controls.Add(this.progressBar);
        this.Controls.Add(this.cancelButton);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.Name = "CsaWaitDialog";
        this.ShowInTaskbar = false;
        this.Text = "通信対局";
        this.ResumeLayout(false);
    }

    private Label messageLabel = null!;
    private ProgressBar progressBar = null!;
    private Button cancelButton = null!;
    #endregion
}
