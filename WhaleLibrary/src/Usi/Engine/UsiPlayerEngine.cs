/*
 * Treats a human as an engine. Starting a think subscribes to the node tree's CurrNodeChanged, and
 * the first forward move made ends the think with that move. The isWaiting flag, changed under
 * LazyLock, makes sure the handler is removed exactly once and EndThink fires only once. This
 * holds whichever comes first: a move, a stop request, or a disconnect.
 */
using WhaleLibrary.Core;

namespace WhaleLibrary.Usi.Engine;

/// <summary>
/// 人間の対局者です。思考中に盤上で指された手(棋譜木に加わった手)を、その指し手とします。
/// </summary>
public sealed class UsiPlayerEngine : UsiEngine
{
	/// <summary>
	/// 対局者のIDです。エンジン一覧の「あなた」はいつもこのIDです。
	/// </summary>
	public static readonly Guid PlayerGuid = new Guid("6c0f2d8e-5b1a-4f3e-9a7d-2e4b8c1d9f30");

	private bool isWaiting;

	public UsiPlayerEngine(UsiEngineData data)
		: base(data.Id, data.EngineType)
	{
		Name = data.Name;
		Author = data.Author;
	}

	protected override void OnGoState(UsiEngineState state)
	{
		EndGoState(state);
	}

	protected override void OnStartThink(UsiStartThinkData data)
	{
		using (LazyLock())
		{
			isWaiting = true;
			TheWhale.NodeTree.CurrNodeChanged += OnCurrNodeChanged;
		}
	}

	/// <summary>
	/// 指し手を待つのをやめます。待っていた場合はtrueを返します。
	/// </summary>
	private bool StopWaiting()
	{
		using (LazyLock())
		{
			if (!isWaiting) return false;
			isWaiting = false;
			TheWhale.NodeTree.CurrNodeChanged -= OnCurrNodeChanged;
			return true;
		}
	}

	private void OnCurrNodeChanged(object? sender, MakeMoveEventArgs e)
	{
		// Undos and changes without a move are ignored, and waiting continues.
		if (e.IsUndo || e.Move == null) return;
		if (StopWaiting()) EndThink(new UsiThinkEventArgs(e.Move, null));
	}

	protected override void OnDisconnect(bool clearCallback)
	{
		StopWaiting();
		base.OnDisconnect(clearCallback);
	}

	protected override void OnPonderHit()
	{
	}

	protected override void OnMoveImmediate()
	{
		// A stop ends the think only if it is still waiting for a move.
		if (StopWaiting()) EndThink(new UsiThinkEventArgs(true));
	}

	protected override void OnGameOver(GameResult result)
	{
	}
}
