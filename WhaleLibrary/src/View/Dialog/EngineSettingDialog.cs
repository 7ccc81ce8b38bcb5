/*
 * Edits the options of one engine. Initialize must be called before the dialog is shown; it builds
 * one label and one editor per option and remembers each pair. On OK every remembered option gets
 * its control's value as text, and a computer engine's data is then saved to the shared engine
 * list model.
 */
using Ragnarok.Forms;
using WhaleLibrary.Usi;
using WhaleLibrary.Usi.Engine;

namespace WhaleLibrary.View.Dialog;

/// <summary>
/// 思考エンジンのUSIオプションを、その種類に合ったコントロールで編集するダイアログです。
/// OKでエンジンのオプションに反映し、エンジン一覧に保存します。
/// </summary>
public sealed class EngineSettingDialog : Form
{
	private readonly List<(UsiOption Option, Control Control)> optionControls = new();
	private UsiEngine? engine;

	public EngineSettingDialog()
	{
		InitializeComponent();
		ViewUtil.InitializeForm(this);
	}

	/// <summary>
	/// 設定するエンジンのオプションごとに、名前と値のコントロールを並べます。
	/// </summary>
	public void Initialize(UsiEngine engine)
	{
		this.engine = engine;
		Text = engine.Name + " の設定";
		this.optionPanel.SuspendLayout();
		foreach (var option in engine.OptionList)
		{
			var control = CreateControl(option);
			if (control == null)
			{
				continue;
			}
			// The panel has two columns, so each label and its editor fill one row.
			this.optionPanel.Controls.Add(new Label { Text = option.Name, AutoSize = true, Anchor = AnchorStyles.Left });
			this.optionPanel.Controls.Add(control);
			this.optionControls.Add((option, control));
		}
		this.optionPanel.ResumeLayout();
	}

	/// <summary>
	/// オプションの種類に合ったコントロールを作ります。
	/// 範囲や選択肢は持っていないので、spinは整数、comboは文字列として編集します。
	/// buttonには保存する値がないので作りません。
	/// </summary>
	private static Control? CreateControl(UsiOption option)
	{
		switch (option.OptionType)
		{
			case UsiOptionType.Check:
				// Only the exact text true counts as checked.
				return new CheckBox { Checked = option.Value == "true", AutoSize = true };
			case UsiOptionType.Spin:
				// The range is the full int range, and a value that does not parse as a number
				// starts at 0.
				return new NumericUpDown
				{
					Minimum = int.MinValue,
					Maximum = int.MaxValue,
					Value = decimal.TryParse(option.Value, out var value) ? value : 0,
				};
			case UsiOptionType.Button:
				return null;
			default:
				return new TextBox { Text = option.Value, Width = 200 };
		}
	}

	private void okButton_Click(object? sender, EventArgs e)
	{
		try
		{
			foreach (var (option, control) in this.optionControls)
			{
				// Values are written back as USI text: true or false for a check box, the whole
				// number for a spin box (the long cast drops any decimal part), and plain text
				// otherwise.
				option.Value = control switch
				{
					CheckBox check => check.Checked ? "true" : "false",
					NumericUpDown upDown => ((long)upDown.Value).ToString(),
					_ => control.Text,
				};
			}
			// Only a computer engine is saved back to the list; the option values have already
			// been changed on any engine.
			if (this.engine is UsiComputerEngine cengine)
			{
				TheWhale.EngineListModel.UpdateData(cengine);
			}
		}
		catch (Exception ex)
		{
			DialogUtil.ShowError(ex, "エンジン設定の保存に失敗しました(￣ω￣;)");
		}
	}

	#region デザイナーで生成されたコード
	private void InitializeComponent()
	{
		this.optionPanel = new TableLayoutPanel();
		this.okButton = new Button();
		this.cancelButton = new Button();
		this.SuspendLayout();
		//
		// optionPanel
		//
		this.optionPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.optionPanel.AutoScroll = true;
		this.optionPanel.ColumnCount = 2;
		this.optionPanel.ColumnStyles.Add(new ColumnStyle());
		this.optionPanel.ColumnStyles.Add(new ColumnStyle());
		this.optionPanel.Location = new Point(12, 12);
		this.optionPanel.Name = "optionPanel";
		this.optionPanel.Size = new Size(400, 320);
		this.optionPanel.TabIndex = 0;
		//
		// okButton
		//
		this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.okButton.DialogResult = DialogResult.OK;
		this.okButton.Location = new Point(256, 344);
		this.okButton.Name = "okButton";
		this.okButton.Size = new Size(75, 25);
		this.okButton.TabIndex = 1;
		this.okButton.Text = "OK";
		this.okButton.Click += new EventHandler(this.okButton_Click);
		//
		// cancelButton
		//
		this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.cancelButton.DialogResult = DialogResult.Cancel;
		this.cancelButton.Location = new Point(337, 344);
		this.cancelButton.Name = "cancelButton";
		this.cancelButton.Size = new Size(75, 25);
		this.cancelButton.TabIndex = 2;
		this.cancelButton.Text = "キャンセル";
		//
		// EngineSettingDialog
		//
		this.AcceptButton = this.okButton;
		this.CancelButton = this.cancelButton;
		this.ClientSize = new Size(424, 381);
		this.Controls.Add(this.optionPanel);
		this.Controls.Add(this.okButton);
		this.Controls.Add(this.cancelButton);
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "EngineSettingDialog";
		this.ShowInTaskbar = false;
		this.Text = "エンジンの設定";
		this.ResumeLayout(false);
	}

	private TableLayoutPanel optionPanel = null!;
	private Button okButton = null!;
	private Button cancelButton = null!;
	#endregion
}
