/*
 * Runs a game between two USI engines on the shared node tree; each side's engine acts as either a
 * human player or a computer. GotoGameMode builds the mode, and OnModeStarted prepares both
 * engines. Once both are ready, StartGame trims the tree at the current node, sets the clocks and
 * calls NextMove. NextMove checks for mate and repetition, then asks the side to move to think.
 * ThinkCallback applies the reply to CurrBoard and, through MakePly or NextMove, to the tree,
 * which leads back into NextMove. The inTheGame flag is cleared by whichever of OnGameOver or
 * OnGameError runs first, and later engine callbacks then return early.
 */
using Ragnarok;
using Ragnarok.Forms;
using Ragnarok.Forms.Input;
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using WhaleLibrary;
using WhaleLibrary.Command;
using WhaleLibrary.Core;
using WhaleLibrary.Model;
using WhaleLibrary.Usi;
using ThreadingTimer = System.Threading.Timer;

namespace WhaleWatcher.AppModes
{
    public sealed class AppGameMode : AppMode
    {
        /// <summary>
        /// Checks the arguments and switches to a new game mode. Anything the constructor throws,
        /// such as the refusal of a dummy engine, is shown in an error dialog instead of reaching
        /// the caller.
        /// </summary>
        public static void GotoGameMode(UsiEngine bengine, UsiEngine wengine,
            Settings settings)
        {
            if (bengine == null)
                throw new ArgumentNullException(nameof(bengine));
            if (wengine == null)
                throw new ArgumentNullException(nameof(wengine));
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            try
            {
                var mode = new AppGameMode(bengine, wengine, settings);
                NextMode(mode, false);
            }
            catch (Exception ex)
            {
                DialogUtil.ShowError(ex, "対局開始に失敗しました。");
            }
        }

        #region **private field
        /// <summary>
        /// Both engines belong to this mode: OnDisposed disposes them and sets these fields to
        /// null.
        /// </summary>
        private UsiEngine bengine;
        private UsiEngine wengine;
        private UsiStartBoardData startBoardData;
        private UsiTimeData btimeData;
        private UsiTimeData wtimeData;
        private readonly bool isPlayerTimeoutAsLose;
        private readonly bool isComputerTimeoutAsLose;
        private readonly bool isShowGameOverMessage;
        /// <summary>
        /// Each arming runs NextMove once. OnGameOver stops it and OnDisposed disposes it.
        /// </summary>
        private readonly ThreadingTimer moveTimer;
        /// <summary>
        /// True from OnGameStarted until the game ends or the mode is disposed. NextMove,
        /// ThinkCallback, OnGameOver and OnGameError all return early while it is false.
        /// </summary>
        private bool inTheGame;
        #endregion

        #region **constructor/destructor
        private AppGameMode(UsiEngine bengine, UsiEngine wengine, Settings settings)
            : base(AppModeType.Game)
        {
            // Engines that report IsNull are refused here, so GotoGameMode shows the failure.
            if (bengine.IsNull || wengine.IsNull)
                throw new NotSupportedException("ダミーエンジンは対局に使用できません。");

            var tempBTimeData = settings.GM_TimeData;
            var tempWTimeData = settings.GM_UseTimeData2 ?
                settings.GM_TimeData2 : null;
            this.bengine = bengine;
            this.wengine = wengine;
            this.startBoardData = settings.GM_StartBoard;
            this.btimeData = tempBTimeData.Clone();
            // White uses GM_TimeData2 only when GM_UseTimeData2 is set, and otherwise takes
            // Black's data. Each side gets its own Clone() result, and IsTimeoutable below is set
            // on those.
            this.wtimeData = (tempWTimeData ?? tempBTimeData).Clone();
            this.isPlayerTimeoutAsLose = settings.GM_IsPlayerTimeoutAsLose;
            this.isComputerTimeoutAsLose = settings.GM_IsComputerTimeoutAsLose;
            this.isShowGameOverMessage = settings.GM_IsShowGameOverMessage;

            // A side is timeoutable when its kind is not set to lose on timeout. For example, a
            // computer Black gets true when GM_IsComputerTimeoutAsLose is false and gets false
            // when it is true.
            btimeData.IsTimeoutable = (!this.isPlayerTimeoutAsLose && this.bengine.IsPlayer) ||
                (!this.isComputerTimeoutAsLose && this.bengine.IsComputer);
            wtimeData.IsTimeoutable = (!this.isPlayerTimeoutAsLose && this.wengine.IsPlayer) ||
                (!this.isComputerTimeoutAsLose && this.wengine.IsComputer);

            // A one-shot timer drives the next engine move off the calling thread; MakePly arms
            // it.
            moveTimer = new ThreadingTimer(_ =>
            {
                NextMove();
            });

            // CurrEngine and the byoyomi choice in StartThink depend on these colours. StartGame
            // later replaces the empty board with a copy of the tree's position.
            bengine.MyTurn = Colour.Black;
            wengine.MyTurn = Colour.White;
            CurrBoard = new Board();
        }

