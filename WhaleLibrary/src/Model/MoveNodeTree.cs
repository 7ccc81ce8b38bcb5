/*
 * Holds a game record as a tree of MoveNode objects, tracking a root, a current node, an editable
 * ViewBoard copy of the current position, and a flat list of the line selected from the root. The
 * navigation methods DoMove, Undo, Redo, SetCurrNode and SetNodeListIndex all end in
 * SetCurrNodeInternal, which marks the path to the node as selected, clones its board into
 * ViewBoard, stores its MoveCount as NodeListIndex and raises CurrNodeChanged and NodeListChanged.
 * The editing methods AddNode, RemoveNode, ClearVariations and the two merge methods change child
 * lists under LazyLock and raise NodeListChanged when the structure, a duration or the selected or
 * main line changes. The SelectedChild chain is the shared state: nodeList is rebuilt from it, and
 * SetNodeListIndex uses positions in that list.
 */
namespace WhaleLibrary.Model {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Ragnarok;
    using Ragnarok.MathEx;
    using Ragnarok.ObjectModel;
    using WhaleLibrary.Core;

    /// <summary>
    /// 棋譜木クラス。
    /// </summary>
    public sealed class MoveNodeTree : NotifyObject {
        /// <summary>
        /// ヘッダーを取得します。
        /// </summary>
        public Header Header { get; private set; } = new Header();

        /// <summary>
        /// エラーを保持するコレクションを取得します。
        /// </summary>
        public List<Exception> Errors { get; private set; } = new List<Exception>();

        /// <summary>
        /// <see cref="MoveNodeTree"/>の新しいインスタンスを初期化します。
        /// </summary>
        public MoveNodeTree() => this.SetRootBoard(new Board());

        /// <summary>
        /// 変化時に実行される処理を表すイベントです。
        /// </summary>
        public event EventHandler<MakeMoveEventArgs>? CurrNodeChanged;

        /// <summary>
        /// <see cref="CurrNodeChanged"/>を発行します。
        /// </summary>
        /// <param name="sender">操作が生じたオブジェクト。</param>
        /// <param name="e">イベント データ。</param>
        private void FireCurrNodeChanged(object? sender, MakeMoveEventArgs e)
            => this.CurrNodeChanged.SafeRaiseEvent(sender, e);

        /// <summary>
        /// ノードリストの変化時に実行される処理を表すイベントです。
        /// </summary>
        public event EventHandler? NodeListChanged;

        /// <summary>
        /// <see cref="NodeListChanged"/>を発行します。
        /// </summary>
        private void FireNodeListChanged() => this.NodeListChanged.SafeRaiseEvent(this, EventArgs.Empty);

        /// <summary>
        /// 情報の変更時に実行される処理を表すイベントです。
        /// </summary>
        public event EventHandler? InfoUpdated;

        /// <summary>
        /// <see cref="InfoUpdated"/>を発行します。
        /// </summary>
        public void FireInfoUpdated() => this.InfoUpdated.SafeRaiseEvent(this, EventArgs.Empty);

        /// <summary>
        /// 現在の盤面を取得します。
        /// </summary>
        [DependOn(nameof(CurrNode))]
        public Board? Board => this.CurrNode?.Board;

        /// <summary>
        /// 閲覧中の盤面を取得または設定します。
        /// </summary>
        public Board? ViewBoard {
            // SetCurrNodeInternal fills this with a clone of the current node's board, so moves
            // played here by DoMoveView leave the tree untouched; CanUndo and CanRedo compare it
            // with Board to see whether the view has moved away from the current node.
            get => this.GetValue<Board>();
            set => this.SetValue(value);
        }

        /// <summary>
        /// ルートノードを取得します。
        /// </summary>
        public MoveNode? RootNode {
            // Replaced only through SetRootNode, which rejects a node that still has a parent.
            get => this.GetValue<MoveNode>();
            private set => this.SetValue(value);
        }

        /// <summary>
        /// 現在のノードを取得します。
        /// </summary>
        public MoveNode? CurrNode {
            // Set only inside SetCurrNodeInternal, which updates ViewBoard, NodeListIndex and the
            // selection chain together with it.
            get => this.GetValue<MoveNode>();
            private set => this.SetValue(value);
        }

