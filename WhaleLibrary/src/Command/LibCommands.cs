/*
 * Defines the application's command set as static RelayCommand fields. Each field pairs an Execute
 * handler with a CanExecute handler, and most handlers read or replace state on TheWhale.NodeTree
 * and TheWhale.MainViewModel. Board-editing commands build a new Board and pass it to
 * NodeTree.SetRootBoard. File commands go through AskForSave, SetTree and SaveKifu and maintain
 * RepresentFilePath, which decides whether overwrite Save is enabled. Many CanExecute checks start
 * from CanExecuteCommandBase, which makes QueryCommand subscribers responsible for enabling a
 * command. Most handlers catch their exceptions and report them with ShowError instead of passing
 * them on.
 */
using Ragnarok;
using Ragnarok.Forms.Input;
using Ragnarok.Forms.Controls;
using Ragnarok.Forms;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Ragnarok.Utility.AssemblyUtility;
using System.Diagnostics;
using System.IO;
using WhaleLibrary.Usi;
using WhaleLibrary.Usi.Engine;
using WhaleLibrary.ViewModel;
using WhaleLibrary.File;
using WhaleLibrary.View.Dialog;
using Ragnarok.Forms.Utility;
using System.Linq;
using WhaleLibrary.Model;
using WhaleLibrary.Core;

namespace WhaleLibrary.Command
{
    /// <summary>about Whale !</summary>
    public static class LibCommands
    {
        /// <summary>
        /// Raised by CanExecuteCommandBase so that other code can decide whether a command is
        /// available. A subscriber must set e.CanExecute to true, because the event arrives with it
        /// already set to false.
        /// </summary>
        public static event EventHandler<CanExecuteRelayEventArgs>? QueryCommand;

        /// <summary>
        /// Shared CanExecute handler. CanExecuteSaveFile, CanExecuteUndo, CanExecuteRedo and
        /// CanExecuteMoveStop call it first and then narrow its result with their own conditions.
        /// </summary>
        private static void CanExecuteCommandBase(object sender, CanExecuteRelayEventArgs e)
        {
            // 各VM側で処理せずにビューで定義するメソッドもあるので、デフォルトで false にしておく。
            e.CanExecute = false;

            // Runs after the reset, so the base result is whatever the subscribers leave in
            // e.CanExecute.
            QueryCommand.RaiseEvent(sender, e);
        }

        /// <summary>
        /// Created without a CanExecute handler, so its availability does not depend on
        /// QueryCommand, unlike the commands wired to CanExecuteCommandBase.
        /// </summary>
        public static readonly RelayCommand OpenVersionDialog
          = new RelayCommand(ExecuteOpenVersionDialog);

        private static void ExecuteOpenVersionDialog(object sender, ExecutedRelayEventArgs e)
        {
            try
            {
                // The accessor is built from the entry assembly's file location. The
                // null-forgiving operator assumes an entry assembly exists; if that fails, the
                // exception is reported by the catch below.
                using var form = new VersionForm
                {
                    AssemblyAccessor = new AssemblyAccessor(
                        Assembly.GetEntryAssembly()!.Location, disposeNeeded: false),
                };
                // Centering on the mouse comes first and the display adjustment second, so the
                // adjustment can pull back a form that centering pushed past the screen edge.
                form.SetCenterMouse();
                form.AdjustInDisplay();
                form.ShowDialog(TheWhale.MainWindow);
            }
            catch (Exception ex)
            {
                // Failures are shown to the user and not rethrown, so the command caller never
                // sees them.
                ex.ShowError("バージョン表示に失敗しました(￣ω￣;)");
                return;
            }
        }

        /// <summary>エンジンへの接続設定ダイアログを開くコマンド</summary>
        public static readonly ICommand OpenEngineConnectDialog
          = new RelayCommand(ExecuteOpenEngineConnectDialog, CanExecuteOpenEngineConnectDialog);

        /// <summary>
        /// Edits the connection data of the UsiEngineData passed as the command parameter. The
        /// dialog starts from the current ConnectData, and the result is written back only when the
        /// user confirms with OK. Cancel leaves the engine data as it was.
        /// </summary>
        private static void ExecuteOpenEngineConnectDialog(object sender, ExecutedRelayEventArgs e)
        {
            try
            {
                // A parameter of another type gives null here, and the dialog then opens with null
                // connection data.
                var engineData = e.Parameter as UsiEngineData;
                using var dialog = new EngineConnectDialog(engineData?.ConnectData);
                dialog.SetCenterMouse();
                dialog.AdjustInDisplay();
                // ShowDialog is modal, so the write-back runs only after the dialog has closed,
                // and only for the OK result.
                if (dialog.ShowDialog(TheWhale.MainWindow) == DialogResult.OK)
                    engineData!.ConnectData = dialog.ConnectData;
                return;
            }
            catch (Exception ex)
            {
                ex.ShowError("エンジン起動設定ダイアログの表示に失敗しました(￣ω￣;)");
                return;
            }
        }
        /// <summary>
        /// Enables the dialog whenever any parameter is supplied. Its type is not checked here;
        /// only the cast in the Execute handler looks at it.
        /// </summary>
        private static void CanExecuteOpenEngineConnectDialog(object sender, CanExecuteRelayEventArgs e)
        {
            // 接続情報が渡されず開いた場合は模様だけを表示するため、起動情報は空となる。
            // ただし、このメソッドで有効とするためには接続情報は必須となる。
            e.CanExecute = e.Parameter != null;
        }

