/*
 * Extension methods that enumerate a MoveNode tree lazily with iterators and build the node path
 * between two nodes. The three visitors start at subRoot and either climb through Parent
 * (direction -1) or go downward, differing in which downward links they follow: all children
 * depth-first, only SelectedChild, or MainChild while IsMain holds. GetNodeList climbs from the
 * end node to the start and reverses the result.
 */
namespace WhaleLibrary.Model {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Ragnarok;
    using WhaleLibrary.Core;

    /// <summary>
    /// <see cref="MoveNode"/>の静的拡張メソッドを提供します。
    /// </summary>
    public static class MoveNodeUtil {

        /// <summary>
        /// 本譜や変化のノードを未訪問順で訪問します。
        /// </summary>
        /// <param name="subRoot">検索を開始するノード。</param>
        /// <param name="direction">探査を開始する進行方向を表す値。-1: Undo方向へ訪問。 1: Redo方向へ訪問。</param>
        /// <returns>未訪問順の<see cref="MoveNode"/>のコレクション。</returns>
        public static IEnumerable<MoveNode> VisitNodes(this MoveNode subRoot, int direction = 1) {
            // These methods use yield, so the argument checks run on the first MoveNext, not when
            // the method is called.
            if (subRoot == null)
                throw new ArgumentNullException(nameof(subRoot));
            if (Math.Abs(direction) is not 1)
                throw new ArgumentException($"{nameof(direction)}は+1か-1でなくてはいけません。", nameof(direction));
            while (subRoot != null) {
                yield return subRoot;
                // With direction -1 children are ignored, and subRoot and each ancestor up to the
                // root are yielded.
                if (direction == -1)
                    subRoot = subRoot.Parent;
                else if (subRoot.Children.Count == 1)
                    subRoot = subRoot.SelectedChild;
                else {
                    // With zero or several children, each child's subtree is visited recursively
                    // in order and the loop ends; a single child continues the loop, so root, a,
                    // {b, c} yields root, a, then b's subtree, then c's.
                    foreach (MoveNode child in subRoot.Children)
                        foreach (MoveNode node in child.VisitNodes(direction))
                            yield return node;
                    yield break;
                }
            }
        }

        /// <summary>
        /// 本譜のノードや選択中の変化を未訪問順で訪問します。
        /// </summary>
        /// <param name="subRoot">検索を開始するノード。</param>
        /// <param name="direction">探査を開始する進行方向を表す値。-1: Undo方向へ訪問。 1: Redo方向へ訪問。</param>
        /// <returns>未訪問順の<see cref="MoveNode"/>のコレクション。</returns>
        public static IEnumerable<MoveNode> VisitSelectedNodes(this MoveNode subRoot, int direction = 1) {
            if (subRoot == null)
                throw new ArgumentNullException(nameof(subRoot));
            if (Math.Abs(direction) is not 1)
                throw new ArgumentException($"{nameof(direction)}は+1か-1でなくてはいけません。", nameof(direction));
            while (subRoot != null) {
                yield return subRoot;
                // Only the selected chain is followed, one node per step, until a null link.
                subRoot = direction == -1 ? subRoot.Parent : subRoot.SelectedChild;
            }
        }

        /// <summary>
        /// 本譜のノードを訪問します。
        /// </summary>
        /// <param name="subRoot">検索を開始するノード。</param>
        /// <param name="direction">探査を開始する進行方向を表す値。-1: Undo方向へ訪問。 1: Redo方向へ訪問。</param>
        /// <returns>本譜のノードのコレクション。</returns>
        public static IEnumerable<MoveNode> VisitMainNodes(this MoveNode subRoot, int direction = 1) {
            if (subRoot == null)
                throw new ArgumentNullException(nameof(subRoot));
            if (Math.Abs(direction) is not 1)
                throw new ArgumentException($"{nameof(direction)}は+1か-1でなくてはいけません。", nameof(direction));
            // Stops at the first null or non-main node, so a subRoot that is not IsMain yields
            // nothing.
            while (subRoot?.IsMain ?? false) {
                yield return subRoot;
                subRoot = direction == -1 ? subRoot.Parent : subRoot.MainChild;
            }
        }

        /// <summary>
        /// 指定された<see cref="MoveNode"/>から<see cref="MoveNode"/>までのノードリストを取得します。
        /// </summary>
        /// <param name="fromNode">始点。</param>
        /// <param name="toNode">終点。</param>
        /// <returns>取得したリスト。<see cref="fromNode"/>と<see cref="toNode"/>が等しい場合は<see cref="fromNode"/>のみ。使用できないノードが含まれている場合は<see langword="null"/>。</returns>
        public static List<MoveNode>? GetNodeList(this MoveNode fromNode, MoveNode toNode) {
            List<MoveNode> nodeList = new List<MoveNode>();
            // Climbs from toNode toward fromNode; reaching a node with no move, such as the root,
            // or a missing parent first returns null. For root, a, b, GetNodeList(root, b)
            // collects b and a, adds root, then reverses to [root, a, b].
            for (MoveNode? moveNode = toNode; moveNode != fromNode; moveNode = moveNode.Parent) {
                if (moveNode?.Move == null)
                    return null;
                nodeList.Add(moveNode);
            }
            nodeList.Add(fromNode);
            nodeList.Reverse();
            return nodeList;
        }
    }
}
