/*
 * A modal dialog that edits three display settings of a GLEvaluationElement. The constructor
 * copies the element's image set title and two flags into the controls, and the OK button's click
 * handler writes them back. Cancel writes nothing, so the element changes only when OK is pressed.
 */
namespace WhaleLibrary.View.OpenGL;

/// <summary>
/// 評価値要素の画像セットと数値の表示を選ぶダイアログです。OKで要素に反映します。
/// </summary>
internal sealed class EvaluationSettingDialog : Form
{
	private readonly GLEvaluationElement element;

	public EvaluationSettingDialog(GLEvaluationElement element)
	{
		this.element = element;
		InitializeComponent();

		this.imageSetComboBox.Items.AddRange(element.ImageSetList.Select(x => x.Title).ToArray<object>());
		// If the title is not among the listed sets, the drop-down list shows no selection.
		this.imageSetComboBox.SelectedItem = element.ImageSetTitle;
		this.visibleValueCheckBox.Checked = element.IsVisibleValue;
		this.fullWidthCheckBox.Checked = element.IsValueFullWidth;
	}

	private void okButton_Click(object? sender, EventArgs e)
	{
		// With no selection the element keeps its old title, but the two flags are still written.
		if (this.imageSetComboBox.SelectedItem is string title)
		{
			this.element.ImageSetTitle = title;
		}
		this.element.IsVisibleValue = this.visibleValueCheckBox.Checked;
		this.element.IsValueFullWidth = this.fullWidthCheckBox.Checked;
	}

	#region デザイナーで生成されたコード
	private void InitializeComponent()
	{
		this.imageSetLabel = new Label();
		this.imageSetComboBox = new ComboBox();
		this.visibleValueCheckBox = new CheckBox();
		this.fullWidthCheckBox = new CheckBox();
		this.okButton = new Button();
		this.cancelButton = new Button();
		this.SuspendLayout();
		//
		// imageSetLabel
		//
		this.imageSetLabel.AutoSize = true;
		this.imageSetLabel.Location = new Point(12, 15);
		this.imageSetLabel.Name = "imageSetLabel";
		this.imageSetLabel.Text = "画像セット";
		//
		// imageSetComboBox
		//
		this.imageSetComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
		this.imageSetComboBox.Location = new Point(90, 12);
		this.imageSetComboBox.Name = "imageSetComboBox";
		this.imageSetComboBox.Size = new Size(180, 20);
		this.imageSetComboBox.TabIndex = 0;
		//
		// visibleValueCheckBox
		//
		this.visibleValueCheckBox.AutoSize = true;
		this.visibleValueCheckBox.Location = new Point(14, 45);
		this.visibleValueCheckBox.Name = "visibleValueCheckBox";
		this.visibleValueCheckBox.TabIndex = 1;
		this.visibleValueCheckBox.Text = "評価値を表示する";
		//
		// fullWidthCheckBox
		//
		this.fullWidthCheckBox.AutoSize = true;
		this.fullWidthCheckBox.Location = new Point(14, 70);
		this.fullWidthCheckBox.Name = "fullWidthCheckBox";
		this.fullWidthCheckBox.TabIndex = 2;
		this.fullWidthCheckBox.Text = "評価値を全角で表示する";
		//
		// okButton
		//
		this.okButton.DialogResult = DialogResult.OK;
		this.okButton.Location = new Point(114, 100);
		this.okButton.Name = "okButton";
		this.okButton.Size = new Size(75, 25);
		this.okButton.TabIndex = 3;
		this.okButton.Text = "OK";
		this.okButton.Click += new EventHandler(this.okButton_Click);
		//
		// cancelButton
		//
		this.cancelButton.DialogResult = DialogResult.Cancel;
		this.cancelButton.Location = new Point(195, 100);
		this.cancelButton.Name = "cancelButton";
		this.cancelButton.Size = new Size(75, 25);
		this.cancelButton.TabIndex = 4;
		this.cancelButton.Text = "キャンセル";
		//
		// EvaluationSettingDialog
		//
		this.AcceptButton = this.okButton;
		this.CancelButton = this.cancelButton;
		this.ClientSize = new Size(284, 137);
		this.Controls.Add(this.imageSetLabel);
		this.Controls.Add(this.imageSetComboBox);
		this.Controls.Add(this.visibleValueCheckBox);
		this.Controls.Add(this.fullWidthCheckBox);
		this.Controls.Add(this.okButton);
		this.Controls.Add(this.cancelButton);
		this.FormBorderStyle = FormBorderStyle.FixedDialog;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "EvaluationSettingDialog";
		this.ShowInTaskbar = false;
		this.StartPosition = FormStartPosition.CenterParent;
		this.Text = "評価値の設定";
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	private Label imageSetLabel = null!;
	private ComboBox imageSetComboBox = null!;
	private CheckBox visibleValueCheckBox = null!;
	private CheckBox fullWidthCheckBox = null!;
	private Button okButton = null!;
	private Button cancelButton = null!;
	#endregion
}
