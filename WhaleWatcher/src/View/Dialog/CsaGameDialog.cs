/*
 * Collects the CSA server address, port, login, password, player and game options, copying them
 * from and back to CsaGameDialogViewModel, and starts the chosen engine on OK. The OK button has
 * no DialogResult of its own. The dialog therefore closes only after the port validates and
 * UsiEngineHolder.Create succeeds. On either failure it shows an error and stays open, and Engine
 * is not set.
 */
using Ragnarok.Forms;
using WhaleLibrary.Usi;
using WhaleWatcher.ViewModel;

namespace WhaleWatcher.View.Dialog;

/// <summary>
/// CSAサーバーとの通信対局の接続先と対局者を選ぶダイアログです。
/// </summary>
public class CsaGameDialog : Form
{
    public CsaGameDialog(CsaGameDialogViewModel viewModel)
    {
        ViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
        InitializeComponent();
        WhaleLibrary.View.ViewUtil.InitializeForm(this);

        this.serverTextBox.Text = viewModel.ServerAddress;
        this.portTextBox.Text = viewModel.ServerPortString;
        this.loginTextBox.Text = viewModel.LoginName;
        this.passwordTextBox.Text = viewModel.Password;
        // 先頭は「あなた」です。
        this.engineComboBox.DataSource = viewModel.EngineDataList;
        // DisplayMember shows each item's Name, while SelectedItem is still the UsiEngineData
        // object that OkButton_Click casts.
        this.engineComboBox.DisplayMember = nameof(UsiEngineData.Name);
        this.successiveCheckBox.Checked = viewModel.IsSuccessive;
        this.gameOverMessageCheckBox.Checked = viewModel.IsShowGameOverMessage;
    }

    public CsaGameDialogViewModel ViewModel { get; }

    /// <summary>
    /// OKで閉じたときに、選ばれた対局者で起動したエンジンです。
    /// </summary>
    public UsiEngine Engine { get; private set; } = null!;

    private void OkButton_Click(object? sender, EventArgs e)
    {
        // Every field is copied to the view model before validation, so the entered values are
        // kept even when the port is rejected.
        ViewModel.ServerAddress = this.serverTextBox.Text;
        ViewModel.ServerPortString = this.portTextBox.Text;
        ViewModel.LoginName = this.loginTextBox.Text;
        ViewModel.Password = this.passwordTextBox.Text;
        ViewModel.IsSuccessive = this.successiveCheckBox.Checked;
        ViewModel.IsShowGameOverMessage = this.gameOverMessageCheckBox.Checked;
        if (!ViewModel.ValidateServerPort())
        {
            DialogUtil.ShowError("ポート番号が正しくありません(￣ω￣;)");
            return;
        }
        try
        {
            // The engine is created here, under the name "CSA". DialogResult is set only after
            // Create returns, so an exception leaves the dialog open with Engine unchanged.
            Engine = UsiEngineHolder.Create((UsiEngineData)this.engineComboBox.SelectedItem, "CSA");
            DialogResult = DialogResult.OK;
        }
        catch (Exception ex)
        {
            DialogUtil.ShowError(ex, "エンジンの起動に失敗しました(￣ω￣;)");
        }
    }

