/*
 * A WinForms user control for editing one candidate's display settings: the header, move and
 * win-rate positions, the header text, the colour and the font, plus a choice to reuse an earlier
 * candidate's font and colour. The constructor builds the child controls and creates the binding
 * collection. BindModel then connects each child to a CandidateModel property. The chosen "same
 * as" index, read through one-way bindings, turns the colour button and the nested font control on
 * or off together.
 */
using WhaleLibrary.View;

using Ragnarok.Forms.Converter;

namespace WhaleWatcher.View.Control;

public class CandidateControl : UserControl
{
    public CandidateControl()
    {
        // Creates every child control, so BindModel can only be called after construction.
        InitializeComponent();

        bindings = new(this);
    }

    /// <summary>
    /// Holds every binding that BindModel registers; it is created with this control as its
    /// argument.
    /// </summary>
    private readonly Ragnarok.Forms.Bindings.BindingsCollection bindings;

    /// <summary>
    /// モデルとビューをバインドします。
    /// </summary>
    public void BindModel(Model.CandidateModel model, int candidateIndex)
    {
        // Call once per control, since the combo items and the click handler are appended, not
        // replaced.
        if (model is null)
        {
            // The check comes before any binding is added, so a null model leaves the control with
            // no bindings at all.
            throw new ArgumentNullException(nameof(model));
        }

        // 指し手位置Y
        bindings.Add(headerYNumericUpDown, nameof(NumericUpDown.Value), model, nameof(Model.CandidateModel.TextPosY), new ValueToDecimalConverter());

        // ヘッダ位置X
        bindings.Add(headerXNumericUpDown, nameof(NumericUpDown.Value), model, nameof(Model.CandidateModel.HeaderPosX), new ValueToDecimalConverter());

        // 指し手位置X
        bindings.Add(moveXNumericUpDown, nameof(NumericUpDown.Value), model, nameof(Model.CandidateModel.MovePoxX), new ValueToDecimalConverter());

        // 勝率位置X
        bindings.Add(winRateXNumericUpDown, nameof(NumericUpDown.Value), model, nameof(Model.CandidateModel.WinRatePosX), new ValueToDecimalConverter());

        // ヘッダ
        bindings.Add(headerTextBox, nameof(TextBox.Text), model, nameof(Model.CandidateModel.Header));

        // 同じ設定を使用
        {
            // Only the first candidate (index 0) has no earlier candidate to copy, so the box is
            // locked there. Take limits the list to the original entry plus earlier candidates,
            // e.g. index 2 lists original, first and second, and never more than the six texts.
            useSameAsOrdinalComboBox.Enabled = (candidateIndex != 0);
            // A negative index adds no items, because Take with a count of zero or less yields an
            // empty sequence.
            useSameAsOrdinalComboBox.Items.AddRange(UseSameAsTextList.Take(candidateIndex + 1).ToArray());
            // Items are added first so the bound index has an entry to select. An index of 0 means
            // the original settings; any other value disables the colour button and font control
            // below.
            bindings.Add(useSameAsOrdinalComboBox, nameof(ComboBox.SelectedIndex), model, nameof(Model.CandidateModel.UseSameAsOrdinal));
        }

        // 表示色
        bindings.Add(
            colorButton, nameof(Button.Enabled), model, nameof(Model.CandidateModel.UseSameAsOrdinal),
            Ragnarok.Forms.Bindings.BindingMode.OneWay,
            (_, __) => { },
            (_, v) => ((int)v == 0));
        // Binding BackColor lets the button face itself show the model's current colour.
        bindings.Add(colorButton, nameof(Button.BackColor), model, nameof(Model.CandidateModel.Color));
        // The picker opens with the current colour; its result goes to the model, and the
        // BackColor binding repaints the button.
        colorButton.Click += ((_, __) => model.Color = ViewUtil.SelectColor(model.Color));

        // フォント
        bindings.Add(
            fontControl, nameof(FontControl.Enabled), model, nameof(Model.CandidateModel.UseSameAsOrdinal),
            Ragnarok.Forms.Bindings.BindingMode.OneWay,
            (_, __) => { },
            (_, v) => ((int)v == 0));
        // Font editing is handed to the nested control, bound to the model's Font object; its
        // Enabled state follows the same index-0 rule as the colour button.
        fontControl.BindModel(model.Font);
    }