        protected override void OnDisposed(bool disposing)
        {
            if (disposing)
            {
                // Cleared first so that engine callbacks arriving while the engines are disposed
                // return early.
                inTheGame = false;

                moveTimer.Dispose();
                if (bengine != null)
                {
                    bengine.Dispose();
                    bengine = null;
                }
                if (wengine != null)
                {
                    wengine.Dispose();
                    wengine = null;
                }
            }
            base.OnDisposed(disposing);
        }
        #endregion

        #region **static method
        /// <summary>
        /// Walks back from NodeListCount - 3 in steps of two, so only every second earlier entry is
        /// compared with the current board. Repetition is reported once three of them match. With
        /// NodeListCount 10, entries 7, 5, 3 and 1 are compared.
        /// </summary>
        private static bool IsRepetitionCheck()
        {
            var nodeTree = TheWhale.NodeTree;
            var currBoard = nodeTree.Board;
            int matchCount = 0;

            for (int index = nodeTree.NodeListCount - 3; index >= 0; index -= 2)
            {
                if (Board.BoardEquals(currBoard, nodeTree.GetNode(index).Board, true))
                    ++matchCount;
            }
            return matchCount >= 3;
        }
        /// <summary>
        /// Uses the same backward walk as IsRepetitionCheck, but stops at the first compared entry
        /// whose board is not in check. Only an unbroken run of checked positions can therefore
        /// reach the three matches.
        /// </summary>
        private static bool IsPerpetualCheck()
        {
            var nodeTree = TheWhale.NodeTree;
            var currBoard = nodeTree.Board;
            int matchCount = 0;

            for (int index = nodeTree.NodeListCount - 3; index >= 0; index -= 2)
            {
                if (!nodeTree.GetNode(index).Board.IsChecked())
                    break;
                if (Board.BoardEquals(currBoard, nodeTree.GetNode(index).Board, true))
                    ++matchCount;
            }
            return matchCount >= 3;
        }
        #endregion

        #region **method
        /// <summary>
        /// Kept through the base class's GetValue/SetValue. This mode advances its own board in
        /// ThinkCallback, and NextMove compares it with the tree's board.
        /// </summary>
        private Board CurrBoard
        {
            get { return GetValue<Board>(nameof(CurrBoard)); }
            set { SetValue(nameof(CurrBoard), value); }
        }
        /// <summary>
        /// After CurrBoard.DoMove the turn has already switched, so this then names the engine that
        /// moves next.
        /// </summary>
        private UsiEngine CurrEngine => CurrBoard.Turn == Colour.Black ? bengine : wengine;
        private bool EngineIsTimeoutAsLose(UsiEngine engine)
        {
            return engine.IsPlayer ? isPlayerTimeoutAsLose : isComputerTimeoutAsLose;
        }

