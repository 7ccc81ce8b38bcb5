/*
 * Lists each board effect as a path paired with the parameter class that drives it, so callers
 * pick an entry here instead of repeating paths. PreLoadEffects passes every pair to EffectManager
 * ahead of use.
 */
namespace WhaleLibrary.Effect;

/// <summary>
/// エフェクトのパスと、そのエフェクトに渡すパラメータの型です。
/// </summary>
public sealed class EffectInfo
{
	public EffectInfo(string path, System.Type paramType)
	{
		this.Path = path;
		this.ParamType = paramType;
	}

	public string Path { get; }
	public System.Type ParamType { get; }
}

/// <summary>
/// 盤上で使うエフェクトの一覧です。パスはDataフォルダからの相対パスです。
/// </summary>
public static class EffectTable
{
	/// <summary>
	/// The type paired with each path is the class callers must build for that effect; several
	/// entries share SquareEffectParam or PieceEffectParam.
	/// </summary>
	public static readonly EffectInfo PrevMovedSquare = new("PrevMovedSquare", typeof(SquareEffectParam));
	public static readonly EffectInfo MovableSquare = new("MovableSquare", typeof(SquareEffectParam));
	public static readonly EffectInfo Teban = new("Teban", typeof(TebanEffectParam));
	public static readonly EffectInfo PieceTook = new("PieceTook", typeof(PieceTookEffectParam));
	public static readonly EffectInfo PieceDrop = new("PieceDrop", typeof(PieceEffectParam));
	public static readonly EffectInfo Promote = new("Promote", typeof(PieceEffectParam));
	public static readonly EffectInfo PieceMove = new("PieceMove", typeof(PieceEffectParam));
	public static readonly EffectInfo Resign = new("Resign", typeof(PieceEffectParam));
	public static readonly EffectInfo Win = new("Win", typeof(GameOverEffectParam));
	public static readonly EffectInfo Draw = new("Draw", typeof(GameOverEffectParam));
	public static readonly EffectInfo Castle = new("Castle", typeof(CastleEffectParam));

	/// <summary>
	/// すべてのエフェクトを前もって読み込みます。
	/// </summary>
	public static void PreLoadEffects()
	{
		// A new entry is preloaded only if it is also added to this array.
		var allEffects = new[]
		{
			PrevMovedSquare, MovableSquare, Teban, PieceTook, PieceDrop, Promote, PieceMove,
			Resign, Win, Draw, Castle,
		};
		foreach (var info in allEffects)
			EffectManager.PreLoadEffect(info.Path, info.ParamType);
	}
}