        /// <summary>
        /// 現在の指し手数を取得します。
        /// </summary>
        [DependOn(nameof(CurrNode))]
        public int MoveCount => this.CurrNode?.MoveCount ?? 0;

        /// <summary>
        /// ノードリスト。
        /// </summary>
        private List<MoveNode> nodeList = new List<MoveNode>();

        /// <summary>
        /// 指定したインデックスのノードを取得します。
        /// </summary>
        /// <param name="index">インデックス。</param>
        /// <returns>インデックスに対応する<see cref="MoveNode"/>。</returns>
        public MoveNode GetNode(int index) {
            // Reads under the same lock that UpdateNodeList holds while it swaps in a rebuilt
            // list; an index outside 0 to NodeListCount - 1 throws from the List indexer.
            using (this.LazyLock()) {
                return this.nodeList[index];
            }
        }

        /// <summary>
        /// ノードリストの指し手の個数を取得します。
        /// </summary>
        public int NodeListCount { get { using (this.LazyLock()) { return this.nodeList.Count; } } }

        /// <summary>
        /// 現在のノードリストのインデックスを取得します。
        /// </summary>
        public int NodeListIndex {
            // Taken from the current node's MoveCount in SetCurrNodeInternal; SetNodeListIndex and
            // AddNodeListIndex treat it as a position in nodeList.
            get => this.GetValue<int>();
            private set => this.SetValue(value);
        }

        /// <summary>
        /// 一手戻すためのコマンドが実行可能であるかを表す値を取得します。
        /// </summary>
        [DependOn(nameof(CurrNode))]
        [DependOn(nameof(Board))]
        [DependOn(nameof(ViewBoard))]
        public bool CanUndo => this.CurrNode.Parent != null
            && Board.BoardEquals(this.Board, this.ViewBoard, true);

        /// <summary>
        /// 一手進めるためのコマンドが実行可能であるかを表す値を取得します。
        /// </summary>
        [DependOn(nameof(CurrNode))]
        [DependOn(nameof(Board))]
        [DependOn(nameof(ViewBoard))]
        public bool CanRedo => this.CurrNode.SelectedChild != null
            && Board.BoardEquals(this.Board, this.ViewBoard, true);

        /// <summary>
        /// 現在エラーが登録されているかを表す値を取得します。
        /// </summary>
        [DependOn(nameof(Errors))]
        public bool HasError => this.Errors.Any();

        /// <summary>
        /// 新しいノードを作成し、現在のノードに追加します。
        /// </summary>
        /// <param name="move">厳密に合法手運びである必要があります。</param>
        /// <param name="data">指し手情報。</param>
        /// <returns>操作が完了したかを表す値。</returns>
        public bool DoMove(Move move, MoveNodeData? data = null) {
            // With isSelected true, an existing child with an equal move is reused and selected
            // instead of being duplicated; null means the current node holds a special move or the
            // move is illegal on its board.
            MoveNode? node = this.AddNode(this.CurrNode!, move, data, true);
            if (node == null)
                return false;
            // updateList is true because the new or reselected child changes the selected line
            // that nodeList mirrors.
            this.SetCurrNodeInternal(node, node.Move, false, true);
            return true;
        }

        /// <summary>
        /// <see cref="ViewBoard"/>に指し手を実行し通知します。
        /// </summary>
        /// <param name="move">厳密に合法手運びである必要があります。</param>
        /// <returns>操作が完了したかを表す値。</returns>
        public bool DoMoveView(Move move) {
            // Plays the move only on the ViewBoard copy, so afterwards Board and ViewBoard differ
            // and CanUndo and CanRedo report false until the current node is set again.
            if (!this.ViewBoard!.DoMove(move, MoveFlags.DoMoveDefault)) {
                Log.Error($"{move}: その手は現局面では指せません。");
                return false;
            }
            // Only CurrNodeChanged is raised, with isUndo false; the tree and nodeList are
            // unchanged, so NodeListChanged is not raised.
            this.FireCurrNodeChanged(this, new MakeMoveEventArgs(this.ViewBoard, move, false));
            return true;
        }

