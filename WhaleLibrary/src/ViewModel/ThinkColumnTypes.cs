using System;

namespace WhaleLibrary.ViewModel
{
	/// <summary>
	/// 解析結果の一覧に表示する列を表すフラグです。
	/// </summary>
	[Flags]
	public enum ThinkColumnTypes
	{
		/// <summary>評価値</summary>
		Score = 1 << 0,
		/// <summary>勝率</summary>
		WinRate = 1 << 1,
		/// <summary>評価値の上限/下限</summary>
		ScoreBound = 1 << 2,
		/// <summary>深さ</summary>
		Depth = 1 << 3,
		/// <summary>ノード数</summary>
		Nodes = 1 << 4,
		/// <summary>NPS</summary>
		Nps = 1 << 5,
		/// <summary>探索中の手</summary>
		CurrMove = 1 << 6,
		/// <summary>読み筋</summary>
		PVSeq = 1 << 7,

		/// <summary>
		/// 解析時に既定で表示する列
		/// </summary>
		AnalyzeDefault = Score | WinRate | ScoreBound | Depth | Nodes | Nps | CurrMove | PVSeq,
	}
}