        protected override bool OnCheckStartMode()
        {
            return LibCommands.AskForSave();
        }
        protected override void OnModeSetup()
        {
            base.OnModeSetup();

            TheWhale.AutoPlayManager.CanAutoPlay = true;
            TheWhale.EffectManager.InTheBackgroundEffectEnabledMode = true;
            TheWhale.EffectManager.InTheCastleEffectEnabledMode = true;

            // The tree's root is replaced only for a preset board type. Otherwise the game goes on
            // from the tree's current position.
            if (startBoardData.UseBoardType)
            {
                var board = BoardTypeUtil.ToBoard(startBoardData.BoardType);
                TheWhale.NodeTree.SetRootBoard(board);
            }
        }
        protected override void OnModeStopped()
        {
            base.OnModeStopped();
        }
        protected override void OnModeStarted()
        {
            base.OnModeStarted();

            ModeUtil.DisableMakeMove();
            // Both engines are prepared at once and their callbacks may run on different threads,
            // so the counters change through Interlocked. errored lets only the first failure
            // report an error. prepare reaches 2 only when both succeed, so OnGameStarted runs
            // once, from whichever callback comes second. If one engine fails, prepare stops at 1
            // and the game does not start.
            int errored = 0, prepare = 0;
            Action<UsiEngineStateEventArgs> callback = e =>
            {
                if (e.Exception != null)
                {
                    if (System.Threading.Interlocked.Exchange(ref errored, 1) == 0)
                        ModeUtil.OnError("対局開始に失敗しました ( ;∀;)");
                    return;
                }
                if (System.Threading.Interlocked.Increment(ref prepare) == 2)
                {
                    OnGameStarted();
                }
            };
            bengine.PrepareGame((_, e) => callback(e));
            wengine.PrepareGame((_, e) => callback(e));
        }
        private void OnGameStarted()
        {
            // Set before StartGame so that the guard in NextMove lets the first move through.
            inTheGame = true;

            TheWhale.GameModel.BlackEngine = bengine;
            TheWhale.GameModel.WhiteEngine = wengine;
            TheWhale.NodeTree.Header.BlackName = bengine.Name;
            TheWhale.NodeTree.Header.WhiteName = wengine.Name;
            StartGame();
        }
        private void StartGame()
        {
            // Both clocks are set from the time settings. StartGame also runs after a mulligan, so
            // the clocks are reset then as well.
            TheWhale.TimeManager.InitThinkTime(Colour.Black,
                btimeData.AllotedTime, btimeData.ByoyomiTime, null, 0.1,
                bengine.EngineType);
            TheWhale.TimeManager.InitThinkTime(Colour.White,
                wtimeData.AllotedTime, wtimeData.ByoyomiTime, null, 0.1,
                wengine.EngineType);

            // Clears the special node, every child of the current node and the variations, so play
            // continues from the current node with nothing after it.
            TheWhale.NodeTree.RemoveSpecialNode(null);
            var plyNode = TheWhale.NodeTree.CurrNode;
            while (plyNode.Children.Any())
                TheWhale.NodeTree.RemoveNode(plyNode.Children.First());
            TheWhale.NodeTree.ClearVariations(null);

            TheWhale.GameModel.ClearReport();
            TheWhale.MainViewModel.EvaluationScore1 = Score.CreateValue(Colour.Black);
            TheWhale.MainViewModel.EvaluationScore2 = Score.CreateValue(Colour.White);
            TheWhale.MainViewModel.UseEvaluationElement2 = true;
            // CurrBoard is a Clone of the tree's board, and NextMove treats any difference between
            // the two as an error.
            CurrBoard = TheWhale.NodeTree.Board.Clone(true);
            FormsUtil.UIProcess(() =>
            {
                TheApp.TabControl.SelectTab("gamePage");
            });
            NextMove();
        }

