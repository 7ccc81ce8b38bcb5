/*
 * Builds the argument objects handed to board effects. Each one turns shogi data (squares, a side,
 * a piece, a castle or an image) into screen coordinates or values marked with EffectArgument.
 * Every class takes the GLShogiElement so that its geometry and ViewSide are used. All square
 * positions go through SquareEffectParam.GetCenter, so flipping the board view moves every effect
 * the same way.
 */
using Ragnarok.Extra.Effect;
using Ragnarok.MathEx;
using WhaleLibrary.Core;
using WhaleLibrary.View.OpenGL;

namespace WhaleLibrary.Effect;

/// <summary>
/// マスを強調するエフェクトのパラメータです。
/// </summary>
public sealed class SquareEffectParam : EffectParamBase
{
	public SquareEffectParam(GLShogiElement shogi, Square square)
		: this(shogi, new[] { square })
	{
	}

	public SquareEffectParam(GLShogiElement shogi, IEnumerable<Square> squares)
		: base(shogi)
	{
		// 駒打ちでは移動元としてEmptyが渡されるので、盤上のマスだけを使います。
		this.Coords = squares
			.Where(e => !e.IsEmpty())
			.Select(e => GetCenter(this, shogi.ViewSide, e))
			.ToList();
	}

	/// <summary>
	/// 各マスの中心座標
	/// </summary>
	[EffectArgument]
	public IReadOnlyList<Point3d> Coords { get; }

	/// <summary>
	/// 盤の向きに合わせて、マスの中心の画面座標を返します。
	/// </summary>
	internal static Point3d GetCenter(EffectParamBase param, Colour viewSide, Square square)
	{
		// Seen from White the board is turned round, so file and rank are mirrored: 10 − 7 = 3.
		var file = viewSide == Colour.White ? 10 - square.GetFile() : square.GetFile();
		var rank = viewSide == Colour.White ? 10 - square.GetRank() : square.GetRank();
		// Files run right to left, so file 9 sits half a square from BoardCoord and file 1 at 8.5
		// squares, while ranks start at 0.5. SQ76 seen from Black lands at (2.5, 5.5) squares from
		// BoardCoord, and seen from White at (6.5, 3.5).
		return new(
			param.BoardCoord.X + (9.5 - file) * param.SquareScale.X,
			param.BoardCoord.Y + (rank - 0.5) * param.SquareScale.Y,
			0.0);
	}
}

/// <summary>
/// 手番を示すエフェクトのパラメータです。
/// </summary>
public class TebanEffectParam : EffectParamBase
{
	/// <param name="teban">画面の手前側をBlackとした手番</param>
	public TebanEffectParam(GLShogiElement shogi, Colour teban)
		: base(shogi)
	{
		// Centred across the board; Black, the near side, sits on the edge one BoardScale.Y away
		// from BoardCoord, and White sits on the edge at BoardCoord.Y.
		this.Coord = new(
			this.BoardCoord.X + this.BoardScale.X / 2,
			this.BoardCoord.Y + (teban == Colour.Black ? this.BoardScale.Y : 0.0),
			0.0);
	}

	/// <summary>
	/// 手番側の盤の辺の中央
	/// </summary>
	[EffectArgument("0,0,0")]
	public Point3d Coord { get; }
}

/// <summary>
/// 囲いの名前を出すエフェクトのパラメータです。名前は囲った側に出ます。
/// </summary>
public sealed class CastleEffectParam : TebanEffectParam
{
	/// <summary>
	/// The castle's side is converted to a screen side: with a White view the colours swap, so the
	/// name appears next to the side that built the castle.
	/// </summary>
	public CastleEffectParam(GLShogiElement shogi, CastleInfo castle, Colour colour)
		: base(shogi, shogi.ViewSide == Colour.White ? colour.Flip() : colour)
	{
		this.CastleName = castle.Name;
	}

	/// <summary>
	/// 囲いの名前
	/// </summary>
	[EffectArgument("")]
	public string CastleName { get; }
}

/// <summary>
/// 駒のあるマスに出すエフェクトのパラメータです。
/// </summary>
public class PieceEffectParam : EffectParamBase
{
	public PieceEffectParam(GLShogiElement shogi, Colour colour, Square square)
		: base(shogi)
	{
		// Uses the same view mapping as square effects, so the effect sits on the piece's square
		// whichever way the board faces.
		this.Coord = SquareEffectParam.GetCenter(this, shogi.ViewSide, square);
		// 盤の向きと反対側の駒は逆さに表示されています。
		this.Rotation = colour == shogi.ViewSide ? 0.0 : 180.0;
	}

	/// <summary>
	/// マスの中心座標
	/// </summary>
	[EffectArgument("0,0,0")]
	public Point3d Coord { get; }

	/// <summary>
	/// 駒の向き(度)
	/// </summary>
	[EffectArgument(0.0)]
	public double Rotation { get; }
}

/// <summary>
/// 駒を取ったときのエフェクトのパラメータです。
/// </summary>
public sealed class PieceTookEffectParam : PieceEffectParam
{
	public PieceTookEffectParam(GLShogiElement shogi, Colour colour, Square square, Piece tookPiece)
		: base(shogi, colour, square)
	{
		this.TookPiece = tookPiece;
	}

	/// <summary>
	/// 取られた駒
	/// </summary>
	[EffectArgument("None")]
	public Piece TookPiece { get; }
}

/// <summary>
/// 終局の画像を出すエフェクトのパラメータです。
/// </summary>
public sealed class GameOverEffectParam : EffectParamBase
{
	public GameOverEffectParam(GLShogiElement shogi, string imageName)
		: base(shogi)
	{
		// RelativeOrAbsolute accepts either a bare name or a full path without throwing.
		this.ImageUri = new(imageName, System.UriKind.RelativeOrAbsolute);
	}

	/// <summary>
	/// 画像。相対パスならエフェクトのフォルダからのパスです。
	/// </summary>
	[EffectArgument]
	public System.Uri ImageUri { get; }
}

/// <summary>
/// 背景のエフェクトのパラメータです。
/// </summary>
public sealed class BackgroundEffectParam : EffectParamBase
{
	public BackgroundEffectParam(GLShogiElement shogi, string imagePath)
		: base(shogi)
	{
		// Accepts relative or absolute paths the same way as GameOverEffectParam.
		this.ImageUri = new(imagePath, System.UriKind.RelativeOrAbsolute);
	}

	/// <summary>
	/// 背景画像。相対パスならエフェクトのフォルダからのパスです。
	/// </summary>
	[EffectArgument]
	public System.Uri ImageUri { get; }
}
