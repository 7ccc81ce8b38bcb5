namespace WhaleLibrary.Usi;

/// <summary>
/// USIエンジンとの通信の状態です。
/// </summary>
public enum UsiEngineState
{
	/// <summary>
	/// 未接続
	/// </summary>
	Initial,
	/// <summary>
	/// 接続済み(usi送信前)
	/// </summary>
	Connected,
	/// <summary>
	/// usiokを受信済み
	/// </summary>
	UsiOk,
	/// <summary>
	/// readyokを受信済み
	/// </summary>
	ReadyOk,
	/// <summary>
	/// usinewgameを送信済み(対局中)
	/// </summary>
	InTheGame,
}