        /// <summary>コンピューターエンジン設定ダイアログを開くコマンド</summary>
        public static readonly ICommand OpenEngineSettingDialog
          = new RelayCommand(ExecuteOpenEngineSettingDialog, CanExecuteOpenEngineSettingDialog);

        /// <summary>
        /// Opens the settings dialog for the UsiEngine given as the parameter. A missing or wrongly
        /// typed parameter throws before the try block, so that ArgumentException reaches the
        /// command caller instead of going through ShowError.
        /// </summary>
        private static void ExecuteOpenEngineSettingDialog(object sender, ExecutedRelayEventArgs e)
        {
            var engine = e.Parameter as UsiEngine
                ?? throw new ArgumentException("コマンドパラメータが不正です。");

            try
            {
                // Initialize is called before the dialog is shown, so the dialog opens on this
                // engine. The ShowDialog result is discarded, so nothing here depends on OK or
                // Cancel.
                using (var dialog = new EngineSettingDialog())
                {
                    dialog.Initialize(engine);
                    dialog.SetCenterMouse();
                    dialog.AdjustInDisplay();
                    _ = dialog.ShowDialog(TheWhale.MainWindow);
                }
            }
            catch (Exception ex)
            {
                ex.ShowError("エンジン設定ダイアログの表示に失敗しました(￣ω￣;)");
                return;
            }
        }
        /// <summary>
        /// Enables the command only when the parameter is a UsiComputerEngine. QueryCommand is not
        /// consulted, so subscribers cannot disable this command.
        /// </summary>
        private static void CanExecuteOpenEngineSettingDialog(object sender, CanExecuteRelayEventArgs e)
        {
            if (e.Parameter is not UsiComputerEngine)
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>エンジン一覧ダイアログを開くコマンド</summary>
        public static readonly ICommand OpenEngineListDialog
          = new RelayCommand(ExecuteOpenEngineListDialog, CanExecuteCommandBase);
        /// <summary>
        /// Opens the engine list dialog modally over the main window. The command parameter is not
        /// used.
        /// </summary>
        private static void ExecuteOpenEngineListDialog(object sender, ExecutedRelayEventArgs e)
        {
            try
            {
                using var dialog = new EngineListDialog();
                dialog.SetCenterMouse();
                dialog.AdjustInDisplay();
                dialog.ShowDialog(TheWhale.MainWindow);
            }
            catch (Exception ex)
            {
                ex.ShowError("エンジン一覧ダイアログの表示に失敗しました(￣ω￣;)");
                return;
            }
        }

        /// <summary>棋譜を初期局面に戻すコマンド</summary>
        public static readonly ICommand InitKifu
          = new RelayCommand(ExecuteInitKifu, CanExecuteCommandBase);

        /// <summary>
        /// Resets the record to a new Board. AskForSave runs first, so choosing Cancel, or backing
        /// out of the Save As it offers, leaves the current record in place.
        /// </summary>
        private static void ExecuteInitKifu(object sender, ExecutedRelayEventArgs e)
        {
            try
            {
                // 必要なら保存を求める
                if (!AskForSave())
                    return;
                // NodeTreeRoot を空の局面で総入れ替えする
                TheWhale.NodeTree.SetRootBoard(new Board());
            }
            catch (Exception ex)
            {
                ex.ShowError("棋譜の初期化に失敗しました(￣ω￣;)");
                return;
            }
        }


        /// <summary>現在の局面の駒台、駒箱、駒の位置情報を入れ替えるコマンド</summary>
        public static readonly ICommand FlipBoardPieces
          = new RelayCommand(ExecuteFlipBoardPieces, CanExecuteCommandBase);

        /// <summary>
        /// Replaces the root with a copy of the displayed board whose pieces are swapped between
        /// the sides. Unlike InitKifu, this does not call AskForSave before replacing the record.
        /// </summary>
        private static void ExecuteFlipBoardPieces(object sender, ExecutedRelayEventArgs e)
        {
            try
            {
                // 先後反転した局面を用意し…
                var newBoard = TheWhale.NodeTree.ViewBoard.FlipPieces();
                // NodeTreeRoot をを用意した局面で総入れ替えする
                TheWhale.NodeTree.SetRootBoard(newBoard);
            }
            catch (Exception ex)
            {
                ex.ShowError("先後反転に失敗しました (T∇T)");
                return;
            }
        }

        /// <summary>現在の局面の手番のみを入れ替えるコマンド</summary>
        public static readonly ICommand FlipTurn
          = new RelayCommand(ExecuteFlipTurn, CanExecuteCommandBase);

        /// <summary>
        /// Follows the same replace-the-root flow as FlipBoardPieces, but only the side to move
        /// changes. keepViewEditState is true here, while KomaBoxPieceToWhiteHandBox clones with
        /// false.
        /// </summary>
        private static void ExecuteFlipTurn(object sender, ExecutedRelayEventArgs e)
        {
            try
            {
                // 新規局面は現在の盤面を複製して用意し、手番だけ入れ替える
                var newBoard = TheWhale.NodeTree.ViewBoard.Clone(keepViewEditState: true);
                // Only the clone is changed, so the displayed ViewBoard stays as it was until
                // SetRootBoard installs the new board.
                newBoard.Turn = newBoard.Turn.Flip();
                // NodeTreeRoot をを用意した局面で総入れ替えする
                TheWhale.NodeTree.SetRootBoard(newBoard);
            }
            catch (Exception ex)
            {
                ex.ShowError("手番の変更に失敗しました (T∇T)");
                return;
            }
        }

        /// <summary>規定の局面を設定するコマンド</summary>
        public static readonly ICommand SetBoard
          = new RelayCommand(ExecuteSetBoard, CanExecuteCommandBase);
        /// <summary>
        /// Lets the fixed-position commands reuse SetBoard by running it through CommandUtil with a
        /// BoardType parameter. The position is then set by ExecuteSetBoard, with that method's
        /// error handling.
        /// </summary>
        private static void CallSetBoard(BoardType type)
        {
            CommandUtil.ExecuteCommand(SetBoard, type);
        }
        private static void ExecuteSetBoard(object sender, ExecutedRelayEventArgs e)
        {
            try
            {
                // The parameter must be a boxed BoardType. Null or any other type makes the cast
                // throw, and the catch below reports that as a failure to set the position.
                var type = (BoardType)e.Parameter!;
                TheWhale.NodeTree.SetRootBoard(type.ToBoard());
            }
            catch (Exception ex)
            {
                ex.ShowError("局面の設定に失敗しました (T∇T)");
                return;
            }
        }

        /// <summary>
        /// Shortcut that runs SetBoard with BoardType.NoHandicap. Like SetBoard, it does not ask
        /// for a save before replacing the root.
        /// </summary>
        public static readonly ICommand SetNoHandicapBoard
          = new RelayCommand((sender, e) => CallSetBoard(BoardType.NoHandicap), CanExecuteCommandBase);

        /// <summary>詰将棋初期局面を設定するコマンド</summary>
        public static readonly ICommand SetProblemBoard
          = new RelayCommand(ExecuteSetProblemBoard, CanExecuteCommandBase);

        /// <summary>
        /// Builds a board with no pieces, places only the White king at the square the indexer
        /// addresses as [5, 1], and gives White every other raw piece type in hand. Black gets
        /// nothing in hand. The root is replaced without a save prompt.
        /// </summary>
        private static void ExecuteSetProblemBoard(object sender, ExecutedRelayEventArgs e)
        {
            try
            {
                // 通常局面に白玉だけある局面を用意する…
                var board = new Board(withInitPos: false);
                board[5, 1] = Piece.WhiteKing;

                // 後手は持ち駒がすべてあるとする
                foreach (var piece in PieceUtil.RawTypes(Colour.White).Where((f) => f != Piece.WhiteKing))
                {
                    // The hand count is set, not added, to GetMaxPieceCount for each type. The
                    // king is filtered out of the loop, so it appears only on the board.
                    board.SetHand(piece, Board.GetMaxPieceCount(piece));
                }

                // NodeTreeRoot を用意した局面で総入れ替えする
                TheWhale.NodeTree.SetRootBoard(board);
            }
            catch (Exception ex)
            {
                ex.ShowError("詰将棋初期局面への設定に失敗しました (T∇T)");
                return;
            }
        }

        /// <summary>全ての駒を駒箱へ移動する</summary>
        public static readonly ICommand AllPieceToKomaBox
          = new RelayCommand(ExecuteAllPieceToKomaBox, CanExecuteCommandBase);

        /// <summary>
        /// Per this command's summary, a board created with withInitPos false has every piece in
        /// the box. The root is replaced without calling AskForSave.
        /// </summary>
        private static void ExecuteAllPieceToKomaBox(object sender, ExecutedRelayEventArgs e)
        {
            try
            {
                // 駒を配置しない局面を用意し…
                var newBoard = new Board(withInitPos: false);
                // NodeTreeRoot をを用意した局面で総入れ替えする
                TheWhale.NodeTree.SetRootBoard(newBoard);
            }
            catch (Exception ex)
            {
                ex.ShowError("すべての駒を駒箱へ移動できませんでした (T∇T)");
                return;
            }
        }

        /// <summary>駒箱にある駒を後手の駒台に移動移動する</summary>
        public static readonly ICommand KomaBoxPieceToWhiteHandBox
          = new RelayCommand(ExecuteKomaBoxPieceToWhiteHandBox, CanExecuteCommandBase);

        /// <summary>
        /// Moves box pieces into White's hand on a copy of the displayed board. For each non-king
        /// type, the new hand count is the old count plus the box count. For example, White holding
        /// 2 of a type with 16 of it in the box ends with 18. The king type is skipped, so a king
        /// in the box stays there.
        /// </summary>
        private static void ExecuteKomaBoxPieceToWhiteHandBox(object sender, ExecutedRelayEventArgs e)
        {
            try
            {
                // 新規局面は現在局面を複製して用意し…
                var board = TheWhale.NodeTree.ViewBoard.Clone(keepViewEditState: false);
                // 後手の持ち駒のみ、駒箱から移動した分を持ち駒に足し算する
                foreach (var piece in PieceUtil.RawTypes(Colour.White).Where((f) => f != Piece.WhiteKing))
                {
                    // もともと値があって駒箱から足し算するか、駒が存在しなくて駒箱の値をそのまま設定する
                    board.SetHand(piece, board.GetHand(piece) + board.GetLeavePieceCount(piece));
                }

                // NodeTreeRoot をを用意した局面で総入れ替えする
                TheWhale.NodeTree.SetRootBoard(board);
            }
            catch (Exception ex)
            {
                ex.ShowError("駒箱の駒を後手の駒台に移動できませんでした (T∇T)");
                return;
            }
        }

        /// <summary>
        /// 必要に応じて保存確認する。<br/>
        /// 初期化する前に呼び出すこと。
        /// </summary>
        /// <returns></returns>
        public static bool AskForSave()
        {
            // Treats a record with no moves from the root as unchanged. A set-up position, even an
            // edited one, is therefore replaced without a prompt. A true result means the caller
            // may discard the current record.
            if (!TheWhale.NodeTree.RootNode.Children.Any())
                return true;  // 着手がないので問い合わせ不要

            // Yes saves, No proceeds without saving, and Cancel aborts. The return value is false
            // for Cancel, and for Yes when the record was not saved.
            var result = MessageBox.Show(
                TheWhale.MainWindow,
                "棋譜が変更されていますが、保存しますか？",
                "保存確認",
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (result == DialogResult.Yes)
            {
                // Save As runs with its own dialog and error handling. If the user cancels that
                // file dialog or the save fails, the caller keeps the record.
                return SaveAsFile.CanExecute(null) && ExecuteSaveAsFile(null!, null!);
            }

            return result != DialogResult.Cancel;
        }

        /// <summary>棋譜ファイルを読み込む</summary>
        public static void LoadKifu(string filePath, bool askForSave = true)
        {
            // An empty path throws ArgumentNullException, just as null does. Neither this
            // exception nor a KifuReader failure is caught here, so both reach the caller;
            // ExecuteLoadFile catches them.
            if (string.IsNullOrEmpty(filePath)) throw new ArgumentNullException(nameof(filePath));

            // The file is parsed completely before SetTree touches the open record, so a parse
            // failure leaves the current record unchanged.
            var tree = KifuReader.Load(filePath);
            // SetTree clears RepresentFilePath when resetRepresentationPath is true. The path is
            // therefore assigned afterwards, and only when the tree was set, which makes the loaded
            // file the overwrite target. The order must stay this way.
            if (SetTree(tree, askForSave, resetRepresentationPath: true))
                TheWhale.MainViewModel.RepresentFilePath = filePath;
        }
        /// <summary>棋譜ファイルを文字列から読み込む</summary>
        public static void LoadFromKifu(string text, bool askForSave = true)
        {
            // Unlike LoadKifu, this catches and shows parse errors itself. It also ignores
            // SetTree's result, so the caller cannot tell whether the text was loaded. Empty text
            // is not rejected here; it goes to KifuReader.LoadFrom.
            if (text is null) throw new ArgumentNullException(nameof(text));
            var vm = TheWhale.MainViewModel;
            try
            {
                vm.SetBusy(true);
                // 返還に失敗する可能性がる処理から実施する
                var tree = KifuReader.LoadFrom(text);
                // resetRepresentationPath is true, so text loaded this way has no file to
                // overwrite, and overwrite Save is disabled until Save As.
                SetTree(tree, askForSave, resetRepresentationPath: true);
            }
            catch (Exception ex)
            {
                ex.ShowError("棋譜ファイルの読み込みに失敗しました(￣ω￣;)");
                return;
            }
            finally
            {
                vm.SetBusy(false);
            }
        }

        /// <summary>引数のツリーを現在開いている棋譜とする</summary>
        public static bool SetTree(MoveNodeTree newTree, bool askForSave=true, bool resetRepresentationPath = true)
        {
            // Returns true when the new tree is installed, and false when the save prompt is
            // cancelled or installing it throws. The existing TheWhale.NodeTree object is kept,
            // and its header and root node are overwritten from newTree. Code holding a reference
            // to that tree therefore sees the new record.
            if (newTree is null) throw new ArgumentNullException(nameof(newTree));

            // 認識している棋譜に変更がある場合のみ確認する
            if (askForSave && !AskForSave())
                return false;

            // Within this method, the save prompt comes before SetBusy(true). If the user cancels,
            // the busy flag is never touched.
            var vm = TheWhale.MainViewModel;
            try
            {
                vm.SetBusy(true);
                // 返還に失敗する可能性がる処理から実施する
                var oldTree = TheWhale.NodeTree;
                // ヘッダーの情報を上書きコピーする
                oldTree.Header.Overwrite(newTree.Header);

                // ルートノードを一旦解除する
                // → 棋譜ファイルに含まれる棋譜ツリーを構築する
                oldTree.SetRootNode(newTree.RootNode);

                // 設定により、読み込み後は最後の局面を表示しておく
                if (TheWhale.Settings.KI_ShowLastBoardAfterLoadingKifu)
                    oldTree.SetCurrNode(oldTree.VisitSelectedNodes().Last());

                // When resetRepresentationPath is true the record is treated as new, so overwrite
                // Save stays disabled until a path is set again.
                if (resetRepresentationPath)
                {
                    vm.RepresentFilePath = null;  // 新規作成扱い
                }
            }
            catch (Exception ex)
            {
                ex.ShowError("棋譜ファイルの読み込みに失敗しました(￣ω￣;)");
                return false;
            }
            finally
            {
                vm.SetBusy(false);
            }
            return true;
        }

        /// <summary>棋譜ファイルを出力する</summary>
        public static bool SaveKifu(string filePath)
        {
            // The format is chosen from the file path. The file is then opened with Shift JIS
            // encoding and any existing contents are replaced. Exceptions from GetFormat or from
            // opening the file are not caught here; ExecuteSaveFile and ExecuteSaveAsFile catch
            // them.
            var format = KifuWriter.GetFormat(filePath);

            using var sw = new StreamWriter(filePath, append: false, Util.SJisEncoding);
            // SaveKifu(TextWriter, ...) catches and shows its own errors; the path is set only when
            // writing succeeded.
            if (!SaveKifu(sw, format))
                return false;
            TheWhale.MainViewModel.RepresentFilePath = filePath;
            return true;
        }

        /// <summary>指定に応じてコメントや読み筋を取り除いた棋譜データを用意する</summary>
        private static MoveNodeTree RemoveNodeInfo(MoveNodeTree? tree, bool removeComment, bool removePvList)
        {
            // When nothing is to be removed, the same tree object is returned and the live tree is
            // written directly. Otherwise the work is done on a clone.
            if (!removeComment && !removePvList)
                return tree!;

            // ひとまずノードの情報を全てクリアする
            var emptyData = new MoveNodeData(
                elapsedTime: null, timeStamp: null, isHuman: null,
                commentList: null, pvInfoList: null)
            {
                CommentList = removeComment ? new List<string>() : null,
                PVInfoList = removePvList ? new List<PVInfo>() : null,
            };

            // Working on a clone keeps the comments and PV lists in the open record after the file
            // is written. emptyData holds an empty list only for each kind being removed, and one
            // instance is reused for every matching node.
            var newTree = tree!.Clone();
            foreach (var node in newTree.VisitNodes())
            {
                // A node qualifies only if it holds something of a kind being removed. For
                // example, with only removePvList set, a node that has comments but no PV entries
                // is skipped.
                if ((removeComment && node.CommentList.Any())
                 || (removePvList && node.PVInfoList.Any()))
                {

                    newTree.OverwriteData(node, emptyData);
                }
            }

            return newTree;
        }

        /// <summary>棋譜ファイルを出力する</summary>
        public static bool SaveKifu(TextWriter writer, KifuFormat format)
        {
            // Removes comments and PV lists according to KI_IncludeKifuComment and
            // KI_IncludeKifuReport, then writes in the given format. Any exception is reported
            // through ShowError and returned as false. This overload does not change
            // RepresentFilePath; the path overload does that.
            if (writer is null) throw new ArgumentNullException(nameof(writer));

            var vm = TheWhale.MainViewModel;
            try
            {
                vm.SetBusy(true);
                // 返還に失敗する可能性がる処理から実施する
                var dump
                    = RemoveNodeInfo(TheWhale.NodeTree,
                                     removeComment: !TheWhale.Settings.KI_IncludeKifuComment,
                                     removePvList: !TheWhale.Settings.KI_IncludeKifuReport);

                // The writer is neither flushed nor disposed here. The caller owns it, and the
                // callers' using declarations dispose it, which for the file overload also flushes
                // it.
                KifuWriter.Save(writer, dump, format);
            }
            catch (Exception ex)
            {
                ex.ShowError("棋譜ファイルの出力に失敗しました(￣ω￣;)");
                return false;
            }
            finally
            {
                vm.SetBusy(false);
            }
            return true;
        }

        /// <summary>
        /// Null or empty text clears the clipboard instead of going to Clipboard.SetText, which
        /// rejects such values.
        /// </summary>
        public static void SetClipboardText(string? text)
        {
            // 空文字や null が指定される場合はクリアする
            if (string.IsNullOrEmpty(text))
            {
                Clipboard.Clear();
                return;
            }

            Clipboard.SetText(text);
        }

        /// <summary>棋譜ファイルを初期化する(新規作成する)</summary>
        public static readonly ICommand NewFile
          = new RelayCommand(ExecuteNewFile, CanExecuteCommandBase);

        /// <summary>
        /// Starts a new record whose header has default player names. The Header initializer sets
        /// entries on the tree's existing header instead of replacing it. SetTree runs with its
        /// defaults, so it asks for a save and clears RepresentFilePath.
        /// </summary>
        private static void ExecuteNewFile(object sender, ExecutedRelayEventArgs e)
        {
            try
            {
                SetTree(new MoveNodeTree()
                {
                    Header = { ["BlackName"] = "先手", ["WhiteName"] = "後手" }
                });
            }
            catch (Exception ex)
            {
                ex.ShowError("棋譜の新規作成に失敗しました。(￣ω￣;)");
                return;
            }
        }

        /// <summary>棋譜ファイルを開く</summary>
        public static readonly ICommand LoadFile
          = new RelayCommand(ExecuteLoadFile, CanExecuteCommandBase);

        /// <summary>
        /// The save prompt runs before the file dialog, and LoadKifu is told not to ask again, so
        /// the user is asked once. If the file dialog is then cancelled, the current record stays
        /// open even after the user chose No.
        /// </summary>
        private static void ExecuteLoadFile(object sender, ExecutedRelayEventArgs e)
        {
            if (!AskForSave())
                return;

            try
            {
                // RestoreDirectory is false, so the dialog may leave the process's current
                // directory set to the chosen folder.
                using var ofn = new OpenFileDialog
                {
                    DefaultExt = ".kif",
                    Title = "棋譜ファイルの選択",
                    Multiselect = false,
                    RestoreDirectory = false,
                    Filter = "Kif Files(*.kif,*.ki,*.csa)"
                           + "|*.kif;*.ki2;*.csa"
                           + "|All files (*.*)|*.*",
                    FilterIndex = 0,
                    DereferenceLinks = false,
                };
                if (ofn.ShowDialog() != DialogResult.OK)
                    return;

                // Any failure from LoadKifu is caught below. Because LoadKifu assigns the path
                // only after a successful SetTree, a failed load leaves RepresentFilePath
                // unchanged.
                LoadKifu(ofn.FileName, askForSave: false);
            }
            catch (Exception ex)
            {
                ex.ShowError("棋譜ファイルの読み込みに失敗しました。(￣ω￣;)");
                return;
            }
        }

        /// <summary>棋譜ファイルを上書き保存する</summary>
        public static readonly ICommand SaveFile
          = new RelayCommand(ExecuteSaveFile, CanExecuteSaveFile);

        /// <summary>
        /// Overwrite Save needs both the base check and a stored path. The path test can only turn
        /// the result off, so QueryCommand cannot enable Save for a record that has no path.
        /// </summary>
        private static void CanExecuteSaveFile(object sender, CanExecuteRelayEventArgs e)
        {
            CanExecuteCommandBase(sender, e);

            // パスが設定されているなら上書き保存を行える
            var vm = TheWhale.MainViewModel;
            if (string.IsNullOrEmpty(vm.RepresentFilePath))
                e.CanExecute = false;
        }

        /// <summary>
        /// SaveKifu's false return is ignored here because write errors are already reported inside
        /// it. This catch handles exceptions thrown before writing, such as failing to open the
        /// file.
        /// </summary>
        private static void ExecuteSaveFile(object sender, ExecutedRelayEventArgs e)
        {
            try
            {
                SaveKifu(TheWhale.MainViewModel.RepresentFilePath!);
            }
            catch (Exception ex)
            {
                ex.ShowError("棋譜ファイルの保存に失敗しました(￣ω￣;)");
                return;
            }
        }

        /// <summary>棋譜ファイルを名前を付けて保存する</summary>
        public static readonly ICommand SaveAsFile
          = new RelayCommand((sender, e) => ExecuteSaveAsFile(sender, e), CanExecuteCommandBase);

        /// <summary>
        /// Returns true only when the user picked a file and SaveKifu wrote it; cancelling and
        /// errors return false. AskForSave uses this value, while the SaveAsFile command discards
        /// it through its lambda. sender and e are not read, which is why AskForSave can pass null
        /// for both.
        /// </summary>
        private static bool ExecuteSaveAsFile(object sender, ExecutedRelayEventArgs e)
        {
            try
            {
                // OverwritePrompt asks before replacing an existing file, and AddExtension appends
                // an extension when the user types none.
                using var sfd = new SaveFileDialog
                {
                    AddExtension = true,
                    CheckFileExists=false,
                    OverwritePrompt=true,
                    CreatePrompt=false, // ファイルが存在しないのは、棋譜 or 空のどちらも保存するから
                    Title = "棋譜ファイルの選択",
                    RestoreDirectory = false,
                    Filter = "Kif Files(*.kif,*.ki2,*.csa)"
                           + "|*.kif;*.ki2;*.csa"
                           + "|All files (*.*)|*.*",
                    FilterIndex = 0,
                    DereferenceLinks = false,
                };
                if (sfd.ShowDialog() != DialogResult.OK)
                    return false;

                // KifuWriter.GetFormat derives the output format from this chosen file name. On
                // success the name becomes RepresentFilePath, which enables overwrite Save.
                return SaveKifu(sfd.FileName);
            }
            catch (Exception ex)
            {
                ex.ShowError("棋譜ファイルの保存に失敗しました(￣ω￣;)");
                return false;
            }
        }

        /// <summary>棋譜を kif 形式でコピーする</summary>
        public static readonly ICommand CopyKifuAsKif
          = new RelayCommand(ExecuteCopyKifuAsKif, CanExecuteCommandBase);
        private static void ExecuteCopyKifuAsKif(object sender, ExecutedRelayEventArgs e)
        {
            // This does not catch errors itself. SaveKifu shows its own write errors, and on
            // failure the clipboard is left as it was.
            using var sw = new StringWriter();
            if (SaveKifu(sw, KifuFormat.Kif))
                SetClipboardText(sw.ToString());
        }

        /// <summary>棋譜を ki2 形式でコピーする</summary>
        public static readonly ICommand CopyKifuAsKi2
          = new RelayCommand(ExecuteCopyKifuAsKi2, CanExecuteCommandBase);

        /// <summary>
        /// Same flow as the kif copy, with ki2 output. The csa copy below differs only in format.
        /// </summary>
        private static void ExecuteCopyKifuAsKi2(object sender, ExecutedRelayEventArgs e)
        {
            using var sw = new StringWriter();
            if (SaveKifu(sw, KifuFormat.Ki2))
                SetClipboardText(sw.ToString());
        }

        /// <summary>棋譜を csa 形式でコピーする</summary>
        public static readonly ICommand CopyKifuAsCsa
          = new RelayCommand(ExecuteCopyKifuAsCsa, CanExecuteCommandBase);

        private static void ExecuteCopyKifuAsCsa(object sender, ExecutedRelayEventArgs e)
        {
            using var sw = new StringWriter();
            if (SaveKifu(sw, KifuFormat.Csa))
                SetClipboardText(sw.ToString());
        }

        /// <summary>局面を kif 形式でコピーする</summary>
        public static readonly ICommand CopyBoardAsKif
          = new RelayCommand(ExecuteCopyBoardAsKif, CanExecuteCommandBase);

        /// <summary>
        /// Copies only the current position, taken from NodeTree.Board, as BOD text. The
        /// board-editing commands, by contrast, start from ViewBoard.
        /// </summary>
        private static void ExecuteCopyBoardAsKif(object sender, ExecutedRelayEventArgs e)
        {
            try
            {
                SetClipboardText(TheWhale.NodeTree.Board.ToBod());
            }
            catch (Exception ex)
            {
                ex.ShowError("局面の出力に失敗しました(￣ω￣;)");
                return;
            }
        }

        /// <summary>局面を csa 形式でコピーする</summary>
        public static readonly ICommand CopyBoardAsCsa
          = new RelayCommand(ExecuteCopyBoardAsCsa, CanExecuteCommandBase);

        /// <summary>
        /// Same as the kif position copy, but in CSA position format.
        /// </summary>
        private static void ExecuteCopyBoardAsCsa(object sender, ExecutedRelayEventArgs e)
        {
            try
            {
                SetClipboardText(TheWhale.NodeTree.Board.ToCsa());
            }
            catch (Exception ex)
            {
                ex.ShowError("局面の出力に失敗しました(￣ω￣;)");
                return;
            }
        }

        /// <summary>棋譜を貼り付ける</summary>
        public static readonly ICommand PasteKifu
          = new RelayCommand(ExecutePasteKifu, CanExecuteCommandBase);

        /// <summary>
        /// Reads the clipboard as Unicode text. An empty clipboard gives an empty string, which is
        /// passed to LoadFromKifu, and parse errors are shown there.
        /// </summary>
        private static void ExecutePasteKifu(object sender, ExecutedRelayEventArgs e)
        {
            LoadFromKifu(Clipboard.GetText(TextDataFormat.UnicodeText));

        }

        /// <summary>画面表示の向きを入れ替える</summary>
        public static readonly ICommand FlipViewSide
          = new RelayCommand(ExecuteFlipViewSide, CanExecuteCommandBase);

        /// <summary>
        /// Only the view model's display orientation changes; the board and the record are
        /// untouched.
        /// </summary>
        private static void ExecuteFlipViewSide(object sender, ExecutedRelayEventArgs e)
        {
            try
            {
                var oldSide = TheWhale.MainViewModel.ViewSide;
                TheWhale.MainViewModel.ViewSide = oldSide.Flip();
            }
            catch (Exception ex)
            {
                ex.ShowError("盤面の反転に失敗しました(￣ω￣;)");
                return;
            }
        }

        #region 局面の変更系

        public static readonly ICommand ToggleAutoPlay
          = new RelayCommand((_, __) => { }, CanExecuteCommandBase);

        public static readonly ICommand ToggleMoveArrow
          = new RelayCommand((_, __) => { }, CanExecuteCommandBase);

        #endregion

        #region リドゥ、アンドゥ系

        /// <summary>
        /// Move navigation is allowed only in Play edit mode, while the GUI may make moves, no auto
        /// play is running, and the tree itself can undo. The Execute handlers test this again, so
        /// running a navigation command while it is disabled does nothing.
        /// </summary>
        private static bool CanUndo
          => TheWhale.MainViewModel.EditMode == EditMode.Play
          && TheWhale.MainViewModel.CanMakeMoveByGui
          && !TheWhale.AutoPlayManager.IsPlaying
          && TheWhale.NodeTree.CanUndo;

        private static bool CanRedo
          => TheWhale.MainViewModel.EditMode == EditMode.Play
          && TheWhale.MainViewModel.CanMakeMoveByGui
          && !TheWhale.AutoPlayManager.IsPlaying
          && TheWhale.NodeTree.CanRedo;

        /// <summary>
        /// The base result is combined with CanUndo by AND, so QueryCommand can disable undo but
        /// cannot enable it when CanUndo is false.
        /// </summary>
        private static void CanExecuteUndo(object sender, CanExecuteRelayEventArgs e)
        {
            CanExecuteCommandBase(sender, e);
            e.CanExecute &= CanUndo;
        }

        private static void CanExecuteRedo(object sender, CanExecuteRelayEventArgs e)
        {
            CanExecuteCommandBase(sender, e);
            e.CanExecute &= CanRedo;
        }

        /// <summary>棋譜の最初の局面へ移動するコマンド</summary>
        public static readonly ICommand GotoFirstState
          = new RelayCommand(ExecuteGotoFirstState, CanExecuteUndo);

        /// <summary>
        /// Index 0 of the node list is the first position; GotoLastState uses NodeListCount - 1 for
        /// the last one.
        /// </summary>
        private static void ExecuteGotoFirstState(object sender, ExecutedRelayEventArgs e)
        {
            // アンドゥ可能なら先頭局面を表示する
            if (!CanUndo) return;
            TheWhale.NodeTree.SetNodeListIndex(0);
        }

        /// <summary>棋譜の最後の局面へ移動するコマンド</summary>
        public static readonly ICommand GotoLastState
          = new RelayCommand(ExecuteGotoLastState, CanExecuteRedo);

        private static void ExecuteGotoLastState(object sender, ExecutedRelayEventArgs e)
        {
            // リドゥ可能なら末尾局面を表示する
            if (!CanRedo) return;

            var tree = TheWhale.NodeTree;
            // For example, with a node list of 5 entries this selects index 4.
            tree.SetNodeListIndex(tree.NodeListCount - 1);
        }

        /// <summary>局面 1 戻すコマンド</summary>
        public static readonly ICommand MoveUndo
          = new RelayCommand(ExecuteMoveUndo, CanExecuteUndo);

        private static void ExecuteMoveUndo(object sender, ExecutedRelayEventArgs e)
        {
            // アンドゥ可能なら局面 1 戻す
            if (!CanUndo) return;

            TheWhale.NodeTree.Undo();
        }

        /// <summary>局面 1 進めるコマンド</summary>
        public static readonly ICommand MoveRedo
          = new RelayCommand(ExecuteMoveRedo, CanExecuteRedo);

        private static void ExecuteMoveRedo(object sender, ExecutedRelayEventArgs e)
        {
            // リドゥ可能なら局面 1 進める
            if (!CanRedo) return;

            // 子ノードが 1 個なら redo して次の局面になる
            TheWhale.NodeTree.Redo();
        }

        /// <summary>局面を戻し続けるコマンド</summary>
        public static readonly ICommand MoveUndoContinue
          = new RelayCommand(ExecuteMoveUndoContinue, CanExecuteUndo);
        /// <summary>
        /// Navigation is handed to AutoPlayManager instead of undoing in a loop here. While it
        /// reports IsPlaying, CanUndo and CanRedo are false, so the navigation commands are
        /// disabled and MoveStop becomes available.
        /// </summary>
        private static void ExecuteMoveUndoContinue(object sender, ExecutedRelayEventArgs e)
        {
            // アンドゥ可能なら局面を戻し続ける
            if (!CanUndo) return;

            // 無制限に 1 手ずつ戻し続ける
            var ap = AutoPlay.CreateForUndo(TheWhale.NodeTree.Board, maxMoveCount: -1);
            TheWhale.AutoPlayManager.AddAutoPlay(ap);
        }

        /// <summary>局面を進め続けるコマンド</summary>
        public static readonly ICommand MoveRedoContinue
          = new RelayCommand(ExecuteMoveRedoContinue, CanExecuteRedo);
        private static void ExecuteMoveRedoContinue(object sender, ExecutedRelayEventArgs e)
        {
            // リドゥ . 可能なら局面を進め続ける
            if (!CanRedo) return;

            var tree = TheWhale.NodeTree;
            // This exception is not caught in this method, so it reaches the command caller.
            if (tree.CurrNode == null)
            {
                // CanRedo で弾いてるので何もないという事は無いはず
                throw new WhaleLibraryException(
                    $"リドゥするのに適切な局面が存在しません。");
            }

            // 子の数だけ繰り返し進める
            var ap = AutoPlay.CreateForRedo(tree.Board, maxMoveCount: -1);
            TheWhale.AutoPlayManager.AddAutoPlay(ap);
        }

        /// <summary>局面の自動再生を停止するコマンド</summary>
        public static readonly ICommand MoveStop
          = new RelayCommand(ExecuteMoveStop, CanExecuteMoveStop);

        /// <summary>
        /// Stops the running auto play. It is enabled only while one is playing and the GUI may
        /// make moves.
        /// </summary>
        private static void ExecuteMoveStop(object sender, ExecutedRelayEventArgs e)
        {
            TheWhale.AutoPlayManager.StopAutoPlay();
        }
        private static void CanExecuteMoveStop(object sender, CanExecuteRelayEventArgs e)
        {
            CanExecuteCommandBase(sender, e);
            // Combined with the base result by AND, like the undo and redo checks.
            e.CanExecute &= TheWhale.MainViewModel.CanMakeMoveByGui && TheWhale.AutoPlayManager.IsPlaying;
        }


        #endregion



        /// <summary>ログファイルを表示するコマンド</summary>
        public static readonly RelayCommand OpenLog
          = new RelayCommand((_, e) => ExecuteOpenLog("log.txt"));

        /// <summary>エラーログファイルを表示するコマンド</summary>
        public static readonly RelayCommand OpenErrorLog
          = new RelayCommand((_, e) => ExecuteOpenLog("error.txt"));

        /// <summary>指定したログファイルを起動するアプリケーションで開く</summary>
        private static void ExecuteOpenLog(string filename)
        {
            try
            {
                // Resolves the file inside a logs folder next to the entry assembly. OpenLog and
                // OpenErrorLog differ only in the file name passed here.
                var path = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly()!.Location)!, "logs", filename);
                // UseShellExecute lets the shell choose the program registered for the file. On
                // .NET 6 the default is false, and in that case a text file or URL would not open.
                // Mono on Unix would run the file itself, so the desktop's opener is asked there.
                Process.Start(Environment.OSVersion.Platform == PlatformID.Unix
                    ? new ProcessStartInfo("xdg-open", $"\"{path}\"")
                    : new ProcessStartInfo(path) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                ex.ShowError("ログ表示に失敗しました(￣ω￣;)");
                return;
            }
        }

        /// <summary>WEB ブラウザーでリンクを開くコマンド</summary>
        public static readonly RelayCommand OpenLink
          = new RelayCommand(ExecuteOpenLink);

        /// <summary>
        /// Opens the string parameter through the shell. A parameter that is not a string,
        /// including null, does nothing and shows no error.
        /// </summary>
        private static void ExecuteOpenLink(object sender, ExecutedRelayEventArgs e)
        {
            if (e.Parameter is not string uri)
                return;

            try
            {
                Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                ex.ShowError($"リンク'{uri}'の表示に失敗しました(￣ω￣;)");
                return;
            }
        }

        /// <summary>アプリケーションを終了するコマンド</summary>
        public static readonly RelayCommand Close
          = new RelayCommand(ExecuteClose);
        private static void ExecuteClose(object sender, ExecutedRelayEventArgs e)
        {
            try
            {
                // Application.Exit does not raise the main window's Closed under Mono, so the
                // window is closed and its state is saved there.
                TheWhale.MainWindow.Close();
            }
            catch (Exception ex)
            {
                ex.ShowError("アプリケーションの終了に失敗しました(￣ω￣;)");
                return;
            }
        }

        /// <summary>形勢バーの評価値を増やすコマンド</summary>
        public static readonly RelayCommand IncEvaluationValue
          = new RelayCommand(ExecuteIncEvaluationValue);
        private static void ExecuteIncEvaluationValue(object sender, ExecutedRelayEventArgs e) { }

        /// <summary>形勢バーの評価値を減らすコマンド</summary>
        public static readonly RelayCommand DecEvaluationValue
          = new RelayCommand(ExecuteDecEvaluationValue);
        private static void ExecuteDecEvaluationValue(object sender, ExecutedRelayEventArgs e) { }

    }
}
