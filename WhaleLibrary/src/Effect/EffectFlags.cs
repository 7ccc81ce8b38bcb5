namespace WhaleLibrary.Effect;

/// <summary>
/// 盤上エフェクトの有効/無効を表すフラグです。
/// </summary>
[Flags]
public enum EffectFlags
{
	/// <summary>
	/// 直前の指し手のマス
	/// </summary>
	PrevSquare = 1 << 0,
	/// <summary>
	/// 駒の移動可能なマス
	/// </summary>
	MovableSquare = 1 << 1,
	/// <summary>
	/// 手番
	/// </summary>
	Teban = 1 << 2,
	/// <summary>
	/// 駒を動かしたとき
	/// </summary>
	Move = 1 << 3,
	/// <summary>
	/// 囲いの完成
	/// </summary>
	Castle = 1 << 4,

	/// <summary>
	/// 既定で有効にするエフェクト
	/// </summary>
	Default = PrevSquare | MovableSquare | Teban | Move | Castle,
}

/// <summary>
/// 背景エフェクトの有効/無効を表すフラグです。
/// </summary>
[Flags]
public enum BackgroundEffectFlags
{
	None = 0,
	/// <summary>
	/// クジラちゃんの背景
	/// </summary>
	WhaleBackground = 1 << 0,
}
