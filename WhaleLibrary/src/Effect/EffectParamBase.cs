using Ragnarok.Extra.Effect;
using Ragnarok.MathEx;
using WhaleLibrary.View.OpenGL;

namespace WhaleLibrary.Effect;

/// <summary>
/// Screen and board geometry are captured once at construction, so later resizes are not reflected
/// in this object.
/// </summary>
public class EffectParamBase
{
	public EffectParamBase(GLShogiElement shogi)
	{
		if (shogi is null)
			throw new System.ArgumentNullException(nameof(shogi));

		// GLContainer must be set by then, or this throws.
		var screenSize = shogi.GLContainer!.ScreenSize;
		var boardBounds = shogi.BoardSquareBounds;
		var squareSize = shogi.SquareSize;

		this.ScreenCenter = new(screenSize.Width / 2, screenSize.Height / 2, 0.0);
		this.ScreenScale = new(screenSize.Width, screenSize.Height, 1.0);
		this.BoardCoord = new(boardBounds.Left, boardBounds.Top, 0.0);
		this.BoardScale = new(boardBounds.Width, boardBounds.Height, 1.0);
		this.SquareScale = new(squareSize.Width, squareSize.Height, 1.0);
	}

	/// <summary>
	/// スクリーンの中心
	/// </summary>
	[EffectArgument("0,0,0")]
	public Point3d ScreenCenter { get; private set; }

	/// <summary>
	/// スクリーンの画面サイズ
	/// </summary>
	[EffectArgument("1,1,1")]
	public Point3d ScreenScale { get; private set; }

	/// <summary>
	/// 盤面の左上座標
	/// </summary>
	[EffectArgument("0,0,0")]
	public Point3d BoardCoord { get; private set; }

	/// <summary>
	/// 盤面のサイズ
	/// </summary>
	[EffectArgument("1,1,1")]
	public Point3d BoardScale { get; private set; }

	/// <summary>
	/// 盤面の目のサイズ
	/// </summary>
	[EffectArgument("1,1,1")]
	public Point3d SquareScale { get; private set; }

	/// <summary>
	/// 盤面
	/// </summary>
	[EffectArgument(2.0)]
	public double ZOrder_BoardZ => 2;

	/// <summary>
	/// 盤面よりも手前に敷きたいとき
	/// </summary>
	[EffectArgument(3.0)]
	public double ZOrder_PostBoardZ => 3;

	/// <summary>
	/// 盤面上のエフェクト
	/// </summary>
	[EffectArgument(4.0)]
	public double ZOrder_BoardEffectZ => 4;

	/// <summary>
	/// 駒
	/// </summary>
	[EffectArgument(5.0)]
	public double ZOrder_PieceZ => 5;

	/// <summary>
	/// 移動中の駒
	/// </summary>
	[EffectArgument(6.0)]
	public double ZOrder_MovingPieceZ => 6;

	/// <summary>
	/// 駒よりも手前に敷き
	/// </summary>
	[EffectArgument(7.0)]
	public double ZOrder_PostPieceZ => 7;

	/// <summary>
	/// 後ろのエフェクト
	/// </summary>
	[EffectArgument(8.0)]
	public double ZOrder_PreEffectZ => 8;

	/// <summary>
	/// 後ろのエフェクトの前のエフェクト
	/// </summary>
	[EffectArgument(9.0)]
	public double ZOrder_PreEffectZ2 => 9;

	/// <summary>
	/// エフェクト
	/// </summary>
	[EffectArgument(10.0)]
	public double ZOrder_EffectZ => 10;

	/// <summary>
	/// エフェクトの前に敷きたい
	/// </summary>
	[EffectArgument(11.0)]
	public double ZOrder_PostEffectZ => 11;

	/// <summary>
	/// エフェクトよりもさらに手前に敷きたい
	/// </summary>
	[EffectArgument(12.0)]
	public double ZOrder_PostEffectZ2 => 12;
}
