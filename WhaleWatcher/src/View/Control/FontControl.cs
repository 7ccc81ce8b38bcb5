/*
 * Edits a FontModel's family name, size and style through bindings held in one BindingsCollection
 * owned by the control. The family list is filled with the names of all installed font families at
 * construction, and BindModel later connects the three editors to the model.
 */
using Ragnarok.Forms.Converter;

namespace WhaleWatcher.View.Control;

/// <summary>
/// フォント名、大きさ、スタイルを編集するコントロールです。
/// </summary>
public class FontControl : UserControl
{
    public FontControl()
    {
        InitializeComponent();

        bindings = new(this);
        // Only the names are added, so the combo box's Text is a plain family-name string that the
        // binding passes to FontFamilyName.
        familyComboBox.Items.AddRange(FontFamily.Families.Select(x => (object)x.Name).ToArray());
    }

    private readonly Ragnarok.Forms.Bindings.BindingsCollection bindings;

    /// <summary>
    /// モデルとビューをバインドします。一つのコントロールにつき一度だけ呼んでください。
    /// </summary>
    public void BindModel(Model.FontModel model)
    {
        // The null check runs before any binding is added, so a null model leaves the collection
        // unchanged.
        if (model is null)
        {
            throw new ArgumentNullException(nameof(model));
        }

        bindings.Add(familyComboBox, nameof(ComboBox.Text), model, nameof(Model.FontModel.FontFamilyName));
        // NumericUpDown.Value is a decimal, so ValueToDecimalConverter converts between it and
        // FontSize; the designer limits it to 1 through 999 with one decimal place.
        bindings.Add(sizeNumericUpDown, nameof(NumericUpDown.Value), model, nameof(Model.FontModel.FontSize), new ValueToDecimalConverter());
        // 項目の並びはFontStyleの値(標準0、太字1、斜体2、太字斜体3)と同じです。
        bindings.Add(styleComboBox, nameof(ComboBox.SelectedIndex), model, nameof(Model.FontModel.FontStyle));
    }

    private GroupBox groupBox;
    private Label familyLabel;
    private ComboBox familyComboBox;
    private Label sizeLabel;
    private NumericUpDown sizeNumericUpDown;
    private Label styleLabel;
    private ComboBox styleComboBox;

    private void InitializeComponent()
    {
        this.groupBox = new GroupBox();
        this.familyLabel = new Label();
        this.familyComboBox = new ComboBox();
        this.sizeLabel = new Label();
        this.sizeNumericUpDown = new NumericUpDown();
        this.styleLabel = new Label();
        this.styleComboBox = new ComboBox();
        this.groupBox.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.sizeNumericUpDown)).BeginInit();
        this.SuspendLayout();
        //
        // groupBox
        //
        this.groupBox.Controls.Add(this.familyLabel);
        this.groupBox.Controls.Add(this.familyComboBox);
        this.groupBox.Controls.Add(this.sizeLabel);
        this.groupBox.Controls.Add(this.sizeNumericUpDown);
        this.groupBox.Controls.Add(this.styleLabel);
        this.groupBox.Controls.Add(this.styleComboBox);
        this.groupBox.Dock = DockStyle.Fill;
        this.groupBox.Name = "groupBox";
        this.groupBox.TabStop = false;
        this.groupBox.Text = "フォント設定";
        //
        // familyLabel
        //
        this.familyLabel.AutoSize = true;
        this.familyLabel.Location = new Point(14, 29);
        this.familyLabel.Name = "familyLabel";
        this.familyLabel.Text = "フォント名：";
        //
        // familyComboBox
        //
        this.familyComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.familyComboBox.Location = new Point(162, 25);
        this.familyComboBox.Name = "familyComboBox";
        this.familyComboBox.Size = new Size(225, 23);
        this.familyComboBox.TabIndex = 0;
        //
        // sizeLabel
        //
        this.sizeLabel.AutoSize = true;
        this.sizeLabel.Location = new Point(14, 63);
        this.sizeLabel.Name = "sizeLabel";
        this.sizeLabel.Text = "大きさ：";
        //
        // sizeNumericUpDown
        //
        this.sizeNumericUpDown.DecimalPlaces = 1;
        this.sizeNumericUpDown.Location = new Point(162, 59);
        this.sizeNumericUpDown.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
        this.sizeNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
        this.sizeNumericUpDown.Name = "sizeNumericUpDown";
        this.sizeNumericUpDown.Size = new Size(82, 23);
        this.sizeNumericUpDown.TabIndex = 1;
        this.sizeNumericUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
        //
        // styleLabel
        //
        this.styleLabel.AutoSize = true;
        this.styleLabel.Location = new Point(14, 97);
        this.styleLabel.Name = "styleLabel";
        this.styleLabel.Text = "スタイル：";
        //
        // styleComboBox
        //
        this.styleComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.styleComboBox.Items.AddRange(new object[] { "標準", "太字", "斜体", "太字 斜体" });
        this.styleComboBox.Location = new Point(162, 93);
        this.styleComboBox.Name = "styleComboBox";
        this.styleComboBox.Size = new Size(120, 23);
        this.styleComboBox.TabIndex = 2;
        //
        // FontControl
        //
        this.AutoScaleDimensions = new SizeF(7F, 15F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.groupBox);
        this.Name = "FontControl";
        this.Size = new Size(402, 135);
        this.groupBox.ResumeLayout(false);
        this.groupBox.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.sizeNumericUpDown)).EndInit();
        this.ResumeLayout(false);
    }
}