    #region デザイナーで生成されたコード
    private void InitializeComponent()
    {
        this.serverLabel = new Label();
        this.serverTextBox = new TextBox();
        this.portLabel = new Label();
        this.portTextBox = new TextBox();
        this.loginLabel = new Label();
        this.loginTextBox = new TextBox();
        this.passwordLabel = new Label();
        this.passwordTextBox = new TextBox();
        this.engineLabel = new Label();
        this.engineComboBox = new ComboBox();
        this.successiveCheckBox = new CheckBox();
        this.gameOverMessageCheckBox = new CheckBox();
        this.okButton = new Button();
        this.cancelButton = new Button();
        this.SuspendLayout();
        //
        // serverLabel
        //
        this.serverLabel.AutoSize = true;
        this.serverLabel.Location = new Point(12, 15);
        this.serverLabel.Name = "serverLabel";
        this.serverLabel.Text = "サーバー";
        //
        // serverTextBox
        //
        this.serverTextBox.Location = new Point(90, 12);
        this.serverTextBox.Name = "serverTextBox";
        this.serverTextBox.Size = new Size(220, 19);
        this.serverTextBox.TabIndex = 0;
        //
        // portLabel
        //
        this.portLabel.AutoSize = true;
        this.portLabel.Location = new Point(12, 44);
        this.portLabel.Name = "portLabel";
        this.portLabel.Text = "ポート";
        //
        // portTextBox
        //
        this.portTextBox.Location = new Point(90, 41);
        this.portTextBox.Name = "portTextBox";
        this.portTextBox.Size = new Size(80, 19);
        this.portTextBox.TabIndex = 1;
        //
        // loginLabel
        //
        this.loginLabel.AutoSize = true;
        this.loginLabel.Location = new Point(12, 73);
        this.loginLabel.Name = "loginLabel";
        this.loginLabel.Text = "ログイン名";
        //
        // loginTextBox
        //
        this.loginTextBox.Location = new Point(90, 70);
        this.loginTextBox.Name = "loginTextBox";
        this.loginTextBox.Size = new Size(220, 19);
        this.loginTextBox.TabIndex = 2;
        //
        // passwordLabel
        //
        this.passwordLabel.AutoSize = true;
        this.passwordLabel.Location = new Point(12, 102);
        this.passwordLabel.Name = "passwordLabel";
        this.passwordLabel.Text = "パスワード";
        //
        // passwordTextBox
        //
        this.passwordTextBox.Location = new Point(90, 99);
        this.passwordTextBox.Name = "passwordTextBox";
        this.passwordTextBox.Size = new Size(220, 19);
        this.passwordTextBox.TabIndex = 3;
        this.passwordTextBox.UseSystemPasswordChar = true;
        //
        // engineLabel
        //
        this.engineLabel.AutoSize = true;
        this.engineLabel.Location = new Point(12, 131);
        this.engineLabel.Name = "engineLabel";
        this.engineLabel.Text = "対局者";
        //
        // engineComboBox
        //
        this.engineComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.engineComboBox.Location = new Point(90, 128);
        this.engineComboBox.Name = "engineComboBox";
        this.engineComboBox.Size = new Size(220, 20);
        this.engineComboBox.TabIndex = 4;
        //
        // successiveCheckBox
        //
        this.successiveCheckBox.AutoSize = true;
        this.successiveCheckBox.Location = new Point(14, 160);
        this.successiveCheckBox.Name = "successiveCheckBox";
        this.successiveCheckBox.TabIndex = 5;
        this.successiveCheckBox.Text = "連続対局する";
        //
        // gameOverMessageCheckBox
        //
        this.gameOverMessageCheckBox.AutoSize = true;
        this.gameOverMessageCheckBox.Location = new Point(14, 184);
        this.gameOverMessageCheckBox.Name = "gameOverMessageCheckBox";
        this.gameOverMessageCheckBox.TabIndex = 6;
        this.gameOverMessageCheckBox.Text = "終局時にメッセージを表示する";
        //
        // okButton
        //
        this.okButton.Location = new Point(154, 214);
        this.okButton.Name = "okButton";
        this.okButton.Size = new Size(75, 25);
        this.okButton.TabIndex = 7;
        this.okButton.Text = "OK";
        this.okButton.Click += new EventHandler(this.OkButton_Click);
        //
        // cancelButton
        //
        this.cancelButton.DialogResult = DialogResult.Cancel;
        this.cancelButton.Location = new Point(235, 214);
        this.cancelButton.Name = "cancelButton";
        this.cancelButton.Size = new Size(75, 25);
        this.cancelButton.TabIndex = 8;
        this.cancelButton.Text = "キャンセル";
        //
        // CsaGameDialog
        //
        this.AcceptButton = this.okButton;
        this.CancelButton = this.cancelButton;
        this.ClientSize = new Size(322, 251);
        this.Controls.Add(this.serverLabel);
        this.Controls.Add(this.serverTextBox);
        this.Controls.Add(this.portLabel);
        this.Controls.Add(this.portTextBox);
        this.Controls.Add(this.loginLabel);
        this.Controls.Add(this.loginTextBox);
        this.Controls.Add(this.passwordLabel);
        this.Controls.Add(this.passwordTextBox);
        this.Controls.Add(this.engineLabel);
        this.Controls.Add(this.engineComboBox);
        this.Controls.Add(this.successiveCheckBox);
        this.Controls.Add(this.gameOverMessageCheckBox);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.cancelButton);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "CsaGameDialog";
        this.ShowInTaskbar = false;
        this.Text = "サーバー通信対局";
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private Label serverLabel = null!;
    private TextBox serverTextBox = null!;
    private Label portLabel = null!;
    private TextBox portTextBox = null!;
    private Label loginLabel = null!;
    private TextBox loginTextBox = null!;
    private Label passwordLabel = null!;
    private TextBox passwordTextBox = null!;
    private Label engineLabel = null!;
    private ComboBox engineComboBox = null!;
    private CheckBox successiveCheckBox = null!;
    private CheckBox gameOverMessageCheckBox = null!;
    private Button okButton = null!;
    private Button cancelButton = null!;
    #endregion
}
