/*
 * A Windows Forms tab that edits a design view model's thinking-time display: a show checkbox, X
 * and Y position, colour, format string and a nested font control. The constructor only builds the
 * controls, and nothing edits the model until BindModel is called. BindModel connects each control
 * to the model through the bindings collection and wires the colour button's click handler. The
 * show flag also governs whether the other settings can be used.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Ragnarok.Forms.Bindings;
using Ragnarok.Forms.Converter;
using WhaleLibrary.View;
using WhaleWatcher.ViewModel;

namespace WhaleWatcher.View.Dialog
{
    /// <summary>
    /// 設計設定画面の思考時間用のタブ。
    /// </summary>
    public class DesignSettingDialogThinkingTimeTab : UserControl
    {
        /// <summary>
        /// データバインド。
        /// </summary>
        private readonly BindingsCollection bindings;

        /// <summary>
        /// Holds designer components; Dispose releases it only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel tableLayoutPanel1;
        private GroupBox settingGroupBox;
        private Label label3;
        private NumericUpDown yNumericUpDown;
        private Label label2;
        private Button selectColorButton;
        private Label label1;
        private NumericUpDown xNumericUpDown;
        private Label label5;
        private WhaleWatcher.View.Control.FontControl fontControl;
        private CheckBox isShowCheckBox;
        private Label label6;
        private TextBox formatTextBox;
        private Label label4;

        /// <summary>
        /// デフォルトコンストラクタ。
        /// </summary>
        public DesignSettingDialogThinkingTimeTab()
        {
            this.InitializeComponent();

            // Created after InitializeComponent so the controls it will bind already exist;
            // BindModel adds every binding to it.
            this.bindings = new BindingsCollection(this);
        }

        /// <summary>
        /// 対象の設計ビューモデルとデータバインドします。
        /// </summary>
        /// <param name="model">対象の設計ビューモデル。</param>
        public void BindModel(DesignViewModel model)
        {
            // A null model throws before any binding is added, so the tab is never left partly
            // bound.
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            this.bindings.Add(this.isShowCheckBox, nameof(this.isShowCheckBox.Checked), model, nameof(model.IsShowThinkingTime));
            // The one show flag also drives the Enabled state of the group box and the font
            // control, so unchecking greys out every setting below it.
            this.bindings.Add(this.settingGroupBox, nameof(this.settingGroupBox.Enabled), model, nameof(model.IsShowThinkingTime));
            this.bindings.Add(this.fontControl, nameof(this.fontControl.Enabled), model, nameof(model.IsShowThinkingTime));

            // Value is decimal, hence the converter. The boxes allow only 0 to 9999.
            // ThinkingTimePos is read once here, so a later replacement of that object is not
            // followed.
            this.bindings.Add(this.xNumericUpDown, nameof(this.xNumericUpDown.Value), model.ThinkingTimePos, nameof(model.ThinkingTimePos.X), new ValueToDecimalConverter());
            this.bindings.Add(this.yNumericUpDown, nameof(this.yNumericUpDown.Value), model.ThinkingTimePos, nameof(model.ThinkingTimePos.Y), new ValueToDecimalConverter());

            this.bindings.Add(this.selectColorButton, nameof(this.selectColorButton.BackColor), model, nameof(model.ThinkingTimeColor));
            // The button's colour comes from the binding above. Each BindModel call adds another
            // handler and set of bindings, so call it once.
            this.selectColorButton.Click += (_, __) => model.ThinkingTimeColor = ViewUtil.SelectColor(model.ThinkingTimeColor);

            // The text passes to ThinkingTimeFormat unchecked; label6 tells the user that MIN
            // gives total minutes.
            this.bindings.Add(this.formatTextBox, nameof(this.formatTextBox.Text), model, nameof(model.ThinkingTimeFormat));

            // The font settings go to the nested control's own BindModel, and like the position
            // they are read once here.
            this.fontControl.BindModel(model.ThinkingTimeFont);
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// A single column holds the checkbox in row 0, the group box in row 1 and the font control
        /// in row 2; row 3's 100% style takes the leftover height. Layout is suspended and
        /// BeginInit is called before setup, then matched at the end, so sizes and numeric values
        /// settle in one pass.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.settingGroupBox = new GroupBox();
            this.label6 = new Label();
            this.formatTextBox = new TextBox();
            this.label4 = new Label();
            this.label3 = new Label();
            this.yNumericUpDown = new NumericUpDown();
            this.label2 = new Label();
            this.selectColorButton = new Button();
            this.label1 = new Label();
            this.xNumericUpDown = new NumericUpDown();
            this.label5 = new Label();
            this.fontControl = new WhaleWatcher.View.Control.FontControl();
            this.isShowCheckBox = new CheckBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.settingGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.yNumericUpDown).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.xNumericUpDown).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.settingGroupBox, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.fontControl, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.isShowCheckBox, 0, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Margin = new Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.Padding = new Padding(0, 8, 0, 0);
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new Size(408, 441);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // settingGroupBox
            // 
            this.settingGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.settingGroupBox.AutoSize = true;
            this.settingGroupBox.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.settingGroupBox.Controls.Add(this.label6);
            this.settingGroupBox.Controls.Add(this.formatTextBox);
            this.settingGroupBox.Controls.Add(this.label4);
            this.settingGroupBox.Controls.Add(this.label3);
            this.settingGroupBox.Controls.Add(this.yNumericUpDown);
            this.settingGroupBox.Controls.Add(this.label2);
            this.settingGroupBox.Controls.Add(this.selectColorButton);
            this.settingGroupBox.Controls.Add(this.label1);
            this.settingGroupBox.Controls.Add(this.xNumericUpDown);
            this.settingGroupBox.Controls.Add(this.label5);
            this.settingGroupBox.Location = new Point(4, 37);
            this.settingGroupBox.Margin = new Padding(4);
            this.settingGroupBox.Name = "settingGroupBox";
            this.settingGroupBox.Padding = new Padding(4, 4, 4, 0);
            this.settingGroupBox.Size = new Size(400, 157);
            this.settingGroupBox.TabIndex = 1;
            this.settingGroupBox.TabStop = false;
            this.settingGroupBox.Text = "思考時間の表示設定";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(159, 126);
            this.label6.Name = "label6";
            this.label6.Size = new Size(156, 15);
            this.label6.TabIndex = 15;
            this.label6.Text = "MINで合計分数を表示します。";
            // 
            // formatTextBox
            // 
            this.formatTextBox.Location = new Point(159, 100);
            this.formatTextBox.Name = "formatTextBox";
            this.formatTextBox.Size = new Size(220, 23);
            this.formatTextBox.TabIndex = 14;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(12, 103);
            this.label4.Margin = new Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new Size(137, 15);
            this.label4.TabIndex = 13;
            this.label4.Text = "思考時間の表示文字列：";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(277, 26);
            this.label3.Margin = new Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new Size(16, 15);
            this.label3.TabIndex = 12;
            this.label3.Text = "Y:";
            // 
            // yNumericUpDown
            // 
            this.yNumericUpDown.Location = new Point(297, 22);
            this.yNumericUpDown.Margin = new Padding(4);
            this.yNumericUpDown.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            this.yNumericUpDown.Name = "yNumericUpDown";
            this.yNumericUpDown.Size = new Size(82, 23);
            this.yNumericUpDown.TabIndex = 11;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(159, 26);
            this.label2.Margin = new Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new Size(17, 15);
            this.label2.TabIndex = 10;
            this.label2.Text = "X:";
            // 
            // selectColorButton
            // 
            this.selectColorButton.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.selectColorButton.Location = new Point(159, 56);
            this.selectColorButton.Margin = new Padding(4);
            this.selectColorButton.Name = "selectColorButton";
            this.selectColorButton.Size = new Size(220, 29);
            this.selectColorButton.TabIndex = 9;
            this.selectColorButton.Text = "表示色";
            this.selectColorButton.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(36, 63);
            this.label1.Margin = new Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(113, 15);
            this.label1.TabIndex = 8;
            this.label1.Text = "思考時間の表示色：";
            // 
            // xNumericUpDown
            // 
            this.xNumericUpDown.Location = new Point(178, 22);
            this.xNumericUpDown.Margin = new Padding(4);
            this.xNumericUpDown.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            this.xNumericUpDown.Name = "xNumericUpDown";
            this.xNumericUpDown.Size = new Size(82, 23);
            this.xNumericUpDown.TabIndex = 6;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(24, 26);
            this.label5.Margin = new Padding(4, 0, 4, 0);
            this.label5.Name = "label5";
            this.label5.Size = new Size(125, 15);
            this.label5.TabIndex = 3;
            this.label5.Text = "思考時間の表示位置：";
            // 
            // fontControl
            // 
            this.fontControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.fontControl.Location = new Point(5, 203);
            this.fontControl.Margin = new Padding(5);
            this.fontControl.Name = "fontControl";
            this.fontControl.Size = new Size(398, 141);
            this.fontControl.TabIndex = 2;
            // 
            // isShowCheckBox
            // 
            this.isShowCheckBox.AutoSize = true;
            this.isShowCheckBox.Location = new Point(3, 11);
            this.isShowCheckBox.Name = "isShowCheckBox";
            this.isShowCheckBox.Size = new Size(126, 19);
            this.isShowCheckBox.TabIndex = 3;
            this.isShowCheckBox.Text = "思考時間を表示する";
            this.isShowCheckBox.UseVisualStyleBackColor = true;
            // 
            // DesignSettingDialogThinkingTimeTab
            // 
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Margin = new Padding(4);
            this.Name = "DesignSettingDialogThinkingTimeTab";
            this.Size = new Size(408, 441);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.settingGroupBox.ResumeLayout(false);
            this.settingGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)this.yNumericUpDown).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.xNumericUpDown).EndInit();
            this.ResumeLayout(false);
        }
    }
}