        /// <summary>
        /// 着手済みの始点から一手進めます。
        /// </summary>
        /// <returns>操作が完了したかを表す値。</returns>
        public bool Redo() {
            // CanRedo needs a selected child and a ViewBoard equal to Board, so redo is refused
            // while the view has diverged.
            if (!this.CanRedo)
                return false;
            MoveNode node = this.CurrNode!.SelectedChild!;
            // Stepping to the selected child stays on the same selected chain, so nodeList already
            // contains the node and is not rebuilt.
            this.SetCurrNodeInternal(node, node.Move, false, false);
            return true;
        }

        /// <summary>
        /// 局面を一手戻します。
        /// </summary>
        /// <returns>操作が完了したかを表す値。</returns>
        public bool Undo() {
            // Same guard as Redo: a parent must exist and the view must match the current board.
            if (!this.CanUndo)
                return false;
            // Passes the move of the node being left, with isUndo true, so listeners can take that
            // move back; the parent's selected child still points at the old node, so the list
            // needs no rebuild.
            this.SetCurrNodeInternal(this.CurrNode!.Parent!, this.CurrNode.Move, true, false);
            return true;
        }

        /// <summary>
        /// ノードリストを更新します。
        /// </summary>
        private void UpdateNodeList() {
            // Walks from the root through SelectedChild only, so a tree root, a (selected), b
            // yields [root, a, b]; the list is built fresh and assigned in one step.
            using (this.LazyLock()) {
                List<MoveNode> nodeList = new List<MoveNode>();
                for (MoveNode? currNode = this.RootNode!; currNode != null; currNode = currNode.SelectedChild)
                    nodeList.Add(currNode);
                this.nodeList = nodeList;
            }
        }

        /// <summary>
        /// 現在のノードを設定します。
        /// </summary>
        /// <param name="node">設定するノード。</param>
        public void SetCurrNode(MoveNode node) {
            // Passing the node that is already current does nothing and raises no events.
            if (node == null)
                throw new ArgumentNullException(nameof(node));
            // updateList is true because the node may sit on an unselected branch; MakeSelected
            // reroutes the chain through it, changing nodeList.
            if (node != this.CurrNode)
                this.SetCurrNodeInternal(node, null, false, true);
        }

        /// <summary>
        /// 現在のノードを設定します。
        /// </summary>
        /// <param name="node">設定するノード。</param>
        /// <param name="move">着手された指し手。</param>
        /// <param name="isUndo">待ったがかかったかどうか。</param>
        /// <param name="updateList">リストを更新するかどうか。</param>
        private void SetCurrNodeInternal(MoveNode? node, Move? move, bool isUndo, bool updateList) {
            // The Undo call site passes Parent with a null-forgiving operator, so a null check is
            // repeated here.
            if (node == null)
                throw new ArgumentNullException(nameof(node));
            using (this.LazyLock()) {
                // Runs first so that each ancestor selects the path to node before UpdateNodeList
                // walks from the root; otherwise nodeList could miss the new current node.
                this.MakeSelected(node);
                this.CurrNode = node;
                // A fresh clone each time keeps ViewBoard edits away from the node's own board.
                this.ViewBoard = node.Board?.Clone(true);
                this.NodeListIndex = node.MoveCount;
                if (updateList)
                    this.UpdateNodeList();
            }
            // Both events are raised after the lock block ends, once CurrNode, ViewBoard,
            // NodeListIndex and the list are all updated; NodeListChanged fires on each call, even
            // when updateList is false.
            this.FireCurrNodeChanged(this, new MakeMoveEventArgs(this.ViewBoard, move, isUndo));
            this.FireNodeListChanged();
        }

        /// <summary>
        /// 指定されたノードを現在の着手が選択されているノードに変更します。
        /// </summary>
        /// <param name="node">ノード。</param>
        public void MakeSelected(MoveNode node) {
            if (node == null)
                throw new ArgumentNullException(nameof(node));
            using (this.LazyLock()) {
                // 指定されたノードが祖先ノードの選択している子ノードになるように辿る。
                this.VisitSelectedNodes(node, -1)
                    .Where(e => e.Parent != null)
                    .ForEach(e => {
                        // Visiting goes upward from node (direction -1); for each node with a
                        // parent, the parent's selected index is set to that node's position,
                        // making the whole root-to-node path selected. A node missing from its
                        // parent's Children gives -1 and leaves that parent's selection as it was.
                        int index = e.Parent!.Children.IndexOf(e);
                        if (index >= 0)
                            e.Parent.SelectedChildIndex = index;
                    });
            }
        }

