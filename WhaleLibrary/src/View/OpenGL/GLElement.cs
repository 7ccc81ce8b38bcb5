using Ragnarok.MathEx;
using Ragnarok.ObjectModel;
using Ragnarok.OpenGL;

namespace WhaleLibrary.View.OpenGL;

/// <summary>
/// <see cref="GLContainer"/>に載せる描画要素の基本クラスです。
/// </summary>
/// <remarks>
/// 要素は<see cref="Coord"/>を中心に<see cref="BaseScale"/>の大きさを持ち、
/// 左上(0,0)～右下(1,1)の要素内の座標で描きます。
/// </remarks>
public abstract class GLElement : NotifyObject
{
	/// <summary>
	/// 描画順です。小さいものから描きます。
	/// </summary>
	public double BaseZOrder { get; set; }

	/// <summary>
	/// 論理画面での要素の大きさです。
	/// </summary>
	public Point3d BaseScale { get; set; } = new(1, 1, 1);

	/// <summary>
	/// 論理画面での要素の中心です。既定は640x360の論理画面の中心です。
	/// </summary>
	public Point3d Coord { get; set; } = new(320, 180, 0);

	/// <summary>
	/// この要素を載せているコンテナを取得します。
	/// </summary>
	public GLContainer? GLContainer { get; internal set; }

	/// <summary>
	/// 1フレーム分、状態を進めます。
	/// </summary>
	public virtual void DoEnterFrame(TimeSpan elapsedTime)
	{
	}

	/// <summary>
	/// 要素を描きます。
	/// </summary>
	public abstract void Render(Renderer renderer);

	/// <summary>
	/// マウスのボタンが押されたときに、論理画面の座標で呼ばれます。
	/// </summary>
	public virtual void OnMouseDown(MouseEventArgs e)
	{
	}

	/// <summary>
	/// マウスが動いたときに、論理画面の座標で呼ばれます。
	/// </summary>
	public virtual void OnMouseMove(MouseEventArgs e)
	{
	}

	/// <summary>
	/// マウスのボタンが離されたときに、論理画面の座標で呼ばれます。
	/// </summary>
	public virtual void OnMouseUp(MouseEventArgs e)
	{
	}

	/// <summary>
	/// 要素内の矩形(左上(0,0)～右下(1,1))を論理画面の矩形にします。
	/// </summary>
	protected RectangleF Transform(double x, double y, double width, double height)
	{
		return new RectangleF(
			(float)(Coord.X + (x - 0.5) * BaseScale.X),
			(float)(Coord.Y + (y - 0.5) * BaseScale.Y),
			(float)(width * BaseScale.X),
			(float)(height * BaseScale.Y));
	}
}
