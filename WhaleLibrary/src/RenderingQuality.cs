namespace WhaleLibrary
{
	/// <summary>
	/// 描画品質の設定です。
	/// </summary>
	public enum RenderingQuality
	{
		Best,
		Normal,
		Bad,
		Worst,
	}
}
