/*
 * Follows a game record published at a file or URL: a background thread polls it, merges new
 * main-line moves into the shared node tree, sets the clocks from the record's header and
 * timestamps, and restarts engine analysis. GotoWatchMode builds the mode, and its constructor
 * fetches and parses the record once, failing before any mode switch if that does not work.
 * OnModeStarted wires the property and board handlers, OnAnalyzeStarted starts the poll thread,
 * and OnDisposed stops and joins it. syncObject guards tree edits shared between that thread and
 * the UI-side handlers, and it is also the monitor the thread waits on between polls. A study flag
 * lets the user move pieces, and clearing it prunes side lines back to the main line.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using Ragnarok;
using Ragnarok.Extra;
using Ragnarok.Forms;
using Ragnarok.Forms.Input;
using Ragnarok.ObjectModel;
using WhaleLibrary;
using WhaleLibrary.Command;
using WhaleLibrary.Core;
using WhaleLibrary.Model;
using WhaleLibrary.Usi;
using WhaleLibrary.ViewModel;
using WhaleWatcher.ViewModel;

namespace WhaleWatcher.AppModes
{
  public sealed class AppWatchMode : AppAnalyzeModeBase
  {
    /// <summary>
    /// Any failure while building the mode, such as a record that cannot be fetched or parsed, is
    /// shown as an error and the current mode stays.
    /// </summary>
    public static void GotoWatchMode(IEnumerable<UsiEngine> engines, WatchDialogViewModel model)
    {
      try {
        var mode = new AppWatchMode(engines, model);
        NextMode(mode, false);
      }
      catch (Exception e) {
        TheWhale.ShowError(e, "観戦開始に失敗しました。");
      }
    }

    #region Constructors

    private AppWatchMode(IEnumerable<UsiEngine> engines, WatchDialogViewModel model)
      : base(AppModeType.Watch, engines) {
      appModel = TheApp.AppModeViewModel;
      kifuUrl = new Uri(model.KifuUrl);
      var bytes = AppWatchUtil.GetBytes(kifuUrl);
      // The record is read once up front so that a bad address fails here, inside GotoWatchMode's
      // try, rather than later on the poll thread.
      if (bytes == null || AppWatchUtil.LoadKifu(bytes) == null) {
        throw new WhaleWatcherException("'" + model.KifuUrl + "' から棋譜の取得ができませんでした。");
      }
      // Local files are polled every second, whatever interval the dialog holds.
      watchInterval = (kifuUrl.Scheme == "file")
        ? TimeSpan.FromMilliseconds(1000)
        : model.WatchInterval;
      this.model = model;
      this.AddDependModel(appModel);
    }

    #endregion

    #region Properties

    /// <summary>
    /// Reads and writes the shared app model's flag, and OnModeStarted hooks OnIsStudyingChanged to
    /// its changes.
    /// </summary>
    [DependOn(typeof(AppModeViewModel), nameof(AppModeViewModel.IsStudying))]
    public bool IsStudying {
      get {
        return appModel.IsStudying;
      }
      set {
        appModel.IsStudying = value;
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Runs under syncObject so that pruning does not interleave with a merge on the poll thread.
    /// GUI moves are allowed only while studying.
    /// </summary>
    private void OnIsStudyingChanged(object? sender, PropertyChangedEventArgs e)
    {
      lock (syncObject) {
        var mainModel = TheWhale.MainViewModel;
        mainModel.EditMode = EditMode.Play;
        mainModel.CanMakeMoveByGui = IsStudying;
        // On leaving study, every main-line node keeps only its main child, which drops the
        // branches the user made. The view then jumps to the last main node, or to the root if
        // there is none.
        if (!IsStudying) {
          var tree = TheWhale.NodeTree;
          for (var node = tree.RootNode; node != null; node = node.MainChild) {
            var child = node.MainChild;
            node.Children.Clear();
            if (child != null) {
              node.Children.Add(child);
              node.SelectedChildIndex = 0;
            }
          }
          var lastNode = tree.VisitMainNodes(null, 1).LastOrDefault();
          tree.SetCurrNode(lastNode ?? tree.RootNode);
        }
      }
      FormsUtil.InvalidateCommand();
    }

    protected override void OnModeStarted()
    {
      base.OnModeStarted();
      AddPropertyChangedHandler(nameof(IsStudying), OnIsStudyingChanged);
      TheWhale.NodeTree.CurrNodeChanged += OnBoardChanged;
      // The handler is also called directly so the play settings and pruning apply at start even
      // if setting the flag raises no change.
      IsStudying = false;
      OnIsStudyingChanged(this, null!);
    }

    protected override void OnDisposed(bool disposing)
    {
      // available is cleared before the pulse so that the woken poll thread sees it and leaves its
      // loop. PulseAll cuts short its Monitor.Wait instead of letting it sleep out watchInterval,
      // and Join then waits for it to finish.
      available = false;
      if (disposing) {
        RemovePropertyChangedHandler(nameof(IsStudying), OnIsStudyingChanged);
        TheWhale.NodeTree.CurrNodeChanged -= OnBoardChanged;
        lock (syncObject) {
          Monitor.PulseAll(syncObject);
        }
        if (watchThread != null) {
          watchThread.Join();
          watchThread = null;
        }
        // 観戦をやめたら時計も止めます。
        TheWhale.TimeManager.StopThinkingTime();
      }

      base.OnDisposed(disposing);
    }

    /// <summary>
    /// With IsAnalyzeLatestOnly the engine studies the tip of the main line wherever the user
    /// looks; otherwise it follows the current node.
    /// </summary>
    private void OnBoardChanged(object? sender, MakeMoveEventArgs e)
    {
      var tree = TheWhale.NodeTree;
      var lastNode = tree.VisitMainNodes(null, 1).LastOrDefault();
      if (model.IsAnalyzeLatestOnly) {
        if (lastNode != null) {
          StartAnalyze(lastNode, false);
        }
      }
      else {
        StartAnalyze(tree.CurrNode, false);
      }
    }

    protected override bool OnCheckStartMode()
    {
      return LibCommands.AskForSave();
    }

    /// <summary>
    /// Climbs from the current node to the nearest main-line ancestor, marks the path to the last
    /// main node as selected and shows that ancestor. For example, viewing a side-line move whose
    /// branch leaves the main line after move 30, while the game is at move 45, brings the view
    /// back to move 30.
    /// </summary>
    public void ReturnToMain()
    {
      lock (syncObject) {
        var tree = TheWhale.NodeTree;
        var node = tree.CurrNode;
        while (node.Parent != null && !node.IsMain) {
          node = node.Parent;
        }
        var lastNode = tree.VisitMainNodes(null, 1).LastOrDefault();
        if (lastNode != null) {
          tree.MakeSelected(lastNode);
        }
        tree.SetCurrNode(node);
      }
    }

    protected override void OnAnalyzeStarted()
    {
      // This is done before the poll thread starts, so it cannot race a merge.
      if (model.IsInitKifuAtStart) {
        TheWhale.NodeTree.SetRootBoard(new Board());
      }

      base.OnAnalyzeStarted();
      StartWatch();
    }

    private void StartWatch()
    {
      available = true;
      watchThread = new Thread(WatchMain);
      watchThread.Start();
    }

    /// <summary>
    /// Body of the poll thread. Each pass holds syncObject while it fetches, parses and merges,
    /// then releases it in Monitor.Wait until watchInterval passes or OnDisposed pulses.
    /// </summary>
    private void WatchMain()
    {
      var tree = TheWhale.NodeTree;
      var mainModel = TheWhale.MainViewModel;
      byte[]? bytes = null;
      MoveNode? cacheNode = null!;
      MoveNode? lastMainNode = null;
      DateTime? startTime = null;
      var offset = (DateTime.Now - startTime) ?? TimeSpan.Zero;
      while (available) {
        lock (syncObject) {
          var currBytes = AppWatchUtil.GetBytes(kifuUrl);
          // A failed fetch, or bytes equal to the last merged ones, means nothing new, so the
          // thread only waits. bytes is updated only after a merge that yields a new tip.
          if (currBytes == null || bytes != null && bytes.SequenceEqual(currBytes)) {
            if (offset == TimeSpan.Zero) {
              Monitor.Wait(syncObject, watchInterval);
              continue;
            }
          }

          var kifu = AppWatchUtil.LoadKifu(currBytes);
          if (kifu == null) {
            Monitor.Wait(syncObject, watchInterval);
            continue;
          }

          if (offset != TimeSpan.Zero) {
            ModifyKifu(kifu, offset);
          }

          tree.Header.Overwrite(kifu.Header);
          // newTip is null when the merge adds nothing, and then only the header is refreshed.
          var newTip = tree.MergeMainNodes(kifu);
          if (newTip != null) {
            // cacheNode is null only before the first merge with a new tip, and that merge jumps
            // straight to the tip and starts its analysis.
            if (cacheNode == null) {
              SetTime(tree, newTip, offset);
              tree.SetCurrNode(newTip);
              if (CheckWatchEnd()) {
                FormsUtil.UIProcess(() => {
                  DialogUtil.Show("この対局はすでに終了しています。");
                  if (model.IsModeAutoEnd) {
                    OnStopMode();
                  }

                  return;
                });
                // Leaves the loop for good, so a game found finished on the first merge is never
                // polled again. The dialog and any OnStopMode call run on the UI thread.
                break;
              }

              StartAnalyze(tree.CurrNode, true);
            }
            else if (IsStudying) {
              /* do nothing */
            }
            else {
              // While studying, the user's position is left alone. Otherwise new moves are
              // animated when the user sits at the previous tip or inside the range being
              // auto-played, and the view jumps to the new tip in any other case. For example,
              // with the previous tip at move 40 and the new tip at 42, the list holds 40, 41 and
              // 42, so moves 41 and 42 are replayed from move 40's board.
              var list = MoveNodeUtil.GetNodeList(cacheNode, newTip);
              if (list?.Count >= 2
                && (cacheNode == tree.CurrNode
                  || AppWatchUtil.IncludeNode(tree.CurrNode, autoPlayingNode, newTip))) {
                var moves = list.Skip(1).Select(e => e.Move);
                var autoPlay = CreateAutoPlay(moves, cacheNode);
                TheWhale.AutoPlayManager.AddAutoPlay(autoPlay);
              }
              else {
                tree.SetCurrNode(newTip);
              }
            }

            var lastNode = tree.VisitMainNodes(null, 1).LastOrDefault();
            // Clocks are restarted only when the last main-line move differs from the one seen at
            // the previous merge.
            if (lastMainNode?.Move != lastNode?.Move) {
              SetTime(tree, lastNode, offset);
            }

            if (model.IsAnalyzeLatestOnly) {
              StartAnalyze(lastNode, false);
            }

            bytes = currBytes;
            cacheNode = newTip;
            lastMainNode = lastNode;
          }

          FormsUtil.InvalidateCommand();
          Monitor.Wait(syncObject, watchInterval);
        }
      }
    }

    /// <summary>
    /// True when the selected line already holds a special move.
    /// </summary>
    private static bool CheckWatchEnd()
    {
      var tree = TheWhale.NodeTree;
      return tree.VisitSelectedNodes(null, 1).Any(e => e.Move?.IsSpecialMove ?? false);
    }

    /// <summary>
    /// Walks the selected line and removes the first node whose timestamp, shifted by offset, still
    /// lies in the future.
    /// </summary>
    private static void ModifyKifu(MoveNodeTree tree, TimeSpan offset)
    {
      var now = DateTime.Now;
      for (var node = tree.RootNode; node != null; node = node.SelectedChild) {
        if (node.Timestamp != null && now < node.Timestamp + offset) {
          tree.RemoveNode(node);
          break;
        }
      }
    }

    private static void SetTime(MoveNodeTree tree, MoveNode? lastMainNode, TimeSpan? offset = null)
    {
      var timeManager = TheWhale.TimeManager;
      // The last mover is the colour of the last move, else the side not to move on that node's
      // board, else Black.
      var lastTurn = lastMainNode?.Move?.Colour ?? lastMainNode?.Board?.Turn.Flip() ?? Colour.Black;
      var header = tree.Header;
      timeManager.StopThinkingTime();
      // A stopwatch time type gets no byoyomi.
      var byoyomiTime = (header.TimeType == "ストップウォッチ") ? TimeSpan.Zero : header.ByoyomiTime;
      // The side that made the last move is charged with that node's TotalDuration. The other side
      // gets the parent's total. With no last move the side not to move counts as the last mover,
      // so the clock of the side to move is the one started.
      timeManager.InitThinkTime(lastTurn, header.AllotedTime, byoyomiTime, lastMainNode?.TotalDuration);
      timeManager.InitThinkTime(
        lastTurn.Flip(), header.AllotedTime, byoyomiTime, lastMainNode?.Parent?.TotalDuration);
      timeManager.BreakTimePeriods = GetBreakTimePeriods(header);
      // The clock of the side to move runs from the last node's timestamp, shifted by offset.
      timeManager.StartThinkingTime(lastTurn.Flip(), (lastMainNode?.Timestamp)! + offset);
    }

    /// <summary>
    /// Only periods with both a start and an end are kept, so a lunch with no end time is dropped.
    /// </summary>
    private static List<TimePeriod> GetBreakTimePeriods(Header header)
    {
      return new List<Tuple<DateTime?, DateTime?>>() {
        Tuple.Create(header.LunchStartTime, header.LunchEndTime),
        Tuple.Create(header.LunchStartTime2, header.LunchEndTime2),
        Tuple.Create(header.DinnerStartTime, header.DinnerEndTime),
        Tuple.Create(header.DinnerStartTime2, header.DinnerEndTime2),
        Tuple.Create(header.BreakStartTime, header.BreakEndTime),
      }.Where(e => e.Item1 != null && e.Item2 != null)
        .Select(e => new TimePeriod(e.Item1!.Value, e.Item2!.Value))
        .ToList();
    }

    /// <summary>
    /// Replays moves from node's board with no effects, no start delay and half a second per move.
    /// While it runs, autoPlayingNode holds node under syncObject, so WatchMain can tell whether
    /// the user is viewing the animated range.
    /// </summary>
    private AutoPlay CreateAutoPlay(IEnumerable<Move> moves, MoveNode node)
    {
      var manager = TheWhale.AutoPlayManager;
      var result = AutoPlay.CreateForMoves(node.Board, moves);
      result.UseEffect = false;
      result.IsResetInterval = false;
      result.BeginningInterval = TimeSpan.Zero;
      result.EndingInterval = TimeSpan.FromSeconds(0.5);
      result.MoveInterval = TimeSpan.FromSeconds(0.5);
      result.Started += (_, __) => {
        lock (syncObject) {
          autoPlayingNode = node;
        }
      };
      result.Stopped += (_, __) => {
        lock (syncObject) {
          autoPlayingNode = null!;
        }
      };
      return result;
    }

    #endregion

    #region Overrides

    protected override void OnQueryCommand(CanExecuteRelayEventArgs e)
    {
      base.OnQueryCommand(e);
    }

    #endregion

    #region Fields

    private readonly WatchDialogViewModel model;
    private readonly AppModeViewModel appModel;
    private readonly object syncObject = new object();
    /// <summary>
    /// Written by the UI side in OnDisposed and read by the poll thread on each pass.
    /// </summary>
    private volatile bool available;
    private Thread? watchThread;
    private TimeSpan watchInterval;
    private Uri kifuUrl;
    /// <summary>
    /// Start node of the running auto-play, or null, guarded by syncObject.
    /// </summary>
    private MoveNode? autoPlayingNode;

    #endregion
  }
}
