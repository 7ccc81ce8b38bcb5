/*
 * Shows engine analysis for one move node: a score label, a value graph, a node-count rank label
 * and a grid of PV rows, plus a multi-PV count and think-limit controls bound to the shared
 * analyze view model. The node tree's InfoUpdated and CurrNodeChanged events call
 * ReportListUpdated, which copies the PV list, parks it in pendingInfoList and dispatches a UI
 * pass that draws only the newest parked list. Fixed bindings live in bindings, while
 * limitsBindings is rebuilt whenever the limit type changes. Double-clicking a move cell plays
 * that move on the node tree, and Dispose unsubscribes from the tree events.
 */
using Ragnarok;
using Ragnarok.Forms;
using Ragnarok.Forms.Bindings;
using Ragnarok.Forms.Converter;
using Ragnarok.Utility;
using WhaleLibrary.Core;
using WhaleLibrary.Model;
using WhaleLibrary.View.Controls;
using WhaleLibrary.ViewModel;
using CheckState = System.Windows.Forms.CheckState;

namespace WhaleLibrary.View
{
    public partial class AnalyzeControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Taken from TheWhale.AnalyzeViewModel; when it is null the constructor makes no bindings
        /// and sets up no limits.
        /// </summary>
        private readonly AnalyzeViewModel model;
        private readonly BindingsCollection bindings;
        /// <summary>
        /// Holds only the binding of limitsNumericUpDown.Value, so the spinner drives one
        /// ThinkLimit property at a time.
        /// </summary>
        private readonly BindingsCollection limitsBindings;
        /// <summary>
        /// Last score shown; UpdateValue falls back to it when no info is available, so the label
        /// and graph keep their last value instead of resetting.
        /// </summary>
        private Score prevScore = new Score();
        /// <summary>
        /// Latest PV list waiting for the UI thread, swapped atomically by both the producer and
        /// the UI callback.
        /// </summary>
        private List<PVInfo>? pendingInfoList;

        public AnalyzeControl()
        {
            InitializeComponent();

            bindings = new (this);
            limitsBindings = new (this);
            model = TheWhale.AnalyzeViewModel;

            // Only the designer columns, matched to AnalyzeItem properties by DataPropertyName,
            // are shown.
            thinkReportGrid.AutoGenerateColumns = false;
            // 行の高さをセルのフォントで書いた日本語の高さに合わせます(Monoは行を自動で高くせず、収まらない文字を描きません)。
            thinkReportGrid.RowTemplate.Height = TextRenderer.MeasureText("最善手", thinkReportGrid.DefaultCellStyle.Font).Height + 6;
            thinkReportGrid.CellMouseDoubleClick += thinkReportGrid_CellMouseDoubleClick;
            thinkReportGrid.CellContentClick += thinkReportGrid_CellContentClick;

            // Dispose removes these same handlers when TheWhale.NodeTree is still non-null.
            if (TheWhale.NodeTree != null)
            {
                TheWhale.NodeTree.InfoUpdated += NodeTree_Updated;
                TheWhale.NodeTree.CurrNodeChanged += NodeTree_Updated;
            }

            if (model != null)
            {
                bindings.Add(this.multiPVUpDown, nameof(this.multiPVUpDown.Enabled), model, nameof(model.UseMultiPV),
                BindingMode.OneWay);
                // The converter maps the decimal Value to the int MultiPVCount, and the lambda
                // passed here runs MultiPVUpdated.
                bindings.Add(this.multiPVUpDown, nameof(this.multiPVUpDown.Value), model, nameof(model.MultiPVCount),
                new ValueToDecimalConverter(typeof(int)),
                (_, _) => { MultiPVUpdated(); }, null);


                this.SetupVisibleColumns();
                this.SetupLimits();
            }
        }

        /// <summary>
        /// When multi-PV is on, stops auto play and clears the grid by reporting an empty list;
        /// UpdateValue then gets null and keeps prevScore.
        /// </summary>
        private void MultiPVUpdated()
        {
            if (!this.model.UseMultiPV) return;

            // 思考をストップ
            TheWhale.AutoPlayManager.StopAndClearAutoPlay(false);

            ReportListUpdated(new List<PVInfo>());
        }

        private void SetupLimits()
        {
            // The designer sets DisplayMember "Label" and ValueMember "Value", so each wrapper
            // shows its label and SelectedValue carries the enum bound to LimitType.
            this.limitsComboBox.DataSource = EnumUtil.GetWrappedValues<ThinkLimitType>().ToArray();
            this.bindings.Add(this.limitsComboBox, nameof(this.limitsComboBox.SelectedValue), this.model.ThinkLimit, nameof(this.model.ThinkLimit.LimitType));
            // NegValueConverter inverts IsInfinite, so the spinner is disabled while the limit is
            // infinite.
            this.bindings.Add(this.limitsNumericUpDown, nameof(this.limitsNumericUpDown.Enabled), this.model.ThinkLimit, nameof(this.model.ThinkLimit.IsInfinite), BindingMode.OneWay, new NegValueConverter());

            this.limitsComboBox.SelectedValueChanged += (_, e) => { this.LimitTypeChanged(); };
            // Run once here so the spinner is bound to the current limit type before any user
            // change.
            this.LimitTypeChanged();
        }

