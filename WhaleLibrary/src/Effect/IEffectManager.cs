using WhaleLibrary.Core;

namespace WhaleLibrary.Effect;

/// <summary>
/// 盤面の操作をエフェクトに伝えます。
/// </summary>
public interface IEffectManager
{
	/// <summary>
	/// 駒をつかんだ時に呼ばれます。
	/// </summary>
	void BeginMove(Piece piece, Square square);

	/// <summary>
	/// 駒を離した時に呼ばれます。
	/// </summary>
	void EndMove();

	/// <summary>
	/// 指し手が進んだ、または戻った時に呼ばれます。
	/// </summary>
	void Moved(Move move, bool isUndo);
}
