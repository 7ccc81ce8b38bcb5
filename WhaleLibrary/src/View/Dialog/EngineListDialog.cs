/*
 * Lists the engines held by the shared engine list model and runs add, remove and option commands
 * on them. After every change UpdateList rebuilds the box from the model, so a list index is also
 * the model index used by RemoveEngine and CreateEngine.
 */
using Ragnarok.Forms;
using Ragnarok.Forms.Input;
using WhaleLibrary.Command;
using WhaleLibrary.Usi;
using WhaleLibrary.ViewModel;

namespace WhaleLibrary.View.Dialog;

/// <summary>
/// 登録されている思考エンジンの一覧を表示し、エンジンの追加、削除、設定を行うダイアログです。
/// </summary>
public sealed class EngineListDialog : Form
{
	private readonly EngineListDialogModel model = new EngineListDialogModel(TheWhale.EngineListModel);

	public EngineListDialog()
	{
		InitializeComponent();
		ViewUtil.InitializeForm(this);
		UpdateList();
	}

	/// <summary>
	/// 一覧の表示をエンジンのリストに合わせます。
	/// </summary>
	private void UpdateList()
	{
		this.engineListBox.Items.Clear();
		this.engineListBox.Items.AddRange(this.model.EngineDataList.ToArray<object>());
	}

	private void addButton_Click(object? sender, EventArgs e)
	{
		// 起動設定ダイアログでOKが押されたときだけ、接続設定が入力されたものに置き換わります。
		var data = UsiEngineData.CreateEngine(new UsiConnectData());
		CommandUtil.ExecuteCommand(LibCommands.OpenEngineConnectDialog, data);
		// An empty path after the command means nothing was entered, so nothing is added.
		if (string.IsNullOrEmpty(data.ConnectData.ExeFilePath))
		{
			return;
		}

		try
		{
			this.model.AddEngine(data.ConnectData);
		}
		catch (Exception ex)
		{
			DialogUtil.ShowError(ex, "エンジンの追加に失敗しました(￣ω￣;)");
		}
		// The list is rebuilt even after a failure, so it shows what the model actually holds.
		UpdateList();
	}

	private void removeButton_Click(object? sender, EventArgs e)
	{
		var index = this.engineListBox.SelectedIndex;
		if (index < 0)
		{
			return;
		}

		try
		{
			this.model.RemoveEngine(index);
		}
		catch (Exception ex)
		{
			DialogUtil.ShowError(ex, "エンジンの削除に失敗しました(￣ω￣;)");
		}
		UpdateList();
	}

	private void settingButton_Click(object? sender, EventArgs e)
	{
		// 選択がないか起動に失敗したときは null です。
		using var engine = this.model.CreateEngine(this.engineListBox.SelectedIndex);
		if (engine == null)
		{
			return;
		}

		// The engine created above is disposed by the using when this handler returns.
		CommandUtil.ExecuteCommand(LibCommands.OpenEngineSettingDialog, engine);
		UpdateList();
	}

	#region デザイナーで生成されたコード
	private void InitializeComponent()
	{
		this.engineListBox = new ListBox();
		this.addButton = new Button();
		this.removeButton = new Button();
		this.settingButton = new Button();
		this.closeButton = new Button();
		this.SuspendLayout();
		//
		// engineListBox
		//
		this.engineListBox.IntegralHeight = false;
		this.engineListBox.Location = new Point(12, 12);
		this.engineListBox.Name = "engineListBox";
		this.engineListBox.Size = new Size(260, 200);
		this.engineListBox.TabIndex = 0;
		//
		// addButton
		//
		this.addButton.Location = new Point(282, 12);
		this.addButton.Name = "addButton";
		this.addButton.Size = new Size(90, 25);
		this.addButton.TabIndex = 1;
		this.addButton.Text = "追加...";
		this.addButton.Click += new EventHandler(this.addButton_Click);
		//
		// removeButton
		//
		this.removeButton.Location = new Point(282, 43);
		this.removeButton.Name = "removeButton";
		this.removeButton.Size = new Size(90, 25);
		this.removeButton.TabIndex = 2;
		this.removeButton.Text = "削除";
		this.removeButton.Click += new EventHandler(this.removeButton_Click);
		//
		// settingButton
		//
		this.settingButton.Location = new Point(282, 74);
		this.settingButton.Name = "settingButton";
		this.settingButton.Size = new Size(90, 25);
		this.settingButton.TabIndex = 3;
		this.settingButton.Text = "オプション...";
		this.settingButton.Click += new EventHandler(this.settingButton_Click);
		//
		// closeButton
		//
		this.closeButton.DialogResult = DialogResult.Cancel;
		this.closeButton.Location = new Point(282, 187);
		this.closeButton.Name = "closeButton";
		this.closeButton.Size = new Size(90, 25);
		this.closeButton.TabIndex = 4;
		this.closeButton.Text = "閉じる";
		//
		// EngineListDialog
		//
		this.CancelButton = this.closeButton;
		this.ClientSize = new Size(384, 224);
		this.Controls.Add(this.engineListBox);
		this.Controls.Add(this.addButton);
		this.Controls.Add(this.removeButton);
		this.Controls.Add(this.settingButton);
		this.Controls.Add(this.closeButton);
		this.FormBorderStyle = FormBorderStyle.FixedDialog;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "EngineListDialog";
		this.ShowInTaskbar = false;
		this.Text = "エンジン一覧";
		this.ResumeLayout(false);
	}

	private ListBox engineListBox = null!;
	private Button addButton = null!;
	private Button removeButton = null!;
	private Button settingButton = null!;
	private Button closeButton = null!;
	#endregion
}
