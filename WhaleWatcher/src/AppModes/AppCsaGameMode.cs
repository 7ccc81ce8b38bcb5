/*
 * Plays a shogi game on a CSA server, with a local USI engine as one side. Starting the mode opens
 * a wait dialog and prepares the engine, and only then connects and logs in; the client's
 * GameStarted event sets up the board, clocks and engine side. Each move line from the server goes
 * into the node tree, and then NextTurn decides whether the engine must think. The engine's answer
 * comes back through EngineThinkCallback, which sends a move or a game-ending command. Lines
 * starting with '#' end the game, and successive mode hands the same engine to a fresh mode.
 */
using Ragnarok;
using Ragnarok.Forms;
using Ragnarok.Forms.Input;
using System.Globalization;
using System.Text.RegularExpressions;
using WhaleLibrary;
using WhaleLibrary.Command;
using WhaleLibrary.Core;
using WhaleLibrary.File.Csa;
using WhaleLibrary.Model;
using WhaleLibrary.Usi;
using WhaleWatcher.Command;
using WhaleWatcher.Csa;
using WhaleWatcher.Model;
using WhaleWatcher.View.Dialog;

#nullable enable
namespace WhaleWatcher.AppModes;

public sealed class AppCsaGameMode : AppMode
{
/// <summary>
/// Passed as the network-delay allowance to both sides' clocks in OnGameStarted.
/// </summary>
public static readonly double NetworkDelaySeconds = 0.2;
/// <summary>
/// Captures the seven-character CSA move (sign, four digits, two-letter piece) and the signed
/// seconds after "T"; for "+7776FU,T12" group 1 is "+7776FU" and group 3 is "12".
/// </summary>
private static readonly Regex CsaMoveRegex = new("^([\\+\\-]\\d\\d\\d\\d\\w\\w)\\s*([^,]*),\\s*T(-?\\d+)");
private readonly CsaConnectData connectData;
private readonly bool isShowGameOverMessage;
private readonly bool isSuccessive;
private CsaClient? csaClient;
private CsaWaitDialog? waitDialog;
/// <summary>
/// Set from the server's game data in OnGameStarted; OnModeStopped compares it with Colour.None to
/// tell whether a game was under way.
/// </summary>
private Colour EngineTurn { get => GetValue<Colour>("EngineTurn"); set => SetValue("EngineTurn", value); }
private UsiEngine? Engine { get => GetValue<UsiEngine?>("Engine"); set => SetValue("Engine", value); }
/// <summary>
/// Holds the reason from a '#' reason line until the following result line hands it to OnGameOver.
/// </summary>
private GameReason gameReason;
/// <summary>
/// Latest think report from the engine; SendMove appends its score and PV to the outgoing move.
/// </summary>
private UsiThinkReport? report;
/// <summary>
/// The client's events are wired here, before the mode starts, so the handlers are in place by the
/// time Connect logs in.
/// </summary>
public AppCsaGameMode(CsaConnectData connectData, UsiEngine engine, bool isSuccessive, bool isShowGameOverMessage) : base(AppModeType.CsaGame)
{
if (connectData == null) { throw new ArgumentNullException(nameof(connectData)); }
if (engine == null) { throw new ArgumentNullException(nameof(engine)); }
this.connectData = connectData.Clone();
this.isShowGameOverMessage = isShowGameOverMessage;
this.isSuccessive = isSuccessive;
this.csaClient = new CsaClient();
this.csaClient.GameStarted += OnGameStarted;
this.csaClient.GameCommandReceived += OnGameCommandReceived;
this.Engine = engine;
engine.ThinkReportChanged += Engine_ThinkReportChanged;
}
private void Engine_ThinkReportChanged(object? sender, UsiThinkReportEventArgs e)
{
this.report = e.AddedReport;
}
/// <summary>
/// Pass false when the engine moves on to the next successive game so it stays alive; the report
/// handler is detached either way so this mode stops recording its reports.
/// </summary>
private void ClearEngine(bool dispose)
{
if (this.Engine != null)
{
this.Engine.ThinkReportChanged -= this.Engine_ThinkReportChanged;
if (dispose) { this.Engine.Dispose(); }
this.Engine = null;
}
}
protected override void OnDisposed(bool disposing)
{
if (disposing)
{
if (this.csaClient != null)
{
this.csaClient.Disconnect();
this.csaClient = null;
}
this.ClearEngine(true);
}
}
/// <summary>
/// The setter replaces the tree's root board instead of playing moves on it.
/// </summary>
private Board CurrBoard { get => TheWhale.NodeTree.Board; set => TheWhale.NodeTree.SetRootBoard(value); }
private Colour CurrTurn => this.CurrBoard.Turn;
private CsaGameData GameData => this.csaClient!.GameData;
/// <summary>
/// Successive games never build a game-over dialog message.
/// </summary>
private bool IsShowGameOverMessage
{
get
{
return this.isShowGameOverMessage && !this.isSuccessive;
}
}
/// <summary>
/// Cancelling the dialog leaves the mode through NextMode(null, false).
/// </summary>
private void OpenWaitDialog()
{
FormsUtil.UIProcess(() =>
{
this.waitDialog = new CsaWaitDialog() { DialogText = "エンジン初期化中", };
this.waitDialog.FormCancelled += (object? _, EventArgs __) => NextMode(null, false);
this.waitDialog.SetCenterParent();
this.waitDialog.Show(TheWhale.MainWindow);
});
}
private void CloseWaitDialog()
{
FormsUtil.UIProcess(() =>
{
if (this.waitDialog != null)
{
this.waitDialog.Close();
this.waitDialog = null;
}
});
}
private void SetWaitDialogText(string text)
{
FormsUtil.UIProcess(() =>
{
if (this.waitDialog != null)
{
this.waitDialog.DialogText = text;
}
});
}
protected override bool OnCheckStartMode()
{
return LibCommands.AskForSave();
}
protected override void OnModeStarted()
{
base.OnModeStarted();
ModeUtil.DisableMakeMove();
this.OpenWaitDialog();
// Connecting waits until the engine reports it is prepared; if preparation fails the error is
// shown and no connection is made.
EventHandler<UsiEngineStateEventArgs> onEnginePrepared = (_, e) =>
{
if (e.Exception != null)
{
ModeUtil.OnError(e.Exception, "エンジンの初期化に失敗しました(ﾟДﾟ)");
return;
}
this.Connect();
};
this.Engine!.PrepareGame(onEnginePrepared);
}
protected override void OnModeStopped()
{
this.CloseWaitDialog();
// 対局の途中で終えたときは時計を止め、棋譜を中断で終えます。対局前は手番が決まっておらず、終局した棋譜には何も加わりません。
TheWhale.TimeManager.StopThinkingTime();
if (this.EngineTurn != Colour.None) { TheWhale.NodeTree.DoMove(GameReason.Chudan.ToSpecialMove(this.CurrTurn), null); }
if (this.csaClient != null)
{
this.csaClient.Disconnect();
this.csaClient = null;
}
if (this.Engine != null)
{
this.Engine.Disconnect(true);
this.Engine = null;
}
base.OnModeStopped();
}
/// <summary>
/// The client is checked again after Connect because stopping the mode meanwhile sets csaClient to
/// null; any failure closes the wait dialog and reports the error.
/// </summary>
private void Connect()
{
try
{
if (this.csaClient == null) { return; }
this.SetWaitDialogText("CSAサーバーに接続中");
this.csaClient.Connect(this.connectData.Host, this.connectData.PortNumber, this.connectData.LoginName, this.connectData.Password);
if (this.csaClient == null) { return; }
this.SetWaitDialogText("CSAサーバーにログイン中");
this.csaClient.Login();
// The dialog stays open with this text until OnGameStarted closes it.
this.SetWaitDialogText("対局待ち中");
}
catch (Exception ex)
{
this.CloseWaitDialog();
ModeUtil.OnError(ex, "CSAサーバーへの接続に失敗しました (*_*)");
}
}
private void OnGameStarted(object? sender, EventArgs e)
{
this.CloseWaitDialog();
this.CurrBoard = this.GameData.StartBoard.Clone(true);
this.EngineTurn = this.GameData.MyTurn;
this.Engine!.MyTurn = this.EngineTurn;
// Only the engine's side gets an engine in the game model; the other side plays through the
// server.
if (this.EngineTurn == Colour.Black)
{
TheWhale.GameModel.BlackEngine = this.Engine;
TheWhale.GameModel.WhiteEngine = null;
}
else
{
TheWhale.GameModel.BlackEngine = null;
TheWhale.GameModel.WhiteEngine = this.Engine;
}
TheWhale.MainViewModel.ViewSide = this.EngineTurn;
TheWhale.NodeTree.Header.BlackName = this.GameData.BlackName;
TheWhale.NodeTree.Header.WhiteName = this.GameData.WhiteName;
TheWhale.AutoPlayManager.CanAutoPlay = true;
TheWhale.EffectManager.InTheBackgroundEffectEnabledMode = true;
TheWhale.EffectManager.InTheCastleEffectEnabledMode = false;
TheApp.TabControl.SelectTab("gamePage");
// The opponent's clock is set up with UsiEngineType.Human.
var blackEngineType = this.EngineTurn == Colour.Black ? this.Engine.EngineType : UsiEngineType.Human;
TheWhale.TimeManager.InitThinkTime(Colour.Black, this.GameData.AllotedTime, this.GameData.ByoyomiTime, null, NetworkDelaySeconds, blackEngineType);
var whiteEngineType = this.EngineTurn == Colour.White ? this.Engine.EngineType : UsiEngineType.Human;
TheWhale.TimeManager.InitThinkTime(Colour.White, this.GameData.AllotedTime, this.GameData.ByoyomiTime, null, NetworkDelaySeconds, whiteEngineType);
// Zero seconds, because no move has been played yet.
this.NextTurn(0);
}
/// <summary>
/// Stops the clock using the seconds the server reported for the last move. On the engine's turn it
/// confirms a ponder hit when the last move equals the pondered move; otherwise it stops any
/// pondering and then starts a fresh think. On the opponent's turn only the move settings are
/// updated.
/// </summary>
private void NextTurn(int prevMoveThinkSeconds)
{
if (!this.IsModeStarted) { return; }
try
{
TheWhale.TimeManager.StopThinkingTime(TimeSpan.FromSeconds(prevMoveThinkSeconds));
if (this.CurrTurn == this.EngineTurn)
{
if (this.Engine!.PonderingMove != null && this.Engine.PonderingMove == this.CurrBoard.LastMove)
{
this.Engine.PonderHit(this.EngineThinkCallback);
ModeUtil.SetMoveSetting(this.CurrBoard, this.Engine);
}
else
{
this.Engine.StopThink((_, __) => { this.StartThink(this.CurrBoard, null); ModeUtil.SetMoveSetting(this.CurrBoard, this.Engine); });
}
}
else
{
ModeUtil.SetMoveSetting(this.CurrBoard, null);
}
}
catch (Exception ex)
{
Util.ThrowIfFatal(ex);
this.OnGameError(ex, "局面の思考開始に失敗しました (ー_ー)");
}
}
/// <summary>
/// Remaining time comes from both clocks, and byoyomi only from the side to move. With a ponder
/// move the engine ponders without a callback; otherwise it thinks and reports to
/// EngineThinkCallback.
/// </summary>
private void StartThink(Board board, Move? ponder)
{
var blackTimeData = TheWhale.TimeManager.BlackTimeData;
var whiteTimeData = TheWhale.TimeManager.WhiteTimeData;
UsiStartThinkData thinkData = new UsiStartThinkData()
{
Board = board.Clone(true),
HasTimeout = false,
BlackTotalTime = blackTimeData.GetAllotedRemainingTime(null),
WhiteTotalTime = whiteTimeData.GetAllotedRemainingTime(null),
Byoyomi = board.Turn == Colour.Black ? blackTimeData.GetByoyomiTime(true) : whiteTimeData.GetByoyomiTime(true),
};
if (ponder != null) { this.Engine!.StartPonder(thinkData, ponder); }
else { this.Engine!.StartThink(thinkData, this.EngineThinkCallback); }
}
private void EngineThinkCallback(object? sender, UsiThinkEventArgs e)
{
// 終局をエンジンに伝えた後に返ってきた指し手は捨てます。
if (!this.IsModeStarted || this.Engine?.State != UsiEngineState.InTheGame) { return; }
try
{
if (e.IsPass) { return; }
if (e.Exception != null)
{
ModeUtil.OnError(e.Exception, "対局中にエラーが発生しました ((+_+))");
return;
}
if (this.csaClient != null)
{
// A decided result is sent instead of a move: %TORYO when the engine loses, %KACHI for a Jishogi
// win, and %TORYO for any other result.
if (e.GameResult != GameResult.Unknown)
{
if (e.GameResult == GameResult.Lose)
{
this.csaClient.SendCommand("%TORYO");
}
else
{
if (e.GameReason == GameReason.Jishogi)
{
this.csaClient.SendCommand("%KACHI");
}
else
{
this.csaClient.SendCommand("%TORYO");
}
}
return;
}
var move = e.Move;
// The move is checked on a clone; the node tree itself only changes when OnGameCommandReceived
// handles the server's copy of the move.
var nextBoard = this.CurrBoard.Clone(true);
if (this.Engine!.IsComputer && !nextBoard.DoMove(move!))
{
ModeUtil.OnError(e.Exception, $"{move}: CSAサーバーから不正な指し手が送られました ((+_+))");
return;
}
// Pondering on the expected reply starts from the board after this move, before the move is sent.
if (this.Engine.UsePonder && e.Ponder != null)
{
this.StartThink(nextBoard, e.Ponder);
}
this.SendMove(move);
}
}
catch (Exception ex)
{
Util.ThrowIfFatal(ex);
this.OnGameError(ex, "思考結果が正しくありません ((+_+))");
}
}
/// <summary>
/// Sends the move with a trailing comment when a report exists; the score is absolute, and a
/// missing score counts as 0, e.g. "+7776FU '** 50 -3334FU +2726FU".
/// </summary>
private void SendMove(Move? move)
{
var csa = move.ToCsa();
if (this.report != null)
{
var score = (this.report.Score ?? Score.CreateValue(Colour.Black, 0)).Absolute;
var pv = string.Join(" ", this.report.PVSeq.Select(e => e.ToCsa()));
csa += $" '** {score.Value} {pv}";
}
this.csaClient!.SendCommand(csa);
}
private void OnGameCommandReceived(object? sender, CsaCommandEventArgs e)
{
if (!this.IsModeStarted) { return; }
if (string.IsNullOrEmpty(e.Command)) { return; }
try
{
var parsedMove = ParseMove(e.Command);
if (parsedMove != null)
{
var tree = TheWhale.NodeTree;
// The seconds the server reported are stored with the move's node.
var nodeData = new MoveNodeData(TimeSpan.FromSeconds(parsedMove.Item2));
// Opponent moves, and any move when the engine is not a player, are converted against the current
// board and played into the tree; otherwise only the current node's time data is replaced.
if (this.EngineTurn != parsedMove.Item3 || !this.Engine!.IsPlayer)
{
var nextMove = CsaExtension.CsaToMove(this.CurrBoard, parsedMove.Item1);
if (nextMove == null || !nextMove.Validate())
{
ModeUtil.OnError($"{parsedMove.Item1}: CSAサーバーから不正な指し手が送られました ((+_+))");
return;
}
if (!tree.DoMove(nextMove, nodeData))
{
ModeUtil.OnError($"{parsedMove.Item1}: CSAサーバーから不正な指し手が送られました ((+_+))");
return;
}
}
else
{
tree.OverwriteData(tree.CurrNode, nodeData);
}
this.NextTurn(parsedMove.Item2);
return;
}
// A reason line only stores its reason, except CHUDAN, which ends the game at once as a draw; the
// result line that follows ends the game with the stored reason.
if (e.Command[0] == '#')
{
var literal = e.Command.Substring(1).Trim();
var reason = ParseGameReason(literal);
if (reason != GameReason.Invalid)
{
if (reason == GameReason.Chudan)
{
this.OnGameOver(this.CurrBoard.Turn, GameResult.Draw, GameReason.Chudan);
}
else
{
this.gameReason = reason;
}
return;
}
var result = ParseGameResult(literal);
if (result != GameResult.Unknown)
{
// The server's result is always given from the engine's side; OnGameOver takes it from the side to move.
this.OnGameOver(this.CurrTurn, this.CurrTurn == this.EngineTurn ? result : result.Flip(), this.gameReason);
}
}
}
catch (Exception ex)
{
Util.ThrowIfFatal(ex);
this.OnGameError(ex, "CSAサーバーから誤ったコマンドが送られてきました ((+_+))");
}
}
/// <summary>
/// Returns null for lines that are not moves. Negative times are clamped, so "-3334FU,T-1" gives
/// ("-3334FU", 0, White).
/// </summary>
private static Tuple<string, int, Colour>? ParseMove(string command)
{
var m = CsaMoveRegex.Match(command);
if (m.Success)
{
var csa = m.Groups[1].Value;
var time = int.Parse(m.Groups[3].Value, NumberFormatInfo.InvariantInfo);
var turn = csa[0] == '+' ? Colour.Black : Colour.White;
time = Math.Max(time, 0);
return Tuple.Create(csa, time, turn);
}
return null;
}
/// <summary>
/// Unknown literals give Invalid, so the caller then tries the literal as a result.
/// </summary>
private static GameReason ParseGameReason(string literal)
{
switch (literal)
{
case "CHUDAN":
return GameReason.Chudan;
case "RESIGN":
return GameReason.Resign;
case "JISHOGI":
return GameReason.Jishogi;
case "SENNICHITE":
return GameReason.Sennichite;
case "OUTE_SENNICHITE":
return GameReason.OuteSennichite;
case "TIME_UP":
return GameReason.Timeup;
case "ILLEGAL_MOVE":
return GameReason.IllegalMove;
case "MAX_MOVES":
return GameReason.MoveMax;
}
return GameReason.Invalid;
}
/// <summary>
/// CENSORED is treated the same as DRAW; anything else gives Unknown and the line is ignored.
/// </summary>
private static GameResult ParseGameResult(string literal)
{
switch (literal)
{
case "WIN":
return GameResult.Win;
case "LOSE":
return GameResult.Lose;
case "DRAW":
case "CENSORED":
return GameResult.Draw;
}
return GameResult.Unknown;
}
/// <summary>
/// The result is taken from the side to move, so it is flipped before being given to the engine
/// when the opponent is to move.
/// </summary>
private void GameOverEngines(GameResult result)
{
TheWhale.TimeManager.StopThinkingTime();
if (this.CurrTurn == this.EngineTurn)
{
this.Engine!.GameOver(result);
}
else
{
this.Engine!.GameOver(result.Flip());
}
// 思考中なら止めます。そのとき返ってくる指し手はEngineThinkCallbackで捨てます。
this.Engine!.MoveImmediate(false);
}
/// <summary>
/// Ends the game record with the reason's special move. In successive mode it builds a new mode on
/// the same engine and detaches the engine here without disposing it. If any of this throws, the
/// engine is disposed.
/// </summary>
private void OnGameOver(Colour turn, GameResult result, GameReason reason)
{
this.GameOverEngines(result);
var message = string.Empty;
if (this.IsShowGameOverMessage) { message = ModeUtil.CreateDialogMessage(this.GameData.BlackName, this.GameData.WhiteName, turn, result, reason); }
var engine = this.Engine!;
try
{
AppMode? nextMode = null;
Move specialMove = reason.ToSpecialMove(turn);
TheWhale.NodeTree.DoMove(specialMove, null);
if (this.isSuccessive)
{
nextMode = new AppCsaGameMode(this.connectData, this.Engine!, this.isSuccessive, this.isShowGameOverMessage);
this.ClearEngine(false);
}
ModeUtil.OnGameOver(turn, result, reason, message, nextMode);
}
catch
{
if (engine != null) { engine.Dispose(); }
}
}
/// <summary>
/// An error is reported to the engine as a loss for the side to move.
/// </summary>
private void OnGameError(Exception ex, string message)
{
this.GameOverEngines(GameResult.Lose);
ModeUtil.OnError(ex, message);
}
private void OnGameError(string message)
{
this.GameOverEngines(GameResult.Lose);
ModeUtil.OnError(message);
}
protected override void OnQueryCommand(CanExecuteRelayEventArgs e)
{
var isBusy = TheWhale.MainViewModel.IsBusy;
// The toolbar shows 投了 and 終了 in this mode: resigning is sent on the engine's turn, stopping leaves the mode.
if (e.Command == Commands.Resign) { e.CanExecute = !isBusy && this.CurrTurn == this.EngineTurn; }
else if (e.Command == Commands.StopMode) { e.CanExecute = !isBusy; }
}
/// <summary>
/// Does nothing once the client has been cleared.
/// </summary>
public override void OnResign()
{
this.csaClient?.SendCommand("%TORYO");
}
}
