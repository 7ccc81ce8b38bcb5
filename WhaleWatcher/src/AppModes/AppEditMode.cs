/*
 * Switches the app into position editing. On start the current board becomes a root with no move
 * history, and only board-setting and exit commands are enabled. CheckToStopMode must accept the
 * edited position before leaving, and then the displayed board becomes the new root.
 */
using Ragnarok.Forms;
using Ragnarok.Forms.Input;
using WhaleLibrary;
using WhaleLibrary.Command;
using WhaleLibrary.Core;
using WhaleLibrary.Model;
using WhaleWatcher.Command;

#nullable enable
namespace WhaleWatcher.AppModes;

public sealed class AppEditMode : AppMode
{
private readonly MoveNodeTree tree;
public AppEditMode() : base(AppModeType.Edit)
{
this.tree = TheWhale.NodeTree;
}
protected override bool OnCheckStartMode()
{
return LibCommands.AskForSave();
}
protected override void OnModeSetup()
{
base.OnModeSetup();
TheWhale.MainViewModel.EditMode = EditMode.Edit;
}
protected override void OnModeStarted()
{
base.OnModeStarted();
var board = this.tree.Board.Clone(true);
board.ClearUndoList();
board.ClearRedoList();
this.tree.SetRootBoard(board);
}
/// <summary>
/// Checks run in order, and the first failure shows its error and returns false: the side not to
/// move in check, two or more pawns of one colour on any file 1 to 9, then Validate.
/// </summary>
public bool CheckToStopMode()
{
var board = this.tree.Board;
if (board.IsChecked(board.Turn.Flip()))
{
TheWhale.ShowError($"手番側でない玉に王手がかかっています。");
return false;
}
for (int file = 1; file <= 9; file++)
{
if (board.GetFilePawnCount(Colour.Black, file) > 1)
{
TheWhale.ShowError($"{file}筋に先手の歩が2枚以上あります。");
return false;
}
if (board.GetFilePawnCount(Colour.White, file) > 1)
{
TheWhale.ShowError($"{file}筋に後手の歩が2枚以上あります。");
return false;
}
}
if (!board.Validate())
{
DialogUtil.ShowError("局面にエラーが含まれているため、局面編集モードを終了できません ((+_+))");
return false;
}
return true;
}
protected override void OnModeStopped()
{
var board = this.tree.ViewBoard.Clone(true);
this.tree.SetRootBoard(board);
base.OnModeStopped();
}
protected override void OnQueryCommand(CanExecuteRelayEventArgs e)
{
var viewModel = TheWhale.MainViewModel;
// While busy, this mode enables nothing.
if (viewModel.IsBusy) { return; }
if (e.Command == Commands.StopEditMode || e.Command == Commands.StopMode ||
e.Command == LibCommands.FlipBoardPieces || e.Command == LibCommands.FlipTurn ||
e.Command == LibCommands.SetBoard || e.Command == LibCommands.SetNoHandicapBoard ||
e.Command == LibCommands.SetProblemBoard || e.Command == LibCommands.AllPieceToKomaBox ||
e.Command == LibCommands.KomaBoxPieceToWhiteHandBox)
{
e.CanExecute = true;
}
}
/// <summary>
/// Stopping goes through the StopEditMode command.
/// </summary>
public override void OnStopMode()
{
Commands.StopEditMode.Execute(null);
}
}
