using System.ComponentModel;

namespace WhaleLibrary.View
{
    partial class AnalyzeControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel valuePanel;
        private WhaleLibrary.View.Controls.ValueGraphControl valueGraphControl;
        private SplitContainer splitContainer;
        private DataGridView thinkReportGrid;
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem scoreBoundToolStripMenuItem;
        private ToolStripMenuItem depthToolStripMenuItem;
        private ToolStripMenuItem nodesToolStripMenuItem;
        private ToolStripMenuItem npsToolStripMenuItem;
        private ToolStripMenuItem currMoveToolStripMenuItem;
        private ToolStripMenuItem pvSeqToolStripMenuItem;
        private ToolStripMenuItem scoreToolStripMenuItem;
        private GroupBox groupBox2;
        private NumericUpDown limitsNumericUpDown;
        private ComboBox limitsComboBox;
        private GroupBox groupBox1;
        private Label nodesLabel;
        private Label label4;
        private NumericUpDown multiPVUpDown;
        private Label label3;
        private Label scoreLabel;
        private Label label1;
        private ToolStripMenuItem winRateToolStripMenuItem;
        private DataGridViewTextBoxColumn EngineColumn;
        private DataGridViewTextBoxColumn RankColumn;
        private DataGridViewTextBoxColumn DepthColumn;
        private DataGridViewTextBoxColumn NodesColumn;
        private DataGridViewTextBoxColumn NpsColumn;
        private DataGridViewTextBoxColumn ScoreColumn;
        private DataGridViewTextBoxColumn WinRateColumn;
        private DataGridViewTextBoxColumn ScoreBoundColumn;
        private DataGridViewTextBoxColumn MoveColumn;
        private DataGridViewTextBoxColumn PVSeqColumn;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing && TheWhale.NodeTree != null)
            {
                TheWhale.NodeTree.InfoUpdated -= NodeTree_Updated;
                TheWhale.NodeTree.CurrNodeChanged -= NodeTree_Updated;
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            this.valuePanel = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.limitsNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.limitsComboBox = new System.Windows.Forms.ComboBox();
            this.nodesLabel = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.multiPVUpDown = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.scoreLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.valueGraphControl = new WhaleLibrary.View.Controls.ValueGraphControl();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.thinkReportGrid = new System.Windows.Forms.DataGridView();
            this.EngineColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RankColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DepthColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.NodesColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.NpsColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ScoreColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.WinRateColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ScoreBoundColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MoveColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PVSeqColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.depthToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.nodesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.npsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.scoreToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.winRateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.scoreBoundToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.currMoveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pvSeqToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.valuePanel.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.limitsNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.multiPVUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.thinkReportGrid)).BeginInit();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // valuePanel
            // 
            this.valuePanel.Controls.Add(this.groupBox1);
            this.valuePanel.Controls.Add(this.valueGraphControl);
            this.valuePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.valuePanel.Location = new System.Drawing.Point(0, 0);
            this.valuePanel.Margin = new System.Windows.Forms.Padding(0);
            this.valuePanel.Name = "valuePanel";
            this.valuePanel.Size = new System.Drawing.Size(939, 110);
            this.valuePanel.TabIndex = 0;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.groupBox2);
            this.groupBox1.Controls.Add(this.nodesLabel);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.multiPVUpDown);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.scoreLabel);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox1.Location = new System.Drawing.Point(0, 32);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(5);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(5);
            this.groupBox1.Size = new System.Drawing.Size(939, 71);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "基本情報";
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.groupBox2.Controls.Add(this.limitsNumericUpDown);
            this.groupBox2.Controls.Add(this.limitsComboBox);
            this.groupBox2.Location = new System.Drawing.Point(561, 0);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(5);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(5, 5, 5, 0);
            this.groupBox2.Size = new System.Drawing.Size(378, 71);
            this.groupBox2.TabIndex = 6;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "思考制限";
            // 
            // limitsNumericUpDown
            // 
            this.limitsNumericUpDown.Location = new System.Drawing.Point(178, 31);
            this.limitsNumericUpDown.Margin = new System.Windows.Forms.Padding(5, 5, 5, 0);
            this.limitsNumericUpDown.Maximum = new decimal(new int[] {
            1410065407,
            2,
            0,
            0});
            this.limitsNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.limitsNumericUpDown.Name = "limitsNumericUpDown";
            this.limitsNumericUpDown.Size = new System.Drawing.Size(190, 33);
            this.limitsNumericUpDown.TabIndex = 1;
            this.limitsNumericUpDown.ThousandsSeparator = true;
            this.limitsNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // limitsComboBox
            // 
            this.limitsComboBox.DisplayMember = "Label";
            this.limitsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.limitsComboBox.FormattingEnabled = true;
            this.limitsComboBox.Location = new System.Drawing.Point(18, 31);
            this.limitsComboBox.Margin = new System.Windows.Forms.Padding(0, 5, 5, 0);
            this.limitsComboBox.Name = "limitsComboBox";
            this.limitsComboBox.Size = new System.Drawing.Size(137, 33);
            this.limitsComboBox.TabIndex = 0;
            this.limitsComboBox.ValueMember = "Value";
            // 
            // nodesLabel
            // 
            this.nodesLabel.AutoSize = true;
            this.nodesLabel.BackColor = System.Drawing.SystemColors.Control;
            this.nodesLabel.Location = new System.Drawing.Point(647, 21);
            this.nodesLabel.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.nodesLabel.Name = "nodesLabel";
            this.nodesLabel.Padding = new System.Windows.Forms.Padding(5);
            this.nodesLabel.Size = new System.Drawing.Size(85, 35);
            this.nodesLabel.TabIndex = 5;
            this.nodesLabel.Text = "10.0段";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.BackColor = System.Drawing.SystemColors.Control;
            this.label4.Location = new System.Drawing.Point(561, 21);
            this.label4.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label4.Name = "label4";
            this.label4.Padding = new System.Windows.Forms.Padding(5);
            this.label4.Size = new System.Drawing.Size(82, 35);
            this.label4.TabIndex = 4;
            this.label4.Text = "思考中";
            // 
            // multiPVUpDown
            // 
            this.multiPVUpDown.BackColor = System.Drawing.SystemColors.Window;
            this.multiPVUpDown.Location = new System.Drawing.Point(125, 28);
            this.multiPVUpDown.Margin = new System.Windows.Forms.Padding(5);
            this.multiPVUpDown.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.multiPVUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.multiPVUpDown.Name = "multiPVUpDown";
            this.multiPVUpDown.ReadOnly = true;
            this.multiPVUpDown.Size = new System.Drawing.Size(86, 33);
            this.multiPVUpDown.TabIndex = 1;
            this.multiPVUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.SystemColors.Control;
            this.label3.Location = new System.Drawing.Point(13, 26);
            this.label3.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label3.Name = "label3";
            this.label3.Padding = new System.Windows.Forms.Padding(5);
            this.label3.Size = new System.Drawing.Size(118, 35);
            this.label3.TabIndex = 0;
            this.label3.Text = "候補手の数";
            // 
            // scoreLabel
            // 
            this.scoreLabel.AutoSize = true;
            this.scoreLabel.Location = new System.Drawing.Point(336, 26);
            this.scoreLabel.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.scoreLabel.Name = "scoreLabel";
            this.scoreLabel.Padding = new System.Windows.Forms.Padding(5);
            this.scoreLabel.Size = new System.Drawing.Size(120, 35);
            this.scoreLabel.TabIndex = 3;
            this.scoreLabel.Text = "互角(４４)";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.SystemColors.Control;
            this.label1.Location = new System.Drawing.Point(258, 26);
            this.label1.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(5, 5, 5, 0);
            this.label1.Size = new System.Drawing.Size(82, 30);
            this.label1.TabIndex = 2;
            this.label1.Text = "評価値";
            // 
            // valueGraphControl
            // 
            this.valueGraphControl.AutoSize = true;
            this.valueGraphControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.valueGraphControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.valueGraphControl.Location = new System.Drawing.Point(0, 0);
            this.valueGraphControl.Margin = new System.Windows.Forms.Padding(0);
            this.valueGraphControl.Name = "valueGraphControl";
            this.valueGraphControl.Size = new System.Drawing.Size(939, 32);
            this.valueGraphControl.TabIndex = 0;
            this.valueGraphControl.Value = 0;
            // 
            // splitContainer
            // 
            this.splitContainer.Cursor = System.Windows.Forms.Cursors.HSplit;
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Margin = new System.Windows.Forms.Padding(0);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.valuePanel);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.thinkReportGrid);
            this.splitContainer.Size = new System.Drawing.Size(939, 387);
            this.splitContainer.SplitterDistance = 110;
            this.splitContainer.SplitterWidth = 7;
            this.splitContainer.TabIndex = 14;
            // 
            // thinkReportGrid
            // 
            this.thinkReportGrid.AllowUserToAddRows = false;
            this.thinkReportGrid.AllowUserToDeleteRows = false;
            this.thinkReportGrid.AllowUserToOrderColumns = true;
            this.thinkReportGrid.AllowUserToResizeRows = false;
            this.thinkReportGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.thinkReportGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.thinkReportGrid.BackgroundColor = System.Drawing.SystemColors.Window;
            this.thinkReportGrid.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.thinkReportGrid.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.thinkReportGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.thinkReportGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.EngineColumn,
            this.RankColumn,
            this.DepthColumn,
            this.NodesColumn,
            this.NpsColumn,
            this.ScoreColumn,
            this.WinRateColumn,
            this.ScoreBoundColumn,
            this.MoveColumn,
            this.PVSeqColumn});
            this.thinkReportGrid.ContextMenuStrip = this.contextMenu;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.thinkReportGrid.DefaultCellStyle = dataGridViewCellStyle1;
            this.thinkReportGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.thinkReportGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.thinkReportGrid.GridColor = System.Drawing.SystemColors.Window;
            this.thinkReportGrid.Location = new System.Drawing.Point(0, 0);
            this.thinkReportGrid.Margin = new System.Windows.Forms.Padding(0);
            this.thinkReportGrid.MultiSelect = false;
            this.thinkReportGrid.Name = "thinkReportGrid";
            this.thinkReportGrid.ReadOnly = true;
            this.thinkReportGrid.RowHeadersVisible = false;
            this.thinkReportGrid.RowHeadersWidth = 51;
            this.thinkReportGrid.RowTemplate.Height = 21;
            this.thinkReportGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.thinkReportGrid.Size = new System.Drawing.Size(939, 270);
            this.thinkReportGrid.TabIndex = 0;
            // 
            // EngineColumn
            // 
            this.EngineColumn.DataPropertyName = "EngineName";
            this.EngineColumn.HeaderText = "エンジン";
            this.EngineColumn.MinimumWidth = 100;
            this.EngineColumn.Name = "EngineColumn";
            this.EngineColumn.ReadOnly = true;
            this.EngineColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // RankColumn
            // 
            this.RankColumn.DataPropertyName = "RankText";
            this.RankColumn.HeaderText = "優先度";
            this.RankColumn.MinimumWidth = 100;
            this.RankColumn.Name = "RankColumn";
            this.RankColumn.ReadOnly = true;
            this.RankColumn.Width = 101;
            // 
            // DepthColumn
            // 
            this.DepthColumn.DataPropertyName = "DepthText";
            this.DepthColumn.HeaderText = "探索深さ";
            this.DepthColumn.MinimumWidth = 86;
            this.DepthColumn.Name = "DepthColumn";
            this.DepthColumn.ReadOnly = true;
            this.DepthColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.DepthColumn.Width = 92;
            // 
            // NodesColumn
            // 
            this.NodesColumn.DataPropertyName = "NodesText";
            this.NodesColumn.HeaderText = "探索局面数";
            this.NodesColumn.MinimumWidth = 6;
            this.NodesColumn.Name = "NodesColumn";
            this.NodesColumn.ReadOnly = true;
            this.NodesColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.NodesColumn.Width = 118;
            // 
            // NpsColumn
            // 
            this.NpsColumn.DataPropertyName = "NpsText";
            this.NpsColumn.HeaderText = "NPS";
            this.NpsColumn.MinimumWidth = 6;
            this.NpsColumn.Name = "NpsColumn";
            this.NpsColumn.ReadOnly = true;
            this.NpsColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.NpsColumn.Width = 58;
            // 
            // ScoreColumn
            // 
            this.ScoreColumn.DataPropertyName = "ScoreText";
            this.ScoreColumn.HeaderText = "評価値";
            this.ScoreColumn.MinimumWidth = 6;
            this.ScoreColumn.Name = "ScoreColumn";
            this.ScoreColumn.ReadOnly = true;
            this.ScoreColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.ScoreColumn.Width = 78;
            // 
            // WinRateColumn
            // 
            this.WinRateColumn.DataPropertyName = "WinRateText";
            this.WinRateColumn.FillWeight = 80F;
            this.WinRateColumn.HeaderText = "勝率";
            this.WinRateColumn.MinimumWidth = 6;
            this.WinRateColumn.Name = "WinRateColumn";
            this.WinRateColumn.ReadOnly = true;
            this.WinRateColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.WinRateColumn.Width = 58;
            // 
            // ScoreBoundColumn
            // 
            this.ScoreBoundColumn.DataPropertyName = "BoundText";
            this.ScoreBoundColumn.HeaderText = "+-";
            this.ScoreBoundColumn.MinimumWidth = 6;
            this.ScoreBoundColumn.Name = "ScoreBoundColumn";
            this.ScoreBoundColumn.ReadOnly = true;
            this.ScoreBoundColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.ScoreBoundColumn.Width = 43;
            // 
            // MoveColumn
            // 
            this.MoveColumn.DataPropertyName = "CurrMove";
            this.MoveColumn.HeaderText = "候補手";
            this.MoveColumn.MinimumWidth = 40;
            this.MoveColumn.Name = "MoveColumn";
            this.MoveColumn.ReadOnly = true;
            this.MoveColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.MoveColumn.Width = 78;
            // 
            // PVSeqColumn
            // 
            this.PVSeqColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.PVSeqColumn.DataPropertyName = "InfoText";
            this.PVSeqColumn.HeaderText = "読み筋";
            this.PVSeqColumn.MinimumWidth = 100;
            this.PVSeqColumn.Name = "PVSeqColumn";
            this.PVSeqColumn.ReadOnly = true;
            this.PVSeqColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.PVSeqColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // contextMenu
            // 
            this.contextMenu.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.depthToolStripMenuItem,
            this.nodesToolStripMenuItem,
            this.npsToolStripMenuItem,
            this.scoreToolStripMenuItem,
            this.winRateToolStripMenuItem,
            this.scoreBoundToolStripMenuItem,
            this.currMoveToolStripMenuItem,
            this.pvSeqToolStripMenuItem});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new System.Drawing.Size(154, 196);
            // 
            // depthToolStripMenuItem
            // 
            this.depthToolStripMenuItem.CheckOnClick = true;
            this.depthToolStripMenuItem.Name = "depthToolStripMenuItem";
            this.depthToolStripMenuItem.Size = new System.Drawing.Size(153, 24);
            this.depthToolStripMenuItem.Text = "探索深さ";
            // 
            // nodesToolStripMenuItem
            // 
            this.nodesToolStripMenuItem.CheckOnClick = true;
            this.nodesToolStripMenuItem.Name = "nodesToolStripMenuItem";
            this.nodesToolStripMenuItem.Size = new System.Drawing.Size(153, 24);
            this.nodesToolStripMenuItem.Text = "探索局面数";
            // 
            // npsToolStripMenuItem
            // 
            this.npsToolStripMenuItem.CheckOnClick = true;
            this.npsToolStripMenuItem.Name = "npsToolStripMenuItem";
            this.npsToolStripMenuItem.Size = new System.Drawing.Size(153, 24);
            this.npsToolStripMenuItem.Text = "NPS";
            // 
            // scoreToolStripMenuItem
            // 
            this.scoreToolStripMenuItem.CheckOnClick = true;
            this.scoreToolStripMenuItem.Name = "scoreToolStripMenuItem";
            this.scoreToolStripMenuItem.Size = new System.Drawing.Size(153, 24);
            this.scoreToolStripMenuItem.Text = "評価値";
            // 
            // winRateToolStripMenuItem
            // 
            this.winRateToolStripMenuItem.CheckOnClick = true;
            this.winRateToolStripMenuItem.Name = "winRateToolStripMenuItem";
            this.winRateToolStripMenuItem.Size = new System.Drawing.Size(153, 24);
            this.winRateToolStripMenuItem.Text = "勝率";
            // 
            // scoreBoundToolStripMenuItem
            // 
            this.scoreBoundToolStripMenuItem.CheckOnClick = true;
            this.scoreBoundToolStripMenuItem.Name = "scoreBoundToolStripMenuItem";
            this.scoreBoundToolStripMenuItem.Size = new System.Drawing.Size(153, 24);
            this.scoreBoundToolStripMenuItem.Text = "+-";
            // 
            // currMoveToolStripMenuItem
            // 
            this.currMoveToolStripMenuItem.CheckOnClick = true;
            this.currMoveToolStripMenuItem.Name = "currMoveToolStripMenuItem";
            this.currMoveToolStripMenuItem.Size = new System.Drawing.Size(153, 24);
            this.currMoveToolStripMenuItem.Text = "候補手";
            // 
            // pvSeqToolStripMenuItem
            // 
            this.pvSeqToolStripMenuItem.CheckOnClick = true;
            this.pvSeqToolStripMenuItem.Name = "pvSeqToolStripMenuItem";
            this.pvSeqToolStripMenuItem.Size = new System.Drawing.Size(153, 24);
            this.pvSeqToolStripMenuItem.Text = "読み筋";
            // 
            // AnalyzeControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "AnalyzeControl";
            this.Size = new System.Drawing.Size(939, 387);
            this.valuePanel.ResumeLayout(false);
            this.valuePanel.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.limitsNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.multiPVUpDown)).EndInit();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.thinkReportGrid)).EndInit();
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
