/*
 * Shows the think reports of one USI engine for one side. BindEngine detaches any earlier engine,
 * binds the engine's Name to the name label and subscribes to its report event. The handler
 * inserts each new report at the top of the list, or clears the list. Dispose unbinds, so the
 * engine stops calling a disposed control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Ragnarok.Forms;
using Ragnarok.Forms.Bindings;
using WhaleLibrary.Core;
using WhaleLibrary.Usi;
using WhaleLibrary.ViewModel;

namespace WhaleLibrary.View
{
	/// <summary>
	/// 一つのエンジンの手番、名前と思考内容(評価値、深さ、ノード数、読み筋)を表示します。
	/// </summary>
	public class ThinkControl : UserControl
	{
		private readonly BindingsCollection bindings;
		private UsiEngine? engine;
		private Colour colour;

		private IContainer? components = null;
		private Label turnLabel;
		private Label nameLabel;
		private ListView reportListView;
		private ColumnHeader scoreColumn;
		private ColumnHeader depthColumn;
		private ColumnHeader nodesColumn;
		private ColumnHeader pvColumn;

		public ThinkControl()
		{
			this.InitializeComponent();
			this.bindings = new BindingsCollection(this);
		}

		/// <summary>
		/// 表示する手番を取得または設定します。
		/// </summary>
		public Colour Colour
		{
			get { return this.colour; }
			set
			{
				this.colour = value;
				// Only the label changes; the bound engine is not affected.
				this.turnLabel.Text = value == Colour.Black ? "☗先手" : "☖後手";
			}
		}

		/// <summary>
		/// 表示するエンジンを設定します。nullなら名前も思考内容も表示しません。
		/// </summary>
		public void BindEngine(UsiEngine? engine)
		{
			// Detaching and clearing come first, so nothing from the old engine stays on screen.
			if (this.engine != null)
				this.engine.ThinkReportChanged -= Engine_ThinkReportChanged;
			this.bindings.Clear();
			this.nameLabel.Text = string.Empty;
			this.reportListView.Items.Clear();

			this.engine = engine;
			if (engine == null)
				return;
			this.bindings.Add(this.nameLabel, nameof(this.nameLabel.Text), engine, nameof(engine.Name), BindingMode.OneWay);
			engine.ThinkReportChanged += Engine_ThinkReportChanged;
		}

		/// <summary>
		/// 思考内容は新しいものを上に足し、思考開始時のクリアで消します。
		/// </summary>
		private void Engine_ThinkReportChanged(object? sender, UsiThinkReportEventArgs e)
		{
			// The list is changed inside UIProcess, and the sender check there compares against
			// the engine bound at that moment.
			this.UIProcess(() =>
			{
				// 別のエンジンに替わった後に届いた前のエンジンの思考は捨てます。
				if (sender != this.engine)
					return;
				if (e.IsCleared)
				{
					this.reportListView.Items.Clear();
					return;
				}

				var report = e.AddedReport;
				// Columns hold the score from its absolute value (empty if there is none), the
				// depth with the selective depth, the node count, and ToPVInfo(0) as text.
				this.reportListView.Items.Insert(0, new ListViewItem(new[]
				{
					report.Score != null ? ThinkTextUtil.ScoreToText(report.Score.Absolute) : string.Empty,
					ThinkTextUtil.DepthToText(report.Depth, report.SelDepth),
					ThinkTextUtil.NodesToText(report.Nodes),
					ThinkTextUtil.InfoToText(report.ToPVInfo(0), 0),
				}));
			});
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unsubscribes from the engine so the engine keeps no reference to this control.
				BindEngine(null);
				this.components?.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.turnLabel = new Label();
			this.nameLabel = new Label();
			this.reportListView = new ListView();
			this.scoreColumn = new ColumnHeader();
			this.depthColumn = new ColumnHeader();
			this.nodesColumn = new ColumnHeader();
			this.pvColumn = new ColumnHeader();
			this.SuspendLayout();
			//
			// turnLabel
			//
			this.turnLabel.Location = new Point(0, 0);
			this.turnLabel.Name = "turnLabel";
			this.turnLabel.Size = new Size(60, 20);
			this.turnLabel.TabIndex = 0;
			this.turnLabel.Text = "☗先手";
			this.turnLabel.TextAlign = ContentAlignment.MiddleLeft;
			//
			// nameLabel
			//
			this.nameLabel.Location = new Point(60, 0);
			this.nameLabel.Name = "nameLabel";
			this.nameLabel.Size = new Size(660, 20);
			this.nameLabel.TabIndex = 1;
			this.nameLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.nameLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			//
			// reportListView
			//
			this.reportListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.reportListView.Columns.AddRange(new ColumnHeader[] { this.scoreColumn, this.depthColumn, this.nodesColumn, this.pvColumn });
			this.reportListView.FullRowSelect = true;
			this.reportListView.HideSelection = false;
			this.reportListView.Location = new Point(0, 20);
			this.reportListView.MultiSelect = false;
			this.reportListView.Name = "reportListView";
			this.reportListView.Size = new Size(720, 111);
			this.reportListView.TabIndex = 2;
			this.reportListView.UseCompatibleStateImageBehavior = false;
			this.reportListView.View = System.Windows.Forms.View.Details;
			this.scoreColumn.Text = "評価値";
			this.scoreColumn.Width = 140;
			this.depthColumn.Text = "深さ";
			this.depthColumn.Width = 60;
			this.nodesColumn.Text = "ノード数";
			this.nodesColumn.Width = 70;
			this.pvColumn.Text = "読み筋";
			this.pvColumn.Width = 430;
			//
			// ThinkControl
			//
			this.AutoScaleDimensions = new SizeF(6f, 12f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.reportListView);
			this.Controls.Add(this.nameLabel);
			this.Controls.Add(this.turnLabel);
			this.Name = "ThinkControl";
			this.Size = new Size(720, 131);
			this.ResumeLayout(false);
		}
	}
}
