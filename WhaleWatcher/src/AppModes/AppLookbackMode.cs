/*
 * Analyses a record node by node for a fixed time each. It walks either forward from the root
 * along the selected line, or backward from that line's last node to the root. StartThink makes
 * the node current, starts analysis and arms the one-shot timer. ThinkDone then runs through
 * FormsUtil.UIProcess, moves to the next node and repeats. When no node is left, it stops
 * analysis, reports completion and leaves the mode.
 */
using Ragnarok;
using Ragnarok.Forms;
using Ragnarok.Forms.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using WhaleLibrary;
using WhaleLibrary.Model;
using WhaleLibrary.Usi;
using ThreadingTimer = System.Threading.Timer;

namespace WhaleWatcher.AppModes
{
    public sealed class AppLookbackMode : AppAnalyzeModeBase
    {
        /// <summary>
        /// Construction errors are shown through TheWhale.ShowError instead of reaching the caller.
        /// </summary>
        public static void Goto(IEnumerable<UsiEngine> engines, int multiPV,
            int thinkTimeSEC, bool isTailToHead)
        {
            if (engines == null)
                throw new ArgumentNullException(nameof(engines));

            try
            {
                var mode = new AppLookbackMode(engines, multiPV, thinkTimeSEC, isTailToHead);
                NextMode(mode, false);
            }
            catch (Exception ex)
            {
                TheWhale.ShowError(ex, "検討開始に失敗しました。");
            }
        }

        #region **private field
        private readonly int multiPV;
        private readonly int thinkTimeSEC;
        private readonly bool isTailToHead;
        private ThreadingTimer timer;
        #endregion

        #region **constructor
        private AppLookbackMode(IEnumerable<UsiEngine> engines, int multiPV,
            int thinkTimeSEC, bool isTailToHead)
            : base(AppModeType.Lookback, engines)
        {
            this.multiPV = multiPV;
            this.thinkTimeSEC = thinkTimeSEC;
            this.isTailToHead = isTailToHead;
            // Created disarmed, with both times Infinite; StartThink arms it for a single tick per
            // node.
            timer = new ThreadingTimer(ThinkDone, null, Timeout.Infinite, Timeout.Infinite);
        }
        #endregion

        #region **method
        protected override void OnModeSetup()
        {
            base.OnModeSetup();
            ModeUtil.DisableMakeMove();
        }
        protected override void OnAnalyzeStarted()
        {
            base.OnAnalyzeStarted();
            TheWhale.AnalyzeViewModel.InternalMultiPVCount = multiPV;
            var nodeTree = TheWhale.NodeTree;
            // Backward analysis begins at the last node of the selected line, forward analysis at
            // the root.
            var node = isTailToHead ?
                nodeTree.VisitSelectedNodes().LastOrDefault() : nodeTree.RootNode;
            StartThink(node);
        }
        private void StartThink(MoveNode node)
        {
            TheWhale.NodeTree.SetCurrNode(node);
            StartAnalyze(node, true);
            // Converts seconds to milliseconds, so 10 gives 10000; the Infinite period makes it
            // fire once.
            timer.Change(thinkTimeSEC * 1000, Timeout.Infinite);
        }
        private void ThinkDone(object state)
        {
            FormsUtil.UIProcess(() =>
            {
                // If this mode was left while the timer was pending, the tick is ignored.
                if (Current != this)
                    return;

                var currNode = TheWhale.NodeTree.CurrNode;
                // Backward analysis goes to the parent and forward analysis to the selected child;
                // either is null at the end of the line.
                var nextNode = isTailToHead ? currNode.Parent : currNode.SelectedChild;
                if (nextNode == null)
                {
                    // At the end, analysis stops, completion is reported, and NextMode(null, true)
                    // leaves the mode.
                    StopAnalyze();
                    MessageBox.Show(TheWhale.MainWindow, "棋譜解析が終了しました。",
                        "終了通知", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    NextMode(null, true);
                    return;
                }
                StartThink(nextNode);
            });
        }
        #endregion
    }
}
