namespace WhaleLibrary.Usi;

/// <summary>
/// 優先度を持つ対象です。
/// </summary>
public interface IUsiPriority
{
	/// <summary>
	/// 優先度を取得または設定します。
	/// </summary>
	int Priority { get; set; }
}
