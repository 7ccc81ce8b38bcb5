/*
 * Runs position analysis with one or more USI computer engines on a chosen move node. It stores
 * their think reports in a list indexed by line in single-engine mode or by engine otherwise,
 * publishes them as PV info on the node, and feeds arrows, the evaluation score and auto-play. The
 * constructor filters the engines and hooks their events, OnModeSetup installs the engine list in
 * the shared view model, and OnModeStarted prepares every engine. Only once every preparation has
 * succeeded does OnAnalyzeStarted let StartAnalyze run. StartAnalyze restarts each engine through
 * a stop-then-start handshake guarded by stopList and restartList, while reports arrive on the UI
 * thread through engine_ThinkReportChanged and AddReport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ragnarok;
using Ragnarok.Extra;
using Ragnarok.Forms;
using Ragnarok.Forms.Input;
using Ragnarok.MathEx;
using Ragnarok.ObjectModel;
using WhaleLibrary;
using WhaleLibrary.Command;
using WhaleLibrary.Core;
using WhaleLibrary.Model;
using WhaleLibrary.Usi;
using WhaleLibrary.Usi.Engine;
using WhaleLibrary.ViewModel;

namespace WhaleWatcher.AppModes
{
	/// <summary>
	///  アプリケーションの外観モード:検討モードクラス
	/// </summary>
	public class AppAnalyzeModeBase : AppMode
	{
		//--------------------------------------------------
		// Property
		//--------------------------------------------------

		/// <summary>
		/// 現在のエンジンを取得します。
		/// </summary>
		public UsiEngine Engine
		{
			// Null when the shared list is empty.
			get { return EngineList.FirstOrDefault(); }
		}

		/// <summary>
		/// エンジンリストを取得します。
		/// </summary>
		[DependOn(typeof(AnalyzeViewModel), "EngineList")]
		public List<UsiEngine> EngineList
		{
			// The list lives in the shared AnalyzeViewModel, so it is this mode's engineList only
			// after OnModeSetup has assigned it.
			get { return model.EngineList; }
			private set { model.EngineList = value; }
		}

		/// <summary>
		/// 検討局面を取得します。
		/// </summary>
		[DependOn(typeof(AnalyzeViewModel), "AnalyzeNode")]
		public MoveNode AnalyzeNode
		{
			get { return model.AnalyzeNode; }
			private set { model.AnalyzeNode = value; }
		}

		//--------------------------------------------------
		// Field
		//--------------------------------------------------

		private readonly object stopListLock = new();
		/// <summary>
		/// True for engine i while its StopThink is outstanding. It is sized by every engine passed
		/// in, null engines included, so it is never shorter than engineList.
		/// </summary>
		private readonly bool[] stopList;
		/// <summary>
		/// Records a restart asked for while engine i was already stopping; OnEngineStopped
		/// consumes and resets it.
		/// </summary>
		private readonly bool[] restartList;
		private readonly AnalyzeViewModel model;
		private readonly List<UsiEngine> engineList = new();
		private List<UsiPriorityReport> reportList; // SigleModeのときのエンジンごとの読み筋
		/// <summary>
		/// Set only by OnAnalyzeStarted; until then StartAnalyze does nothing.
		/// </summary>
		private bool analyzeStarted;

		//--------------------------------------------------
		// Constructor
		//--------------------------------------------------

		/// <summary>
		/// AppAnalyzeModeオブジェクトを初期化します。
		/// </summary>
		protected AppAnalyzeModeBase(AppModeType mode, IEnumerable<UsiEngine> engines) : base(mode)
		{
			// An empty sequence, or one holding only null engines, fails here because Any finds no
			// other engine.
			if (engines == null || !engines.Any(e => e is not UsiNullEngine))
			throw new WhaleWatcherException("検討用のエンジンが正しくありません。");

			model = TheWhale.AnalyzeViewModel;
			stopList = new bool[engines.Count()];
			restartList = new bool[stopList.Length];
			reportList = new List<UsiPriorityReport>();

			engines.ForEachWithIndex(new Action<UsiEngine, int>[]
			{
				(engine, i) =>
				{
					// Null engines are skipped without being added.
					if (engine is UsiNullEngine)
						return;

					// Any engine that is neither a null engine nor a computer engine throws, even
					// after earlier computer engines were hooked.
					if (engine is UsiComputerEngine)
					{
						// The index is captured so reports are placed by the engine's position in
						// EngineList.
						i = engineList.Count;
						// For engines [null engine, A, B], A reports with index 0 and B with 1,
						// matching their slots in engineList.
						engine.ThinkReportChanged += (_, e) => engine_ThinkReportChanged(i, e);
						engine.Disconnected += engine_Disconnected;

						engineList.Add(engine);
						return;
					}

					throw new WhaleWatcherException("'" + engine.Name + "': 検討用のエンジンが正しくありません。");
				}
			});

			this.AddDependModel(model);
		}

		//--------------------------------------------------
		// Method
		//--------------------------------------------------

		protected override void OnDisposed(bool disposing)
		{
			if (disposing)
			{
				model.RemovePropertyChangedHandler(nameof(AnalyzeViewModel.MultiPVCount), OnMultiPVCountChanged);
				foreach (var engine in engineList)
				{
					if (engine != null)
					{
						engine.Disconnected -= engine_Disconnected;
						// The mode owns its engines and disposes them along with itself.
						engine.Dispose();
					}
				}

				// Once set up, the shared list is this mode's own; a mode refused before its setup leaves
				// the running mode's list and node alone.
				if (EngineList == engineList) AnalyzeNode = null;
				engineList.Clear();
			}
		}

		private void engine_Disconnected(object sender, EventArgs e)
		{
			if (sender is not UsiEngine) return;
			// Disconnects before the mode starts, or with several engines, are ignored; only the
			// single-engine case reports an error.
			if (!IsModeStarted) return;

			if (model.IsSingleMode)
			{
				ModeUtil.OnError("検討用のエンジンが切断しました。( ;∀;)");
			}
		}

		/// <summary>
		/// エンジンから報告を受け取ったときに呼び出されます。
		/// </summary>
		private void engine_ThinkReportChanged(int index, UsiThinkReportEventArgs e)
		{
			// 保持している報告をクリアする(cbDepthをclearしたときなど)
			FormsUtil.UIProcess(() =>
			{
				if (e.IsCleared)
				{
					// In single mode every line belongs to the one engine, so a clear wipes them
					// all; otherwise only this engine's slot becomes null.
					if (model.IsSingleMode)
					{
						reportList.Clear();
					}
					else
					{
						if (index >= 0 && index < reportList.Count)
							reportList[index] = null;
					}
				}
				else
				{
					AddReport(index, e.AddedReport);
				}

				// The GUI is refreshed after both clears and new reports.
				UpdateGUI();
			});
		}

		private void AddReport(int engineIndex, UsiThinkReport report)
		{
			// report==null、(score == null && pvSeq == null)であることもある
			if (report?.Score == null &&
				(report == null || report.PVSeq?.Any() != true))
			{
				// Returns when the report is null or carries neither a score nor a non-empty PV.
				return;
			}

			// In single mode the priority report is built without an engine index.
			int? ei = model.IsSingleMode ? null : engineIndex;
			UsiPriorityReport preport = new(report, ei);

			if (model.IsSingleMode)
			{
				// 複数手読みモード（1エンジンのマルチPVモード)
				var capacity = model.MultiPVCount;
				// The line number is clamped into the current capacity, e.g. with three lines
				// MultiPV 5 goes to slot 2 and MultiPV 0 to slot 0.
				var i = MathUtil.Between(0, capacity - 1, report.MultiPV - 1);
				reportList.Resize(capacity, null);
				reportList[i] = preport;
			}
			else
			{
				// 通常モード(シングルPVキャッシュ)
				if (report.MultiPV > 1)
					return;
				if (engineIndex >= EngineList.Count)
					return;

				reportList.Resize(EngineList.Count, null);
				reportList[engineIndex] = preport;
			}

			// Checked after storing, so the report that reaches the limit is still shown.
			LimitThink(engineIndex, report);

			// 検討情報を更新
			// 一つでも読み筋のディープがかけていると中断する
			if (AnalyzeNode != null)
			{
				// In single mode the node's PV info is replaced only when every line has the same
				// depth, e.g. depths 12, 12, 13 leave the old info in place; with several engines
				// it is always replaced.
				if (!model.IsSingleMode || IsAllDepthSame(reportList))
				{
					// 評価値の作成
					AnalyzeNode.PVInfoList.Assign(
					reportList
						.SelectWithIndex((e, i) => e?.Report?.ToPVInfo(i))
						.Where(e => e != null));
				}
			}

			// -- GUI (最前面の局面を表示しているときのみ)

			// 局面を更新
			if (TheWhale.NodeTree.CurrNode == AnalyzeNode)
			{
				AddAutoPlay(preport);
			}
		}

		/// <summary>
		/// リスト内のdepthがすべて同じかを返します。
		/// </summary>
		private static bool IsAllDepthSame(List<UsiPriorityReport> reportList)
		{
			// Missing or unparsable depths become -1 and are dropped. The result is true only when
			// exactly one distinct depth remains: [10, null, 10] gives true, [10, 11] false, and a
			// list with no depth gives false.
			var depths = reportList
				.Select(e => e?.Report?.Depth)
				.Select(e => int.TryParse(e, out int t) ? t : -1)	// parse
				.Where(e => e >= 0)							// filter
				.ToList();

			return depths.Distinct().Count() == 1;
		}

		private void LimitThink(int engineIndex, UsiThinkReport report)
		{
			// A depth that cannot be parsed never stops the engine, and any other limit type stops
			// nothing.
			var limit = model.ThinkLimit;
			switch (limit.LimitType)
			{
				case ThinkLimitType.Time:
					if (report.Time >= limit.Time)
						StopEngine(engineIndex);
					break;
				case ThinkLimitType.Nodes:
					if (report.Nodes >= limit.Nodes)
						StopEngine(engineIndex);
					break;
				case ThinkLimitType.Depth:
					var depth = 0;
					if (int.TryParse(report.Depth, out depth)
						&& depth >= limit.Depth)
						StopEngine(engineIndex);
					break;
			}
		}

		/// <summary>
		/// AnalyzeNodeの更新状態を、GUI上で表示します。
		/// </summary>
		private void UpdateGUI()
		{
			// Nothing is shown unless this mode is the current one and a node is under analysis.
			if (AppMode.CurrentType != ModeType
				|| AnalyzeNode == null) return;

			MainViewModel mvm = TheWhale.MainViewModel;
			// The first non-null score among the PV lines is shown. It is cloned and negated when
			// its side differs from the viewing side, so the node's own score is left unchanged.
			var score = AnalyzeNode.PVInfoList?.Select(e => e?.Score).FirstOrDefault(e => e != null);
			if (score != null)
			{
				var viewScore = score.Clone();
				if (viewScore.Turn != mvm.ViewSide) viewScore.Neg();

				mvm.EvaluationScore1 = viewScore;
			}

			// Arrows are drawn only while the displayed node is the analyzed one.
			if (TheWhale.NodeTree.CurrNode == AnalyzeNode)
			{
				var moves = AnalyzeNode.PVInfoList
					?.Select(e => e?.MoveList?.FirstOrDefault())
					.Where(e => e != null);
				TheWhale.MoveArrowViewModel.SetMoveArrow(
					MoveArrowType.Analysis, moves, AnalyzeNode);
			}

			TheWhale.NodeTree.FireInfoUpdated();
		}

		/// <summary>
		/// ModeSetup時の処理が実行されたときに呼び出されます。
		/// </summary>
		protected override void OnModeSetup()
		{
			base.OnModeSetup();
			// The previous mode has been disposed by now, and it cleared the shared list.
			EngineList = engineList;

			// 局面の矢印を表示するモードのときtrue
			TheWhale.MoveArrowViewModel.CanArrowVisibleMode = true;
			TheWhale.NodeTree.FireInfoUpdated();

			TheWhale.AutoPlayManager.CanAutoPlay = true;
			TheWhale.AutoPlayManager.ResetAutoPlayBaseTime();

			TheApp.TabControl.SelectTab("analyzePage");

			if (TheWhale.EffectManager != null) // テストのとき無い
			{
				TheWhale.EffectManager.InTheBackgroundEffectEnabledMode = true;
				TheWhale.EffectManager.InTheCastleEffectEnabledMode = true;
			}
		}

		/// <summary>
		/// ModeStarted時の処理が実行されたときに呼び出されます。
		/// </summary>
		protected override void OnModeStarted()
		{
			base.OnModeStarted();

			try
			{
				TheWhale.MainViewModel.SetBusy(true);

				// Single mode is chosen only when exactly one computer engine is present.
				var engines = EngineList.OfType<UsiComputerEngine>()
					.Where(e => e != null).ToList();
				if (engines.Count == 1)
				{
					var engine = engines.FirstOrDefault()!;
					model.IsSingleMode = true;
					model.UseMultiPV = engine.HasMultiPV;
					// In single mode a change of MultiPVCount restarts the search so the engine
					// picks up the new line count. The handler is removed when the mode is disposed.
					model.AddPropertyChangedHandler(nameof(AnalyzeViewModel.MultiPVCount), OnMultiPVCountChanged);
				}
				else
				{
					model.IsSingleMode = false;
				}

				// Callbacks may come from other threads, so the counter is decremented with
				// Interlocked. A failed preparation never decrements it, so the counter cannot
				// reach zero and analyzeStarted stays false.
				int count = EngineList.Count;
				foreach (var engine in EngineList)
				{
					engine.PrepareGame((_, e) =>
					{
						if (e.Exception is not null)
						{
							OnEngineFailed(engine);
						}
						else if (Interlocked.Decrement(ref count) == 0)
						{
							FormsUtil.UIProcess(() => { OnAnalyzeStarted(); });
						}
					});
				}
			}
			catch
			{
				// Clears the busy state set above when setup throws synchronously, then passes the
				// exception on.
				TheWhale.MainViewModel.SetBusy(false);
				throw;
			}
		}

		private void OnMultiPVCountChanged(object sender, EventArgs e)
		{
			// 検討エンジンのMultiPVが変更された
			if (AnalyzeNode != null) StartAnalyze(AnalyzeNode, force: true);
		}

		private void OnEngineFailed(UsiEngine engine)
		{
			ModeUtil.OnError(string.Format(
				System.Globalization.CultureInfo.CurrentCulture,
				"エンジン名 '{1}'{0}{0}{2}の開始に失敗しました。",
				Environment.NewLine, engine.Name, ModeName));
			TheWhale.MainViewModel.SetBusy(false);
		}

		protected virtual void OnAnalyzeStarted()
		{
			analyzeStarted = true;
			TheWhale.MainViewModel.SetBusy(false);
		}

		/// <summary>
		/// ModeStopped時の処理が実行されたときに呼び出されます。
		/// </summary>
		protected override void OnModeStopped()
		{
			// Auto-play is stopped and the node released before the base class handles the stop.
			TheWhale.AutoPlayManager.StopAndClearAutoPlay(true);
			AnalyzeNode = null;

			base.OnModeStopped();
		}

		/// <summary>
		/// 検討を開始します。
		/// </summary>
		protected void StartAnalyze(MoveNode node, bool force)
		{
			// This throws before the try, so it reaches the caller instead of ModeUtil.OnError.
			if (node == null) throw new ArgumentNullException(nameof(node));
			try
			{
				// Requests made before all engines are prepared, or while the mode is not started,
				// are dropped silently.
				if (!analyzeStarted || !IsModeStarted) return;

				if (!force)
				{
					// Without force, asking for the node already under analysis only refreshes the
					// GUI.
					if (node == AnalyzeNode)
					{
						UpdateGUI();
						return;
					}
				}

				Log.Debug("analyze mode: StartAnalyze");

				FormsUtil.UIProcess(() => { StartAnalyzeUI(node); });
			}
			catch (Exception e)
			{
				ModeUtil.OnError(e, ModeName + "の開始に失敗しました。");
			}
		}

		private void StartAnalyzeUI(MoveNode node)
		{
			// A mode disposed by the time this runs leaves everything as is.
			if (IsDisposed) return;
			AnalyzeNode = node;

			TheWhale.AutoPlayManager.StopAndClearAutoPlay(false);
			TheWhale.EffectManager.ChangeMoveCount(node.MoveCount);

			// 検討のやり直し
			for (var i = 0; i < EngineList.Count; i++)
			{
				// Each engine is stopped and then restarted on the new node through the stop
				// handshake.
				UpdateEngine(i, restart: true);
			}
		}

		/// <summary>
		/// 検討を終了します。
		/// </summary>
		public void StopAnalyze()
		{
			for (var i = 0; i < EngineList.Count; i++)
			{
				UpdateEngine(i, restart: false);
			}
		}

		private void StopEngine(int index)
		{
			UpdateEngine(index, restart: false);
		}

		/// <summary>
		/// エンジンを再起動に関わらず、検討を終了させます。
		/// </summary>
		private void UpdateEngine(int index, bool restart)
		{
			FormsUtil.UIProcess(() =>
			{
				lock (stopListLock)
				{
					// A stop already in progress for this engine ends here, so StopThink is never
					// sent twice before OnEngineStopped clears the flag; a restart asked for meanwhile
					// is made when that stop ends.
					if (stopList[index])
					{
						restartList[index] |= restart;
						return;
					}

					// This stays set until OnEngineStopped runs, which is why later requests only
					// queue a restart.
					stopList[index] = true;
					// The board is copied now, for a restart after the mode has let go of
					// AnalyzeNode; otherwise the restart takes the node requested last.
					Board board = AnalyzeNode?.Board.Clone(false);
					EngineList[index].StopThink((_, __) =>
					{
						OnEngineStopped(index, restart, board);
					});
				}
			});
		}

		private void OnEngineStopped(int index, bool restart, Board board)
		{
			lock (stopListLock)
			{
				var engine = EngineList[index];
				if (IsDisposed || engine == null)
					return;

				var usi = engine as UsiComputerEngine;
				if (usi != null)
				{
					// While an engine is stopped, the single engine is given the requested line
					// count and any other engine one line.
					usi.SendMultiPV(model.IsSingleMode ? model.MultiPVCount : 1);
				}

				// Restarts when this call asked for it or when a restart was queued during the
				// stop.
				if (restart || restartList[index])
				{
					restartList[index] = false;
					// The current node's board is preferred; the copy taken when the stop was
					// requested is the fallback once AnalyzeNode is null.
					engine.StartThinkInfinite(AnalyzeNode?.Board.Clone(false) ?? board, (_, e) =>
					{
						OnThinkEnd(index, e);
					});
				}

				// Cleared only after any restart is issued, still under the lock.
				stopList[index] = false;
			}
		}

		private void OnThinkEnd(int index, UsiThinkEventArgs e)
		{
			FormsUtil.UIProcess(() =>
			{
				// When an engine ends its think before filling its slot with a report, its
				// bestmove is shown as a one-move PV.
				if (e.Move != null)
				{
					// PVとしてbestmoveを表示
					if (reportList.Count <= index
						|| reportList[index] == null)
					{
						var report = new UsiThinkReport(EngineList[index])
						{
							PVSeq = { e.Move }
						};

						AddReport(index, report);
						UpdateGUI();
					}
				}
			});
		}

		/// <summary>
		/// 自動再生リストにPVを追加します。
		/// </summary>
		private void AddAutoPlay(UsiPriorityReport preport)
		{
			UsiThinkReport report = preport.Report;
			if (string.IsNullOrEmpty(report?.EngineName))
				return;
			// A PV of one move or none has nothing to replay, and one without a score has no label.
			if (report.PVSeq == null || report.PVSeq.Count <= 1 || report.Score == null)
				return;
			// Lines beyond the current line count, left from a larger count, are not replayed.
			if (report.MultiPV > model.MultiPVCount)
				return;
			// In single mode the label is the line's rank; otherwise it is the engine name.
			string sname = model.IsSingleMode
				? ThinkTextUtil.IndexToRank(report.MultiPV - 1) : report.EngineName;
			sname = sname ?? string.Empty;

			// Nameが10文字を超えても表示はされるが、見苦しくなるため制限をかける。
			var score = report.Score.Absolute.Clone();
			score.Name = Util.HankakuSubstring(sname, 7);
			// Built from a copy of the displayed board, which is the analyzed node's board because
			// this runs only when the two match.
			var ap = AutoPlay.CreateForFantasy(
				TheWhale.NodeTree.Board.Clone(false), report.PVSeq);
			ap.Score = score;
			ap.Nodes = preport.Nodes;
			ap.Priority = preport.Priority;

			TheWhale.AutoPlayManager.AddAutoPlay(ap);
		}

		/// <summary>
		/// 検討モード終了時の処理が実行されたときに呼び出されます。
		/// </summary>
		public override void OnStopMode()
		{
			// A first stop request only ends a running auto-play; the next one leaves the mode.
			if (TheWhale.AutoPlayManager.IsPlaying)
			{
				TheWhale.AutoPlayManager.StopAutoPlay();
			}
			else
			{
				NextMode(null, false);
			}
		}

		protected override void OnQueryCommand(CanExecuteRelayEventArgs e)
		{
			base.OnQueryCommand(e);
			var vm = TheWhale.MainViewModel;
			if (vm.IsBusy) return;

			// ノードを使い回すコマンド
			if (e.Command == LibCommands.InitKifu
				|| e.Command == LibCommands.MoveUndoContinue
				|| e.Command == LibCommands.MoveRedoContinue)
			{
				// These are disabled only while not busy; when busy, the early return above leaves
				// the base class's decision in place.
				e.CanExecute = false;
			}
		}
	}
}
