using WhaleLibrary.Core;

namespace WhaleLibrary.View.OpenGL;

/// <summary>
/// マウスでつかんでいる駒です。
/// </summary>
public sealed class MovingPiece
{
	public MovingPiece(Piece piece, Square square, bool isFromPieceBox = false)
	{
		Piece = piece;
		Square = square;
		IsFromPieceBox = isFromPieceBox;
	}

	/// <summary>
	/// つかんでいる駒(手番付き)です。駒箱の駒は先手の駒で表します。
	/// </summary>
	public Piece Piece { get; }

	/// <summary>
	/// 駒を取った盤上の升です。駒台・駒箱から取ったときはEmptyです。
	/// </summary>
	public Square Square { get; }

	/// <summary>
	/// 駒箱から取ったかどうかです。
	/// </summary>
	public bool IsFromPieceBox { get; }
}