    /// <summary>
    /// 「この候補手と同じ指し手設定を使用する」ボックスの表示テキストのリストです。
    /// </summary>
    private static readonly string[] UseSameAsTextList = new string[]
{
        "オリジナル設定を使用",
        "第一候補手と同じ設定を使用",
        "第二候補手と同じ設定を使用",
        "第三候補手と同じ設定を使用",
        "第四候補手と同じ設定を使用",
        "第五候補手と同じ設定を使用",
};

    private System.ComponentModel.IContainer components = null;
    private TableLayoutPanel tableLayoutPanel1;
    private FontControl fontControl;
    private GroupBox groupBox1;
    private TextBox headerTextBox;
    private Label label12;
    private Label label10;
    private NumericUpDown winRateXNumericUpDown;
    private Label label11;
    private ComboBox useSameAsOrdinalComboBox;
    private Label label4;
    private Button colorButton;
    private Label label1;
    private Label label8;
    private NumericUpDown moveXNumericUpDown;
    private Label label3;
    private NumericUpDown headerYNumericUpDown;
    private Label label2;
    private NumericUpDown headerXNumericUpDown;
    private Label label6;
    private Label label5;

    /// <summary>
    /// The base call disposes the child controls held in Controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Lays out a one-column table with the group box in row 0, the font control in row 1 and a
    /// third percent row that takes the leftover height. SuspendLayout and BeginInit defer layout
    /// and numeric setup until every property is set, and ResumeLayout and EndInit at the end
    /// release them. The numeric boxes allow 0 to 9999.
    /// </summary>
    private void InitializeComponent()
    {
        this.tableLayoutPanel1 = new TableLayoutPanel();
        this.fontControl = new FontControl();
        this.groupBox1 = new GroupBox();
        this.headerTextBox = new TextBox();
        this.label12 = new Label();
        this.label10 = new Label();
        this.winRateXNumericUpDown = new NumericUpDown();
        this.label11 = new Label();
        this.useSameAsOrdinalComboBox = new ComboBox();
        this.label4 = new Label();
        this.colorButton = new Button();
        this.label1 = new Label();
        this.label8 = new Label();
        this.moveXNumericUpDown = new NumericUpDown();
        this.label3 = new Label();
        this.headerYNumericUpDown = new NumericUpDown();
        this.label2 = new Label();
        this.headerXNumericUpDown = new NumericUpDown();
        this.label6 = new Label();
        this.label5 = new Label();
        this.tableLayoutPanel1.SuspendLayout();
        this.groupBox1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.winRateXNumericUpDown)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.moveXNumericUpDown)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.headerYNumericUpDown)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.headerXNumericUpDown)).BeginInit();
        this.SuspendLayout();
        //
        // tableLayoutPanel1
        //
        this.tableLayoutPanel1.ColumnCount = 1;
        this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        this.tableLayoutPanel1.Controls.Add(this.fontControl, 0, 1);
        this.tableLayoutPanel1.Controls.Add(this.groupBox1, 0, 0);
        this.tableLayoutPanel1.Dock = DockStyle.Fill;
        this.tableLayoutPanel1.Location = new Point(0, 0);
        this.tableLayoutPanel1.Margin = new Padding(4);
        this.tableLayoutPanel1.Name = "tableLayoutPanel1";
        this.tableLayoutPanel1.RowCount = 3;
        this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
        this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
        this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        this.tableLayoutPanel1.Size = new Size(412, 429);
        this.tableLayoutPanel1.TabIndex = 0;
        //
        // fontControl
        //
        this.fontControl.Dock = DockStyle.Fill;
        this.fontControl.Location = new Point(5, 244);
        this.fontControl.Margin = new Padding(5);
        this.fontControl.Name = "fontControl";
        this.fontControl.Size = new Size(402, 142);
        this.fontControl.TabIndex = 6;
        //
        // groupBox1
        //
        this.groupBox1.Controls.Add(this.headerTextBox);
        this.groupBox1.Controls.Add(this.label12);
        this.groupBox1.Controls.Add(this.label10);
        this.groupBox1.Controls.Add(this.winRateXNumericUpDown);
        this.groupBox1.Controls.Add(this.label11);
        this.groupBox1.Controls.Add(this.useSameAsOrdinalComboBox);
        this.groupBox1.Controls.Add(this.label4);
        this.groupBox1.Controls.Add(this.colorButton);
        this.groupBox1.Controls.Add(this.label1);
        this.groupBox1.Controls.Add(this.label8);
        this.groupBox1.Controls.Add(this.moveXNumericUpDown);
        this.groupBox1.Controls.Add(this.label3);
        this.groupBox1.Controls.Add(this.headerYNumericUpDown);
        this.groupBox1.Controls.Add(this.label2);
        this.groupBox1.Controls.Add(this.headerXNumericUpDown);
        this.groupBox1.Controls.Add(this.label6);
        this.groupBox1.Controls.Add(this.label5);
        this.groupBox1.Dock = DockStyle.Fill;
        this.groupBox1.Location = new Point(4, 4);
        this.groupBox1.Margin = new Padding(4);
        this.groupBox1.Name = "groupBox1";
        this.groupBox1.Padding = new Padding(4);
        this.groupBox1.Size = new Size(404, 231);
        this.groupBox1.TabIndex = 1;
        this.groupBox1.TabStop = false;
        this.groupBox1.Text = "候補手設定";
        //
        // headerTextBox
        //
        this.headerTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.headerTextBox.Location = new Point(162, 124);
        this.headerTextBox.Margin = new Padding(4);
        this.headerTextBox.Name = "headerTextBox";
        this.headerTextBox.Size = new Size(229, 23);
        this.headerTextBox.TabIndex = 38;
        //
        // label12
        //
        this.label12.AutoSize = true;
        this.label12.Location = new Point(14, 129);
        this.label12.Margin = new Padding(4, 0, 4, 0);
        this.label12.Name = "label12";
        this.label12.Size = new Size(82, 15);
        this.label12.TabIndex = 37;
        this.label12.Text = "ヘッダ文字列：";
        //
        // label10
        //
        this.label10.AutoSize = true;
        this.label10.Location = new Point(162, 94);
        this.label10.Margin = new Padding(4, 0, 4, 0);
        this.label10.Name = "label10";
        this.label10.Size = new Size(17, 15);
        this.label10.TabIndex = 34;
        this.label10.Text = "X:";
        //
        // winRateXNumericUpDown
        //
        this.winRateXNumericUpDown.Location = new Point(182, 90);
        this.winRateXNumericUpDown.Margin = new Padding(4);
        this.winRateXNumericUpDown.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
        this.winRateXNumericUpDown.Name = "winRateXNumericUpDown";
        this.winRateXNumericUpDown.Size = new Size(82, 23);
        this.winRateXNumericUpDown.TabIndex = 33;
        //
        // label11
        //
        this.label11.AutoSize = true;
        this.label11.Location = new Point(14, 94);
        this.label11.Margin = new Padding(4, 0, 4, 0);
        this.label11.Name = "label11";
        this.label11.Size = new Size(101, 15);
        this.label11.TabIndex = 32;
        this.label11.Text = "勝率の表示位置：";
        //
        // useSameAsOrdinalComboBox
        //
        this.useSameAsOrdinalComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.useSameAsOrdinalComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.useSameAsOrdinalComboBox.FormattingEnabled = true;
        this.useSameAsOrdinalComboBox.Location = new Point(162, 156);
        this.useSameAsOrdinalComboBox.Margin = new Padding(4);
        this.useSameAsOrdinalComboBox.Name = "useSameAsOrdinalComboBox";
        this.useSameAsOrdinalComboBox.Size = new Size(229, 23);
        this.useSameAsOrdinalComboBox.TabIndex = 31;
        //
        // label4
        //
        this.label4.AutoSize = true;
        this.label4.Location = new Point(14, 161);
        this.label4.Margin = new Padding(4, 0, 4, 0);
        this.label4.Name = "label4";
        this.label4.Size = new Size(107, 15);
        this.label4.TabIndex = 30;
        this.label4.Text = "フォントと色の設定：";
        //
        // colorButton
        //
        this.colorButton.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.colorButton.Location = new Point(162, 188);
        this.colorButton.Margin = new Padding(0, 4, 0, 4);
        this.colorButton.Name = "colorButton";
        this.colorButton.Size = new Size(229, 29);
        this.colorButton.TabIndex = 29;
        this.colorButton.Text = "表示色";
        this.colorButton.UseVisualStyleBackColor = true;
        //
        // label1
        //
        this.label1.AutoSize = true;
        this.label1.Location = new Point(14, 194);
        this.label1.Margin = new Padding(4, 0, 4, 0);
        this.label1.Name = "label1";
        this.label1.Size = new Size(79, 15);
        this.label1.TabIndex = 28;
        this.label1.Text = "文字表示色：";
        //
        // label8
        //
        this.label8.AutoSize = true;
        this.label8.Location = new Point(162, 61);
        this.label8.Margin = new Padding(4, 0, 4, 0);
        this.label8.Name = "label8";
        this.label8.Size = new Size(17, 15);
        this.label8.TabIndex = 25;
        this.label8.Text = "X:";
        //
        // moveXNumericUpDown
        //
        this.moveXNumericUpDown.Location = new Point(182, 58);
        this.moveXNumericUpDown.Margin = new Padding(4);
        this.moveXNumericUpDown.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
        this.moveXNumericUpDown.Name = "moveXNumericUpDown";
        this.moveXNumericUpDown.Size = new Size(82, 23);
        this.moveXNumericUpDown.TabIndex = 24;
        //
        // label3
        //
        this.label3.AutoSize = true;
        this.label3.Location = new Point(281, 30);
        this.label3.Margin = new Padding(4, 0, 4, 0);
        this.label3.Name = "label3";
        this.label3.Size = new Size(16, 15);
        this.label3.TabIndex = 23;
        this.label3.Text = "Y:";
        //
        // headerYNumericUpDown
        //
        this.headerYNumericUpDown.Location = new Point(301, 26);
        this.headerYNumericUpDown.Margin = new Padding(4);
        this.headerYNumericUpDown.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
        this.headerYNumericUpDown.Name = "headerYNumericUpDown";
        this.headerYNumericUpDown.Size = new Size(82, 23);
        this.headerYNumericUpDown.TabIndex = 22;
        //
        // label2
        //
        this.label2.AutoSize = true;
        this.label2.Location = new Point(162, 30);
        this.label2.Margin = new Padding(4, 0, 4, 0);
        this.label2.Name = "label2";
        this.label2.Size = new Size(17, 15);
        this.label2.TabIndex = 21;
        this.label2.Text = "X:";
        //
        // headerXNumericUpDown
        //
        this.headerXNumericUpDown.Location = new Point(182, 26);
        this.headerXNumericUpDown.Margin = new Padding(4);
        this.headerXNumericUpDown.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
        this.headerXNumericUpDown.Name = "headerXNumericUpDown";
        this.headerXNumericUpDown.Size = new Size(82, 23);
        this.headerXNumericUpDown.TabIndex = 20;
        //
        // label6
        //
        this.label6.AutoSize = true;
        this.label6.Location = new Point(14, 61);
        this.label6.Margin = new Padding(4, 0, 4, 0);
        this.label6.Name = "label6";
        this.label6.Size = new Size(109, 15);
        this.label6.TabIndex = 19;
        this.label6.Text = "指し手の表示位置：";
        //
        // label5
        //
        this.label5.AutoSize = true;
        this.label5.Location = new Point(14, 31);
        this.label5.Margin = new Padding(4, 0, 4, 0);
        this.label5.Name = "label5";
        this.label5.Size = new Size(104, 15);
        this.label5.TabIndex = 18;
        this.label5.Text = "ヘッダの表示位置：";
        //
        // CandidateControl
        //
        this.AutoScaleDimensions = new SizeF(7F, 15F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.tableLayoutPanel1);
        this.Margin = new Padding(4);
        this.Name = "CandidateControl";
        this.Size = new Size(412, 429);
        this.tableLayoutPanel1.ResumeLayout(false);
        this.groupBox1.ResumeLayout(false);
        this.groupBox1.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.winRateXNumericUpDown)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.moveXNumericUpDown)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.headerYNumericUpDown)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.headerXNumericUpDown)).EndInit();
        this.ResumeLayout(false);
    }
}