        private void NextMove()
        {

            // Drops calls from the timer or callbacks that arrive after the game has ended.
            if (!IsModeStarted || !inTheGame)
                return;

            try
            {
                var engine = CurrEngine;
                if (engine == null)
                    return;
                // CurrBoard and the tree must advance together; a mismatch means a move reached
                // one but not the other.
                if (!Board.BoardEquals(CurrBoard, TheWhale.NodeTree.Board, true))
                {
                    OnGameError("局面が正しく設定されませんでした (*_*)");
                    return;
                }
                // The end checks run in this order: the side to move loses when mated, wins on
                // perpetual check, and draws on plain repetition. Testing perpetual check first
                // keeps a repeated run of checks from being scored as a draw.
                if (CurrBoard.IsCheckMated())
                {
                    OnGameOver(CurrBoard.Turn, GameResult.Lose, GameReason.Mate);
                    return;
                }
                if (IsPerpetualCheck())
                {
                    OnGameOver(CurrBoard.Turn, GameResult.Win, GameReason.PerpetualCheck);
                    return;
                }
                if (IsRepetitionCheck())
                {
                    OnGameOver(CurrBoard.Turn, GameResult.Draw, GameReason.Repetition);
                    return;
                }

                // If the engine was pondering exactly the move just played, PonderHit lets it keep
                // that search. Otherwise its thinking is stopped and a fresh search starts in the
                // stop callback. Either way, SetMoveSetting then starts the side's clock.
                if (engine.PonderingMove != null &&
                    engine.PonderingMove == CurrBoard.LastMove)
                {
                    engine.PonderHit(ThinkCallback);
                    SetMoveSetting(engine);
                }
                else
                {
                    engine.StopThink((_, __) =>
                    {
                        StartThink(engine, null);
                        SetMoveSetting(engine);
                    });
                }
            }
            catch (Exception ex)
            {
                // Any failure that ThrowIfFatal lets through ends the game via OnGameError.
                ex.ThrowIfFatal();
                OnGameError(ex, "局面の思考開始に失敗しました (ー_ー)");
            }
        }
        /// <summary>
        /// Passes the engine to ModeUtil.SetEditMode and starts the clock of the side to move. It
        /// then invalidates commands so that OnQueryCommand is asked again.
        /// </summary>
        private void SetMoveSetting(UsiEngine engine)
        {
            ModeUtil.SetEditMode(engine);
            TheWhale.TimeManager.StartThinkingTime(CurrBoard.Turn);
            TheWhale.EffectManager.ChangeMoveCount(CurrBoard.MoveCount);
            FormsUtil.InvalidateCommand();
        }
        private void StartThink(UsiEngine engine, Move ponder)
        {
            var blackTimeData = TheWhale.TimeManager.BlackTimeData;
            var whiteTimeData = TheWhale.TimeManager.WhiteTimeData;
            // The engine gets both sides' remaining alloted time, but only the byoyomi of its own
            // colour. HasTimeout follows the timeout-as-lose flag for its kind.
            var startThinkData = new UsiStartThinkData
            {
                Board = CurrBoard.Clone(false),
                BlackTotalTime = blackTimeData.GetAllotedRemainingTime(),
                WhiteTotalTime = whiteTimeData.GetAllotedRemainingTime(),
                Byoyomi = engine.MyTurn == Colour.Black ?
                    blackTimeData.GetByoyomiTime(true) : whiteTimeData.GetByoyomiTime(true),
                HasTimeout = engine.IsPlayer ?
                    isPlayerTimeoutAsLose : isComputerTimeoutAsLose,
            };

            // No callback is passed when pondering. NextMove passes ThinkCallback to PonderHit if
            // the predicted move is then played.
            if (ponder != null)
            {
                engine.StartPonder(startThinkData, ponder);
            }
            else
            {
                engine.StartThink(startThinkData, ThinkCallback);
            }
        }
        private void ThinkCallback(object sender, UsiThinkEventArgs result)
        {
            if (!IsModeStarted || !inTheGame)
                return;

            try
            {
                var engine = (UsiEngine)sender;
                var timeManager = TheWhale.TimeManager;
                // The clock is stopped first, so the remaining-time check below reads the time
                // left after this move.
                timeManager.StopThinkingTime();
                // Timeout is judged before the reply is read. With no time left and the engine's
                // kind set to lose on timeout, the side to move loses even if a move came back.
                if (timeManager.GetTimeData(engine.MyTurn).GetRemainingTime() <= TimeSpan.Zero &&
                    EngineIsTimeoutAsLose(engine))
                {
                    OnGameOver(CurrBoard.Turn, GameResult.Lose, GameReason.TimeUp);
                    return;
                }
                if (result.IsPass)
                    return;
                if (result.GameResult != GameResult.None)
                {
                    OnGameOver(CurrBoard.Turn, result.GameResult, result.GameReason);
                    return;
                }
                // A TimeoutException counts as a loss on time. An ObjectDisposedException is
                // dropped without a message. Any other exception ends the game as an error.
                if (result.Exception != null)
                {
                    if (result.Exception is TimeoutException)
                        OnGameOver(CurrBoard.Turn, GameResult.Lose, GameReason.TimeUp);
                    else if (!(result.Exception is ObjectDisposedException))
                        OnGameError(result.Exception, "対局中にエラーが発生しました。");
                    return;
                }
                // The move is validated on CurrBoard first, so an illegal move ends the game
                // before it reaches the tree.
                if (!CurrBoard.DoMove(result.Move,
                    MoveFlags.NoPlayer | MoveFlags.AutoPromote | MoveFlags.AllValidation))
                {
                    OnGameError(null, $"{result.Move}: 指し手を指すことができません。");
                    return;
                }
                // The ponder move is the reply the engine expects, and it thinks on it while the
                // opponent is to move.
                if (engine.UsePonder && result.Ponder != null)
                    StartThink(engine, result.Ponder);
                // For a computer, MakePly records the move and moves the game on. For a player,
                // the move is already in the tree, so only its think time is written before going
                // on.
                if (engine.IsComputer)
                {
                    // CurrBoard has already switched sides, so CurrEngine here is the engine that
                    // moves next.
                    MakePly(result.Move!, CurrEngine);
                    return;
                }

                var nodeTree = TheWhale.NodeTree;
                // The player's node is given this move's think time, rounded up by LastThinkTime.
                var setData = new MoveNodeData(LastThinkTime);
                nodeTree.OverwriteData(nodeTree.CurrNode, setData);
                NextMove();
            }
            catch (Exception ex)
            {
                ex.ThrowIfFatal();
                OnGameError(ex, "思考結果が正しくありません ((+_+))");
            }
        }
        /// <summary>
        /// Adds the move to the tree with its think time; if the tree rejects it, nothing further
        /// is scheduled. A player to move gets the turn at once. A computer's think is started by
        /// moveTimer after 50 ms, on a timer thread.
        /// </summary>
        private void MakePly(Move move, UsiEngine nextEngine)
        {
            var nextNodeData = new MoveNodeData(LastThinkTime);
            if (!TheWhale.NodeTree.DoMove(move, nextNodeData))
                return;

            //次はプレイヤーだから、CPUに任せちゃダメ！
            if (nextEngine.IsPlayer)
            {
                NextMove();
                return;
            }

            moveTimer.Change(50, Timeout.Infinite);
        }