        private void LimitTypeChanged()
        {
            // Dropping the old binding first keeps the spinner from writing to the previous
            // property; e.g. switching Time to Node removes the TimeSeconds binding and binds
            // Nodes through a long converter, while Infinite leaves no binding.
            this.limitsBindings.Clear();

            switch (model.ThinkLimit.LimitType)
            {
                case ThinkLimitType.Time:
                    this.limitsBindings.Add(this.limitsNumericUpDown, nameof(this.limitsNumericUpDown.Value), this.model.ThinkLimit, nameof(this.model.ThinkLimit.TimeSeconds), BindingMode.TwoWay, new ValueToDecimalConverter(typeof(int)));
                    break;
                case ThinkLimitType.Node:
                    this.limitsBindings.Add(this.limitsNumericUpDown, nameof(this.limitsNumericUpDown.Value), this.model.ThinkLimit, nameof(this.model.ThinkLimit.Nodes), BindingMode.TwoWay, new ValueToDecimalConverter(typeof(long)));
                    break;
                case ThinkLimitType.Depth:
                    this.limitsBindings.Add(this.limitsNumericUpDown, nameof(this.limitsNumericUpDown.Value), this.model.ThinkLimit, nameof(this.model.ThinkLimit.Depth), BindingMode.TwoWay, new ValueToDecimalConverter(typeof(int)));
                    break;
                case ThinkLimitType.Infinite:
                    break;
            }
        }

        private void SetupVisibleColumns()
        {
            // Menu check states use the same model flags that the column Visible bindings below
            // read.
            this.bindings.Add(this.scoreToolStripMenuItem, nameof(scoreToolStripMenuItem.Checked), this.model, nameof(this.model.VisibleScoreColumn));
            this.bindings.Add(this.winRateToolStripMenuItem, nameof(winRateToolStripMenuItem.Checked), this.model, nameof(this.model.VisibleWinRateColumn));
            this.bindings.Add(this.scoreBoundToolStripMenuItem, nameof(scoreBoundToolStripMenuItem.Checked), this.model, nameof(this.model.VisibleScoreBoundColumn));
            this.bindings.Add(this.depthToolStripMenuItem, nameof(depthToolStripMenuItem.Checked), this.model, nameof(this.model.VisibleDepthColumn));
            this.bindings.Add(this.nodesToolStripMenuItem, nameof(nodesToolStripMenuItem.Checked), this.model, nameof(this.model.VisibleNodesColumn));
            this.bindings.Add(this.npsToolStripMenuItem, nameof(npsToolStripMenuItem.Checked), this.model, nameof(this.model.VisibleNpsColumn));
            this.bindings.Add(this.currMoveToolStripMenuItem, nameof(currMoveToolStripMenuItem.Checked), this.model, nameof(this.model.VisibleCurrMoveColumn));
            this.bindings.Add(this.pvSeqToolStripMenuItem, nameof(pvSeqToolStripMenuItem.Checked), this.model, nameof(this.model.VisiblePVSeqColumn));

            // IsSingleMode shows the Rank column and, through NegValueConverter, hides the Engine
            // column, so exactly one of the two is visible.
            this.bindings.Add(this.RankColumn, nameof(this.RankColumn.Visible), this.model, nameof(this.model.IsSingleMode), BindingMode.OneWay);
            this.bindings.Add(this.EngineColumn, nameof(this.EngineColumn.Visible), this.model, nameof(this.model.IsSingleMode), BindingMode.OneWay, new NegValueConverter());
            this.bindings.Add(this.ScoreColumn, nameof(this.ScoreColumn.Visible), this.model, nameof(this.model.VisibleScoreColumn), BindingMode.OneWay);
            this.bindings.Add(this.ScoreBoundColumn, nameof(this.ScoreBoundColumn.Visible), this.model, nameof(this.model.VisibleScoreBoundColumn), BindingMode.OneWay);
            this.bindings.Add(this.WinRateColumn, nameof(this.WinRateColumn.Visible), this.model, nameof(this.model.VisibleWinRateColumn), BindingMode.OneWay);
            this.bindings.Add(this.DepthColumn, nameof(this.DepthColumn.Visible), this.model, nameof(this.model.VisibleDepthColumn), BindingMode.OneWay);
            this.bindings.Add(this.NodesColumn, nameof(this.NodesColumn.Visible), this.model, nameof(this.model.VisibleNodesColumn), BindingMode.OneWay);
            this.bindings.Add(this.NpsColumn, nameof(this.NpsColumn.Visible), this.model, nameof(this.model.VisibleNpsColumn), BindingMode.OneWay);
            this.bindings.Add(this.MoveColumn, nameof(this.MoveColumn.Visible), this.model, nameof(this.model.VisibleCurrMoveColumn), BindingMode.OneWay);
            this.bindings.Add(this.PVSeqColumn, nameof(this.PVSeqColumn.Visible), this.model, nameof(this.model.VisiblePVSeqColumn), BindingMode.OneWay);
        }

