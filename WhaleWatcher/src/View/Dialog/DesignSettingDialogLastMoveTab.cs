/*
 * A settings tab for the last-move marker, with a show checkbox, X/Y position offsets, a colour
 * button, a prefix toggle and a font control. The constructor builds the controls. BindModel must
 * then be called to link each control to view model properties through the bindings collection. It
 * also hands the font sub-model to the nested font control.
 */
using Ragnarok.Forms.Bindings;
using Ragnarok.Forms.Converter;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using WhaleLibrary.View;
using WhaleWatcher.ViewModel;

namespace WhaleWatcher.View.Dialog
{
    public partial class DesignSettingDialogLastMoveTab : UserControl
    {
        /// <summary>
        /// Holds every binding that BindModel adds.
        /// </summary>
        readonly BindingsCollection bindings;

        public DesignSettingDialogLastMoveTab()
        {
            InitializeComponent();

            bindings = new BindingsCollection(this);
        }

        /// <summary>
        /// Attaches bindings and a click handler each time it is called, so a second call would
        /// double them; call it once per model.
        /// </summary>
        public void BindModel(DesignViewModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            bindings.Add(isShowCheckBox, "Checked", model, nameof(model.IsShowLastMove));

            // The group box and font control follow the show flag, so unchecking the box greys out
            // every setting below it.
            bindings.Add(settingGroupBox, "Enabled", model, nameof(model.IsShowLastMove));

            // The font control needs its own binding because it sits in a separate table row,
            // outside the group box.
            bindings.Add(fontControl, "Enabled", model, nameof(model.IsShowLastMove));

            // NumericUpDown.Value is a decimal, hence the converter; both offsets are limited to
            // -1000 through 9999.
            bindings.Add(xNumericUpDown, "Value", model.LastMovePos, nameof(model.LastMovePos.X), new ValueToDecimalConverter(), null, null);

            bindings.Add(yNumericUpDown, "Value", model.LastMovePos, nameof(model.LastMovePos.Y), new ValueToDecimalConverter(), null, null);

            bindings.Add(colorButton, "BackColor", model, nameof(model.LastMoveColor));

            // The picked colour goes to the model, and the BackColor binding repaints the button.
            colorButton.Click += (_, __) => model.LastMoveColor = ViewUtil.SelectColor(model.LastMoveColor);

            bindings.Add(isShowPrefixCheckBox, "Checked", model, nameof(model.IsShowLastMovePrefix));

            // The nested control receives only the font sub-model and does its own binding.
            fontControl.BindModel(model.LastMoveFont);
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null and only the base
            // disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;

        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private TableLayoutPanel tableLayoutPanel1;
        private GroupBox settingGroupBox;
        private Label label3;
        private NumericUpDown yNumericUpDown;
        private Label label2;
        private Button colorButton;
        private Label label1;
        private NumericUpDown xNumericUpDown;
        private Label label5;
        private Control.FontControl fontControl;
        private CheckBox isShowCheckBox;
        private CheckBox isShowPrefixCheckBox;

        /// <summary>
        /// Lays out a one-column table with the checkbox in row 0, the group box in row 1 and fonts
        /// in row 2. The final percent row absorbs leftover height.
        /// </summary>
        private void InitializeComponent()
        {
            tableLayoutPanel1 = new TableLayoutPanel();
            settingGroupBox = new GroupBox();
            label3 = new Label();
            yNumericUpDown = new NumericUpDown();
            label2 = new Label();
            colorButton = new Button();
            label1 = new Label();
            xNumericUpDown = new NumericUpDown();
            label5 = new Label();
            fontControl = new Control.FontControl();
            isShowCheckBox = new CheckBox();
            isShowPrefixCheckBox = new CheckBox();
            tableLayoutPanel1.SuspendLayout();
            settingGroupBox.SuspendLayout();
            ((ISupportInitialize)yNumericUpDown).BeginInit();
            ((ISupportInitialize)xNumericUpDown).BeginInit();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(settingGroupBox, 0, 1);
            tableLayoutPanel1.Controls.Add(fontControl, 0, 2);
            tableLayoutPanel1.Controls.Add(isShowCheckBox, 0, 0);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel1.Margin = new Padding(0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.Padding = new Padding(0, 8, 0, 0);
            tableLayoutPanel1.RowCount = 4;
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new System.Drawing.Size(408, 391);
            tableLayoutPanel1.TabIndex = 2;
            // 
            // settingGroupBox
            // 
            settingGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            settingGroupBox.AutoSize = true;
            settingGroupBox.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            settingGroupBox.Controls.Add(isShowPrefixCheckBox);
            settingGroupBox.Controls.Add(label3);
            settingGroupBox.Controls.Add(yNumericUpDown);
            settingGroupBox.Controls.Add(label2);
            settingGroupBox.Controls.Add(colorButton);
            settingGroupBox.Controls.Add(label1);
            settingGroupBox.Controls.Add(xNumericUpDown);
            settingGroupBox.Controls.Add(label5);
            settingGroupBox.Location = new System.Drawing.Point(4, 37);
            settingGroupBox.Margin = new Padding(4);
            settingGroupBox.Name = "settingGroupBox";
            settingGroupBox.Padding = new Padding(4, 4, 4, 0);
            settingGroupBox.Size = new System.Drawing.Size(400, 127);
            settingGroupBox.TabIndex = 1;
            settingGroupBox.TabStop = false;
            settingGroupBox.Text = "表示設定";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(274, 26);
            label3.Margin = new Padding(4, 0, 4, 0);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(16, 15);
            label3.TabIndex = 12;
            label3.Text = "Y:";
            // 
            // yNumericUpDown
            // 
            yNumericUpDown.Location = new System.Drawing.Point(294, 22);
            yNumericUpDown.Margin = new Padding(4);
            yNumericUpDown.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            yNumericUpDown.Minimum = new decimal(new int[] { 1000, 0, 0, int.MinValue });
            yNumericUpDown.Name = "yNumericUpDown";
            yNumericUpDown.Size = new System.Drawing.Size(82, 23);
            yNumericUpDown.TabIndex = 11;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(156, 26);
            label2.Margin = new Padding(4, 0, 4, 0);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(17, 15);
            label2.TabIndex = 10;
            label2.Text = "X:";
            // 
            // colorButton
            // 
            colorButton.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            colorButton.Location = new System.Drawing.Point(159, 53);
            colorButton.Margin = new Padding(4);
            colorButton.Name = "colorButton";
            colorButton.Size = new System.Drawing.Size(217, 29);
            colorButton.TabIndex = 9;
            colorButton.Text = "表示色";
            colorButton.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(24, 59);
            label1.Margin = new Padding(4, 0, 4, 0);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(89, 15);
            label1.TabIndex = 8;
            label1.Text = "最終着手の表示色：";
            // 
            // xNumericUpDown
            // 
            xNumericUpDown.Location = new System.Drawing.Point(175, 22);
            xNumericUpDown.Margin = new Padding(4);
            xNumericUpDown.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            xNumericUpDown.Minimum = new decimal(new int[] { 1000, 0, 0, int.MinValue });
            xNumericUpDown.Name = "xNumericUpDown";
            xNumericUpDown.Size = new System.Drawing.Size(82, 23);
            xNumericUpDown.TabIndex = 6;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(24, 26);
            label5.Margin = new Padding(4, 0, 4, 0);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(101, 15);
            label5.TabIndex = 3;
            label5.Text = "最終着手の表示位置：";
            // 
            // fontControl
            // 
            fontControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            fontControl.Location = new System.Drawing.Point(5, 173);
            fontControl.Margin = new Padding(5);
            fontControl.Name = "fontControl";
            fontControl.Size = new System.Drawing.Size(398, 141);
            fontControl.TabIndex = 2;
            // 
            // isShowCheckBox
            // 
            isShowCheckBox.AutoSize = true;
            isShowCheckBox.Location = new System.Drawing.Point(3, 11);
            isShowCheckBox.Name = "isShowCheckBox";
            isShowCheckBox.Size = new System.Drawing.Size(126, 19);
            isShowCheckBox.TabIndex = 3;
            isShowCheckBox.Text = "最終着手を表示する";
            isShowCheckBox.UseVisualStyleBackColor = true;
            // 
            // isShowPrefixCheckBox
            // 
            isShowPrefixCheckBox.AutoSize = true;
            isShowPrefixCheckBox.Location = new System.Drawing.Point(24, 89);
            isShowPrefixCheckBox.Name = "isShowPrefixCheckBox";
            isShowPrefixCheckBox.Size = new System.Drawing.Size(196, 19);
            isShowPrefixCheckBox.TabIndex = 13;
            isShowPrefixCheckBox.Text = "最終着手の▲／△記号を表示する";
            isShowPrefixCheckBox.UseVisualStyleBackColor = true;
            // 
            // DesignSettingDialogLastMoveTab
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Margin = new Padding(4);
            Name = "DesignSettingDialogLastMoveTab";
            Size = new System.Drawing.Size(408, 391);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            settingGroupBox.ResumeLayout(false);
            settingGroupBox.PerformLayout();
            ((ISupportInitialize)yNumericUpDown).EndInit();
            ((ISupportInitialize)xNumericUpDown).EndInit();
            ResumeLayout(false);
        }
    }
}
