namespace WhaleLibrary.Usi;

/// <summary>
/// エンジンの種類です。
/// </summary>
public enum UsiEngineType
{
	/// <summary>
	/// なし
	/// </summary>
	Null,
	/// <summary>
	/// 人間のプレイヤー
	/// </summary>
	Player,
	/// <summary>
	/// USIエンジン
	/// </summary>
	Computer,
	/// <summary>
	/// <see cref="Player"/>の別名です。
	/// </summary>
	Human = Player,
}
