/*
 * Dialog that edits a UsiConnectData's executable path, working folder and arguments. The
 * constructor copies a given value into the text boxes, and ConnectData reads them back as a new
 * object each time it is read.
 */
using WhaleLibrary.Usi;

namespace WhaleLibrary.View.Dialog;

/// <summary>
/// 思考エンジンの実行ファイル、作業フォルダ、起動引数を設定するダイアログです。
/// </summary>
public sealed class EngineConnectDialog : Form
{
	public EngineConnectDialog(UsiConnectData? data)
	{
		InitializeComponent();
		ViewUtil.InitializeForm(this);

		if (data != null)
		{
			this.exeFilePathTextBox.Text = data.ExeFilePath;
			this.workingDirTextBox.Text = data.ExeWorkingDir;
			this.argumentsTextBox.Text = data.ExeArguments;
		}
	}

	/// <summary>
	/// 入力された接続設定を取得します。
	/// </summary>
	public UsiConnectData ConnectData
		=> new UsiConnectData(this.exeFilePathTextBox.Text, this.workingDirTextBox.Text, this.argumentsTextBox.Text);

	private void exeFileButton_Click(object? sender, EventArgs e)
	{
		// The file dialog starts from the current path, and the text box changes only when OK is
		// chosen.
		using var ofd = new OpenFileDialog
		{
			Title = "思考エンジンの選択",
			Filter = "実行ファイル(*.exe)|*.exe|All files (*.*)|*.*",
			FileName = this.exeFilePathTextBox.Text,
		};
		if (ofd.ShowDialog(this) == DialogResult.OK)
		{
			this.exeFilePathTextBox.Text = ofd.FileName;
		}
	}

	#region デザイナーで生成されたコード
	private void InitializeComponent()
	{
		this.exeFilePathLabel = new Label();
		this.exeFilePathTextBox = new TextBox();
		this.exeFileButton = new Button();
		this.workingDirLabel = new Label();
		this.workingDirTextBox = new TextBox();
		this.argumentsLabel = new Label();
		this.argumentsTextBox = new TextBox();
		this.okButton = new Button();
		this.cancelButton = new Button();
		this.SuspendLayout();
		//
		// exeFilePathLabel
		//
		this.exeFilePathLabel.AutoSize = true;
		this.exeFilePathLabel.Location = new Point(12, 15);
		this.exeFilePathLabel.Name = "exeFilePathLabel";
		this.exeFilePathLabel.Text = "実行ファイル";
		//
		// exeFilePathTextBox
		//
		this.exeFilePathTextBox.Location = new Point(90, 12);
		this.exeFilePathTextBox.Name = "exeFilePathTextBox";
		this.exeFilePathTextBox.Size = new Size(240, 19);
		this.exeFilePathTextBox.TabIndex = 0;
		//
		// exeFileButton
		//
		this.exeFileButton.Location = new Point(337, 9);
		this.exeFileButton.Name = "exeFileButton";
		this.exeFileButton.Size = new Size(75, 25);
		this.exeFileButton.TabIndex = 1;
		this.exeFileButton.Text = "参照...";
		this.exeFileButton.Click += new EventHandler(this.exeFileButton_Click);
		//
		// workingDirLabel
		//
		this.workingDirLabel.AutoSize = true;
		this.workingDirLabel.Location = new Point(12, 44);
		this.workingDirLabel.Name = "workingDirLabel";
		this.workingDirLabel.Text = "作業フォルダ";
		//
		// workingDirTextBox
		//
		this.workingDirTextBox.Location = new Point(90, 41);
		this.workingDirTextBox.Name = "workingDirTextBox";
		this.workingDirTextBox.Size = new Size(322, 19);
		this.workingDirTextBox.TabIndex = 2;
		//
		// argumentsLabel
		//
		this.argumentsLabel.AutoSize = true;
		this.argumentsLabel.Location = new Point(12, 73);
		this.argumentsLabel.Name = "argumentsLabel";
		this.argumentsLabel.Text = "起動引数";
		//
		// argumentsTextBox
		//
		this.argumentsTextBox.Location = new Point(90, 70);
		this.argumentsTextBox.Name = "argumentsTextBox";
		this.argumentsTextBox.Size = new Size(322, 19);
		this.argumentsTextBox.TabIndex = 3;
		//
		// okButton
		//
		this.okButton.DialogResult = DialogResult.OK;
		this.okButton.Location = new Point(256, 104);
		this.okButton.Name = "okButton";
		this.okButton.Size = new Size(75, 25);
		this.okButton.TabIndex = 4;
		this.okButton.Text = "OK";
		//
		// cancelButton
		//
		this.cancelButton.DialogResult = DialogResult.Cancel;
		this.cancelButton.Location = new Point(337, 104);
		this.cancelButton.Name = "cancelButton";
		this.cancelButton.Size = new Size(75, 25);
		this.cancelButton.TabIndex = 5;
		this.cancelButton.Text = "キャンセル";
		//
		// EngineConnectDialog
		//
		this.AcceptButton = this.okButton;
		this.CancelButton = this.cancelButton;
		this.ClientSize = new Size(424, 141);
		this.Controls.Add(this.exeFilePathLabel);
		this.Controls.Add(this.exeFilePathTextBox);
		this.Controls.Add(this.exeFileButton);
		this.Controls.Add(this.workingDirLabel);
		this.Controls.Add(this.workingDirTextBox);
		this.Controls.Add(this.argumentsLabel);
		this.Controls.Add(this.argumentsTextBox);
		this.Controls.Add(this.okButton);
		this.Controls.Add(this.cancelButton);
		this.FormBorderStyle = FormBorderStyle.FixedDialog;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "EngineConnectDialog";
		this.ShowInTaskbar = false;
		this.Text = "エンジンの起動設定";
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	/// <summary>
	/// These fields are assigned in InitializeComponent, which the constructor calls first.
	/// </summary>
	private Label exeFilePathLabel = null!;
	private TextBox exeFilePathTextBox = null!;
	private Button exeFileButton = null!;
	private Label workingDirLabel = null!;
	private TextBox workingDirTextBox = null!;
	private Label argumentsLabel = null!;
	private TextBox argumentsTextBox = null!;
	private Button okButton = null!;
	private Button cancelButton = null!;
	#endregion
}
