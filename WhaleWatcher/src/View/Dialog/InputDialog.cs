/*
 * Lets the user pick the kifu file path, either typed or through a save-file dialog. On OK the
 * path is written to MainViewModel.RepresentFilePath; Cancel leaves that property unchanged.
 */
using WhaleLibrary;
using WhaleLibrary.View;

namespace WhaleWatcher.View.Dialog;

/// <summary>
/// 棋譜入力モードで棋譜を保存するファイルを選ぶダイアログです。
/// OKで選んだファイルが棋譜のファイルになり、入力した指し手はそこへ保存されます。
/// </summary>
public sealed class InputDialog : Form
{
    public InputDialog(Settings settings)
    {
        InitializeComponent();
        ViewUtil.InitializeForm(this);

        // The TextChanged handler is already attached, so a non-empty starting path enables OK
        // here.
        this.filePathTextBox.Text = TheWhale.MainViewModel.RepresentFilePath;
    }

    private void filePathTextBox_TextChanged(object? sender, EventArgs e)
    {
        // Whitespace-only text keeps OK disabled.
        this.okButton.Enabled = !string.IsNullOrWhiteSpace(this.filePathTextBox.Text);
    }

    private void fileButton_Click(object? sender, EventArgs e)
    {
        // The picker opens at the current text, and only an OK result replaces it.
        using var sfd = new SaveFileDialog
        {
            Title = "棋譜ファイルの選択",
            Filter = "Kif Files(*.kif,*.ki2,*.csa)|*.kif;*.ki2;*.csa|All files (*.*)|*.*",
            FileName = this.filePathTextBox.Text,
        };
        if (sfd.ShowDialog(this) == DialogResult.OK)
        {
            this.filePathTextBox.Text = sfd.FileName;
        }
    }

    private void okButton_Click(object? sender, EventArgs e)
    {
        TheWhale.MainViewModel.RepresentFilePath = this.filePathTextBox.Text;
    }

    #region デザイナーで生成されたコード
    private void InitializeComponent()
    {
        this.filePathLabel = new Label();
        this.filePathTextBox = new TextBox();
        this.fileButton = new Button();
        this.okButton = new Button();
        this.cancelButton = new Button();
        this.SuspendLayout();
        //
        // filePathLabel
        //
        this.filePathLabel.AutoSize = true;
        this.filePathLabel.Location = new Point(12, 15);
        this.filePathLabel.Name = "filePathLabel";
        this.filePathLabel.Text = "保存先";
        //
        // filePathTextBox
        //
        this.filePathTextBox.Location = new Point(70, 12);
        this.filePathTextBox.Name = "filePathTextBox";
        this.filePathTextBox.Size = new Size(280, 19);
        this.filePathTextBox.TabIndex = 0;
        this.filePathTextBox.TextChanged += new EventHandler(this.filePathTextBox_TextChanged);
        //
        // fileButton
        //
        this.fileButton.Location = new Point(356, 10);
        this.fileButton.Name = "fileButton";
        this.fileButton.Size = new Size(56, 23);
        this.fileButton.TabIndex = 1;
        this.fileButton.Text = "参照...";
        this.fileButton.Click += new EventHandler(this.fileButton_Click);
        //
        // okButton
        //
        this.okButton.DialogResult = DialogResult.OK;
        this.okButton.Enabled = false;
        this.okButton.Location = new Point(256, 45);
        this.okButton.Name = "okButton";
        this.okButton.Size = new Size(75, 25);
        this.okButton.TabIndex = 2;
        this.okButton.Text = "OK";
        this.okButton.Click += new EventHandler(this.okButton_Click);
        //
        // cancelButton
        //
        this.cancelButton.DialogResult = DialogResult.Cancel;
        this.cancelButton.Location = new Point(337, 45);
        this.cancelButton.Name = "cancelButton";
        this.cancelButton.Size = new Size(75, 25);
        this.cancelButton.TabIndex = 3;
        this.cancelButton.Text = "キャンセル";
        //
        // InputDialog
        //
        this.AcceptButton = this.okButton;
        this.CancelButton = this.cancelButton;
        this.ClientSize = new Size(424, 82);
        this.Controls.Add(this.filePathLabel);
        this.Controls.Add(this.filePathTextBox);
        this.Controls.Add(this.fileButton);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.cancelButton);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "InputDialog";
        this.ShowInTaskbar = false;
        this.Text = "棋譜入力";
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private Label filePathLabel = null!;
    private TextBox filePathTextBox = null!;
    private Button fileButton = null!;
    private Button okButton = null!;
    private Button cancelButton = null!;
    #endregion
}
