/*
 * Lists the kinds of analysis stop condition, each with a display label.
 */
using Ragnarok.Utility;

namespace WhaleLibrary.ViewModel
{
	/// <summary>
	/// 解析で思考を打ち切る条件の種類です。
	/// </summary>
	public enum ThinkLimitType
	{
		/// <summary>打ち切らない</summary>
		[Label("無制限")]
		Infinite,
		/// <summary>思考時間</summary>
		[Label("時間(秒)")]
		Time,
		/// <summary>探索ノード数</summary>
		[Label("ノード数")]
		Nodes,
		/// <summary>
		/// Alias with the same value as Nodes, so both names parse to one value.
		/// </summary>
		Node = Nodes,
		/// <summary>探索の深さ</summary>
		[Label("深さ")]
		Depth,
	}
}
