namespace WhaleLibrary.ViewModel
{
	/// <summary>
	/// 指し手矢印の種類です。
	/// </summary>
	public enum MoveArrowType
	{
		/// <summary>
		/// 解析の候補手(順位で色分け)
		/// </summary>
		Analysis,
		/// <summary>
		/// 対局の指し手(手番で色分け)
		/// </summary>
		Game,
	}
}
