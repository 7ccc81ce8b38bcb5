namespace WhaleLibrary.Effect;

/// <summary>
/// 再生するSEの種類を表すフラグです。
/// </summary>
[Flags]
public enum SoundFlags
{
	/// <summary>
	/// 指し手の読み上げ
	/// </summary>
	Move = 1 << 0,
	/// <summary>
	/// 秒読み
	/// </summary>
	Countdown = 1 << 1,

	/// <summary>
	/// 既定で再生するSE
	/// </summary>
	Default = Move | Countdown,
}
