/*
 * Carries per-move information into and out of MoveNode. Every field is nullable, and null means
 * "leave the node's value as it is" when OverwriteData applies it. Lists are held by reference
 * here; MoveNode makes the copies.
 */
namespace WhaleLibrary.Model {
    using System;
    using System.Collections.Generic;
    using WhaleLibrary.Core;

    /// <summary>
    /// 局面ノードが持つ指し手情報です。nullの項目は上書きしないことを表します。
    /// </summary>
    public sealed class MoveNodeData {
        /// <summary>
        /// <see cref="MoveNodeData"/>の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="elapsedTime">指し手の消費時間。</param>
        /// <param name="timeStamp">指し手を指した時刻。</param>
        /// <param name="isHuman">人が指した手かどうか。</param>
        /// <param name="commentList">コメント。</param>
        /// <param name="pvInfoList">読み筋。</param>
        public MoveNodeData(TimeSpan? elapsedTime, DateTime? timeStamp = null, bool? isHuman = null,
                            List<string>? commentList = null, List<PVInfo>? pvInfoList = null) {
            this.Duration = elapsedTime;
            this.Timestamp = timeStamp;
            this.IsHuman = isHuman;
            this.CommentList = commentList;
            this.PVInfoList = pvInfoList;
        }

        public TimeSpan? Duration { get; set; }
        public DateTime? Timestamp { get; set; }
        public bool? IsHuman { get; set; }
        /// <summary>
        /// Not a constructor parameter; it is set only through this property, as MoveNode.GetData
        /// does.
        /// </summary>
        public bool? IsMain { get; set; }
        public List<string>? CommentList { get; set; }
        public List<PVInfo>? PVInfoList { get; set; }
    }
}