        /// <summary>
        /// Rounds the last think time up to whole seconds: 2.3 s gives 3 s, and 4.0 s stays 4 s.
        /// </summary>
        private static TimeSpan LastThinkTime
        {
            get
            {
                var lastThinkTime = TheWhale.TimeManager.LastThinkTime;
                return TimeSpan.FromSeconds((int)Math.Ceiling(lastThinkTime.TotalSeconds));
            }
        }
        /// <summary>
        /// result is for the side to move on CurrBoard: that engine receives it and the other
        /// engine gets the flipped result. For example, with Black to move and Lose, bengine gets
        /// Lose and wengine gets Flip(Lose). Immediate move is then turned off for both engines.
        /// </summary>
        private void GameOverEngines(GameResult result)
        {
            TheWhale.TimeManager.StopThinkingTime();
            if (CurrBoard.Turn == Colour.Black)
            {
                bengine.GameOver(result);
                wengine.GameOver(TypesUtil.Flip(result));
            }
            else
            {
                bengine.GameOver(TypesUtil.Flip(result));
                wengine.GameOver(result);
            }
            bengine.MoveImmediate(false);
            wengine.MoveImmediate(false);
        }
        private void OnGameOver(Colour turn, GameResult result, GameReason reason)
        {
            // inTheGame is tested and cleared under the lock, so a resign from the UI and an
            // engine callback cannot both end the game. Only the first caller goes on.
            using (LazyLock())
            {
                if (IsDisposed || !inTheGame)
                    return;
                inTheGame = false;
            }
            // Cancels a NextMove that MakePly may have scheduled.
            moveTimer.Change(Timeout.Infinite, Timeout.Infinite);

            if (result == GameResult.Win || result == GameResult.Lose)
            {
                Ragnarok.Log.Info($"game is over: win={turn}, " +
                    $"result={result}, reason={reason}");
            }
            else
            {
                Ragnarok.Log.Info($"game is over: result={result}, reason={reason}");
            }
            GameOverEngines(result);
            // The end of the game goes into the tree as a special move built from the reason and
            // the side to move.
            var move = TypesUtil.ToSpecialMove(reason, turn);
            var nodeData = new MoveNodeData(LastThinkTime);
            TheWhale.NodeTree.DoMove(move, nodeData);

            // The dialog text stays empty unless GM_IsShowGameOverMessage was set.
            string msg = string.Empty;
            if (isShowGameOverMessage)
            {
                msg = ModeUtil.CreateDialogMessage(bengine.Name, wengine.Name,
                    turn, result, reason);
            }
            ModeUtil.OnGameOver(turn, result, reason, msg);
        }
        /// <summary>
        /// Ends the game as a loss for the side to move and reports the error. It uses the same
        /// once-only guard as OnGameOver but records nothing in the tree.
        /// </summary>
        private void OnGameError(Exception ex, string message)
        {
            using (LazyLock())
            {
                if (IsDisposed || !inTheGame)
                    return;
                inTheGame = false;
            }
            GameOverEngines(GameResult.Lose);
            ModeUtil.OnError(ex, message);
        }
        private void OnGameError(string message)
        {
            using (LazyLock())
            {
                if (IsDisposed || !inTheGame)
                    return;
                inTheGame = false;
            }
            GameOverEngines(GameResult.Lose);
            ModeUtil.OnError(message);
        }