        /// <summary>
        /// ルートノードを設定します。
        /// </summary>
        /// <param name="root">設定するルートノード。</param>
        public void SetRootNode(MoveNode root) {
            if (root == null)
                throw new ArgumentNullException(nameof(root));
            if (root.Parent != null)
                throw new ArgumentException("Parentがnullではありません。", nameof(root));
            // Any auto play on the shared manager is stopped and cleared before the tree is
            // replaced.
            if (TheWhale.AutoPlayManager != null)
                TheWhale.AutoPlayManager.StopAndClearAutoPlay(false);
            using (this.LazyLock()) {
                // Move counts and total durations are recomputed on the new root before it becomes
                // RootNode.
                root.UpdateMoveCount();
                root.UpdateTotalDuration();
                this.RootNode = root;
            }
            // The root becomes current, which rebuilds nodeList and raises both events; in the
            // constructor CurrNode is still null, so this step runs there.
            this.SetCurrNode(this.RootNode);
        }

        /// <summary>
        /// ルートノードを作成し設定します。
        /// </summary>
        /// <param name="board">設定するルートノードに設定する盤面。</param>
        public void SetRootBoard(Board board) {
            if (board == null)
                throw new ArgumentNullException(nameof(board));
            // Wraps the board in a new parentless MoveNode, which passes the checks in
            // SetRootNode.
            this.SetRootNode(new MoveNode(board, null));
        }

        /// <summary>
        /// ノードの指し手数を設定します。
        /// </summary>
        /// <param name="moveCount">指し手数。</param>
        /// <exception cref="IndexOutOfRangeException"><paramref name="moveCount"/>が範囲外です。</exception>
        public void SetNodeListIndex(int moveCount) {
            // Valid values run from 0 to NodeListCount - 1; with a list [root, a, b], 0 to 2 pass
            // and 3 throws.
            if (moveCount < 0 || moveCount >= this.NodeListCount)
                throw new IndexOutOfRangeException();
            if (moveCount != this.NodeListIndex) {
                // The node at this position is already on the selected chain, so the list is not
                // rebuilt.
                MoveNode node = this.nodeList[moveCount];
                this.SetCurrNodeInternal(node, null, false, false);
            }
        }

        /// <summary>
        /// ノードの指し手数をオフセットします。
        /// </summary>
        /// <param name="offset">オフセット。</param>
        public void AddNodeListIndex(int offset) {
            if (offset == 0)
                return;
            // Between bounds the target to the list range, so overshooting stops at an end: index
            // 2, offset 5 and four nodes give Between(0, 3, 7) = 3.
            int newIndex = MathUtil.Between(0, this.nodeList.Count - 1, this.NodeListIndex + offset);
            this.SetNodeListIndex(newIndex);
        }

        /// <summary>
        /// <see cref="MoveNodeUtil.VisitNodes"/>のショートカットです。
        /// </summary>
        public IEnumerable<MoveNode> VisitNodes(MoveNode? subRoot = null, int direction = 1) {
            // A null start means the whole tree from RootNode; the same default applies to the two
            // methods below.
            subRoot ??= this.RootNode!;
            return subRoot.VisitNodes(direction);
        }

        /// <summary>
        /// <see cref="MoveNodeUtil.VisitSelectedNodes"/>のショートカットです。
        /// </summary>
        public IEnumerable<MoveNode> VisitSelectedNodes(MoveNode? subRoot = null, int direction = 1) {
            subRoot ??= this.RootNode!;
            return subRoot.VisitSelectedNodes(direction);
        }

        /// <summary>
        /// <see cref="MoveNodeUtil.VisitMainNodes"/>のショートカットです。
        /// </summary>
        public IEnumerable<MoveNode> VisitMainNodes(MoveNode? subRoot = null, int direction = 1) {
            subRoot ??= this.RootNode!;
            return subRoot.VisitMainNodes(direction);
        }

        /// <summary>
        /// 指定されたノードの指し手情報を上書きします。nullが与えられた項目は上書きされません。
        /// </summary>
        /// <param name="node">上書きする指し手情報を持つノード。</param>
        /// <param name="data">上書きする指し手情報。</param>
        public void OverwriteData(MoveNode node, MoveNodeData? data) {
            if (node == null)
                throw new ArgumentNullException(nameof(node));
            // Only a supplied Duration raises NodeListChanged; other overwritten items change the
            // node without notifying list listeners.
            node.OverwriteData(data);
            if (data?.Duration.HasValue ?? false)
                this.FireNodeListChanged();
        }

