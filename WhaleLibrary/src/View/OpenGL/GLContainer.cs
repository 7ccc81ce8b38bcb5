/*
 * A GLControl that hosts GLElement objects on a fixed logical screen. Elements added to GLElements
 * get this container set on them, and DoEnterFrame advances each one. OnPaint draws them in
 * ascending BaseZOrder through one shared Renderer. Mouse events are scaled to logical coordinates
 * and passed to every element, from the highest BaseZOrder down.
 */
using System.Collections.ObjectModel;
using OpenTK.WinForms;
using Ragnarok.OpenGL;

namespace WhaleLibrary.View.OpenGL;

/// <summary>
/// 論理画面(既定は640x360)に<see cref="GLElement"/>を載せて描くコントロールです。
/// </summary>
/// <remarks>
/// マウスの入力は論理画面の座標に直して、手前の要素から順に渡します。
/// </remarks>
public class GLContainer : GLControl
{
	private readonly Renderer renderer = new();

	public GLContainer()
	{
		GLElements = new ElementCollection(this);
	}

	/// <summary>
	/// 載せている要素を取得します。
	/// </summary>
	public Collection<GLElement> GLElements { get; }

	public int ScreenWidth { get; set; } = 640;

	public int ScreenHeight { get; set; } = 360;

	/// <summary>
	/// 論理画面の大きさを取得または設定します。
	/// </summary>
	public Size ScreenSize
	{
		get => new(ScreenWidth, ScreenHeight);
		set
		{
			ScreenWidth = value.Width;
			ScreenHeight = value.Height;
		}
	}

	/// <summary>
	/// すべての要素を1フレーム分進めます。
	/// </summary>
	public void DoEnterFrame(TimeSpan elapsedTime)
	{
		// Iterates over a copy so an element may add or remove elements during its frame.
		foreach (var element in GLElements.ToArray())
		{
			element.DoEnterFrame(elapsedTime);
		}
	}

	/// <summary>
	/// 今すぐ描き直します。
	/// </summary>
	public void DoRender()
	{
		// Update makes the paint queued by Invalidate run now instead of waiting for the message
		// loop.
		Invalidate();
		Update();
	}

	/// <summary>
	/// 描画用に持っているテクスチャを捨てます。
	/// </summary>
	public void DeleteTextures()
	{
		this.renderer.DeleteTextures();
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		e.Graphics.Clear(BackColor);
		this.renderer.Begin(e.Graphics, ClientSize, ScreenSize);
		// Higher BaseZOrder is drawn later, so it lands on top.
		foreach (var element in GLElements.OrderBy(x => x.BaseZOrder).ToArray())
		{
			element.Render(this.renderer);
		}
	}

	protected override void OnMouseDown(MouseEventArgs e)
	{
		base.OnMouseDown(e);
		Forward(e, (element, args) => element.OnMouseDown(args));
	}

	protected override void OnMouseMove(MouseEventArgs e)
	{
		base.OnMouseMove(e);
		Forward(e, (element, args) => element.OnMouseMove(args));
	}

	protected override void OnMouseUp(MouseEventArgs e)
	{
		base.OnMouseUp(e);
		Forward(e, (element, args) => element.OnMouseUp(args));
	}

	private void Forward(MouseEventArgs e, Action<GLElement, MouseEventArgs> handler)
	{
		// Scaling uses integer arithmetic: with Width 1280 and ScreenWidth 640, a click at X 400
		// becomes 200. Every element gets the event, and none stops it from reaching the ones
		// behind.
		var args = new MouseEventArgs(e.Button, e.Clicks,
			e.X * ScreenWidth / Width, e.Y * ScreenHeight / Height, e.Delta);
		foreach (var element in GLElements.OrderByDescending(x => x.BaseZOrder).ToArray())
		{
			handler(element, args);
		}
	}

	/// <summary>
	/// 追加された要素にコンテナを設定するコレクションです。
	/// </summary>
	private sealed class ElementCollection : Collection<GLElement>
	{
		private readonly GLContainer container;

		public ElementCollection(GLContainer container)
		{
			this.container = container;
		}

		/// <summary>
		/// Add and Insert both come through here, so every element added to GLElements knows its
		/// container.
		/// </summary>
		protected override void InsertItem(int index, GLElement item)
		{
			item.GLContainer = this.container;
			base.InsertItem(index, item);
		}
	}
}
