/*
 * Engine used when none is chosen. Every state request completes at once, each think ends
 * immediately with UsiThinkEventArgs(true), and ponderhit, stop and game-over do nothing.
 */
using WhaleLibrary.Core;

namespace WhaleLibrary.Usi.Engine;

/// <summary>
/// 「なし」を選んだときのエンジンです。状態はすぐに移り、思考は指し手なしですぐに終わります。
/// </summary>
public sealed class UsiNullEngine : UsiEngine
{
	public UsiNullEngine()
		: base(Guid.Empty, UsiEngineType.Null)
	{
		Name = "なし";
	}

	protected override void OnGoState(UsiEngineState state)
	{
		EndGoState(state);
	}

	protected override void OnStartThink(UsiStartThinkData data)
	{
		EndThink(new UsiThinkEventArgs(true));
	}

	protected override void OnPonderHit()
	{
	}

	protected override void OnMoveImmediate()
	{
	}

	protected override void OnGameOver(GameResult result)
	{
	}
}
