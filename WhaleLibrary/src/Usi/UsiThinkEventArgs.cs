/*
 * Carries the result of one think, built by exactly one of four constructors. Only that
 * constructor's fields are set, and the rest keep their defaults (null, false or the default enum
 * value), so readers tell the kind apart by which field is set.
 */
using WhaleLibrary.Core;

namespace WhaleLibrary.Usi;

/// <summary>
/// 思考の結果です。指し手、投了・入玉宣言、指し手なし、エラーのいずれかを持ちます。
/// </summary>
public sealed class UsiThinkEventArgs : EventArgs
{
	public UsiThinkEventArgs(Move move, Move? ponder)
	{
		Move = move;
		Ponder = ponder;
	}

	/// <summary>
	/// 投了(bestmove resign)や入玉宣言(bestmove win)の結果です。手番側から見た結果です。
	/// </summary>
	public UsiThinkEventArgs(GameResult result, GameReason reason)
	{
		GameResult = result;
		GameReason = reason;
	}

	/// <summary>
	/// trueなら指し手がないこと(思考していなかった、止められた)を表します。
	/// </summary>
	public UsiThinkEventArgs(bool isPass)
	{
		IsPass = isPass;
	}

	public UsiThinkEventArgs(Exception exception)
	{
		Exception = exception;
	}

	public Move? Move { get; }
	public Move? Ponder { get; }
	public bool IsPass { get; }
	public GameResult GameResult { get; }
	public GameReason GameReason { get; }
	public Exception? Exception { get; }
}
