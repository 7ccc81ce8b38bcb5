namespace WhaleLibrary;

/// <summary>
/// 盤面の操作モードです。
/// </summary>
public enum EditMode
{
	/// <summary>
	/// 盤面は操作できません。
	/// </summary>
	Normal,
	/// <summary>
	/// 駒を動かして指し手を指します。
	/// </summary>
	Play,
	/// <summary>
	/// 局面を自由に編集します。
	/// </summary>
	Edit,
}