        private void NodeTree_Updated(object? sender, EventArgs e) => ReportListUpdated();

        public void ReportListUpdated()
        {
            // Prefers the model's AnalyzeNode over the tree's current node; when neither exists or
            // the node has no list, an empty list clears the grid.
            MoveNode? targetNode = this.model.AnalyzeNode ?? TheWhale.NodeTree?.CurrNode;
            this.ReportListUpdated(targetNode?.PVInfoList ?? new ());
        }

        public void ReportListUpdated(List<PVInfo> infoList)
        {
            // The copy keeps later changes to the caller's list out of the UI pass, and Exchange
            // replaces any list not yet drawn.
            List<PVInfo> infoListCopy  = new List<PVInfo> (infoList);
            Interlocked.Exchange(ref this.pendingInfoList, infoListCopy);

            // If three updates arrive before the UI runs, the first callback takes the third list
            // and the other two find null and return.
            Ragnarok.Forms.FormsUtil.UIDispatch(this, () =>
            {
                List<PVInfo>? latestInfoList = Interlocked.Exchange(ref this.pendingInfoList, null);
                if (latestInfoList == null) return;

                // Null entries and entries with a null EngineName are dropped; the same filtered
                // array feeds the labels below.
                var shownInfos = latestInfoList.Where(e => e != null).Where(e => e.EngineName != null).ToArray();

                AnalyzeItem[] source = shownInfos
                    .Select(e => new AnalyzeItem(e))
                    .ToArray();

                // The PV column fills the width when the grid is empty and sizes to its contents
                // when rows exist.
                this.PVSeqColumn.AutoSizeMode = source.Any() ? DataGridViewAutoSizeColumnMode.AllCells : DataGridViewAutoSizeColumnMode.Fill;

                // The selected row index survives the DataSource swap only if the new list is long
                // enough; e.g. row 2 selected and a new list of 2 rows leaves nothing selected.
                int lastSelect = -1;
                if (this.thinkReportGrid.SelectedRows.Count > 0)
                    lastSelect = this.thinkReportGrid.SelectedRows[0].Index;

                this.thinkReportGrid.DataSource = source;
                this.thinkReportGrid.AutoResizeColumns();

                if (lastSelect >= 0)
                {
                    if (lastSelect < thinkReportGrid.Rows.Count)
                        thinkReportGrid.Rows[lastSelect].Selected = true;
                }

                // The first shown info drives the labels; with no rows it passes null.
                this.UpdateValue (shownInfos.FirstOrDefault());
            });
        }

        private void UpdateValue(PVInfo? info)
        {
            // Label and graph use the absolute score; nodes default to 0 when info is null and are
            // combined with the score into the rank text.
            var currScore = info?.Score ?? prevScore;
            var absoluteScore = currScore.Absolute; // Relativeの値を紐つけないため

            this.scoreLabel.Text = ThinkTextUtil.ScoreToText(absoluteScore);
            this.valueGraphControl.Value = absoluteScore.Value;

            long nodes = info?.Nodes ?? 0;
            this.nodesLabel.Text = ThinkTextUtil.NodesToRank(nodes, currScore);

            this.prevScore = currScore;
        }

        private AnalyzeItem? GetItem(int rowIndex)
        {
            // The DataSource is the array set by ReportListUpdated, which implements IList; it is
            // null before the first update.
            var source = this.thinkReportGrid.DataSource as IList<AnalyzeItem>;
            if (source == null) return null;

            // Header clicks give row index -1, which returns null here.
            if (rowIndex < 0 || source.Count <= rowIndex) return null;

            return source[rowIndex];
        }

        private void thinkReportGrid_CellMouseDoubleClick(object? sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.ColumnIndex != this.MoveColumn.Index) return;

            var item = this.GetItem(e.RowIndex);
            // Returns when the item or its move is null or the move is special, so only an
            // ordinary move is played.
            if (item?.CurrMove?.IsSpecialMove != false) return;

            TheWhale.NodeTree.DoMove(item.CurrMove, null);
        }

        private void thinkReportGrid_CellContentClick(object? sender, DataGridViewCellEventArgs e)
        {

        }
    }

}