        public override void OnResign()
        {
            // The side to move loses; OnQueryCommand enables Resign only on a player's turn.
            OnGameOver(CurrBoard.Turn, GameResult.Lose, GameReason.Resign);
        }
        public override void OnMulligan()
        {
            // Allowed only on a player's turn, and only when the current node's parent holds a
            // move. The rollback runs once the engine has stopped thinking.
            if (!CurrEngine.IsPlayer)
                throw new InvalidOperationException("人間の手番でないとその操作はできません。");
            if (TheWhale.NodeTree.CurrNode.Parent?.Move == null)
                throw new InvalidOperationException("待ったできる指し手がありません。");
            CurrEngine.StopThink((_, __) => OnEngineStopped());
        }
        private void OnEngineStopped()
        {
            // Removes the current node's parent and restarts through StartGame. That resets both
            // clocks and copies the tree's board into CurrBoard again.
            if (IsModeStarted)
            {
                var tree = TheWhale.NodeTree;
                var parentNode = tree.CurrNode.Parent;
                if (parentNode != null)
                {
                    tree.RemoveNode(parentNode);
                    StartGame();
                }
            }
        }
        public override void OnImmediateMove()
        {
            // Asks the computer to move now; GameOverEngines turns this off at the end of the
            // game.
            if (!CurrEngine.IsComputer)
                throw new InvalidOperationException("コンピューターでないとその操作はできません。");
            CurrEngine.MoveImmediate(true);
        }
        public override void OnStopMode()
        {
            // Stopping the mode ends the game as a draw with reason Other.
            OnGameOver(CurrBoard.Turn, GameResult.Draw, GameReason.Other);
        }
        protected override void OnQueryCommand(CanExecuteRelayEventArgs e)
        {
            // While busy, every command keeps its current state. Otherwise Mulligan and Resign
            // follow a player's turn, Immediate follows a computer's turn, and StopMode is always
            // allowed.
            if (TheWhale.MainViewModel.IsBusy)
                return;
            if (e.Command == Command.Commands.Mulligan ||
                e.Command == Command.Commands.Resign)
            {
                e.CanExecute = CurrEngine.IsPlayer;
            }
            else if (e.Command == Command.Commands.Immediate)
            {
                e.CanExecute = CurrEngine.IsComputer;
            }
            else if (e.Command == Command.Commands.StopMode)
            {
                e.CanExecute = true;
            }
        }
        #endregion
    }
}
