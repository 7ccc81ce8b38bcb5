/*
 * Extension helpers over game enums: rendering quality to a frame rate, flipping a game result,
 * picking winner or loser side from a result, and turning a game-ending reason into a special
 * move.
 */
using System;
using Ragnarok;
using WhaleLibrary.Core;

namespace WhaleLibrary
{
	public static class TypesUtil
	{
		/// <summary>
		/// レンダリングの品質設定として適切なFPSを算出します
		/// </summary>
		public static double GetFPS(this RenderingQuality q)
		{
			// Any quality not listed falls back to 30, the same as Normal.
			switch (q)
			{
				case RenderingQuality.Best:
					return 60;
				case RenderingQuality.Normal:
					return 30;
				case RenderingQuality.Bad:
					return 20;
				case RenderingQuality.Worst:
					return 5;
				default:
					return 30;
			}
		}

		/// <summary>
		/// 対戦結果を反転させた値が返る
		/// </summary>
		public static GameResult Flip(this GameResult result)
		{
			// Only Win and Lose swap; None and Draw come back unchanged; any other value throws
			// ArgumentException.
			switch (result)
			{
				case GameResult.Win:
					return GameResult.Lose;
				case GameResult.Lose:
					return GameResult.Win;

				case GameResult.None:
				case GameResult.Draw:
					return result;

				default:
					throw new ArgumentException("不正なenum値です。", "result");
			}
		}

		/// <summary>
		/// 指定した結果の勝者の手番を返す。
		/// </summary>
		public static Colour GetWinTurn(this Colour turn, GameResult result)
		{
			// The result is read from turn's side: with Lose the winner is turn.Flip(); Win, Draw
			// and None all return turn itself.
			return (result == GameResult.Lose) ? turn.Flip() : turn;
		}

		/// <summary>
		/// 指定した結果の敗者の手番を返す。
		/// </summary>
		public static Colour GetLoseTurn(this Colour turn, GameResult result)
		{
			// Mirror of GetWinTurn: only Win returns turn.Flip(); Lose, Draw and None return turn.
			return (result == GameResult.Win) ? turn.Flip() : turn;
		}

		/// <summary>
		/// ゲームの終わり方から、それに対応する特殊な指し手の種類を返す。
		/// </summary>
		public static SpecialMoveType ToSpecialMoveType(this GameReason reason)
		{
			// Maps each reason to the special move type of the same name; a reason not listed
			// throws InvalidOperationException naming that reason.
			switch (reason)
			{
				case GameReason.Interrupt: return SpecialMoveType.Interrupt;
				case GameReason.Resign: return SpecialMoveType.Resign;
				case GameReason.Jishogi: return SpecialMoveType.Jishogi;
				case GameReason.Sennichite: return SpecialMoveType.Sennichite;
				case GameReason.OuteSennichite: return SpecialMoveType.OuteSennichite;
				case GameReason.TimeUp: return SpecialMoveType.TimeUp;
				case GameReason.IllegalMove: return SpecialMoveType.IllegalMove;
				case GameReason.CheckMate: return SpecialMoveType.CheckMate;
				case GameReason.MaxMoves: return SpecialMoveType.MaxMoves;
				default: throw new InvalidOperationException(reason.ToString() + ": 対応していない特殊な指し手です。");
			}
		}

		/// <summary>
		/// 特殊な指し手を作る
		/// </summary>
		public static Move ToSpecialMove(this GameReason reason, Colour turn)
		{
			// An unmapped reason throws in ToSpecialMoveType before Move.CreateSpecial is reached.
			return Move.CreateSpecial(reason.ToSpecialMoveType(), turn);
		}
	}

}
