namespace WhaleWatcher.View.Dialog;

partial class WatchDialog
{
    /// <summary>
    /// 必要なデザイナー変数です。
    /// </summary>
    private System.ComponentModel.IContainer? components = null;

    /// <summary>
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows フォーム デザイナーで生成されたコード
    private void InitializeComponent()
    {
        this.okButton = new System.Windows.Forms.Button();
        this.cancelButton = new System.Windows.Forms.Button();
        this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
        this.watchModeGroupBox = new System.Windows.Forms.GroupBox();
        this.selectLiveKifuButton = new System.Windows.Forms.Button();
        this.initAtStartCheckBox = new System.Windows.Forms.CheckBox();
        this.selectWatchUrlButton = new System.Windows.Forms.Button();
        this.watchAutoEndCheckBox = new System.Windows.Forms.CheckBox();
        this.analyzeIsLatestOnlyCheckBox = new System.Windows.Forms.CheckBox();
        this.label3 = new System.Windows.Forms.Label();
        this.watchIntervalUpDown = new System.Windows.Forms.NumericUpDown();
        this.watchUrlTextBox = new System.Windows.Forms.TextBox();
        this.label2 = new System.Windows.Forms.Label();
        this.label1 = new System.Windows.Forms.Label();
        this.enginesControl = new WhaleWatcher.View.Control.EnginesControl();
        this.tableLayoutPanel1.SuspendLayout();
        this.watchModeGroupBox.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.watchIntervalUpDown)).BeginInit();
        this.SuspendLayout();
        // 
        // okButton
        // 
        this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.okButton.AutoSize = true;
        this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.okButton.Location = new System.Drawing.Point(547, 640);
        this.okButton.Margin = new System.Windows.Forms.Padding(5);
        this.okButton.MinimumSize = new System.Drawing.Size(94, 0);
        this.okButton.Name = "okButton";
        this.okButton.Size = new System.Drawing.Size(94, 37);
        this.okButton.TabIndex = 5;
        this.okButton.Text = "OK";
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += new System.EventHandler(this.okButton_Click);
        // 
        // cancelButton
        // 
        this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.cancelButton.AutoSize = true;
        this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.cancelButton.Location = new System.Drawing.Point(649, 640);
        this.cancelButton.Margin = new System.Windows.Forms.Padding(5);
        this.cancelButton.MinimumSize = new System.Drawing.Size(94, 0);
        this.cancelButton.Name = "cancelButton";
        this.cancelButton.Size = new System.Drawing.Size(94, 37);
        this.cancelButton.TabIndex = 6;
        this.cancelButton.Text = "キャンセル";
        this.cancelButton.UseVisualStyleBackColor = true;
        this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
        // 
        // tableLayoutPanel1
        // 
        this.tableLayoutPanel1.AutoSize = true;
        this.tableLayoutPanel1.ColumnCount = 1;
        this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanel1.Controls.Add(this.watchModeGroupBox, 0, 2);
        this.tableLayoutPanel1.Controls.Add(this.enginesControl, 0, 1);
        this.tableLayoutPanel1.Location = new System.Drawing.Point(4, 10);
        this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(5);
        this.tableLayoutPanel1.Name = "tableLayoutPanel1";
        this.tableLayoutPanel1.RowCount = 5;
        this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanel1.Size = new System.Drawing.Size(739, 620);
        this.tableLayoutPanel1.TabIndex = 4;
        // 
        // watchModeGroupBox
        // 
        this.watchModeGroupBox.AutoSize = true;
        this.tableLayoutPanel1.SetColumnSpan(this.watchModeGroupBox, 2);
        this.watchModeGroupBox.Controls.Add(this.selectLiveKifuButton);
        this.watchModeGroupBox.Controls.Add(this.initAtStartCheckBox);
        this.watchModeGroupBox.Controls.Add(this.selectWatchUrlButton);
        this.watchModeGroupBox.Controls.Add(this.watchAutoEndCheckBox);
        this.watchModeGroupBox.Controls.Add(this.analyzeIsLatestOnlyCheckBox);
        this.watchModeGroupBox.Controls.Add(this.label3);
        this.watchModeGroupBox.Controls.Add(this.watchIntervalUpDown);
        this.watchModeGroupBox.Controls.Add(this.watchUrlTextBox);
        this.watchModeGroupBox.Controls.Add(this.label2);
        this.watchModeGroupBox.Controls.Add(this.label1);
        this.watchModeGroupBox.Location = new System.Drawing.Point(5, 379);
        this.watchModeGroupBox.Margin = new System.Windows.Forms.Padding(5);
        this.watchModeGroupBox.Name = "watchModeGroupBox";
        this.watchModeGroupBox.Padding = new System.Windows.Forms.Padding(5, 5, 5, 0);
        this.watchModeGroupBox.Size = new System.Drawing.Size(715, 236);
        this.watchModeGroupBox.TabIndex = 4;
        this.watchModeGroupBox.TabStop = false;
        this.watchModeGroupBox.Text = "観戦モード";
        // 
        // selectLiveKifuButton
        // 
        this.selectLiveKifuButton.Location = new System.Drawing.Point(593, 32);
        this.selectLiveKifuButton.Margin = new System.Windows.Forms.Padding(5);
        this.selectLiveKifuButton.Name = "selectLiveKifuButton";
        this.selectLiveKifuButton.Size = new System.Drawing.Size(51, 39);
        this.selectLiveKifuButton.TabIndex = 9;
        this.selectLiveKifuButton.Text = "棋譜";
        this.selectLiveKifuButton.UseVisualStyleBackColor = true;
        this.selectLiveKifuButton.Click += new System.EventHandler(this.selectLiveKifuButton_Click);
        // 
        // initAtStartCheckBox
        // 
        this.initAtStartCheckBox.AutoSize = true;
        this.initAtStartCheckBox.Location = new System.Drawing.Point(14, 131);
        this.initAtStartCheckBox.Margin = new System.Windows.Forms.Padding(5);
        this.initAtStartCheckBox.Name = "initAtStartCheckBox";
        this.initAtStartCheckBox.Size = new System.Drawing.Size(238, 24);
        this.initAtStartCheckBox.TabIndex = 8;
        this.initAtStartCheckBox.Text = "開始時に局面と棋譜を初期化する";
        this.initAtStartCheckBox.UseVisualStyleBackColor = true;
        // 
        // selectWatchUrlButton
        // 
        this.selectWatchUrlButton.Location = new System.Drawing.Point(654, 32);
        this.selectWatchUrlButton.Margin = new System.Windows.Forms.Padding(5);
        this.selectWatchUrlButton.Name = "selectWatchUrlButton";
        this.selectWatchUrlButton.Size = new System.Drawing.Size(51, 39);
        this.selectWatchUrlButton.TabIndex = 2;
        this.selectWatchUrlButton.Text = "…";
        this.selectWatchUrlButton.UseVisualStyleBackColor = true;
        // 
        // watchAutoEndCheckBox
        // 
        this.watchAutoEndCheckBox.AutoSize = true;
        this.watchAutoEndCheckBox.Location = new System.Drawing.Point(14, 192);
        this.watchAutoEndCheckBox.Margin = new System.Windows.Forms.Padding(5, 5, 5, 0);
        this.watchAutoEndCheckBox.Name = "watchAutoEndCheckBox";
        this.watchAutoEndCheckBox.Size = new System.Drawing.Size(301, 24);
        this.watchAutoEndCheckBox.TabIndex = 7;
        this.watchAutoEndCheckBox.Text = "対局終了時に自動的に観戦モードを終了する";
        this.watchAutoEndCheckBox.UseVisualStyleBackColor = true;
        // 
        // analyzeIsLatestOnlyCheckBox
        // 
        this.analyzeIsLatestOnlyCheckBox.AutoSize = true;
        this.analyzeIsLatestOnlyCheckBox.Location = new System.Drawing.Point(14, 161);
        this.analyzeIsLatestOnlyCheckBox.Margin = new System.Windows.Forms.Padding(5);
        this.analyzeIsLatestOnlyCheckBox.Name = "analyzeIsLatestOnlyCheckBox";
        this.analyzeIsLatestOnlyCheckBox.Size = new System.Drawing.Size(662, 24);
        this.analyzeIsLatestOnlyCheckBox.TabIndex = 6;
        this.analyzeIsLatestOnlyCheckBox.Text = "検討局面を本譜の最新局面で固定する（チェックした場合、手入力で検討しても勝率などは変わりません）";
        this.analyzeIsLatestOnlyCheckBox.UseVisualStyleBackColor = true;
        // 
        // label3
        // 
        this.label3.AutoSize = true;
        this.label3.Location = new System.Drawing.Point(158, 81);
        this.label3.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
        this.label3.Name = "label3";
        this.label3.Size = new System.Drawing.Size(24, 20);
        this.label3.TabIndex = 5;
        this.label3.Text = "秒";
        // 
        // watchIntervalUpDown
        // 
        this.watchIntervalUpDown.Location = new System.Drawing.Point(91, 77);
        this.watchIntervalUpDown.Margin = new System.Windows.Forms.Padding(5);
        this.watchIntervalUpDown.Maximum = new decimal(new int[] { 600, 0, 0, 0 });
        this.watchIntervalUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
        this.watchIntervalUpDown.Name = "watchIntervalUpDown";
        this.watchIntervalUpDown.Size = new System.Drawing.Size(63, 27);
        this.watchIntervalUpDown.TabIndex = 4;
        this.watchIntervalUpDown.Value = new decimal(new int[] { 30, 0, 0, 0 });
        // 
        // watchUrlTextBox
        // 
        this.watchUrlTextBox.Location = new System.Drawing.Point(91, 35);
        this.watchUrlTextBox.Margin = new System.Windows.Forms.Padding(5);
        this.watchUrlTextBox.Name = "watchUrlTextBox";
        this.watchUrlTextBox.Size = new System.Drawing.Size(492, 27);
        this.watchUrlTextBox.TabIndex = 1;
        // 
        // label2
        // 
        this.label2.AutoSize = true;
        this.label2.Location = new System.Drawing.Point(8, 81);
        this.label2.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(84, 20);
        this.label2.TabIndex = 3;
        this.label2.Text = "更新間隔：";
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(10, 40);
        this.label1.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(80, 20);
        this.label1.TabIndex = 0;
        this.label1.Text = "棋譜URL：";
        // 
        // enginesControl
        // 
        this.enginesControl.AutoSize = true;
        this.enginesControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.enginesControl.Location = new System.Drawing.Point(3, 3);
        this.enginesControl.Name = "enginesControl";
        this.enginesControl.Size = new System.Drawing.Size(733, 368);
        this.enginesControl.TabIndex = 1;
        // 
        // WatchDialog
        // 
        this.AcceptButton = this.okButton;
        this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.AutoSize = true;
        this.CancelButton = this.cancelButton;
        this.ClientSize = new System.Drawing.Size(751, 688);
        this.Controls.Add(this.tableLayoutPanel1);
        this.Controls.Add(this.cancelButton);
        this.Controls.Add(this.okButton);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.Margin = new System.Windows.Forms.Padding(5);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "WatchDialog";
        this.Padding = new System.Windows.Forms.Padding(8, 11, 8, 11);
        this.ShowInTaskbar = false;
        this.Text = "観戦ダイアログ";
        this.tableLayoutPanel1.ResumeLayout(false);
        this.tableLayoutPanel1.PerformLayout();
        this.watchModeGroupBox.ResumeLayout(false);
        this.watchModeGroupBox.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.watchIntervalUpDown)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
    #endregion

    private System.Windows.Forms.Button okButton = null!;
    private System.Windows.Forms.Button cancelButton = null!;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1 = null!;
    private System.Windows.Forms.GroupBox watchModeGroupBox = null!;
    private System.Windows.Forms.Label label3 = null!;
    private System.Windows.Forms.NumericUpDown watchIntervalUpDown = null!;
    private System.Windows.Forms.TextBox watchUrlTextBox = null!;
    private System.Windows.Forms.Label label2 = null!;
    private System.Windows.Forms.Label label1 = null!;
    private System.Windows.Forms.CheckBox analyzeIsLatestOnlyCheckBox = null!;
    private System.Windows.Forms.CheckBox watchAutoEndCheckBox = null!;
    private System.Windows.Forms.Button selectWatchUrlButton = null!;
    private System.Windows.Forms.CheckBox initAtStartCheckBox = null!;
    private System.Windows.Forms.Button selectLiveKifuButton = null!;
    private WhaleWatcher.View.Control.EnginesControl enginesControl = null!;
}