        /// <summary>
        /// 指定されたノードを追加します。
        /// </summary>
        /// <param name="parent">追加先の親ノード。</param>
        /// <param name="node">追加するノード。</param>
        /// <param name="isSelected">選択するかどうか。</param>
        /// <returns>追加したノード。</returns>
        public MoveNode? AddNode(MoveNode parent, MoveNode node, bool isSelected = false) {
            if (node == null)
                throw new ArgumentNullException(nameof(node));
            // Copies the node's move and data under parent, then copies its children recursively
            // below the copy; returns null without copying children if parent holds a special move
            // or the move is illegal.
            MoveNode? newNode = this.AddNode(parent, node.Move!, node.GetData(), isSelected);
            if (newNode == null)
                return null;
            // Children are added with isSelected false, so under AddNode's rules a copied child is
            // selected only when it is its parent's sole child; a child that cannot be added
            // yields null and is passed over.
            node.Children.ForEach(e => this.AddNode(newNode, e));
            return newNode;
        }

        /// <summary>
        /// 指し手及び指し手情報から局面ノード作成を作成し、ノードを追加します。
        /// </summary>
        /// <param name="parent">追加先の親ノード。</param>
        /// <param name="move">厳密に合法手運びである必要があります。</param>
        /// <param name="data">指し手情報。</param>
        /// <param name="isSelected">選択するかどうか。</param>
        /// <returns>追加したノード。</returns>
        public MoveNode? AddNode(MoveNode parent, Move? move, MoveNodeData? data = null, bool isSelected = false) {
            if (parent == null)
                throw new ArgumentNullException(nameof(parent));
            if (move == null)
                throw new ArgumentNullException(nameof(move));
            // No move can follow a special move, so nothing is added below such a node.
            if (parent.Move?.IsSpecialMove ?? false)
                return null;
            bool eventRequired = false;
            MoveNode node;
            using (this.LazyLock()) {
                // A child whose move compares equal with == is treated as the same move, so no
                // duplicate branch is created.
                int childIndex = parent.Children.FindIndex(e => e.Move == move);
                if (childIndex >= 0) { // すでに合法手がノードに存在していた場合はそのノードを返す。
                    // An existing child becomes selected only when asked for or when it is the
                    // only child.
                    if (isSelected || parent.Children.Count == 1)
                        parent.SelectedChildIndex = childIndex;
                    node = parent.Children[childIndex];
                    // The duration is saved so the event is raised only when the overwrite changes
                    // it, for example from 10 to 12 seconds; other data changes raise nothing
                    // here.
                    TimeSpan originalDuration = node.Duration;
                    node.OverwriteData(data);
                    if (data != null && data.Duration is not null && data.Duration != originalDuration)
                        eventRequired = true;
                } else {
                    // The move is tried on a clone of the parent's board; an illegal move logs and
                    // returns null before the tree is changed.
                    Board board = parent.Board!.Clone(false);
                    if (!board.DoMove(move, MoveFlags.DoMoveDefault)) {
                        Log.Error($"{move}: その手は現局面では指せません。");
                        return null;
                    }
                    // Parent is set before the node is appended as the last child, so the count
                    // and duration updates below can use it.
                    node = new MoveNode(move, board, data) { Parent = parent };
                    parent.Children.Add(node);
                    // A new child is selected when asked for or when it is the first child, so an
                    // unbranched line stays selected.
                    if (isSelected || parent.Children.Count == 1)
                        parent.SelectedChildIndex = parent.Children.Count - 1;
                    node.UpdateMoveCount();
                    node.UpdateTotalDuration();
                    // nodeList is rebuilt inside the lock; NodeListChanged is raised only after
                    // the lock block ends.
                    this.UpdateNodeList();
                    eventRequired = true;
                }
            }
            if (eventRequired)
                this.FireNodeListChanged();
            return node;
        }

