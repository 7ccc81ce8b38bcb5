/*
 * Turns one PVInfo into the display strings of a row in the analysis table, formatting each column
 * with ThinkTextUtil.
 */
using WhaleLibrary.Core;
using WhaleLibrary.ViewModel;

namespace WhaleLibrary.View
{
	/// <summary>
	/// 検討タブの表の一行(読み筋一つ)です。プロパティ名は表の列のDataPropertyNameです。
	/// </summary>
	public sealed class AnalyzeItem
	{
		public AnalyzeItem(PVInfo info)
		{
			// 評価値の表示は先手から見た値にそろえます。
			var score = info.Score?.Absolute;

			EngineName = info.EngineName;
			RankText = ThinkTextUtil.IndexToRank(info.Index);
			DepthText = ThinkTextUtil.DepthToText(info.Depth, info.SelDepth);
			NodesText = ThinkTextUtil.NodesToText(info.Nodes);
			NpsText = ThinkTextUtil.NpsToText(info.Nps);
			// With no score, the score, win-rate and bound columns are all empty strings.
			ScoreText = score != null ? ThinkTextUtil.ScoreToText(score) : "";
			WinRateText = score != null ? ThinkTextUtil.ScoreToWinRateText(score) : "";
			BoundText = score != null ? ThinkTextUtil.BoundToText(score.Bound) : "";
			// The row's CurrMove is taken from the info's Move.
			CurrMove = info.Move;
			InfoText = ThinkTextUtil.InfoToText(info, 0);
		}

		public string EngineName { get; }
		public string RankText { get; }
		public string DepthText { get; }
		public string NodesText { get; }
		public string NpsText { get; }
		public string ScoreText { get; }
		public string WinRateText { get; }
		public string BoundText { get; }
		public Move? CurrMove { get; }
		public string InfoText { get; }
	}
}
