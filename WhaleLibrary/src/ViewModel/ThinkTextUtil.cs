/*
 * Stateless static helpers that turn engine thinking data into Japanese display text. They cover
 * move rank, score labels, win rate, bound markers, elapsed time, search depth, node counts with a
 * log-scale rank, and the PV line.
 */
using System;
using System.Linq;
using System.Text;
using WhaleLibrary.Core;
using Ragnarok;
using Ragnarok.Utility;

namespace WhaleLibrary.ViewModel
{
	public static class ThinkTextUtil
	{
		/// <summary>
		/// Index 0 or below and index 1 get fixed words. From 2 on, the wide kanji numeral is index
		/// + 1, so index 2 reads as third.
		/// </summary>
		public static string IndexToRank(int index)
		{
			if (index <= 0) {
				return "最善手";
			}
			if (index == 1) {
				return "次善手";
			}
			return IntConverter.Convert(NumberType.KanjiWideNumber, index + 1) + "番手";
		}

		public static string ScoreToText(Score score)
		{
			if (score == null) {
				throw new ArgumentNullException("score");
			}
			if (score.ScoreType == ScoreType.Value) {
				return $"{ScoreLabel(score.Value)}（{score.Value}）";
			}
			else {
				string winner = score.IsMateWin ? "先手" : "後手";
				// A mate count of zero or less omits the move count from the text.
				string mateTe = (score.Mate > 0) ? $"{score.Mate}手" : "";
				return $"{winner}勝ち（{mateTe}詰み）";
			}
		}

		/// <summary>
		/// Thresholds apply to the absolute value: below 300 is even whatever the sign. The ranges
		/// 300–799, 800–1499 and 1500 and up give rising advantage labels for the side taken from
		/// the sign, with 0 counted as 先手. For example, -900 gives 後手優勢.
		/// </summary>
		public static string ScoreLabel(int value)
		{
			int absValue = Math.Abs(value);
			string sign = (value >= 0) ? "先手" : "後手";
			if (absValue < 300) {
				return "互角";
			}
			else if (absValue < 800) {
				return $"{sign}有利";
			}
			else if (absValue < 1500) {
				return $"{sign}優勢";
			}
			else {
				return $"{sign}勝勢";
			}
		}

		public static string ScoreToWinRateText(Score score)
		{
			if (score == null) {
				throw new ArgumentNullException("score");
			}
			// 勝率は、切り捨てて表示
			double wp = Math.Floor(score.Absolute.WinRate * 10) / 10; 
			return $"{wp:F1}%";
		}

		public static string BoundToText(ScoreBound bound)
		{
			switch (bound) {
				case ScoreBound.Upper:
					return "--";
				case ScoreBound.Lower:
					return "++";
				default:
					return string.Empty;
			}
		}

		public static string TimeToText(TimeSpan time)
		{
			// Minutes are total minutes, not wrapped at 60: 1h 5m 7s gives 65:07.
			int minutes = (int)Math.Floor(time.TotalMinutes);
			int seconds = time.Seconds;
			return $"{minutes:D2}:{seconds:D2}";
		}

		public static string DepthToText(string depth, string selDepth)
		{
			if (string.IsNullOrEmpty(depth) && string.IsNullOrEmpty(selDepth)) {
				return string.Empty;
			}
			// A missing half shows as ??: depth 12 with no selDepth gives 12/??.
			string d = !string.IsNullOrEmpty(depth) ? depth : "??";
			string s = !string.IsNullOrEmpty(selDepth) ? selDepth : "??";
			return (d + "/" + s);
		}

		public static string NodesToText(long nodes)
		{
			// 万単位, 億単位で文字列化
			if (nodes < 10000) { return $"{nodes}"; }
			// From 10000 up to 99,999,999, values are shown in 万 with one decimal (123456 gives
			// 12.3万); larger values are shown in 億.
			if (nodes < 100000000) {
				double man = ((double)nodes / 10000);
				return $"{man:F1}万";
			}
			else {
				double oku = ((double)nodes / 10000 / 10000);
				return $"{oku:F1}億";
			}
		}

		public static string NpsToText(long nps)
		{
			return NodesToText(nps);
		}

		public static string NodesToRank(long nodes, Score score)
		{
			// Under 10 nodes there is no search to measure: a null score gives 0段, a mate or a
			// value above 20000 in magnitude gives 詰み, and anything else gives 定跡.
			if (nodes < 10) {
				if (score == null) {
					return "0段";
				}
				else if (score.ScoreType == ScoreType.Mate || (Math.Abs(score.Value) > 20000)) {
					return "詰み";
				}
				else {
					return "定跡";
				}
			}
			// Otherwise the rank is log10 of the node count: 1,000,000 nodes gives 6.0段.
			double rank = Math.Log10(Convert.ToDouble(nodes));
			return $"{rank:F1}段";
		}

		public static string HashPercentageToText(double percentage)
		{
			return $"{percentage:F1}％";
		}

		public static string InfoToText(PVInfo info, int skipPVSeq)
		{
			if (info == null) {
				throw new ArgumentNullException("info");
			}
			// Preformatted InfoText takes precedence. Otherwise the moves after the first
			// skipPVSeq are joined with spaces.
			if (!string.IsNullOrEmpty(info.InfoText)) {
				return info.InfoText;
			}
			else if (info.MoveList == null) {
				return string.Empty;
			}
			else {
				var moveStrings = info.MoveList.Skip(skipPVSeq).Select(e => e.ToString());
				return string.Join(" ", moveStrings);
			}
		}
	}
}