        /// <summary>
        /// 指定されたノードを削除します。
        /// </summary>
        /// <param name="node">対象ノード。</param>
        /// <returns>操作が完了したかどうか。</returns>
        /// <exception cref="ArgumentNullException"><paramref name="node"/>がnullです。</exception>
        /// <exception cref="ArgumentException"><paramref name="node"/>がルートノードです。</exception>
        public bool RemoveNode(MoveNode node) {
            if (node == null)
                throw new ArgumentNullException(nameof(node));
            // A null Move marks the root, which cannot be removed.
            if (node.Move == null)
                throw new ArgumentException("ルートノードは削除できません。", nameof(node));
            if (node.Parent == null)
                throw new ArgumentException("ノードの状態が正しくありません。", nameof(node));
            bool eventRequired = false;
            MoveNode parent = node.Parent;
            using (this.LazyLock()) {
                if (parent.Children.Remove(node)) {
                    // The selection index is clamped into the remaining range: with three children
                    // and index 2 selected, removing one leaves two, and the index becomes 1.
                    parent.SelectedChildIndex = MathUtil.Between(0, parent.Children.Count - 1, parent.SelectedChildIndex);
                    // Detaching the node cuts upward links from the removed subtree.
                    node.Parent = null;
                    eventRequired = true;
                }
            }
            if (eventRequired) {
                // Searches the removed subtree; if it held the current node, the parent becomes
                // current, which rebuilds the list and raises events, otherwise only the list is
                // rebuilt here.
                if (this.VisitNodes(node)
                    .Contains(this.CurrNode!))
                    this.SetCurrNode(parent);
                else {
                    this.UpdateNodeList();
                    this.FireNodeListChanged();
                }
            }
            return eventRequired;
        }

        /// <summary>
        /// 特殊な指し手を含む局面を探し削除します。
        /// </summary>
        /// <param name="subRoot">局面を探し始める地点。</param>
        /// <returns>操作が完了したかどうか。</returns>
        public bool RemoveSpecialNode(MoveNode? subRoot = null) {
            subRoot ??= this.RootNode!;
            // Searches only the selected chain from subRoot and removes the first special-move
            // node with its subtree; returns false when none is found.
            MoveNode? node = subRoot.VisitSelectedNodes()
                .FirstOrDefault(e => e.Move?.IsSpecialMove ?? false);
            if (node == null)
                return false;
            return this.RemoveNode(node);
        }

        /// <summary>
        /// 選ばれていない変化を削除します。
        /// </summary>
        /// <param name="subRoot">検索を開始するノード。</param>
        public void ClearVariations(MoveNode? subRoot = null) {
            subRoot ??= this.RootNode!;
            using (this.LazyLock()) {
                // Each node on the selected chain keeps only its selected child, at index 0:
                // children [a, b, c] with b selected become [b]. nodeList is unchanged because the
                // selected chain stays the same, and NodeListChanged is raised even if nothing was
                // removed.
                for (MoveNode? currNode = subRoot; currNode != null; currNode = currNode.SelectedChild) {
                    MoveNode? child = currNode.SelectedChild;
                    currNode.Children.Clear();
                    if (child != null) {
                        currNode.Children.Add(child);
                        currNode.SelectedChildIndex = 0;
                    }
                }
            }
            this.FireNodeListChanged();
        }

        /// <summary>
        /// 現在の<see cref="MoveNodeTree"/>を複製します。
        /// </summary>
        /// <returns>新しい<see cref="MoveNodeTree"/>。</returns>
        public MoveNodeTree Clone() {
            // The constructor first gives the new tree a root on a new Board, which SetRootBoard
            // then replaces with the source root's board.
            MoveNodeTree newTree = new MoveNodeTree();
            newTree.SetRootBoard(this.RootNode!.Board!);
            newTree.Header.Overwrite(this.Header);
            newTree.MergeNodeTree(this); // ルートノードの指し手情報も含めて複写する。
            // Restores the same position in the selected line; MergeNodeTree copies the source's
            // selection, so positions in both lists refer to the same moves.
            newTree.SetNodeListIndex(this.NodeListIndex);
            return newTree;
        }

