/*
 * Keeps a record file up to date while moves are entered. On start, the tree is reset to a new
 * board, and each NodeListChanged event writes the record to the main view model's file path.
 * OnModeSetup subscribes the handler and OnModeStopped removes it, so saving happens only while
 * this mode runs. File commands and continuous navigation are disabled meanwhile, and AppInputUtil
 * does the writing.
 */
using Ragnarok.Forms;
using Ragnarok.Forms.Input;
using System;
using WhaleLibrary;
using WhaleLibrary.Core;
using WhaleLibrary.File;
using WhaleLibrary.Model;

namespace WhaleWatcher.AppModes
{
    public sealed class AppInputMode : AppMode
    {
        public AppInputMode()
            : base(AppModeType.Input)
        {
        }

        #region **method
        protected override bool OnCheckStartMode()
        {
            return WhaleLibrary.Command.LibCommands.AskForSave();
        }
        protected override void OnModeSetup()
        {
            base.OnModeSetup();
            TheWhale.NodeTree.NodeListChanged += OnNodeListChanged;
        }
        protected override void OnModeStarted()
        {
            base.OnModeStarted();
            TheWhale.NodeTree.SetRootBoard(new Board());

            // With a path already set, the fresh record is written at once. Without one, nothing
            // is saved, and each later change shows the error below.
            var filePath = TheWhale.MainViewModel.RepresentFilePath;
            if (!string.IsNullOrEmpty(filePath))
                AppInputUtil.SaveCurrRecord(TheWhale.NodeTree, filePath);
        }
        protected override void OnModeStopped()
        {
            TheWhale.NodeTree.NodeListChanged -= OnNodeListChanged;
            base.OnModeStopped();
        }
        private void OnNodeListChanged(object sender, EventArgs e)
        {
            var filePath = TheWhale.MainViewModel.RepresentFilePath;
            // Each change made without a file path shows this error again and saves nothing.
            if (string.IsNullOrEmpty(filePath))
            {
                FormsUtil.UIProcess(() =>
                {
                    string nl = Environment.NewLine;
                    DialogUtil.ShowError(
                        "棋譜入力モードですが、棋譜保存用のファイルパスが指定されていません。" +
                        nl + "棋譜の読み込みや保存などを行い、棋譜のファイルパスを指定して下さい。");
                });
                return;
            }
            AppInputUtil.SaveCurrRecord(TheWhale.NodeTree, filePath);
        }
        protected override void OnQueryCommand(CanExecuteRelayEventArgs e)
        {
            // The base results are applied first, and then these commands are switched off unless
            // the view model is busy.
            base.OnQueryCommand(e);
            if (TheWhale.MainViewModel.IsBusy)
                return;
            if (e.Command == WhaleLibrary.Command.LibCommands.NewFile ||
                e.Command == WhaleLibrary.Command.LibCommands.LoadFile ||
                e.Command == WhaleLibrary.Command.LibCommands.SaveAsFile ||
                e.Command == WhaleLibrary.Command.LibCommands.GotoFirstState ||
                e.Command == WhaleLibrary.Command.LibCommands.GotoLastState ||
                e.Command == WhaleLibrary.Command.LibCommands.MoveUndoContinue ||
                e.Command == WhaleLibrary.Command.LibCommands.MoveRedoContinue)
            {
                e.CanExecute = false;
            }
        }
        #endregion
    }

    public static class AppInputUtil
    {
        /// <summary>
        /// Writes a trimmed record: the Clone() result has its variations cleared and the current
        /// node's children removed, so the file ends at the current move. Trimming is done on the
        /// Clone() result rather than on tree. An empty path throws like a null one, and failures
        /// while writing are only logged.
        /// </summary>
        public static void SaveCurrRecord(MoveNodeTree tree, string filePath)
        {
            if (tree == null)
                throw new ArgumentNullException(nameof(tree));
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));

            try
            {
                var nodeTree = tree.Clone();
                nodeTree.ClearVariations();
                foreach (var plyNode in nodeTree.CurrNode.Children.ToArray())
                {
                    nodeTree.RemoveNode(plyNode);
                }
                KifuWriter.SaveFile(filePath, nodeTree);
            }
            catch (Exception ex)
            {
                Ragnarok.Log.ErrorException(ex, "棋譜保存に失敗しました。");
            }
        }
    }
}
