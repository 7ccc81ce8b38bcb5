/*
 * A node of the game-record tree. The root holds no move; every other node holds its move and the
 * resulting board, plus per-move data: time used, timestamp, comments and reading lines. Callers
 * set Parent and Children. MoveCount and TotalDuration are derived from ancestors and must be
 * recomputed with the Update methods after links change; each of these methods recurses through
 * the subtree. OverwriteData merges a MoveNodeData, applying only its non-null fields, while
 * GetData and GetDataForMerge return copies.
 */
namespace WhaleLibrary.Model {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WhaleLibrary.Core;

    /// <summary>
    /// 棋譜木の局面ノードです。ルートノードは指し手を持ちません。
    /// </summary>
    public sealed class MoveNode {
        /// <summary>
        /// Null means "not set explicitly", in which case IsMain derives the value from the tree.
        /// </summary>
        private bool? isMain;

        /// <summary>
        /// ルートノードを作成します。
        /// </summary>
        public MoveNode(Board board, MoveNodeData? data)
            : this(null, board, data) {
        }

        /// <summary>
        /// 指し手を指した後の局面を持つノードを作成します。
        /// </summary>
        public MoveNode(Move? move, Board board, MoveNodeData? data) {
            this.Move = move;
            this.Board = board;
            this.OverwriteData(data);
        }

        public MoveNode? Parent { get; set; }
        public List<MoveNode> Children { get; } = new List<MoveNode>();
        /// <summary>
        /// Not range-checked here; SelectedChild turns any out-of-range index into null.
        /// </summary>
        public int SelectedChildIndex { get; set; }

        /// <summary>
        /// 選択されている子ノードです。子がなければnullです。
        /// </summary>
        public MoveNode? SelectedChild =>
            (0 <= this.SelectedChildIndex && this.SelectedChildIndex < this.Children.Count) ? this.Children[this.SelectedChildIndex] : null;

        /// <summary>
        /// 本譜の子ノードです。
        /// </summary>
        public MoveNode? MainChild => this.Children.FirstOrDefault(e => e.IsMain);

        /// <summary>
        /// 本譜のノードかどうかです。
        /// 設定されていなければ、ルートと、本譜のノードの最初の子が本譜になります。
        /// </summary>
        public bool IsMain {
            // Example: the root is main, its first child is main, and a second child is not. The
            // first child of that second child is not main either, because its parent is not. An
            // explicit value always wins.
            get => this.isMain ?? (this.Parent == null || (this.Parent.IsMain && this.Parent.Children.FirstOrDefault() == this));
            set => this.isMain = value;
        }

        public bool IsRoot => this.Parent == null;
        public Move? Move { get; }

        /// <summary>
        /// 指し手を指した後の局面です。
        /// </summary>
        public Board? Board { get; }
        public int MoveCount { get; private set; }
        public TimeSpan Duration { get; private set; }

        /// <summary>
        /// 同じ手番の消費時間の合計です。
        /// </summary>
        public TimeSpan TotalDuration { get; private set; }
        public DateTime? Timestamp { get; private set; }
        public List<string> CommentList { get; private set; } = new List<string>();
        public List<PVInfo> PVInfoList { get; private set; } = new List<PVInfo>();

        /// <summary>
        /// 親ノードから手数を設定し直します。子ノードも更新されます。
        /// </summary>
        public void UpdateMoveCount() {
            // Pre-order recursion: each child reads its parent's already-updated count. This gives
            // root 0, its child 1, and a grandchild 2.
            this.MoveCount = (this.Parent == null) ? 0 : this.Parent.MoveCount + 1;
            this.Children.ForEach(e => e.UpdateMoveCount());
        }

        /// <summary>
        /// 二つ前のノードから消費時間の合計を設定し直します。子ノードも更新されます。
        /// </summary>
        public void UpdateTotalDuration() {
            // Uses the grandparent because turns alternate. Example: root (0 s) → A 10 s → B 5 s →
            // C 20 s gives A 10 s, B 5 s, and C = A's 10 s + 20 s = 30 s.
            this.TotalDuration = (this.Parent?.Parent?.TotalDuration ?? TimeSpan.Zero) + this.Duration;
            this.Children.ForEach(e => e.UpdateTotalDuration());
        }

        /// <summary>
        /// 指し手情報を上書きします。nullの項目は上書きされません。
        /// </summary>
        public void OverwriteData(MoveNodeData? data) {
            if (data == null)
                return;
            if (data.Duration.HasValue) {
                this.Duration = data.Duration.Value;
                // In the constructor, Parent is still null, so this sums only the node's own
                // duration. Callers must update again after linking the node.
                this.UpdateTotalDuration();
            }
            this.Timestamp = data.Timestamp ?? this.Timestamp;
            this.isMain = data.IsMain ?? this.isMain;
            // The lists are copied, so later changes to the data object's lists do not reach the
            // node.
            this.CommentList = (data.CommentList != null) ? new List<string>(data.CommentList) : this.CommentList;
            this.PVInfoList = (data.PVInfoList != null) ? new List<PVInfo>(data.PVInfoList) : this.PVInfoList;
        }

        /// <summary>
        /// このノードの指し手情報を取得します。
        /// </summary>
        public MoveNodeData? GetData() {
            var data = this.GetDataForMerge();
            // IsMain is null when the value is derived rather than set.
            data.IsMain = this.isMain;
            return data;
        }

        /// <summary>
        /// 別の棋譜木にマージするための指し手情報を取得します。本譜かどうかは含みません。
        /// </summary>
        public MoveNodeData GetDataForMerge() {
            // IsHuman is always null here, and both lists are fresh copies.
            return new MoveNodeData(this.Duration, this.Timestamp, null,
                                    new List<string>(this.CommentList), new List<PVInfo>(this.PVInfoList));
        }
    }
}