        /// <summary>
        /// この<see cref="MoveNodeTree"/>に引数で与えられた<see cref="MoveNodeTree"/>のツリーをマージします。
        /// </summary>
        /// <param name="srcTree">マージする<see cref="MoveNodeTree"/>。</param>
        /// <exception cref="ArgumentNullException"><paramref name="srcTree"/>がnullです。</exception>
        public void MergeNodeTree(MoveNodeTree srcTree) {
            if (srcTree == null)
                throw new ArgumentNullException(nameof(srcTree));
            // Snapshot of the selected chain, compared after the merge; AddNode also raises its
            // own events for each node it adds.
            HashSet<MoveNode> prevHashSet = this.VisitSelectedNodes().ToHashSet();
            // Maps each source node to its counterpart here, seeded with root to root; VisitNodes
            // yields every parent before its children, so each parent lookup below finds an entry.
            Dictionary<MoveNode, MoveNode> merged = new Dictionary<MoveNode, MoveNode> { [srcTree.RootNode!] = this.RootNode! };
            using (this.LazyLock()) {
                // The root's data is copied as well, not just its descendants.
                this.RootNode!.OverwriteData(srcTree.RootNode!.GetDataForMerge());
                foreach (MoveNode srcNode in srcTree.VisitNodes()) {
                    // Nodes with no move, such as the source root, are not added.
                    if (srcNode.Move == null)
                        continue;
                    if (!merged.TryGetValue(srcNode.Parent!, out MoveNode? parent))
                        throw new InvalidOperationException($"棋譜の指し手'{srcNode.Move}'を指すことができません。");
                    // Mirrors the source selection, so the source's selected line becomes the
                    // selected line here.
                    bool isSelected = srcNode.Parent!.SelectedChild == srcNode;
                    MoveNodeData newData = srcNode.GetDataForMerge();
                    // AddNode reuses children with equal moves, so branches the two trees share
                    // are merged and only new moves create nodes.
                    MoveNode? newNode = this.AddNode(parent, srcNode.Move, newData, isSelected);
                    if (newNode == null)
                        throw new InvalidOperationException($"棋譜の指し手'{srcNode.Move}'を指すことができません。");
                    merged[srcNode] = newNode;
                }
            }
            if (!this.VisitSelectedNodes().ToHashSet().SetEquals(prevHashSet))
                this.FireNodeListChanged();
        }

        /// <summary>
        /// この<see cref="MoveNodeTree"/>に引数で与えられた<see cref="MoveNodeTree"/>の本譜をマージします。
        /// </summary>
        /// <param name="srcTree">マージする<see cref="MoveNodeTree"/>。</param>
        /// <returns>マージされた<see cref="MoveNodeTree"/>の本譜の末端。</returns>
        /// <exception cref="ArgumentNullException"><paramref name="srcTree"/>がnullです。</exception>
        public MoveNode MergeMainNodes(MoveNodeTree srcTree) {
            if (srcTree == null)
                throw new ArgumentNullException(nameof(srcTree));
            // Snapshot of the line marked IsMain, compared after the merge.
            HashSet<MoveNode> prevHashSet = this.VisitMainNodes().ToHashSet();
            MoveNode newEndNode = this.RootNode!;
            using (this.LazyLock()) {
                // Every IsMain flag is cleared first, so afterwards only the merged line is marked
                // main.
                this.VisitNodes().ForEach(e => e.IsMain = false);
                this.RootNode!.OverwriteData(srcTree.RootNode!.GetDataForMerge());
                this.RootNode.IsMain = true;
                // Follows the source's selected chain, not its IsMain flags, starting below the
                // root.
                MoveNode? srcNode = srcTree.RootNode!.SelectedChild;
                while (srcNode != null) {
                    MoveNodeData newData = srcNode.GetDataForMerge();
                    // IsMain set in the data marks each added or reused node as main; isSelected
                    // false leaves the existing selection, except where AddNode selects a first
                    // child.
                    newData.IsMain = true;
                    MoveNode? newNode = this.AddNode(newEndNode, srcNode.Move!, newData, false);
                    if (newNode == null)
                        throw new InvalidOperationException($"棋譜の指し手'{srcNode.Move}'を指すことができません。");
                    srcNode = srcNode.SelectedChild;
                    newEndNode = newNode;
                }
            }
            if (!this.VisitMainNodes().ToHashSet().SetEquals(prevHashSet))
                this.FireNodeListChanged();
            // Returns the last node of the merged line, or this tree's root when the source root
            // has no selected child.
            return newEndNode;
        }
    }
}
