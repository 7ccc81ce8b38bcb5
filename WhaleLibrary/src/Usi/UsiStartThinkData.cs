/*
 * Holds the position and clocks handed to a go request. MyTotalTime picks the side to move's
 * remaining time from Board.Turn, so Board must be set before it is read.
 */
using WhaleLibrary.Core;

namespace WhaleLibrary.Usi;

/// <summary>
/// 思考開始(go)のための局面と持ち時間です。
/// </summary>
public sealed class UsiStartThinkData
{
	/// <summary>
	/// 思考する局面です。指し手の履歴があれば、それも送ります。
	/// </summary>
	public Board Board { get; set; }
	public TimeSpan BlackTotalTime { get; set; }
	public TimeSpan WhiteTotalTime { get; set; }
	public TimeSpan Byoyomi { get; set; }
	/// <summary>
	/// 持ち時間が過ぎたら思考をタイムアウトさせるかどうかです。
	/// </summary>
	public bool HasTimeout { get; set; }
	/// <summary>
	/// 先読み(ponder)している指し手です。
	/// </summary>
	public Move? Ponder { get; set; }

	/// <summary>
	/// 手番側の残り持ち時間です。TimeSpan.MaxValueなら時間無制限です。
	/// </summary>
	public TimeSpan MyTotalTime => Board.Turn == Colour.White ? WhiteTotalTime : BlackTotalTime;

	public bool Validate()
	{
		// Rejects a missing or invalid board and any negative time; zero is allowed for every
		// clock.
		return Board != null && Board.Validate() &&
			BlackTotalTime >= TimeSpan.Zero && WhiteTotalTime >= TimeSpan.Zero && Byoyomi >= TimeSpan.Zero;
	}
}
